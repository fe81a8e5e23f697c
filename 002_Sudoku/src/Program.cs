/*
 * Holds process-wide startup state and helpers for the game. The static constructor records the OS
 * version, screen height and default font height, which drive visual styles and size scaling. Init
 * can hand focus to a running instance's window instead, runs the trial check and starts a timer
 * that, after the date changes, asks the native library whether to keep running. The class also
 * keeps the list of open forms and opens the site, mail and registration links, whose targets may
 * be replaced from a downloaded list and stored in Config.
 */
using System;
using System.IO;
using System.Net;
using System.Drawing;
using System.Threading;
using System.Diagnostics;
using System.Windows.Forms;
using System.Collections;
using System.Runtime.InteropServices;
using Microsoft.Win32;

using Timer = System.Windows.Forms.Timer;

internal class Program
{
	public Program()
	{
	}

	public static bool PrevWindows = false;
	public static bool NextWindows = false;
	public static bool SmallScreen = false;
	public static bool LargeFonts = false;

	public static string FontsSuffix
	{
		get
		{
			return (LargeFonts? "-LF" : "-SF");
		}
	}
	/// <summary>
	/// Example: large fonts off and a 1920 by 1080 primary screen give "-SF_1920x1080".
	/// </summary>
	public static string WholeSuffix
	{
		get
		{
			Size size = SystemInformation.PrimaryMonitorSize;
			return FontsSuffix + "_" + size.Width + 'x' + size.Height;
		}
	}

	/// <summary>
	/// Runs before any other Program member is used. Example: OS version 6.1 leaves both
	/// PrevWindows and NextWindows false, 5.1 sets PrevWindows, and 10.0 sets NextWindows.
	/// </summary>
	static Program()
	{
		Version ver = Environment.OSVersion.Version;
		int major = ver.Major;
		PrevWindows = (major <= 5);
		NextWindows = (major > 6 || major == 6 && ver.Minor >= 2);
		Application.EnableVisualStyles();
		if (Application.RenderWithVisualStyles)
		{
			CommonStyles.ButtonStyle = FlatStyle.System;
			CommonStyles.CheckStyle = FlatStyle.Standard;
			CommonStyles.PanelBorder = BorderStyle.FixedSingle;
		}
		SmallScreen = (SystemInformation.PrimaryMonitorSize.Height < 666);
		LargeFonts = (Control.DefaultFont.Height > 13);
	}

	/// <summary>
	/// With large fonts on, scales by the default font height over 13 using integer division.
	/// Example: height 16 and size 100 give 1600 / 13 = 123.
	/// </summary>
	public static int GetScaledSize(int size)
	{
		if (!LargeFonts)
			return size;
		return (Control.DefaultFont.Height * size) / 13;
	}
	public static Size GetScaledSize(Size size)
	{
		return new Size(GetScaledSize(size.Width), GetScaledSize(size.Height));
	}

	public static void ApplySmoothText(Graphics grfx, bool smoothText)
	{
		grfx.TextRenderingHint = smoothText? System.Drawing.Text.TextRenderingHint.ClearTypeGridFit
			: System.Drawing.Text.TextRenderingHint.SystemDefault;
	}
    
	/// <summary>
	/// Returns false when another instance's window was raised or the trial check fails. Errors
	/// while listing processes are ignored and startup goes on.
	/// </summary>
	public static bool Init(bool runMultiple)
	{
		if (!runMultiple)
		{
			try
			{
				Process[] processes = Process.GetProcessesByName("Sudoku");
				IntPtr hWnd;
				foreach (Process p in processes)
				{
					hWnd = p.MainWindowHandle;
					if (hWnd != IntPtr.Zero)
					{
						if (IsIconic(hWnd))
							ShowWindow(hWnd, 9); //SW_RESTORE from Winuser.h
						SetForegroundWindow(hWnd);
						return false;
					}
				}
			}
			catch {}
		}
		if (!SudokuApp.TestTrialPeriod())
			return false;
		// A Windows Forms timer, so each tick runs on the UI thread's message loop.
		timer.Interval = 900000; //15 minutes
		timer.Tick += new EventHandler(Timer_Tick);
		timer.Start();
		return true;
	}

	[DllImport("User32.dll", CharSet=CharSet.Unicode)]
	private static extern void SetForegroundWindow(IntPtr hWnd);
        
	[DllImport("User32.dll", CharSet=CharSet.Unicode)]
	private static extern void ShowWindow(IntPtr hWnd, int cmdShow);

	[DllImport("User32.dll", CharSet=CharSet.Unicode)]
	private static extern bool IsIconic(IntPtr hWnd);

	[DllImport("Sudoku.dll", CallingConvention=CallingConvention.StdCall)]
	public static extern bool ContinueRunning();

	[DllImport("Sudoku.dll", CallingConvention=CallingConvention.StdCall)]
	public static extern bool CheckUsageCount();

