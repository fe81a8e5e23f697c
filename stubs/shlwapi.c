/*
 * Stand-in for the Windows Shlwapi.dll under Mono on Linux: only the colour entry points
 * that 002_Sudoku calls (___________/Colors.cs): ColorHLSToRGB, ColorRGBToHLS, ColorAdjustLuma.
 * Built as libShlwapi.so beside the exe. Hue, luminance and saturation run 0..240,
 * red, green and blue 0..255; a colour is a COLORREF 0x00BBGGRR, its high byte ignored.
 */

#define HLS_MAX 240
#define RGB_MAX 255
#define GREY_HUE 160	/* the hue of a colour without one: two thirds of the circle */

static int round_to_int(double value)
{
	return value < 0 ? -(int)(0.5 - value) : (int)(value + 0.5);
}

static int clamp(int value, int low, int high)
{
	return value < low ? low : value > high ? high : value;
}

static void to_hls(int rgb, int *hue, int *lum, int *sat)
{
	int r = rgb & 0xFF, g = (rgb >> 8) & 0xFF, b = (rgb >> 16) & 0xFF;
	int max = r > g ? (r > b ? r : b) : (g > b ? g : b);
	int min = r < g ? (r < b ? r : b) : (g < b ? g : b);
	int sum = max + min, range = max - min;
	double sixths;

	*lum = round_to_int((double)sum * HLS_MAX / (2 * RGB_MAX));
	if (range == 0)
	{
		*hue = GREY_HUE;
		*sat = 0;
		return;
	}
	if (sum <= RGB_MAX)
		*sat = round_to_int((double)range * HLS_MAX / sum);
	else
		*sat = round_to_int((double)range * HLS_MAX / (2 * RGB_MAX - sum));

	/* where the colour lies on the circle red, yellow, green, cyan, blue, magenta, in sixths */
	if (r == max)
		sixths = (double)(g - b) / range;
	else if (g == max)
		sixths = 2 + (double)(b - r) / range;
	else
		sixths = 4 + (double)(r - g) / range;
	*hue = round_to_int(sixths * HLS_MAX / 6);
	if (*hue < 0)
		*hue += HLS_MAX;
	if (*hue >= HLS_MAX)
		*hue -= HLS_MAX;
}

/* One channel from the two extremes low..high and its place on the circle, in sixths. */
static int channel(double low, double high, double sixths)
{
	double value;

	if (sixths < 0)
		sixths += 6;
	if (sixths >= 6)
		sixths -= 6;
	if (sixths < 1)
		value = low + (high - low) * sixths;
	else if (sixths < 3)
		value = high;
	else if (sixths < 4)
		value = low + (high - low) * (4 - sixths);
	else
		value = low;
	return clamp(round_to_int(value * RGB_MAX), 0, RGB_MAX);
}

static int to_rgb(int hue, int lum, int sat)
{
	double l = (double)clamp(lum, 0, HLS_MAX) / HLS_MAX;
	double s = (double)clamp(sat, 0, HLS_MAX) / HLS_MAX;
	double sixths = (double)(((hue % HLS_MAX) + HLS_MAX) % HLS_MAX) * 6 / HLS_MAX;
	double high, low;
	int r, g, b;

	if (s == 0)
	{
		r = g = b = clamp(round_to_int(l * RGB_MAX), 0, RGB_MAX);
		return r | (g << 8) | (b << 16);
	}
	high = l <= 0.5 ? l * (1 + s) : l + s - l * s;
	low = 2 * l - high;
	r = channel(low, high, sixths + 2);
	g = channel(low, high, sixths);
	b = channel(low, high, sixths - 2);
	return r | (g << 8) | (b << 16);
}

int ColorHLSToRGB(short hue, short lum, short sat)
{
	return to_rgb(hue, lum, sat);
}

void ColorRGBToHLS(int rgb, int *hue, int *lum, int *sat)
{
	int h, l, s;

	to_hls(rgb, &h, &l, &s);
	if (hue)
		*hue = h;
	if (lum)
		*lum = l;
	if (sat)
		*sat = s;
}

/*
 * Changes the luminance by value thousandths: with scale, that share of the way
 * toward white (value > 0) or toward black (value < 0); else that share of the whole scale.
 */
int ColorAdjustLuma(int rgb, int value, int scale)
{
	int hue, lum, sat;

	if (value == 0)
		return rgb & 0xFFFFFF;
	to_hls(rgb, &hue, &lum, &sat);
	if (!scale)
		lum += round_to_int((double)value * HLS_MAX / 1000);
	else if (value > 0)
		lum += round_to_int((double)(HLS_MAX - lum) * value / 1000);
	else
		lum -= round_to_int((double)lum * -value / 1000);
	return to_rgb(hue, clamp(lum, 0, HLS_MAX), sat);
}
