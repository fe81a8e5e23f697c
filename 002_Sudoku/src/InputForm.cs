using System.Drawing;
using System.Windows.Forms;

// Simple input dialog flavored with auto sizing textbox (single line)

internal class InputForm : ExtendedForm
{
   // Construction

   public InputForm(Form owner)
   {
      Name = "FindGame";

      Label idLabel = new Label();
      TextBox textItem = new TextBox();
      Button cancel = new Button();
      Button ok = new Button();

      Owner = owner;
      ShowInTaskbar = false;
      SizeGripStyle = SizeGripStyle.Hide;
      FormBorderStyle = FormBorderStyle.SizableToolWindow;
      this.Font = Fonts.GetFont("FindGameFont", "Arial", 9f);

      // Spacing follows the font: a 14 px font height gives halfHeight 7 and sideSpace 21.
      int fontHeight = this.FontHeight;
      int halfHeight = fontHeight / 2;
      int sideSpace = fontHeight + halfHeight;
      // Controls are placed against the form's initial client width; Right anchors carry them
      // along when ClientSize is set at the end.
      int clientWidth = ClientSize.Width - sideSpace;

      idLabel.Parent = this;
      idLabel.TextAlign = ContentAlignment.MiddleLeft;
      idLabel.Top = sideSpace;
      idLabel.Left = sideSpace;
      Local.ApplyName(idLabel, "GameID");
      idLabel.Width = Common.GetStringWidth(idLabel) + 4;
      // The label has the text box's height so the MiddleLeft text lines up with it.
      idLabel.Height = textItem.Height;

      textItem.Parent = this;
      textItem.Top = sideSpace;
      textItem.Left = idLabel.Right;
      textItem.Width = clientWidth - textItem.Left;
      textItem.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;

      cancel.Parent = this;
      ok.Parent = this;
      ok.DialogResult = DialogResult.OK;
      cancel.DialogResult = DialogResult.Cancel;

      cancel.Height = ok.Height = sideSpace;
      cancel.Left = (clientWidth - cancel.Width);
      ok.Left = cancel.Left - ok.Width - halfHeight;
      cancel.Top = ok.Top = textItem.Bottom + fontHeight; // allow for border

      cancel.FlatStyle = ok.FlatStyle = CommonStyles.ButtonStyle;
      cancel.Anchor = ok.Anchor = AnchorStyles.Right | AnchorStyles.Top;
      Local.ApplyName(cancel, "Cancel");
      Local.ApplyName(ok, "OK");

      AcceptButton = ok;
      CancelButton = cancel;

      ClientSize = new Size(300, ok.Bottom + sideSpace);
      // Max and min heights are equal, so the form only resizes horizontally, between its initial
      // width and 600.
      MaximumSize = new Size(600, Size.Height);
      MinimumSize = Size;
   }

   // Public methods

   public static bool GetValue(ref string item, Form owner)
   {
      InputForm gf = new InputForm(owner);
      Local.ApplyLanguage(gf);
      // Index 1 is the text box because setting Parent added the controls in the order label, text
      // box, cancel, ok.
      Control textItem = gf.Controls[1];
      textItem.Text = item;
      bool b = (gf.ShowDialog() == DialogResult.OK);

      if (b)
      {
         // item changes only on OK.
         item = textItem.Text;
      }

      gf.Dispose();
      return b;
   }
}
