/*
 * Receives settings from another process through window messages registered under a base name.
 * SendValues clears the buffers, DefineName and SetupValue each append one character taken from
 * lParam, and ProcessAll passes the collected name and value to ProcessSettings. DefinePost
 * replies with the window handle, or 2 when ApplyValues is off.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Runtime.InteropServices;


abstract class SettingsForm: PaintedForm
{
	[DllImport("User32.dll")] 
	private static extern int	RegisterWindowMessage(string name);

	public static bool			ApplyValues = true;

	protected abstract bool	ProcessSettings(string name, string item);

	/// <summary>
	/// The buffers are static and shared by all instances, and each constructor overwrites the
	/// message ids.
	/// </summary>
	private static StringBuilder	name = new StringBuilder();
	private static StringBuilder	item = new StringBuilder();

	private static int	definePost;
	private static int	sendValues;
	private static int	defineName;
	private static int	setupValue;
	private static int	processAll;


	protected SettingsForm(string baseName)
	{
		definePost = RegisterWindowMessage(baseName + "_DefinePost");
		sendValues = RegisterWindowMessage(baseName + "_SendValues");
		defineName = RegisterWindowMessage(baseName + "_DefineName");
		setupValue = RegisterWindowMessage(baseName + "_SetupValue");
		processAll = RegisterWindowMessage(baseName + "_ProcessAll");
	}
	protected override void WndProc(ref Message msg)
	{
		int	msgID = msg.Msg;
		if (msgID == sendValues)
			SendValues(ref msg);
		else if (msgID == processAll)
			ProcessAll(ref msg);
		else if (msgID == defineName)
			SetupString(ref msg, name);
		else if (msgID == setupValue)
			SetupString(ref msg, item);
		else if (msgID == definePost)
		{
			// A reply of 2 means applying is switched off; otherwise the handle tells the sender
			// which window to post to.
			msg.Result = !ApplyValues ? (IntPtr)2 : Handle;
        }
		else
			base.WndProc(ref msg);
	}
	private void SendValues(ref Message msg)
	{
		msg.Result = new IntPtr(1);
		name.Length = 0;
		item.Length = 0;
		// wParam and lParam carry the expected lengths, which are used only to preset the
		// capacity.
		name.Capacity = msg.WParam.ToInt32();
		item.Capacity = msg.LParam.ToInt32();
	}
	private void SetupString(ref Message msg, StringBuilder builder)
	{
		msg.Result = new IntPtr(1);
		// Each message carries one character, so a five-letter name takes five DefineName
		// messages.
		builder.Append((char)(int)msg.LParam);
	}
	private void ProcessAll(ref Message msg)
	{
		try
		{
			// A result of 1 means the setting was applied; 0 means it was rejected or an exception
			// was thrown.
			msg.Result = ProcessSettings(name.ToString(), item.ToString())
					? (IntPtr)1 : IntPtr.Zero;
		}
		catch
		{
			msg.Result = IntPtr.Zero;
		}
	}
}
