/*
 * The main window registers itself as Program.MainForm, lets Game handle dialog keys first, and
 * passes settings received by message to ApplySettings, reporting failure when no delegate is set.
 */
using System.Windows.Forms;

class MainForm: SettingsForm
{
	public	ApplySettings	ApplySettings;

	public MainForm(): base("Sudoku")
	{
		Program.MainForm = this;
		AlignToForms = false;
		CaptureBySize = false;
	}
	protected override bool ProcessDialogKey(Keys keyData)
	{
		return Game.ProcessDialogKey(keyData) || base.ProcessDialogKey(keyData);
	}
	protected override bool	ProcessSettings(string name, string item)
	{
		return ApplySettings != null && ApplySettings(name, item);
	}
}
