/*
 * Stand-in for the Windows gdi32.dll under Mono on Linux: only SetPixelV, which 002_Sudoku
 * calls (Star.cs) on the handle of Graphics.GetHdc(). Under Mono that handle is libgdiplus's
 * graphics object itself, so the pixel is a 1x1 fill through libgdiplus.
 * Built as libgdi32.so beside the exe and reached through the dllmap in Sudoku.exe.config.
 */

typedef int Status;	/* 0 is Ok */

/* The few libgdiplus calls used here (a graphics and a brush are opaque pointers). */
Status GdipCreateSolidFill(unsigned int argb, void **brush);
Status GdipFillRectangleI(void *graphics, void *brush, int x, int y, int width, int height);
Status GdipDeleteBrush(void *brush);
Status GdipGetDC(void *graphics, void **hdc);
Status GdipReleaseDC(void *graphics, void *hdc);

/*
 * clr is a COLORREF, 0x00BBGGRR; its high byte is ignored.
 * While its handle is out, libgdiplus refuses to draw on the graphics (ObjectBusy),
 * so the handle is given back for the fill and taken again for the caller.
 */
void SetPixelV(void *hdc, int x, int y, int clr)
{
	unsigned int argb = 0xFF000000u | ((clr & 0xFF) << 16) | (clr & 0xFF00) | ((clr >> 16) & 0xFF);
	void *brush = 0, *again = 0;
	int given = 0;

	if (!hdc)
		return;
	if (GdipReleaseDC(hdc, hdc) == 0)
		given = 1;
	if (GdipCreateSolidFill(argb, &brush) == 0 && brush)
	{
		GdipFillRectangleI(hdc, brush, x, y, 1, 1);
		GdipDeleteBrush(brush);
	}
	if (given)
		GdipGetDC(hdc, &again);
}
