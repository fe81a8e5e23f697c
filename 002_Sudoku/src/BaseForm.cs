/*
 * Gives every form in the program a shared colour scheme, tooltip switch and keyboard window
 * placement. Each constructed form adds itself to the static forms list. The static setters walk
 * that list to recolour forms or toggle their tooltips. SetColors derives a full palette from one
 * base colour: the colours leader's background when SameColors holds, otherwise a colour read from
 * the desktop colourisation setting. ProcessDialogKey turns Alt key combinations into window moves
 * before normal dialog key handling runs.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;

abstract class BaseForm : Form
{
	protected static bool sameColors = true;
	protected static bool showToolTips = true;
	/// <summary>
	/// Every BaseForm registers here in its constructor and leaves in Dispose, except the main
	/// form, which is never removed; the static setters and InvalidateAll walk this list.
	/// </summary>
	protected static ArrayList forms = new ArrayList();
	public static bool SystemLeader;
	/// <summary>
	/// Form whose background the other forms copy while sameColors is set; with no leader,
	/// SameColors reads false and SetFormsColors does nothing.
	/// </summary>
	public static BaseForm ColorsLeader;

	public Color ControlBack; // Background
	public Color ControlFore; // Label colors
	public Color ControlLine; // Lines color
	public Color ControlDark; // Dark background color accent
	public Color ControlLiDa; // Middle background color accent
	public Color ControlGray; // Light background color accent
	public Color ControlLiLi; // Lighter back color accent
	public Color ControlDaDa; // Darker back color accent
	public Color ControlXXLi; // Very light background
	public Color ControlWhite; // White-end color
	public Color ControlBlack; // Black-end color
	public Color HotLineColor;	// Color of active line (mouse over)
	public Color HotTextColor;	// Color of active text (mouse over)

	public static bool ShowToolTips
	{ set
	  { showToolTips = value;
		// The list also holds forms that have not been shown yet, so a later Show keeps the
		// current tooltip state.
		for (int i = 0; i < forms.Count; i++)
			((BaseForm)forms[i]).ToolTip.Active = value;
	  }
	}

    public static bool ActiveColor = true;
    public static bool BlackSystem = true;
    public static bool LightSystem = true;

	public static bool SameColors
	{ get { return sameColors && ColorsLeader != null; }
	  set
	  { if (sameColors != value)
		{	sameColors = value;
			// Only a real change recolours the forms, so setting the same value again costs
			// nothing.
			SetFormsColors();
		}
	  }
	}

	public ToolTip ToolTip = new ToolTip();

	protected bool canNonSystem = true;

	public virtual bool NonSystemColors
	{ get { return canNonSystem && !SystemLeader; }
	}

	/// <summary>
	/// Only the getter is inherited; outside value changes are ignored while this form follows a
	/// colours leader, so a follower cannot break the shared scheme.
	/// </summary>
	public override Color BackColor
	{ set
	  { if (!sameColors || this == ColorsLeader)
			SetColors(value);
	  }
	}

	private static Color sysColor;

	/// <summary>
	/// Control whose Location places the context menu; while it is the form itself, the menu opens
	/// at the client origin.
	/// </summary>
	internal Control showMenu;

	protected BaseForm()
	{
		ToolTip.ShowAlways = true;
		ToolTip.Active = showToolTips;
		StartPosition = FormStartPosition.Manual;
		forms.Add(this);
		showMenu = this;
	}

	public void SetColors()
	{
		// SameColors is checked first, so ColorsLeader is only read when it is not null.
		SetColors(SameColors ? ColorsLeader.ControlBack : SystemBack);
	}

	public virtual void SetColors(Color baseColor)
	{
		ControlBlack = Color.Black;
		ControlWhite = Color.White;

		// Forms that disallow custom colouring, or a base that is exactly the system control
		// colour, take the system palette unchanged.
		if (!canNonSystem || baseColor == SystemColors.Control)
		{
			ControlBack = SystemColors.Control;
			ControlDark = SystemColors.ControlDark;
			ControlGray = SystemColors.ControlLight;
			ControlDaDa = SystemColors.ControlDarkDark;
			ControlLiLi = SystemColors.ControlLightLight;
			HotLineColor = SystemColors.Highlight; // Lines under cursor
			HotTextColor = SystemColors.HotTrack;
			ControlLine = SystemColors.GrayText; // Form lines
			ControlFore = SystemColors.ControlText; // Form letters
		} else {

			ControlBack = baseColor;
			ControlDark = ControlPaint.Dark(baseColor);
			ControlGray = ControlPaint.Light(baseColor);
			ControlDaDa = ControlPaint.DarkDark(baseColor);
			ControlLiLi = ControlPaint.LightLight(baseColor);
			// Lines and text switch to light shades on a dark base and to dark shades on a light
			// one, so they keep their contrast.
			if (Colors.IsDarkColor(baseColor))
			{	ControlLine = ControlGray;
				ControlFore = ControlWhite;
			} else {
				ControlLine = ControlDark;
				ControlFore = ControlBlack;
			}
			int h, l, s;
			Colors.ColorToHLS(baseColor, out h, out l, out s);
			// The hot colours keep the base hue and use fixed lightness and saturation, so
			// mouse-over colours follow the scheme at any base brightness.
			HotLineColor = Colors.FromHLS(h, 120, 240);
			HotTextColor = Colors.FromHLS(h, 060, 240);
		}
		ControlXXLi = ControlPaint.LightLight(ControlLiLi);
		// Lightens step by step until the brightness is at least 0.7; a base that is already light
		// needs no extra step.
		while (Colors.GetBrightness(ControlXXLi) < 0.7) // Basic and controlLiLi are too dark
			ControlXXLi = ControlPaint.Light(ControlXXLi);
		ControlLiDa = Colors.GetBetween(ControlGray, ControlDark);

		Common.SetBackColor(this, ControlBack);
		ForeColor = ControlFore;
		base.BackColor = ControlBack;
	}

	public static void SetFormsColors()
	{
		if (ColorsLeader == null)
			return;

		for (int i = 0; i < forms.Count; i++)
		{
			BaseForm form = (BaseForm)forms[i];
			// The leader keeps the colours it was given; every other form recolours from the
			// leader's ControlBack.
			if (form != ColorsLeader)
			    form.SetColors();
		}
	}

	public static void InvalidateAll()
	{
		for (int i = 0; i < forms.Count; i++)
		{
			BaseForm form = (BaseForm)forms[i];
			if (Common.IsVisible(form))
				form.Refresh();
		}
	}

	protected void SetNonSystemColoring(bool canUse)
	{
		bool oldUse = NonSystemColors;
		// The assignment runs before the comparison. Disabling always recolours; enabling
		// recolours only if the effective NonSystemColors value changes, for example from false to
		// true while SystemLeader is false.
		if (!(canNonSystem = canUse) || oldUse != NonSystemColors)
			SetColors();
	}

    public static Color SystemDark(Color color)
    {
		// BlackSystem takes precedence over LightSystem; with the defaults, where both are true,
		// the colour is darkened.
		return BlackSystem ? ControlPaint.Dark(color) : LightSystem ? ControlPaint.Light(color) : color;
    }

	public static Color SystemBack
	{ get
	  { if (sysColor.IsEmpty)
			SetSystemColors();
		// The desktop colour is read once and then cached; call SetSystemColors to read it again.
		return SystemDark(sysColor);
	  }
	}

	public static bool SetSystemColors()
	{
		Color color = ActiveColor ? DesktopBaseColor : SystemColors.Control;
		if (color.IsEmpty)
			color = SystemColors.ActiveCaption;
		// The first call only fills the cache and returns false; later calls return true when the
		// desktop colour has changed.
		bool changed = !sysColor.IsEmpty  && color != sysColor;
		sysColor = color;
		return changed;
	}

	public static Color DesktopBaseColor
	{ get
	  { RegistryKey key = Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\Windows\\DWM", false);
		Color color = Color.Empty;

		if (key != null)
        {	object value = key.GetValue("ColorizationColor");
            key.Close();
			if (value != null)
				color = Color.FromArgb(255, Color.FromArgb((int)value));
		}
		return color;
	  }
	}

	protected bool ShowContextMenu()
	{
		ContextMenu menu = ContextMenu;

		if (menu == null)
			return false;

		menu.Show(this, showMenu != this ? showMenu.Location : Point.Empty);
		return true;
	}

	protected bool CloseOwned(bool one)
	{
		// With one set, only the first visible owned form is closed and true is returned;
		// otherwise all are closed and the result is false.
		foreach (Form form in OwnedForms)
			if (form.Visible)
			{	form.Close();
				if (one) return true;
			}
		return false;
	}

	protected override bool ProcessDialogKey(Keys keyData)
	{
		Keys key = keyData & Keys.KeyCode;
		Keys mod = keyData & Keys.Modifiers;

		if ((mod & Keys.Alt) != 0)
		{
			// Clear is the numeric keypad 5 with NumLock off, so it maps to the centre screen
			// position.
			if (key == Keys.Clear)
				key = Keys.NumPad5;
			bool ctrl = (mod & Keys.Control) != 0;
			bool arrow = key >= Keys.Left && key <= Keys.Down;
			bool move = key >= Keys.PageUp && key <= Keys.Home;
			// Ctrl+Alt+NumPad1 to NumPad9 map to screen positions 1 to 9.
			if (ctrl && (key >= Keys.NumPad1 && key <= Keys.NumPad9))
			{	Common.MoveInScreen(this, (ScreenPosition)((int)key-(int)Keys.NumPad1+1));
				return true;
			}
			// Ctrl+Alt+arrow steps the form on an 8-pixel grid; Alt+PageUp, PageDown, End or Home
			// (no Ctrl needed) jumps to a working-area edge, and with Ctrl to a corner.
			if ((ctrl && arrow) || move)
			{
				int y = Top, x = Left;
				if (arrow)
				{
					switch (key)
					{
					case Keys.Up:	MoveForm( 0,-1);break;
					case Keys.Down:	MoveForm( 0, 1);break;
					case Keys.Left:	MoveForm(-1, 0);break;
					case Keys.Right:MoveForm( 1, 0);break;
					}
					return true;
				} else
				if (move)
				{
					Rectangle bounds = Common.InBounds(this, SystemInformation.WorkingArea, false);
					int minX = bounds.Left, minY = bounds.Top;
					int maxY = bounds.Bottom-Height, maxX = bounds.Right-Width;
					if (ctrl)
						switch (key)
						{
						case Keys.End:		x = minX; y = maxY; break;
						case Keys.Home:		x = minX; y = minY; break;
						case Keys.PageUp:	x = maxX; y = minY; break;
						case Keys.PageDown:	x = maxX; y = maxY; break;
						}
					else
						switch (key)
						{
						case Keys.End:		x = maxX; break;
						case Keys.Home:		x = minX; break;
						case Keys.PageUp:	y = minY; break;
						case Keys.PageDown:	y = maxY; break;
						}
				}
				Location = new Point(x, y);
				return true;
			}
		}
		// The Apps key or Alt+Space opens the form's own context menu if it has one; otherwise the
		// key goes on to the base handler and the system menu.
		if (key == Keys.Apps || ((keyData & Keys.Modifiers) == Keys.Alt && key == Keys.Space))
		{
			if (ShowContextMenu())
				return true;
		}
		return base.ProcessDialogKey(keyData);
	}

	private void MoveForm(int dx, int dy)
	{
		Rectangle bounds = Bounds;
		if (dx != 0)
			bounds.X = (bounds.X/8 + dx) * 8;
		if (dy != 0)
			bounds.Y = (bounds.Y/8 + dy) * 8;
		Common.TestBounds(this, ref bounds);
		Bounds = bounds;
	}

	protected override void Dispose(bool disposing)
	{
		if (this != Program.MainForm)
			forms.Remove(this);
		base.Dispose(disposing);
	}

	protected override void OnLoad(EventArgs ea)
	{
		base.OnLoad(ea);

		// The colours leader is coloured by whoever sets it up, so only followers recolour on
		// load.
		if (this != ColorsLeader)
			SetColors();
	}
}
