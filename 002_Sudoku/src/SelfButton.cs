/*
 * Base for owner-drawn buttons. It tracks hover, left-button presses and a toggle's pushed state,
 * repainting immediately on each change. PaintAll draws a 3D border when needed and then hands the
 * face to the subclass's PaintContent. PaintAll also refreshes enabled and borderIsDrawn first, so
 * PaintContent can rely on them.
 */
using System;
using System.Windows.Forms;
using System.Drawing;


abstract class SelfButton: Button
{
	protected bool drawBorder, pushed, toggle, mouseDown, mouseOver, borderIsDrawn;
	protected abstract void PaintContent(Graphics grfx);

	public bool Toggle
	{
		set { toggle = value; }
	}
	public bool Pushed
	{
		set
		{
			pushed = value; 
			InvalidateRefresh();
		}
	}
	protected bool enabled = true;
	public new int ImageIndex; // Mono's Button forgets an ImageIndex without an ImageList


	public SelfButton()
	{
        SetStyle(ControlStyles.UserPaint |
                 ControlStyles.ResizeRedraw |
                 ControlStyles.SupportsTransparentBackColor |
                 ControlStyles.AllPaintingInWmPaint, true);
		Cursor = Cursors.Hand;
		TabStop = false;
	}
	private void InvalidateRefresh()
	{
		Invalidate();
		Refresh();
	}
	protected override void OnMouseEnter(EventArgs ea)
	{
        mouseOver = true;
		InvalidateRefresh();
	}
	protected override void OnMouseLeave(EventArgs ea)
	{
        mouseOver = false;
		InvalidateRefresh();
	}
	protected override void OnMouseDown(MouseEventArgs ea)
	{
		if (ea.Button == MouseButtons.Left)
		{
	        mouseDown = true;
			InvalidateRefresh();
		}
		base.OnMouseDown(ea);
	}
	protected override void OnMouseUp(MouseEventArgs ea)
	{
		if (ea.Button == MouseButtons.Left)
		{
			if (toggle)
			{
				// A toggle flips only when released inside the control, so dragging off before
				// releasing cancels it.
				if (ClientRectangle.Contains(ea.X, ea.Y))
					pushed = !pushed;
			}
	        mouseDown = false;
			InvalidateRefresh();
		}
		base.OnMouseUp(ea);
	}
    protected override void OnPaint(PaintEventArgs pea)
    {
		OnPaintBackground(pea);
		PaintAll(pea.Graphics);
	}
	protected void PaintAll(Graphics grfx)
	{
		enabled = Enabled;
		// Image index 0 never shows a pushed border; ImageButton swaps to image 8 instead.
		bool pushd = pushed && ImageIndex != 0;
		// A border is drawn when pushed, or when enabled, bordered or toggling, and hovered or
		// pressed.
		borderIsDrawn = pushd || (enabled && (drawBorder || toggle) && (mouseOver || mouseDown));

		if (borderIsDrawn)
		{
			Color c = CommonColors.GetForBack(this);
			// The border is sunken while pushed or pressed and raised otherwise.
			ImageSevices.DrawBorder3D(grfx, ClientRectangle, c, pushd || mouseDown);
		}
		PaintContent(grfx);
	}
}
