/*
 * Builds a column of square LabelCheck controls, one per given name, and forwards their clicks
 * through ControlSet's Click. Each set records itself in a static list. The static options
 * (standard letters, user painting, round checks, back letters) then reach every set at once:
 * letters are reapplied, and the drawing options repaint every set and its children. Each set's
 * context menu toggles those options. Its Popup handler shows their current values and disables
 * the options that depend on others.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// A column of letter checks (LabelCheck) that switch the game's views.
/// </summary>
class CheckSet : ControlSet
{
	/// <summary>
	/// Every CheckSet registers itself here in its constructor, so the static setters can reach all
	/// of them.
	/// </summary>
	private static ArrayList sets = new ArrayList();
	private static bool standardLetters;
	private StringCollection names = new StringCollection();

	public CheckSet(string name, params string[] checkNames) : base(name)
	{
		gap = 1;
		foreach (string checkName in checkNames)
		{
			LabelCheck check = new LabelCheck();
			check.Name = checkName;
			// The current static letter style is used, so a set made after a change already
			// matches the others.
			Local.SetLetter(check, standardLetters);
			Controls.Add(check);
			names.Add(checkName);
		}
		ContextMenuEx menu = ContextMenuEx.GetContextMenu(this);
		EventHandler handler = new EventHandler(MenuItem_Click);
		menu.Add("Checks", handler);
		menu.Add("Letters", handler);
		menu.Add("ForBack", handler);
		menu.Add("Rounded", handler);
		menu.Popup += new EventHandler(Menu_Popup);
		sets.Add(this);
	}

	public static bool StandardLetters
	{
		get { return standardLetters; }
		set
		{
			standardLetters = value;
			foreach (CheckSet set in sets)
				set.ApplyLanguage();
		}
	}

	public static bool LabelChecks
	{
		get { return LabelCheck.UserPaint; }
		// The style is stored in LabelCheck's static state, so only a repaint of every set,
		// children included, makes it visible.
		set { LabelCheck.UserPaint = value; InvalidateChecks(); }
	}

	public static bool RoundChecks
	{
		get { return LabelCheck.RoundCheck; }
		set { LabelCheck.RoundCheck = value; InvalidateChecks(); }
	}

	public static bool BackLetters
	{
		get { return LabelCheck.BackLetter; }
		set { LabelCheck.BackLetter = value; InvalidateChecks(); }
	}

	public static void InvalidateChecks()
	{
		foreach (CheckSet set in sets)
			set.Invalidate(true);
	}

	public StringCollection Names
	{
		get { return names; }
	}

	/// <summary>Sets the check as it is, with no Click.</summary>
	public void SetChecked(string name, bool check)
	{
		LabelCheck control = Controls[name] as LabelCheck;
		if (control != null)
			control.Checked = check;
	}

	public void SetVisible(string name, bool visible)
	{
		Control control = Controls[name];
		if (control != null)
			control.Visible = visible;
	}

	public void ApplyLanguage()
	{
		foreach (Control control in Controls)
			Local.SetLetter(control, standardLetters);
	}

	// The checks are round letters: squares in one column.
	public override Size SetSize(Size size)
	{
		int count = Controls.Count;
		// The side is the smaller of the width and the per-row height. For example, 7 checks in 30
		// by 100 with a gap of 1 give min(30, (100 - 6) / 7) = 13, and the set takes 13 by 97.
		int side = Math.Min(size.Width, (size.Height - gap * (count - 1)) / count);
		int top = 0;
		foreach (Control control in Controls)
		{
			control.Bounds = new Rectangle(0, top, side, side);
			top += side + gap;
		}
		return Size = new Size(side, top - gap);
	}

	protected override void OnDoubleClick(EventArgs ea)
	{
		base.OnDoubleClick(ea);
		// A double-click on the set itself, between the checks, switches user painting for all
		// sets.
		LabelChecks = !LabelChecks;
	}

	private void Menu_Popup(object sender, EventArgs ea)
	{
		foreach (MenuItemEx item in ((Menu)sender).MenuItems)
		{
			switch (item.Name)
			{
				case "Checks": item.Checked = LabelChecks; break;
				case "Letters": item.Checked = StandardLetters; break;
				// Back letters apply only to round, user-painted checks, and round shape only to
				// user-painted ones, so each option is enabled only when those it depends on are
				// on.
				case "ForBack": item.Checked = BackLetters; item.Enabled = LabelChecks && RoundChecks; break;
				case "Rounded": item.Checked = RoundChecks; item.Enabled = LabelChecks; break;
			}
		}
	}

	private void MenuItem_Click(object sender, EventArgs ea)
	{
		switch (((MenuItemEx)sender).Name)
		{
			case "Checks": LabelChecks = !LabelChecks; break;
			case "Letters": StandardLetters = !StandardLetters; break;
			case "ForBack": BackLetters = !BackLetters; break;
			case "Rounded": RoundChecks = !RoundChecks; break;
		}
	}
}

class UpCheckSet : CheckSet
{
	public UpCheckSet() : base("UpCheckSet", "Digits", "Count", "Remained")
	{
	}
}

class DnCheckSet : CheckSet
{
	/// <summary>
	/// The order of these names is the top-to-bottom order of the checks and of Names.
	/// </summary>
	public DnCheckSet() : base("DnCheckSet", "Exists", "ToNext", "Current", "Prevent", "SProposed", "LProposed", "NProposed")
	{
	}
}
