/*
 * Checks the colour helpers in Colors against fixed values. It also checks the palette that
 * SetColors builds for a form from one base colour.
 */
using System.Drawing;
using Xunit;

public class ColoursTests
{
	/// <summary>
	/// Colours are compared by ToArgb, because Color equality also compares names, so Color.Red and
	/// FromArgb(255, 0, 0) would not be equal.
	/// </summary>
	static void Same(Color expected, Color actual)
	{
		Assert.Equal(expected.ToArgb(), actual.ToArgb());
	}

	[Fact]
	public void HlsRulesGiveTheKnownColours()
	{
		int hue, lum, sat;
		Colors.ColorToHLS(Color.Red, out hue, out lum, out sat);
		// Pure red has a luminance of 120 and full saturation of 240, and converting these back
		// gives red again.
		Assert.Equal(new[] { 120, 240 }, new[] { lum, sat });
		Same(Color.Red, Colors.FromHLS(hue, lum, sat));

		Same(Color.FromArgb(191, 64, 64), Colors.ToGrayColor(Color.Red));
		// Halfway between 0 and 255 comes out as 128 in each channel.
		Same(Color.FromArgb(128, 128, 128), Colors.GetBetween(Color.Black, Color.White));
		Assert.True(Colors.IsDarkColor(Color.Navy));
		Assert.True(Colors.IsDarkColor(Color.Red)); // luminance 120 is still dark
		Assert.False(Colors.IsDarkColor(Color.LightYellow));
		// A step of 0 leaves the colour unchanged.
		Same(Color.Black, Colors.GetRelColor(Color.Black, 0));
		Assert.True(Colors.GetRelColor(Color.SteelBlue, 20).GetBrightness() > Color.SteelBlue.GetBrightness());
		Assert.True(Colors.GetRelColor(Color.SteelBlue, -20).GetBrightness() < Color.SteelBlue.GetBrightness());
	}

	[Fact]
	public void AFormsColoursComeFromItsBaseColour()
	{
		var form = new BrushedForm();
		Color steel = Color.FromArgb(70, 110, 160);
		form.SetColors(steel);
		// ControlBack keeps the base colour. By brightness, the shades are ordered DaDa, Dark, the
		// base, Gray, LiLi.
		Same(steel, form.ControlBack);
		float back = steel.GetBrightness();
		Assert.True(form.ControlDaDa.GetBrightness() < form.ControlDark.GetBrightness());
		Assert.True(form.ControlDark.GetBrightness() < back);
		Assert.True(form.ControlGray.GetBrightness() > back);
		Assert.True(form.ControlLiLi.GetBrightness() > form.ControlGray.GetBrightness());
		Assert.True(Colors.GetBrightness(form.ControlXXLi) >= 0.7);
		Same(Color.White, form.ControlFore); // a dark base has white letters
		Same(form.ControlGray, form.ControlLine);
		Assert.True(form.HotLineColor.B > form.HotLineColor.R); // the same hue, full saturation

		// A light base switches to black letters, and the line colour switches from Gray to Dark.
		form.SetColors(Color.LightYellow);
		Same(Color.Black, form.ControlFore);
		Same(form.ControlDark, form.ControlLine);

		// The system control colour maps its dark shade to the system's ControlDark.
		form.SetColors(SystemColors.Control);
		Same(SystemColors.ControlDark, form.ControlDark);
		form.Dispose();
	}
}
