/*
 * Shows a borderless modal message box. The static helpers center it on the owner or on the active
 * form, show it, dispose it and return the result of the clicked button. The constructor lays out
 * a bordered message label, an info icon anchored to the bottom left, and localized buttons built
 * from the MessageBoxButtons name, then sizes the client area. OnLoad sizes it again after loading
 * and colors the label.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;


class InfoForm: BrushedForm
{
	public static bool	AskFor(string text)
	{
		// Only Yes counts as agreement; any other result, including closing the dialog, counts as
		// no.
		return Show(null, text, Local.GetLabel("InfoAsk"), MessageBoxButtons.YesNo) == DialogResult.Yes;
	}
	public static DialogResult	Show(Form owner, string text)
	{
		return Show(owner, text, null, MessageBoxButtons.OK);
	}
	public static DialogResult	Show(Form owner, string text, string caption, MessageBoxButtons buttons)
	{
		if (owner == null)
			owner = Form.ActiveForm;
		else
		    owner.Activate();
		InfoForm	dialog = new InfoForm(text, caption, buttons);
		DialogResult	result = Common.CenterForm(dialog, owner).ShowDialog();
		dialog.Dispose();
		return result;
	}

	private Label	label;
	private int	bottomWidth;
	private int	buttonHeight;

	public InfoForm(string text, string caption, MessageBoxButtons buttons)
	{
		Text = caption == null ? Local.GetLabel("InfoShow") : caption;
		CaptureIt = false;
		MinimizeBox = false;
		ShowInTaskbar = false;

		Image image = (Icon = Icons.GetIcon("Info")).ToBitmap();
		Label	lImg = new Label();
		Label lab = label = new Label();
		int margin = FontHeight*3/2;

		lab.Parent = this;
		lab.AutoSize = false;
		lab.UseMnemonic = false;
		lab.Text = text;
		lab.Font = Fonts.GetFont("Comic Sans MS", 10);
		lab.TextAlign = ContentAlignment.MiddleCenter;
		lab.Top = margin;
		lab.Left = margin;
		lab.BorderStyle = BorderStyle.FixedSingle;
		lImg.Parent = this;
		lImg.Image = image;
		lImg.Size = image.Size;
		lImg.Left = margin;
		// ClientSize here is still the default size; the bottom anchor moves the icon down when
		// AssignClientSize enlarges the form.
		lImg.Top = ClientSize.Height - margin - image.Height;
		lImg.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;

		// The enum's name, such as YesNo, picks which buttons are created.
		ArrayList	buttonList = ButtonService.AddButtons(buttons.ToString(), this);
		// This is the width the bottom row needs: the buttons, the icon and a margin on each side.
		bottomWidth = ButtonService.TotalWidth + image.Width + margin*2;
		// buttonList[0] is read, so the buttons value must produce at least one button.
		buttonHeight = ((Control)buttonList[0]).Height;
		IEnumerator	enumer = buttonList.GetEnumerator();
		while (enumer.MoveNext())
		{
			Button	butt = (Button)enumer.Current;
			Local.SetLabel(butt);
			butt.FlatStyle = CommonStyles.ButtonStyle;
		}

		new MoveControlService(this);
		new MoveControlService(lab);
		new MoveControlService(lImg);
		FormBorderStyle = FormBorderStyle.None;

		AssignClientSize();
	}
	protected override void OnLoad(EventArgs ea)
	{
		base.OnLoad(ea);

		AssignClientSize();

		label.BackColor = ControlXXLi;
		label.ForeColor = ControlBlack;
	}
	private void AssignClientSize()
	{
		Label	lab = label;
		int	fh = FontHeight;
		int	cmar = fh * 3;
		
		Common.SetSize(lab, fh*2);
		// The client width is the larger of the label plus margin and the bottom row. For example,
		// font height 10 (cmar 30), a 200x40 label, bottomWidth 250 and a 25-pixel button give
		// 250x110, and the label is then widened to 220.
		ClientSize = new Size(Math.Max(lab.Width+cmar, bottomWidth), lab.Height+cmar*3/2+buttonHeight);
		lab.Width = ClientSize.Width-cmar;
	}
}
