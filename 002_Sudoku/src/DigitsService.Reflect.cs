internal static partial class DigitsService
{
	// Each returns a new 9x9 array and leaves its input as it was.

	public static byte[,] ReflectDigitsVertically(byte[,] digits, bool vertical)
	{
		// When vertical is true, columns are mirrored left to right and cell [0,0] receives [0,8].
		// When false, lines are mirrored top to bottom and [0,0] receives [8,0].
		byte[,] result = new byte[9, 9];
		for (int line = 0; line < 9; line++)
			for (int column = 0; column < 9; column++)
				result[line, column] = vertical ? digits[line, 8 - column] : digits[8 - line, column];
		return result;
	}

	public static byte[,] ReflectDigitsDiagonally(byte[,] digits, bool main)
	{
		// When main is true, the grid is transposed. When false, it is reflected over the
		// anti-diagonal, so [0,1] receives [7,8].
		byte[,] result = new byte[9, 9];
		for (int line = 0; line < 9; line++)
			for (int column = 0; column < 9; column++)
				result[line, column] = main ? digits[column, line] : digits[8 - column, 8 - line];
		return result;
	}

	public static byte[,] RotateDigits(byte[,] digits, bool clockwise)
	{
		// Clockwise fills [0,0] from the bottom-left [8,0]; counter-clockwise fills it from the
		// top-right [0,8].
		byte[,] result = new byte[9, 9];
		for (int line = 0; line < 9; line++)
			for (int column = 0; column < 9; column++)
				result[line, column] = clockwise ? digits[8 - column, line] : digits[column, 8 - line];
		return result;
	}
}
