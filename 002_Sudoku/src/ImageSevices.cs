/*
 * Two drawing helpers: one averages the color of a bitmap's visible pixels, and the other draws a
 * one-pixel 3D frame that looks pressed or raised.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;


static class ImageSevices
{
	public static Color GetAverageColor(Bitmap image)
	{
		int	N = 0;
		long	suR = 0, suG = 0, suB = 0;
		int wid = image.Width;
		int hei = image.Height;
		for (int a = 0; a < wid; a++)
			for (int b = 0; b < hei; b++)
			{
				Color	col = image.GetPixel(a, b);
				// Fully transparent pixels are skipped, and if every pixel is transparent,
				// Color.Empty is returned.
				if (col.A != 0)
				{
					suR += col.R;
					suB += col.B;
					suG += col.G;
					N++;
				}
			}
		return N == 0 ? Color.Empty : Color.FromArgb((byte)(suR/N), (byte)(suG/N), (byte)(suB/N));
	}
	public static void DrawBorder3D(Graphics grfx, Rectangle rect, Color baseColor, bool pushed)
	{
		Color colorDark = ControlPaint.Dark(baseColor);
		Color colorLight = ControlPaint.Light(baseColor);
		int wcl = rect.Width-1;
		int hcl = rect.Height-1;
		// When pushed, the dark color goes on the top and left and the light color on the right
		// and bottom; when raised, they swap.
		Pen penD = new Pen(pushed ? colorDark : colorLight);
		Pen penL = new Pen(pushed ? colorLight : colorDark);
		// Only rect's size is used, and the frame starts at the graphics origin.
		grfx.DrawLine(penD, 0, 0, wcl, 0);
		grfx.DrawLine(penD, 0, 0, 0, hcl);
		grfx.DrawLine(penL, wcl, 0, wcl, hcl);
		grfx.DrawLine(penL, 0, hcl, wcl, hcl);
		penD.Dispose();
		penL.Dispose();
	}
}
