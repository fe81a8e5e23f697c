/*
 * Exposes the image files under "Backs" as static lists built once: a flat list and a per-folder
 * list. GetPath uses the flat list when the folder is empty, otherwise the per-folder list.
 */
using System.Collections;

namespace Sudoku
{
	internal static class BacksService
	{
		private static BacksFiles backs = new BacksFiles();
		private static BacksPlusFiles backsPlus = new BacksPlusFiles();
		public static ArrayList Names { get { return backs.fileNames; } }
		public static int FolderCount { get { return backsPlus.FolderCount; } }
		public static ArrayList FolderNames { get { return backsPlus.FolderNames; } }
		public static ArrayList FolderFileNames { get { return backsPlus.FolderFileNames; } }
		public static string GetPath(string folder, string name)
		{
			// Only an exact empty string selects the flat list. Any other folder text, including
			// one with no match, goes to the per-folder lookup, which returns null when nothing
			// matches.
			if (folder != "")
			{
				return backsPlus.GetFilePath(folder, name);
			}
			return backs.GetFilePath(name);
		}
	}
}
