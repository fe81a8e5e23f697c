/*
 * Drives Sudoku.GameSolver over grids built by Grids. It must solve a puzzle to a known solution,
 * reject a grid with a repeated digit, and count how many sets in a stored DigitList match a
 * puzzle it cannot finish.
 */
using Xunit;

public class SolverTests
{
	[Fact]
	public void SolvesAKnownPuzzle()
	{
		var solver = new Sudoku.GameSolver();
		Assert.True(solver.ResolveGame(Grids.Parse(Grids.Puzzle), false));
		Assert.True(solver.IsSolved);
		Assert.True(solver.IsValid);
		Assert.Equal(Grids.Solution, Grids.Text(solver.Digits));
	}

	[Fact]
	public void RefusesAWrongSet()
	{
		var digits = Grids.Parse(Grids.Puzzle);
		digits[0, 2] = 5; // a second 5 in the first line
		var solver = new Sudoku.GameSolver();
		Assert.False(solver.ResolveGame(digits, false));
		Assert.True(solver.IsWrong);
		Assert.False(solver.IsSolved);
	}

	[Fact]
	public void CountsTheStoredDecisionsOfASetItCannotSolve()
	{
		// Two full grids that differ only by swapping the digits 1 and 2
		byte[,] first = Grids.Parse(Grids.Solution), second = Grids.Parse(Grids.Solution.Replace('1', 'x').Replace('2', '1').Replace('x', '2'));
		var list = new DigitList();
		list.Add(new DigitSet(first));
		list.Add(new DigitSet(second));
		list.Add(new DigitSet(Grids.Parse(Grids.Solution.Replace('3', 'x').Replace('4', '3').Replace('x', '4')))); // differs from the set
		// GameFinder.listDigit is static, so this list stays set for any later code in the same
		// run.
		Sudoku.GameFinder.listDigit = list;

		// With every 1 and 2 blanked, the first two stored grids fit this puzzle but the third
		// does not, which gives a count of two.
		var digits = Grids.Parse(Grids.Puzzle.Replace('1', '0').Replace('2', '0'));
		var solver = new Sudoku.GameSolver();
		// With the second argument true, ResolveGame still returns true even though the grid stays
		// unsolved.
		Assert.True(solver.ResolveGame(digits, true));
		Assert.False(solver.IsSolved);
		Assert.True(solver.InExists);
		Assert.Equal(2, solver.ExistCount);
	}
}
