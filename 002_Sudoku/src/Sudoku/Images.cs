/*
 * Loads an embedded bitmap. Common.GetAssociated may first map the name through imageNames, and
 * the name itself is used when that yields null.
 */
using System.Drawing;

namespace Sudoku
{
	internal static class Images
	{
		private static string[] imageNames = new string[] 
		{"Close_1", "Gray", "Minim_1", "Gray", "Close_2", "Close", "Minim_2", "Minim"};
		public static Bitmap GetBitmap(string name)
		{
			string fileName = Common.GetAssociated(imageNames, name);
			return new Bitmap(typeof(SudokuApp), fileName != null ? fileName : name);
		}
	}
}
