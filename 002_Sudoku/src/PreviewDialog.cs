/*
 * Shows a print preview in a modal window whose top panel holds the printer name and the Print and
 * Close buttons, which close the dialog with OK or Cancel. Arrow keys, plus, minus and the mouse
 * wheel change the preview zoom by a fifth per step. The first step leaves auto-fit and records
 * the fitted zoom as startZoom, and a step below that value goes back to auto-fit. Clicking the
 * printer name moves the window between a minimum size at the owner's location and a size or
 * bounds kept in the config.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Reflection;
using System.Windows.Forms;

class PreviewDialog : BaseForm {

	private Label printerName;
	internal PrintPreviewControl previewControl;

	public PreviewDialog() {
		Name = "Preview";

		AutoScroll = true;
		MinimizeBox = false;
		ShowInTaskbar = false;

		Icon = Icons.GetIcon("Preview");
		Font = Fonts.GetFont("PresetFont", "Arial", 9);

		StartPosition = FormStartPosition.Manual;
		ClientSize = new Size(600, 400);

		Label printerName = this.printerName = new Label();
		Panel panelButtons = new Panel();
		Button buttonClose = new Button();
		Button buttonPrint = new Button();
		PrintPreviewControl previewControl = this.previewControl = new PrintPreviewControl();

		previewControl.Dock = DockStyle.Fill;
		previewControl.Parent = this;
		// Under Mono, when focus leaves the preview for something outside this form, it is handed
		// back after pending messages run.
		if(Type.GetType("Mono.Runtime") != null) // Mono: the status dialog of the preview keeps the keys after it hides
			previewControl.LostFocus += delegate { BeginInvoke((MethodInvoker)delegate { if(!ContainsFocus) previewControl.Focus(); }); };

		panelButtons.Parent = this;
		panelButtons.Dock = DockStyle.Top;

		buttonPrint.Name = "Print";
		buttonClose.Name = "Close";
		buttonPrint.Parent = panelButtons;
		buttonClose.Parent = panelButtons;

		buttonPrint.FlatStyle = buttonClose.FlatStyle = CommonStyles.ButtonStyle;

		// width is one and a half font heights and serves as the outer margin, while height is the
		// gap between the buttons; a FontHeight of 14 gives a 21 px margin.
		int height = FontHeight, width = height * 3 / 2;
		if(Program.LargeFonts) {
			buttonPrint.Height += 4;
			buttonClose.Height += 4;
		}
		panelButtons.Height = buttonPrint.Height + height + 4;
		int clientWidth = panelButtons.ClientSize.Width, clientHeight = panelButtons.ClientSize.Height;
		// Centers the buttons vertically in the panel, which is one font height plus 4 px taller
		// than a button.
		int top = (clientHeight - buttonClose.Height) / 2;
		buttonPrint.Top = buttonClose.Top = top;
		buttonClose.Left = clientWidth - width - buttonClose.Width;
		buttonPrint.Left = buttonClose.Left - height - buttonPrint.Width;
		buttonPrint.Anchor = buttonClose.Anchor = AnchorStyles.Top | AnchorStyles.Right;

		printerName.Parent = panelButtons;
		printerName.TextAlign = ContentAlignment.MiddleLeft;
		printerName.Left = width;
		printerName.Height = panelButtons.Height;
		printerName.Width = buttonPrint.Left - printerName.Left - 2;
		printerName.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;

		AcceptButton = buttonPrint;
		CancelButton = buttonClose;

		buttonPrint.DialogResult = DialogResult.OK;
		buttonClose.DialogResult = DialogResult.Cancel;

		printerName.MouseClick += new MouseEventHandler(Label_Click);
	}

	public void ApplyLanguage() {
		LocalBase.SetToolTip(printerName, Local.GetToolTip("PName"));
	}

	private double startZoom;
	public DialogResult ShowDialog(Form owner) {
		// Regenerates the preview pages so the dialog shows the current document.
		previewControl.InvalidatePreview();
		printerName.Text = PrintDigits.printerSettings.PrinterName;

		Owner = owner;
		// Owner is set only while the dialog is shown, and Label_Click reads Owner.Location.
		DialogResult result = base.ShowDialog(owner);
		Owner = null;

		return result;
	}

	private void Label_Click(object sender, MouseEventArgs ea) {
		if(ea.Button == MouseButtons.Left) {
			Config conf = Config.GetConfig();
			bool align = conf.PViewAlign;
			Rectangle bounds = Bounds;
			Size size = MinimumSize;
			Point location = Owner.Location;
			Size customSize = conf.PViewSize;
			bool shift = Common.IsShift, empty = customSize.IsEmpty;
			
			Size currSize = Size;
			// Away from the minimum size, the current size (aligned mode) or bounds is saved, and
			// the target becomes the minimum size at the owner's location unless Shift is held and
			// a size is stored.
			if(currSize != size) {
				if(align) conf.PViewSize = currSize; else conf.PViewBounds = bounds;
				if(empty || !shift) bounds = new Rectangle(location, size);
			}
			else if(empty) align = shift;
			if(shift) align = !align;
			conf.PViewAlign = align;

			// If the target did not change, the window goes to the saved bounds, or to the owner's
			// location with the stored size, or with the minimum size when none is stored.
			if(bounds == Bounds) {
				bounds = !align ? conf.PViewBounds : new Rectangle(location, empty ? size : customSize);
			}
			Location = bounds.Location;
			Bounds = bounds;
		}
	}

	private void SetButtonZoom(double zoom) {
		// A zoom below startZoom returns to auto-fit and takes the fitted zoom as the new floor;
		// the zoom is then left unset because AutoZoom is on.
		if(zoom < startZoom) {
			previewControl.AutoZoom = true;
			startZoom = zoom = previewControl.Zoom;
		}
		if(!previewControl.AutoZoom) previewControl.Zoom = zoom;
	}

	protected override void OnMouseWheel(MouseEventArgs ea) {
		base.OnMouseWheel(ea);
		// Wheel up acts as Up and zooms in; wheel down acts as Down and zooms out.
		ProcessKey(Math.Sign(ea.Delta) > 0 ? Keys.Up : Keys.Down);
	}

	protected override bool ProcessDialogKey(Keys keyData) {
		return ProcessKey(keyData) || base.ProcessDialogKey(keyData);
	}

	private bool ProcessKey(Keys keyData) {
		Keys key = keyData & Keys.KeyCode, modifiers = keyData & Keys.Modifiers;
		// Key combinations with Alt go on to the base handling.
		if((modifiers & Keys.Alt) == 0) {
			PrintPreviewControl control = previewControl;
			bool ctrl = (modifiers & Keys.Control) != 0, shift = (modifiers & Keys.Shift) != 0;
			// Zoom buttons.
			if(key >= Keys.Left && key <= Keys.Down || key == Keys.Add || key == Keys.Subtract) {
				int sign = key == Keys.Add || key == Keys.Up || key == Keys.Right ? 1 : -1;
				double zoom = control.Zoom;
				if(control.AutoZoom) {
					if(Type.GetType("Mono.Runtime") != null) { // Mono: Zoom does not read the fitted zoom, the page's image is shown at image_size
						BindingFlags inner = BindingFlags.Instance | BindingFlags.NonPublic;
						// The fitted zoom is the width of the shown image divided by the width of
						// the first page's image.
						zoom = ((Size)typeof(PrintPreviewControl).GetField("image_size", inner).GetValue(control)).Width / (double)((PreviewPageInfo[])typeof(PrintPreviewControl).GetField("page_infos", inner).GetValue(control))[0].Image.Width;
					}
					startZoom = zoom;
					control.AutoZoom = false;
				}
				else if(ctrl || shift) {
					// With Ctrl or Shift, a zoom-out key returns to auto-fit.
					if(sign < 0) control.AutoZoom = true;
				}
				// Each step changes the zoom by a fifth, so a zoom of 1.0 becomes 1.2 or 0.8.
				SetButtonZoom(zoom + sign * zoom / 5);
				return true;
			}
			// Print button.
			if(shift && key == Keys.P) {
				DialogResult = DialogResult.OK;
				return true;
			}
		}
		return false;
	}
}