	[DllImport("Sudoku.dll", CallingConvention=CallingConvention.StdCall)]
	public static extern bool RegisterSupport(bool bAddUsage);

	private static Timer timer = new Timer();
	private static DateTime currentDate = DateTime.Today;
	private static bool isShown = false;

	/// <summary>
	/// The first date change only sets isShown; the check runs on the next tick, about 15 minutes
	/// later. After that, each later date change runs the check at once. If the check fails, the
	/// registration page opens and the game exits.
	/// </summary>
	private static void Timer_Tick(object sender, EventArgs ea)
	{
		if (currentDate != DateTime.Today)
		{
			if (isShown)
				currentDate = DateTime.Today;
			if (isShown && !(ContinueRunning() && CheckUsageCount()))
			{
				ForInSite(1);
				Game.Exit();
			}
			isShown = true;
		}
	}

	public static bool IsToShow
	{
		get
		{
			try
			{
				// Any failure to read the library file, such as the file being absent, counts as
				// false.
				return (GetToShow() == 0xfde56f0d);
			}
			catch {}
			return false;
		}
	}

	private static uint GetToShow()
	{
		string path = Path.Combine(Application.StartupPath, "Sudoku.dll");
		using (FileReader reader = new FileReader(path))
		{
			return reader.GetMedia();
		}
	}

	internal static Form MainForm = null;
	internal static ArrayList listAdded = null;
	internal static ArrayList listForms = null;

	/// <summary>
	/// Does nothing when no form was ever added.
	/// </summary>
	public static void RemoveFromList(Form form)
	{
		if (listAdded != null)
		{
			listAdded.Remove(form);
			MakeFormsList();
		}
	}
	public static void AddFormToList(Form form)
	{
		if (listAdded == null)
			listAdded = new ArrayList();
		if (!listAdded.Contains(form))
			listAdded.Add(form);
		MakeFormsList();
	}
	/// <summary>
	/// The list is rebuilt from scratch each time: the main form, then its owned forms, then added
	/// forms that Common.IsValid accepts and that are not already listed.
	/// </summary>
	public static void MakeFormsList()
	{
		ArrayList list = listForms;
		if (list == null)
			list = listForms = new ArrayList();
		list.Clear();
		if (MainForm != null)
		{
			list.Add(MainForm);
			list.AddRange(MainForm.OwnedForms);
		}
		if (listAdded != null)
		{
			foreach (Form form in listAdded)
			{
				if (Common.IsValid(form) && !list.Contains(form))
					list.Add(form);
			}
		}
	}
	public static bool IsClosing = false;

	/// <summary>
	/// Example: with language German and kind 1, the query becomes
	/// Lang=English&amp;Name=Registration.
	/// </summary>
	public static void ForInSite(int kind)
	{
		string lang = LocalBase.Language;
		switch (lang)
		{
			case "English":
			case "Russian":
			case "French":
				break;
			default:
				lang = "English";
				break;
		}
		Open(string.Format(GetLink(0) + "?Lang={0}&Name={1}", lang, kind == 0? "Sudoku" : "Registration"));
	}
	public static void MailIn(string address)
	{
		if (address == null) {
			address = GetLink(1) + "?subject=Sudoku Game";
		}
		if (!address.StartsWith("mailto:"))
			address = "mailto:" + address;
		Open(address);
	}
	// Opens a link, a mail address or a folder; Mono on Linux hands it to xdg-open.
	public static void Open(string target)
	{
		try
		{
			Process.Start(target);
		}
		catch (System.ComponentModel.Win32Exception)
		{
			// The target is quoted so a path with spaces stays one argument. Exception types other
			// than Win32Exception are not caught.
			Process.Start("xdg-open", '"' + target + '"');
		}
	}
	/// <summary>
	/// The list is cached once any non-empty text arrives; after a failed or empty download, each
	/// call tries again. Lines are split on newline and trimmed, which also removes carriage
	/// returns. Only a first line with an http or https scheme replaces the site link, while a
	/// second line replaces the mail link without any check. Both values go into Config and are
	/// saved with it.
	/// </summary>
	private static string GetLink(int kind)
	{
		Config config = Config.GetConfig();
		if (links == null)
		{
			try
			{
				WebClient wc = new WebClient();
				string texts = wc.DownloadString("https://docs.google.com/uc?authuser=0&export=download&id=FILE_ID_PLACEHOLDER");
				if (!string.IsNullOrEmpty(texts))
				{
					links = texts.Split("\n".ToCharArray());
					string site = links[0].Trim();
					if (site.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || site.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
						config.SiteLink = site;
					if (links.Length > 1)
						config.MailLink = links[1].Trim();
				}
			}
			catch {}
		}
		return (kind == 0)? config.SiteLink : config.MailLink;
	}

	private static string[] links = null;
}
