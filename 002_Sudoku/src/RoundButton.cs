/*
 * An image-only button that shows one image normally and another while hovered, shifted one pixel
 * while pressed. SetImages must be called before the first paint, and it makes the control square
 * using the first image's width.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

class RoundButton: UserControl
{
	public RoundButton()
	{
		Cursor = Cursors.Hand;
		BackColor = Color.Transparent;
	}
	public void SetImages(Image image, Image imageOver)
	{
		this.image = image;
		this.imageOver = imageOver;
		int	wdcl = image.Width;
		Size = new Size(wdcl, wdcl);
	}
	private void InvalidateRefresh()
	{
		Invalidate();
		// Refresh repaints immediately, so hover and press changes show without waiting for the
		// message queue.
		Refresh();
	}
	protected override void OnMouseEnter(EventArgs ea)
	{
		base.OnMouseEnter(ea);
        mouseOver = true;
		InvalidateRefresh();
	}
	protected override void OnMouseLeave(EventArgs ea)
	{
		base.OnMouseLeave(ea);
        mouseOver = false;
		InvalidateRefresh();
	}
	protected override void OnMouseDown(MouseEventArgs ea)
	{
		base.OnMouseDown(ea);
        mouseDown = true;
		InvalidateRefresh();
	}
	protected override void OnMouseUp(MouseEventArgs ea)
	{
		base.OnMouseUp(ea);
        mouseDown = false;
		InvalidateRefresh();
	}
    protected override void OnPaint(PaintEventArgs pea)
    {
		Rectangle	rect = ClientRectangle;
		if (mouseDown)
			rect.Offset(1, 1);
		// DrawImageUnscaled uses only the rectangle's location, so the offset shifts the image
		// without scaling it.
		pea.Graphics.DrawImageUnscaled(mouseOver ? imageOver : image, rect);
	}

	private Image	image;
	private Image	imageOver;
	private bool	mouseOver, mouseDown;
}
