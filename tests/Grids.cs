// Known grids for the tests.
static class Grids
{
	/// <summary>
	/// Givens are listed line by line, and 0 is an empty cell.
	/// </summary>
	public const string Puzzle =
		"530070000" + "600195000" + "098000060" + "800060003" + "400803001" +
		"700020006" + "060000280" + "000419005" + "000080079";
	public const string Solution =
		"534678912" + "672195348" + "198342567" + "859761423" + "426853791" +
		"713924856" + "961537284" + "287419635" + "345286179";

	public static byte[,] Parse(string text)
	{
		var digits = new byte[9, 9];
		// Character i goes to line i / 9 and column i % 9, so i = 10 goes to [1,1].
		for (int i = 0; i < 81; i++)
			digits[i / 9, i % 9] = (byte)(text[i] - '0');
		return digits;
	}

	public static string Text(byte[,] digits)
	{
		var chars = new char[81];
		for (int i = 0; i < 81; i++)
			chars[i] = (char)('0' + (digits[i / 9, i % 9] & 15));
		return new string(chars);
	}
}
