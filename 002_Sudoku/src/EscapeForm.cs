using System;
using System.Windows.Forms;

/// <summary>
/// A dialog that Escape closes; the game shows it again, so a user's close hides it unless it is modal.
/// </summary>
class EscapeForm : BrushedForm
{
	public EscapeForm()
	{
	}

	public EscapeForm(string name) : this()
	{
		Name = name;
	}

	protected override bool ProcessDialogKey(Keys keyData)
	{
		if (keyData == Keys.Escape)
		{
			Close();
			return true;
		}
		return base.ProcessDialogKey(keyData);
	}

	/// <summary>
	/// Only a user's close of a modeless form turns into Hide, so the instance can be shown again.
	/// Program shutdown and modal dialogs still close.
	/// </summary>
	protected override void OnFormClosing(FormClosingEventArgs ea)
	{
		base.OnFormClosing(ea);
		if (!ea.Cancel && !Modal && !Program.IsClosing && ea.CloseReason == CloseReason.UserClosing)
		{
			ea.Cancel = true;
			Hide();
		}
	}
}
