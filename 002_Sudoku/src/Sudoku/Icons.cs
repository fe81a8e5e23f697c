/*
 * Loads an icon embedded with SudokuApp's resources, mapping Preview and NewGame onto other
 * resource names.
 */
using System.Drawing;

namespace Sudoku
{
	internal static class Icons
	{
		public static Icon GetIcon(string name)
		{
			if (name == "Preview")
			{
				name = "Project";
			}
			if (name == "NewGame")
			{
				name = "GetGame";
			}
			return new Icon(typeof(SudokuApp), name);
		}
	}
}
