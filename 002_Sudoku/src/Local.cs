/*
 * Keeps the UI text in writable copies of the built-in tables and replaces entries with those of a
 * loaded language. Each table is a flat array of name/value pairs, and the lookup helpers search
 * these arrays by name. SetLanguage reaches the arrays through namedStrings by section name and
 * overwrites values in place, so every lookup sees the new text at once. The Apply and Setup
 * methods push the current text into control labels, tooltips and context menus. Choosing
 * "Internal" copies the built-in tables again.
 */
using System;
using System.Collections;
using System.Windows.Forms;

class Local : LocalBase
{
	/// <summary>
	/// Links a language-file section name to the array that holds its strings.
	/// </summary>
	private struct NamedStrings
	{
		public string Name;
		public string[] Strings;

		public NamedStrings(string name, string[] strings)
		{
			this.Name = name;
			Strings = strings;
		}
	}

	private static string[] Name_Infos;
	private static string[] Name_Menus;
	private static string[] Name_Helps;
	private static string[] Name_Labels;
	private static string[] Name_Levels;
	private static string[] Name_Letters;
	private static string[] Name_TabHeaders;
	private static string[] Name_ListHeaders;
	private static string[] Name_ToolTips;
	private static string[] Name_Messages;
	private static string[] Name_Textures;
	private static string[] Name_HelpInfo;
	private static string[] Name_HelpText;

	/// <summary>
	/// The grouped arrays below are searched together by GetFromItems, so one name can be found in
	/// any table of its group.
	/// </summary>
	public static string[][] Name_Items;
	public static string[][] Info_Items;
	public static string[][] Menu_Items;

	private static NamedStrings[] namedStrings;

	public static OpenFileDialog openFileDialog;
	public static SaveFileDialog saveFileDialog;

	static Local()
	{
		CloneAll();
	}

	/// <summary>
	/// The built-in LocalBase arrays are copied so that later overwrites never touch them; because
	/// the copies are new arrays, the groups and namedStrings must be rebuilt here to point at
	/// them.
	/// </summary>
	private static void CloneAll()
	{
		Name_Infos      = (string[])LocalBase.Name_Infos.Clone();
		Name_Menus      = (string[])LocalBase.Name_Menus.Clone();
		Name_Helps      = (string[])LocalBase.Name_Helps.Clone();
		Name_Labels     = (string[])LocalBase.Name_Labels.Clone();
		Name_Levels     = (string[])LocalBase.Name_Levels.Clone();
		Name_Letters    = (string[])LocalBase.Name_Letters.Clone();
		Name_ToolTips   = (string[])LocalBase.Name_ToolTips.Clone();
		Name_Messages   = (string[])LocalBase.Name_Messages.Clone();
		Name_Textures   = (string[])LocalBase.Name_Textures.Clone();
		Name_TabHeaders = (string[])LocalBase.Name_TabHeaders.Clone();
		Name_ListHeaders = (string[])LocalBase.Name_ListHeaders.Clone();
		Name_HelpInfo = (string[])LocalBase.Name_HelpInfo.Clone();
		Name_HelpText = (string[])LocalBase.Name_HelpText.Clone();

		Info_Items   = new string[2][] { Name_Infos, Name_Messages };
		Menu_Items   = new string[2][] { Name_Menus, Name_Textures };
		Name_Items   = new string[3][] { Name_ListHeaders, Name_Labels, Name_Levels };

		namedStrings = new NamedStrings[] {
			new NamedStrings("Infos", Name_Infos),
			new NamedStrings("Menus", Name_Menus),
			new NamedStrings("Helps", Name_Helps),
			new NamedStrings("Labels", Name_Labels),
			new NamedStrings("Levels", Name_Levels),
			new NamedStrings("Letters", Name_Letters),
			new NamedStrings("ToolTips", Name_ToolTips),
			new NamedStrings("Messages", Name_Messages),
			new NamedStrings("Textures", Name_Textures),
			new NamedStrings("TabHeaders", Name_TabHeaders),
			new NamedStrings("ListHeaders", Name_ListHeaders),
			new NamedStrings("HelpInfo", Name_HelpInfo),
			new NamedStrings("HelpText", Name_HelpText)};
	}

	public static string GetHelp(string name)    { return Common.GetAssociated(Name_Helps, name); }
	public static string GetLabel(string name)   { return Common.GetAssociated(Name_Labels, name); }
	public static string GetLevel(string name)   { return Common.GetAssociated(Name_Levels, name); }
	public static string GetToolTip(string name) { return Common.GetAssociated(Name_ToolTips, name); }
	public static string GetTabHeader(string name) { return Common.GetAssociated(Name_TabHeaders, name); }
	public static string GetLetter(string name)  { return Common.GetAssociated(Name_Letters, name); }
	public static string GetMessage(string name) { return Common.GetAssociated(Name_Messages, name); }
	public static string GetName(string name)    { return Common.GetFromItems(name, Name_Items); }
	public static string GetMenuItem(string name){ return Common.GetFromItems(name, Menu_Items); }
	public static string GetInfoMessage(string name){ return Common.GetFromItems(name, Info_Items); }
	/// <summary>
	/// Help and info bodies are stored under the fixed key "$Text".
	/// </summary>
	public static string GetHelpText() { return Common.GetAssociated(Name_HelpText, "$Text"); }
	public static string GetInfoText() { return Common.GetAssociated(Name_HelpInfo, "$Text"); }

	public static string GetInfoString(string name, object item)
	{
		return GetInfoString(name, item, null);
	}

