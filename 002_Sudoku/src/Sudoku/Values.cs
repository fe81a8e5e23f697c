namespace Sudoku
{
	/// <summary>
	/// MaxDigits is a writable static; every reader sees the value set last.
	/// </summary>
	internal static class Values
	{
		// Cells of the outside digit strips; the layouts set 5 or 6.
		public static int MaxDigits = 5;
	}
}
