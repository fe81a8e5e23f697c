/*
 * Stand-in for the product's own trial library Sudoku.dll under Mono on Linux:
 * RegisterSupport, ContinueRunning and CheckUsageCount (002_Sudoku Program.cs).
 * Built as libSudoku.so beside the exe. The trial is not registered here, so every
 * check refuses, always.
 */

int RegisterSupport(int addUsage)
{
	return 0;
}

int ContinueRunning(void)
{
	return 0;
}

int CheckUsageCount(void)
{
	return 0;
}
