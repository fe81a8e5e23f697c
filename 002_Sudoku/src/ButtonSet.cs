/*
 * Stacks child controls in one column and sends a click on any child to the static Click event as
 * that child's name. Because Click is static, one handler hears clicks from every set. ButtonSet
 * fills a set with buttons and can hide the disabled ones; GamesButtons is a fixed set of six
 * buttons.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// A set of controls in one column; a click on any of them raises Click with its name.
/// </summary>
class ControlSet : BaseControl
{
	/// <summary>
	/// The static field hides Control.Click, so subscribers attach to the class, not to one
	/// control.
	/// </summary>
	public static new NamedEvent Click;

	protected int gap = 2;
	protected int maximumHeight;

	public ControlSet(string name) : base(name)
	{
		BackColor = Color.Transparent;
	}

	protected override void OnControlAdded(ControlEventArgs ea)
	{
		base.OnControlAdded(ea);
		// Every child added later is wired too, so AddControls needs no click code of its own.
		ea.Control.Click += new EventHandler(Control_Click);
	}

	private void Control_Click(object sender, EventArgs ea)
	{
		if (Click != null)
			Click(((Control)sender).Name);
	}

	/// <summary>Lays the controls out in the size and returns the size they take.</summary>
	public virtual Size SetSize(Size size)
	{
		int count = Controls.Count;
		if (count == 0)
			return Size = size;
		// Each control gets an equal share of the height minus the gaps, for example (100 - 2*5) /
		// 6 = 15 for six controls in 100 pixels. A positive maximumHeight caps that share, and any
		// leftover pixels stay unused at the bottom.
		int height = (size.Height - gap * (count - 1)) / count;
		if (maximumHeight > 0 && height > maximumHeight)
			height = maximumHeight;
		int top = 0;
		foreach (Control control in Controls)
		{
			control.Bounds = new Rectangle(0, top, size.Width, height);
			top += height + gap;
		}
		// Subtracting one gap removes the gap added after the last control, so six rows of 15 give
		// 6*17 - 2 = 100.
		return Size = new Size(size.Width, top - gap);
	}

	public virtual void SetEnabled(string name, bool enabled)
	{
		// The string indexer returns null when no child has that name, so an unknown name does
		// nothing.
		Control control = Controls[name];
		if (control != null)
			control.Enabled = enabled;
	}
}

/// <summary>
/// A set of localised buttons.
/// </summary>
class ButtonSet : ControlSet
{
	private bool hideButtons;

	public ButtonSet(string name) : base(name)
	{
	}

	protected void AddControls(params string[] names)
	{
		foreach (string name in names)
		{
			Button button = new Button();
			button.TabStop = false;
			button.FlatStyle = CommonStyles.ButtonStyle;
			Local.ApplyName(button, name);
			Controls.Add(button);
		}
	}

	public void ChangeName(string oldName, string newName)
	{
		Control control = GetControl(oldName);
		if (control != null)
			Local.ApplyName(control, newName);
	}

	public Control GetControl(string name)
	{
		return Controls[name];
	}

	public int ButtonHeight
	{
		get
		{
			// After SetSize all rows share one height, so the first button stands for all of them.
			// The property returns 0 if there is no button.
			foreach (Control control in Controls)
				if (control is Button)
					return control.Height;
			return 0;
		}
	}

	/// <summary>Disabled buttons are hidden.</summary>
	public bool HideButtons
	{
		set
		{
			hideButtons = value;
			foreach (Control control in Controls)
				if (control is Button)
					control.Visible = !value || control.Enabled;
		}
	}

	public FlatStyle ControlStyle
	{
		set
		{
			foreach (Control control in Controls)
			{
				Button button = control as Button;
				if (button != null)
					button.FlatStyle = value;
			}
		}
	}

	public override void SetEnabled(string name, bool enabled)
	{
		base.SetEnabled(name, enabled);
		Control control = GetControl(name);
		// Keeps visibility in step with HideButtons when a button's state changes after the
		// setting was made.
		if (control is Button)
			control.Visible = !hideButtons || enabled;
	}
}

class GamesButtons : ButtonSet
{
	public GamesButtons() : base("GenButtons")
	{
		AddControls("Games", "New", "Empty", "Clear", "Save", "Exit");
	}
}
