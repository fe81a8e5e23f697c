/*
 * Plays a named sound only if the global switch is on, the program is not closing and that sound's
 * bit in SoundParts is set. The file path comes from the merged Sounds list, and a shared
 * MediaPlayer plays it.
 */
using System;

namespace Sudoku
{
	internal static class SoundService
	{
		public static bool PlaySounds;
		private static SoundFiles sounds = new SoundFiles();
		private static MediaPlayer player = new MediaPlayer("SudokuPlayer");
		public static int SoundParts = 255;
		public static string[] SoundNames = new string[]
		{"Begin", "Digit", "Kept", "Message", "SolvedGame"};
		public static void PlaySound(string name)
		{
			if (!PlaySounds || Program.IsClosing)
			{
				return;
			}
			int index = Array.IndexOf(SoundNames, name);
			// Bit n enables SoundNames[n]; 255 covers all five. Example: Digit is index 1, bit 2.
			// An unknown name gives index -1, and 1 << -1 shifts by 31, which 255 masks out.
			if ((SoundParts & (1 << index)) == 0)
			{
				return;
			}
			// this bit is 1
			string path = sounds.GetFilePath(name);
			if (path != null)
			{
				// Begin is the only sound played with UseSoundPlayer false.
				player.UseSoundPlayer = (name != "Begin");
				player.PlaySound(path);
			}
		}
	}
}
