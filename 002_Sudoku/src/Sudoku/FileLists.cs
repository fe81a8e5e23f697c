/*
 * Builds lookup tables of files under a named subfolder that match a search pattern.
 * FolderFileList scans each subdirectory and keeps three parallel lists: folder names, sorted file
 * names and file paths. FileList merges the two file sets that Paths returns for one subfolder
 * into a single list of names with matching paths. Both turn a name into a path by position and
 * return null when it is not found. The derived classes only fix the subfolder and the pattern.
 */
using System.Collections;
using System.IO;

namespace Sudoku
{
	internal abstract class FolderFileList
	{
		protected ArrayList folderNames = new ArrayList();
		protected ArrayList folderFileNames = new ArrayList();
		protected ArrayList folderFilePaths = new ArrayList();
		protected FolderFileList(string subFolder, string searchPattern)
		{
			string[] folderPaths = Directory.GetDirectories(
				Paths.GetFolderFor(subFolder, true));
			// Sorting the directory paths orders the folder names in the same way.
			System.Array.Sort(folderPaths);
			foreach (string folderPath in folderPaths)
			{
				string folderName = Path.GetFileName(folderPath);
				string[] filePaths = Paths.GetFilePaths(
					Path.Combine(subFolder, folderName),
					searchPattern, true);
				// Folders with no matching files are skipped, so every index in the three lists
				// refers to a folder that has at least one file.
				if (filePaths.Length > 0)
				{
					this.folderNames.Add(folderName);
					string[] fileNames = Paths.GetFileNames(filePaths);
					// Sorting fileNames with filePaths passed as the items keeps the two arrays
					// aligned, so a name and its path share an index.
					System.Array.Sort(fileNames, filePaths);
					folderFileNames.Add(fileNames);
					folderFilePaths.Add(filePaths);
				}
			}
		}
		public ArrayList FolderNames { get { return folderNames; } }
		public int FolderCount { get { return folderNames.Count; } }
		public ArrayList FolderFilePaths { get { return folderFilePaths; } }
		public ArrayList FolderFileNames { get { return folderFileNames; } }
		public string GetFilePath(string folderName, string fileName)
		{
			// ArrayList.IndexOf matches exactly, so the folder and file names must match in case.
			int folderIndex = folderNames.IndexOf(folderName);
			if (folderIndex < 0)
			{
				return null;
			}
			string[] fileNames = (string[])folderFileNames[folderIndex];
			int fileIndex = System.Array.IndexOf(fileNames, fileName);
			if (fileIndex < 0)
			{
				return null;
			}
			string[] filePaths = (string[])folderFilePaths[folderIndex];
			return filePaths[fileIndex];
		}
	}
	/// <summary>
	/// Holds one merged name list and a path list aligned with it by index.
	/// </summary>
	internal abstract class FileList
	{
		internal ArrayList fileNames = new ArrayList();
		internal ArrayList filePaths = new ArrayList();
		protected FileList(string subFolder, string searchPattern)
		{
			string[] userFiles =
				Paths.GetFilePaths(subFolder, searchPattern, true);
			string[] programFiles =
				Paths.GetFilePaths(subFolder, searchPattern, false);
			string[] userNames = Paths.GetFileNames(userFiles);
			string[] progNames = Paths.GetFileNames(programFiles);
			int index;
			// Every programFiles name is kept. If userFiles has a case-insensitive match, that
			// user path is used instead. Example: program {a, b} and user {B, c} give a→program,
			// b→user "B".
			for (index = 0; index < progNames.Length; index++)
			{
				string file = progNames[index];
				int userIndex = ArrayService.FindIgnoreCase(userNames, file);
				fileNames.Add(file);
				filePaths.Add(userIndex < 0 ? programFiles[index] : userFiles[userIndex]);
			}
			// Adds user names that have no program counterpart. In the example above only c is
			// added, so the list holds no duplicate names.
			for (index = 0; index < userNames.Length; index++)
			{
				string file = userNames[index];
				if (ArrayService.FindIgnoreCase(progNames, file) < 0)
				{
					fileNames.Add(file);
					filePaths.Add(userFiles[index]);
				}
			}
			// Both lists go to the sort together, so a name can still find its path by index after
			// sorting.
			ArrayService.Sort(fileNames, filePaths);
		}
		public string GetFilePath(string name)
		{
			int index = fileNames.IndexOf(name);
			if (index < 0)
			{
				return null;
			}
			return (string)filePaths[index];
		}
	}
	internal class LangFiles : FileList
	{
		public LangFiles() : base("Languages", "*.lng")
		{
		}
	}
	internal class BacksFiles : FileList
	{
		public BacksFiles() : base("Backs", Common.GetImageSearchPattern())
		{
		}
	}
	internal class BacksPlusFiles : FolderFileList
	{
		public BacksPlusFiles() : base("Backs", Common.GetImageSearchPattern())
		{
		}
	}
	internal class SoundFiles : FileList
	{
		public SoundFiles() : base("Sounds", Common.GetSoundSearchPattern())
		{
		}
	}
}
