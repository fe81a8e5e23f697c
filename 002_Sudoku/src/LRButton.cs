/*
 * Draws an arrowhead pointing left or right as two line segments, sized to the button and the
 * font, drawn thicker on hover and nudged in its direction while pressed.
 */
using System;
using System.Windows.Forms;
using System.Drawing;


class LRButton: SelfButton
{
	private bool toLeft;

	public LRButton(bool toLeft)
	{
		this.toLeft = toLeft;
	}
    protected override void PaintContent(Graphics grfx)
    {
		Rectangle	rect = ClientRectangle;
		int	wdcl = rect.Width;
		int	hgcl = rect.Height;
		
		// The shape is sizeTri wide and twice as tall; a 20x30 button with font height 13 gives
		// min(16, 13, 5) = 5, so a 5x10 arrow.
		int sizeTri = Math.Min(wdcl-4, (hgcl-4)/2);
		sizeTri = Math.Min(sizeTri, (FontHeight-3)/2);
		rect = new Rectangle(0, 0, sizeTri, sizeTri*2);
		// This centers the arrow in the button both ways.
		rect.Offset((wdcl-sizeTri)/2, hgcl/2-sizeTri);
		int	midRow = (rect.Top + rect.Bottom)/2;

		if (enabled && mouseOver && (mouseDown || pushed)) 
			rect.Offset(toLeft ? -1 : 1, 0);

		Point[]		pts;
		bool	larger;
		Pen		pen;

		if (!toLeft)
		{
			pts = new Point[]{new Point(rect.Left, rect.Top), 
					new Point(rect.Right, midRow),
					new Point(rect.Left, rect.Bottom)};
		}
		else
		{
			pts = new Point[]{new Point(rect.Right, rect.Top), 
					new Point(rect.Left, midRow),
					new Point(rect.Right, rect.Bottom)};
		}
		// Square caps on the two-pixel pen fill out the tip and the ends.
		larger = enabled && mouseOver;
		pen = new Pen(enabled ? CommonColors.GetForFore(this) : CommonColors.GetForGray(this), larger ? 2 : 1);
		if (larger)
			pen.StartCap = pen.EndCap = System.Drawing.Drawing2D.LineCap.Square;
		grfx.DrawLines(pen, pts);
		pen.Dispose();
	}
}
