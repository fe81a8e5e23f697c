/*
 * Stand-in for the Windows winmm.dll under Mono on Linux: only the entry points that
 * 002_Sudoku calls, mciSendString (MediaPlayerBase.cs) and sndPlaySound (SoundPlayer.cs).
 * Built as libwinmm.so beside the exe. There is no sound device: every command is
 * taken as done, so the players go on, and nothing is heard.
 */

/* 0 is success; a string answer, when asked for, is empty. */
int mciSendString(const char *command, char *returnValue, int returnLength, void *winHandle)
{
	if (returnValue && returnLength > 0)
		returnValue[0] = 0;
	return 0;
}

/* Nonzero: the sound is played (or, for no sound, the playing is stopped). */
int sndPlaySound(const char *sound, unsigned int flags)
{
	return 1;
}
