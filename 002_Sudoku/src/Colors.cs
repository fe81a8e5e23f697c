using System;
using System.Drawing;
using System.Runtime.InteropServices;

/// <summary>
/// Методы для работы с цветами
/// </summary>
internal static class Colors
{
	#region Свойства

	/// <summary>
	/// Яркость, начиная с которой цвет считается светлым
	/// </summary>
	public static int LightFrom = 120;

	/// <summary>
	/// Коэффициент для зелёного в форуле конвертации яркости
	/// </summary>
	const float coeffG = 0.70F;

	/// <summary>
	/// Коэффициент для синего в форуле конвертации яркости
	/// </summary>
	const float coeffB = 0.15F;

	/// <summary>
	/// Коэффициент для красного в форуле конвертации яркости
	/// </summary>
	const float coeffR = 0.15F;

	#endregion

	#region Методы

	[DllImport("Shlwapi.dll", EntryPoint = "ColorHLSToRGB")]
	public static extern int ColorHLSToRGB(short hue, short lum, short sat);

	[DllImport("Shlwapi.dll", EntryPoint = "ColorRGBToHLS")]
	public static extern void ColorRGBToHLS(int rgb, out int hue, out int lum, out int sat);

	[DllImport("Shlwapi.dll", EntryPoint="ColorAdjustLuma")]
	public static extern int ColorAdjustLuma(int rgb, int value, bool scale);

	public static Color FromHLS(int hue, int lum, int sat) {
		return Colors.FromRGB(ColorHLSToRGB((short)hue, (short)lum, (short)sat));
	}

	/// <summary>
	/// Reads bytes in the Color.ToArgb layout (byte 0 blue, byte 2 red on little-endian), the same
	/// layout this class passes to Shlwapi, so a round trip keeps channels in place. Alpha is
	/// dropped, so the result is opaque.
	/// </summary>
	public static Color FromRGB(int rgb) {
		Byte[] colorBytes = BitConverter.GetBytes(rgb);
		return Color.FromArgb(colorBytes[2], colorBytes[1], colorBytes[0]);
	}
  
  /// <summary>
  /// Вычесть цвет между двумя переданными цветами
  /// </summary>
  /// <param name="color1">Первый цвет</param>
  /// <param name="color2">Второй цвет</param>
  /// <returns>Вычесленный цвет</returns>
  public static Color GetBetween(Color color1, Color color2) {
    int hue1, lum1, sat1, hue2, lum2, sat2;
    
    ColorToHLS(color1, out hue1, out lum1, out sat1);
    ColorToHLS(color2, out hue2, out lum2, out sat2);
    
    // Only the first color's hue is kept.
    return Colors.FromHLS(hue1, (lum1 + lum2) / 2, (sat1 + sat2) / 2);
  }

	/// <summary>
	/// Преобразует цвет в приглушённый цвет на основе переданного
	/// </summary>
	/// <param name="color">Исходный цвет</param>
	/// <returns>Приглушённый цвет</returns>
	public static Color ToGrayColor(Color color) {
    int hue, lum, sat;
    ColorToHLS(color, out hue, out lum, out sat);
    // The floor of 2 keeps some saturation: sat 3 halves to 1, then becomes 2.
    sat /= 2;
    if(sat < 2)
      sat = 2;

    return Colors.FromHLS(hue, lum, sat);
  }

	public static bool IsDarkColor(Color color) {
		int hue, lum, sat;
		ColorToHLS(color, out hue, out lum, out sat);

		// Shlwapi HLS values run 0 to 240, so 120 is midscale.
		return lum <= LightFrom;
  }

  /// <summary>
  /// Возвращает относительный цвет с пропорциональной яркостью
  /// </summary>
  /// <param name="color">Исходный цвет</param>
  /// <param name="lum">Пропорция яркости</param>
  /// <returns>Относительный цвет</returns>
  public static Color GetRelColor(Color color, int lum) {
    // With scale true, ColorAdjustLuma takes tenths of a percent, so lum is in percent: lum 20
    // gives 200, which brightens by 20%.
    return Colors.FromRGB(ColorAdjustLuma(color.ToArgb(), lum * 10, true));
  }

	/// <summary>
	/// Приводит цвет в составные компоненты
	/// </summary>
	/// <param name="color">Предоставляемый цвет</param>
	/// <param name="hue">Оттенок</param>
	/// <param name="lum">Яркость</param>
	/// <param name="sat">Насыщенность</param>
	public static void ColorToHLS(Color color, out int hue, out int lum, out int sat) {
		ColorRGBToHLS(color.ToArgb(), out hue, out lum, out sat);
  }

  /// <summary>
  /// Получает яркость цвета при помощи стандартной формулы
  /// </summary>
  /// <param name="color">Исходный цвет</param>
  /// <returns>Яркость</returns>
  public static float GetBrightness(Color color) {
    // Coefficients sum to 1.0 and channels are squared, so the result runs 0 to 1: white gives 1,
    // pure green 0.70.
    return ((color.R * color.R * coeffR) + (color.G * color.G * coeffG) + (color.B * color.B * coeffB)) / (255 * 255);
  }

	#endregion
}
