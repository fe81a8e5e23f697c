using Xunit;

public class GeneratorTests
{
	[Fact]
	public void TheGeneratorMakesASolvableGameOfTheLevel()
	{
		Sudoku.GameFinder.listDigit = GameGenerator.listDigit = new DigitList { new DigitSet(Grids.Parse(Grids.Solution)) };
		Sudoku.GameFinder.listCells = new CellsList { new CellsPattern(Grids.Parse(Grids.Puzzle)) };
		Sudoku.GameFinder.listGames = new GamesList();
		Sudoku.GameFinder.listPlayed = new PlayedList();
		GameGenerator.autoAddSolved = false;
		int min = GameBase.GetLevelCount(GameLevel.Advanced, 0), max = GameBase.GetLevelCount(GameLevel.Advanced, 1);

		StartSet game = new GameGenerator().GenerateGame(min, max, true);
		Assert.NotNull(game);
		Assert.Equal(GameLevel.Advanced, game.Level);
		Assert.InRange(game.StartBy, min, max);
		var solver = new Sudoku.GameSolver();
		Assert.True(solver.ResolveGame(game.Digits, false));
		Assert.True(solver.IsValid);

		Assert.Null(new GameGenerator().GenerateGame(GameBase.GetLevelCount(GameLevel.Simple, 0), GameBase.GetLevelCount(GameLevel.Simple, 1), true));
	}
}
