internal static partial class DigitsService
{
	/// <summary>
	/// The reflect value is a bit mask. Each set bit applies one transform to the result of the
	/// previous one, in fixed order. For example, 0x41 mirrors against the vertical line and then
	/// applies central symmetry.
	/// </summary>
	public static byte[,] RotateReflectDigits(byte[,] digits, int reflect)
	{
		if ((reflect & 0x01) != 0) //mirror reflection against vertical middle line
			digits = ReflectDigitsVertically(digits, true);
		if ((reflect & 0x02) != 0) //mirror reflection against horizontal middle line
			digits = ReflectDigitsVertically(digits, false);
		if ((reflect & 0x04) != 0) //mirror reflection against diagonal from top-left to bottom-right
			digits = ReflectDigitsDiagonally(digits, true);
		if ((reflect & 0x08) != 0) //mirror reflection against diagonal from bottom-left to top-right
			digits = ReflectDigitsDiagonally(digits, false);
		if ((reflect & 0x10) != 0)
			digits = RotateDigits(digits, true);
		if ((reflect & 0x20) != 0)
			digits = RotateDigits(digits, false);
		if ((reflect & 0x40) != 0) //central symmetry means reflection horizontally and vertically
			digits = ReflectDigitsVertically(ReflectDigitsVertically(digits, true), false);
		return digits;
	}

	public static int CellIndex(int line, int column)
	{
		return line * 9 + column;
	}
}
