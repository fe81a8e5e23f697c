/*
 * Draws a centered image chosen by ImageIndex, scaled to 70% of the height when a border is drawn,
 * with an outline and a one-pixel lift while hovered. While a toggle button is pushed, index 0 is
 * replaced by image 8.
 */
using System.Windows.Forms;
using System.Drawing;


class ImageButton: SelfButton
{
    protected override void PaintContent(Graphics grfx)
    {
		int wdcl = Height;
		Color c = CommonColors.GetForBack(this);
		Color d = Colors.IsDarkColor(c) ? c : Colors.GetRelColor(c, -20);
		Bitmap bmp = Drawing.GetImage(toggle && pushed && ImageIndex == 0 ? 8 : ImageIndex, drawBorder ? wdcl*7/10 : wdcl, Color.White, drawBorder ? Color.Empty : Colors.GetRelColor(d, -20), d);
		if (bmp != null)
		{
			Rectangle rect = ClientRectangle;
			int wi = bmp.Width;
			int hi = bmp.Height;
			int dwi = rect.Width-wi;
			int dhi = rect.Height-hi;
			// When the leftover space is odd, the extra pixel goes to the left or top, so a gap of
			// 5 gives an offset of 3.
			int ai = dwi/2;
			if (dwi%2 != 0) ai++;
			int bi = dhi/2;
			if (dhi%2 != 0) bi++;
			if (enabled && mouseOver && !mouseDown && (!pushed || ImageIndex == 0))
			{
				if (!borderIsDrawn)
				{
					Pen pen = new Pen(CommonColors.GetForDark(this));
					grfx.DrawRectangle(pen, ai, bi, wi-1, hi-1);
					pen.Dispose();
		        }
				// Shifting up and left by one pixel makes the image look raised on hover.
				ai--;
				bi--;
	        }
			if (enabled)
				grfx.DrawImageUnscaled(bmp, ai, bi);
			else
				ControlPaint.DrawImageDisabled(grfx, bmp, ai, bi, CommonColors.GetForBack(this));
			bmp.Dispose();
		}
	}
}
