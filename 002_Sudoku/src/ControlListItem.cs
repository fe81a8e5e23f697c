/*
 * Wraps one control in a padded cell, optionally with a flat checkbox underneath, and draws a
 * one-pixel border whose color shows selection and whether focusHolder contains focus. A change to
 * the checkbox is passed on through CheckedChanged, with the wrapped control as the sender. Items
 * sort by handing the comparison to the wrapped control's IComparable.
 */
using System;
using System.Windows.Forms;
using System.Drawing;


public class ControlListItem: Control, IComparable
{
	internal static Size	CellPadding = new Size(8, 8);

	public EventHandler	CheckedChanged;

	private Control	control;
	internal bool	selected;
	internal CheckBox	checkBox;
	internal Control	focusHolder;
	
	public bool	Checked
	{
		get { return checkBox == null ? false : checkBox.Checked; }
		set { if (checkBox != null) checkBox.Checked = value; }
	}
	public object	InnerTag
	{
		get { return control.Tag; }
	}
	public bool	Selected
	{
		set
		{
			selected = value;
			PaintBorder();
		}
	}
	public override string	Text
	{
		set { if (checkBox != null) checkBox.Text = value; else control.Text = value; }
	}

	public ControlListItem(Control control, bool withCheck, string name)
	{
		this.control = control;

		// Padding is added on both sides, so an 8x8 padding around a 40x30 control gives a 56x46
		// cell.
		Size size = CellPadding + control.Size + CellPadding;
		CheckBox checkb = null;
		if (withCheck)
		{
			checkb = checkBox = new CheckBox();
			checkb.TabStop = false;
			if (name != null)
			{
				checkb.Name = name;
				checkb.Text = name;
			}
			// The checkbox takes the place of the bottom padding plus one pixel, so a 24-pixel
			// checkbox grows a 46-pixel cell to 63.
			size.Height += checkb.Height-CellPadding.Height+1;
		}

		TabStop = false;
		control.TabStop = false;
		Size = size;
		Controls.Add(control);
		control.Location = new Point(CellPadding.Width, CellPadding.Height);

		if (withCheck)
		{
			Controls.Add(checkb);
			checkb.FlatStyle = FlatStyle.Flat;
			checkb.Width = control.Width+CellPadding.Width-1;
			checkb.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			// This sits one pixel above the bottom edge, and the bottom anchor keeps it there if
			// the cell is resized.
			checkb.Location = new Point(CellPadding.Width, Height-checkb.Height-1);
			checkb.CheckedChanged += CheckBox_CheckedChanged;
		}
	}
	protected override void OnPaint(PaintEventArgs ea)
	{
		PaintBorder(ea.Graphics);
	}
	private void CheckBox_CheckedChanged(object sender, EventArgs ea)
	{
		if (CheckedChanged != null)
			CheckedChanged(control,ea);
        // The border is redrawn because clicking the checkbox can move focus, which changes the
        // selected color.
        if (selected)
			PaintBorder();
	}
	public void PaintBorder()
	{
		Graphics grfx = CreateGraphics();
		PaintBorder(grfx);
		grfx.Dispose();
	}
	private void PaintBorder(Graphics grfx)
	{
		Rectangle	rect = ClientRectangle;
		// Shrinking by one keeps DrawRectangle's right and bottom lines inside the client area.
		rect.Width--;
		rect.Height--;
		// focusHolder is read whenever selected is true, so it must be set before an item is
		// selected.
		Pen	pen = selected 
			? (focusHolder.ContainsFocus ? Pens.Blue : Pens.SteelBlue)
			: Pens.White;
		grfx.DrawRectangle(pen, rect);
	}
	int IComparable.CompareTo(object obj)
	{
		return CompareTo((ControlListItem)obj);
	}
	public int CompareTo(ControlListItem that)
	{
		IComparable	comparable = this.control as IComparable;
		// A wrapped control that is not IComparable compares equal to everything.
		return comparable == null ? 0 : comparable.CompareTo(that.control);
	}
}
