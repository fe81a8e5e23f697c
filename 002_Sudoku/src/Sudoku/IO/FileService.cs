using System.Collections;
using System.IO;
using System.Text;

namespace Sudoku.IO
{
	internal static class FileService
	{
		// The lines of a text file (UTF-8 unless a byte-order mark says else); none when it is missing.
		public static ArrayList ReadLines(string path)
		{
			// Callers always get a list, never null.
			ArrayList lines = new ArrayList();
			if (File.Exists(path))
				lines.AddRange(File.ReadAllLines(path, Encoding.UTF8));
			return lines;
		}
	}
}