	public static string GetInfoString(string name, object item1, object item2)
	{
		// The one-item overload passes null as the second argument, so a message written with a
		// {1} placeholder shows nothing there.
		return string.Format(GetInfoMessage(name), item1, item2);
	}

	public static bool IsLocalizable(Control control)
	{
		// Controls without a Name have no key to look up, so every localising method skips them.
		return !Common.IsEmpty(control.Name);
	}

	public static string GetToolTip(Control control)
	{
		if (BaseControl.HasToolTip(control))
			return GetToolTip(control.Name);
		return null;
	}

	public static void SetToolTip(Control control)
	{
		if (IsLocalizable(control))
		{
			string toolTip = GetToolTip(control);
			if (!Common.IsEmpty(toolTip))
				LocalBase.SetToolTip(control, toolTip);
		}
	}

	public static void SetLetter(Control control, bool standard)
	{
		if (IsLocalizable(control))
		{
			string name = control.Name;
			string local = standard ? GetStandardLetter(name) : GetLetter(name);
			if (!Common.IsEmpty(local))
				control.Text = local;
		}
	}

	public static void SetLabel(Control control)
	{
		if (IsLocalizable(control))
		{
			string name = control.Name;
			string label = GetLabel(name);
			// With no translated label, a Label or Form shows its own name; other controls keep
			// their current text.
			if (label == null) {
				if (control is Label || control is Form)
					label = name;
			}
			if (label != null)
				control.Text = label;
		}
	}

	public static void ApplyName(Control control, string name)
	{
		control.Name = name;
		ApplyName(control);
	}

	public static void ApplyName(Control control)
	{
		// Each step has its own try block, so a failing label does not stop the tooltip from being
		// set.
		try	{	SetLabel(control);	}
		catch {}
		try	{	SetToolTip(control);	}
		catch {}
	}

	public static string GetPlaced()
	{
		// Gives a caption suffix such as ". " followed by the Common or Private label, or null
		// when the items are not shown in the caption.
		if (AppSettings.ItemsInCaption)
			return ". " + (AppSettings.CommonItems ? GetLabel("Common") : GetLabel("Private"));
		return null;
	}

	public static void ApplyLanguage(Control control)
	{
		if (IsLocalizable(control))
		{
			ApplyName(control);

			ContextMenuEx menu = control.ContextMenu as ContextMenuEx;
			if (menu != null)
				menu.ApplyLanguage();

			// Also calls the control's own ApplyLanguage method through Common.InvokeMethod, so
			// custom controls can update texts they hold themselves.
			Common.InvokeMethod(control, "ApplyLanguage", null);
		}
	}

	public static void SetupLocals(Control parent)
	{
		if (parent != null)
		{
			// Children are localised before their parent, depth first across the whole control
			// tree.
			foreach (Control control in parent.Controls)
				SetupLocals(control);
			ApplyLanguage(parent);
		}
	}

	public static FileDialog LocalizeFileDialog(bool open)
	{
		FileDialog dialog;
		// One open dialog and one save dialog are created on first use and then reused, so each
		// call only updates their title and filter.
		if (open)
		{
			if (openFileDialog == null)
				openFileDialog = new OpenFileDialog();
			dialog = openFileDialog;
			dialog.Title = GetLabel("OpenFile");
		} else {
			if (saveFileDialog == null)
				saveFileDialog = new SaveFileDialog();
			dialog = saveFileDialog;
			dialog.Title = GetLabel("SaveFile");
		}

		// Builds three description/pattern pairs: images, .sud item files and all files.
		dialog.Filter = GetLabel("Images") + '|' + Common.GetImageSearchPattern() + '|' +
			GetLabel("Items") + '|' + "*.sud" + '|' + GetLabel("AllFiles") + "|*.*";
		dialog.RestoreDirectory = true;
		return dialog;
	}

	private static string[] GetStrings(string name)
	{
		foreach (NamedStrings named in namedStrings)
			if (named.Name == name)
				return named.Strings;
		return null;
	}

	public static bool SetLanguage(string langName, bool refresh)
	{
		// Asking for the current language again does nothing unless refresh is set.
		if (langName == Language && !refresh)
			return false;

		bool changed = false;
		if (langName == "Internal")
		{
			CloneAll();
			changed = true;
			Language = "Internal";
		} else {

			// If the language cannot be loaded, the tables stay as they are and false is returned.
			Language language = Languages.SetLanguage(langName, refresh);
			if (language != null)
			{
				Language = langName;

				foreach (string section in language.Sections)
				{
					string[] strings = GetStrings(section);
					if (strings != null)
					{
						ArrayList list = language.GetPairs(section);
						if (list != null && list.Count != 0)
							for (int i = 0, count = strings.Length; i < count; i++)
							{
								string name = strings[i++];
								int index = Common.GetIndex(list, name);
								if (index >= 0)
								{
									// The pair list has the same layout, so the entry after the
									// matching name is its translation.
									strings[i] = (string)list[++index];
									changed = true;
								}
							}
					}
				}
			}
		}
		return changed;
	}

	public static bool SetUserLanguage(bool refresh)
	{
		string cultureName = System.Globalization.CultureInfo.CurrentCulture.EnglishName;
		// Tries the language part of the culture name first, for example "German" from "German
		// (Germany)"; the full name is tried only if that call returns false.
		return SetLanguage(cultureName.Substring(0, cultureName.IndexOf(' ')), refresh) || SetLanguage(cultureName, refresh);
	}
}
