using System;
using System.Reflection;
using Xunit;

// Issue 6 (S2, S3, S7, S8, S11): a new game, an own puzzle, solve and find, patterns, the finish.
public class NewGameTests
{
	/// <summary>
	/// A second puzzle of 30 givens (5+3+1+3+6+3+1+3+5 by line), so a level of 24-31 holds two
	/// grids with their own solutions.
	/// </summary>
	const string Transposed = "560847000309000600008000000010080040790602018050030090000000200006000807000316059";
	const string TransposedSolution = "561847923379521684428963175613789542794652318852134796935478261146295837287316459";
	// The puzzle with 2, 4 and 1 added to its first line: no digit twice, but its third cell cannot be filled
	const string WrongSet = "530274100" + "600195000098000060800060003400803001700020006060000280000419005000080079";

	const BindingFlags Static = BindingFlags.NonPublic | BindingFlags.Static;
	/// <summary>
	/// A misspelt name makes GetField return null, so these fail with a NullReferenceException
	/// rather than a missing-member error.
	/// </summary>
	static object Get(string field) => typeof(Game).GetField(field, Static).GetValue(null);
	static void Set(string field, object value) => typeof(Game).GetField(field, Static).SetValue(null, value);
	static void Call(string method, params object[] args) => typeof(Game).GetMethod(method, Static).Invoke(null, args);

	// The lists and the grid as Game.Initiate hands them on.
	static GamePlayer JoinLists()
	{
		// The lists are static and shared by all the tests, so each test empties them first or it
		// would see the games of the one before.
		Game.DigitList.list.Clear(); Game.GamesList.list.Clear(); Game.PlayedList.list.Clear();
		Game.CellsList.list.Clear(); Game.GroupList.list.Clear(); Game.CountList.list.Clear();
		// The finder and generator are given the very list objects Game fills, as Game.Initiate
		// does; otherwise they would read lists of an earlier test.
		Sudoku.GameFinder.listDigit = GameGenerator.listDigit = Game.DigitList;
		Sudoku.GameFinder.listGames = Game.GamesList;
		Sudoku.GameFinder.listCells = Game.CellsList;
		Sudoku.GameFinder.listPlayed = Game.PlayedList;
		Sudoku.GameFinder.ExceptList = null;
		foreach (string mixed in new[] { "listMixed", "listDynam" }) // the generator's mixed grids of earlier lists
			((System.Collections.ArrayList)typeof(GameGenerator).GetField(mixed, Static).GetValue(null)).Clear();
		Set("gameDigits", new GameDigits(true));
		Set("gameState", Teltaren.Sudoku.GameState.InPreset);
		var player = new GamePlayer("Ann", "");
		Game.GamePlayer = player;
		return player;
	}

	/// <summary>
	/// Builds a finished play of a set: every cell that is not a given keeps its solved digit in
	/// the low four bits and gets the written mark 0x10.
	/// </summary>
	static PlayedGame Finish(StartSet set, GamePlayer player)
	{
		var solver = new Sudoku.GameSolver();
		solver.ResolveGame(set.Digits, false);
		var digits = solver.Digits;
		for (int i = 0; i < 81; i++)
			if (set.Digits[i / 9, i % 9] == 0)
				digits[i / 9, i % 9] = (byte)(digits[i / 9, i % 9] & 15 | 0x10); // written by the player
		var played = new PlayedGame { Player = player.Guid, DateLast = DateTime.Now };
		played.SetDigits(digits, new byte[9, 18]);
		return played;
	}

	/// <summary>
	/// Copies into the grid's own array, row by row, so whatever holds that array sees the new
	/// digits.
	/// </summary>
	static void Put(string text) => Array.Copy(Grids.Parse(text), Game.GameDigits.digits, 81);

	[Fact]
	public void NewGameTakesAGameOfTheLevelAndThenTheNextOne()
	{
		var player = JoinLists();
		Game.DigitList.Add(new DigitSet(Grids.Parse(Grids.Solution)));
		Game.DigitList.Add(new DigitSet(Grids.Parse(TransposedSolution)));
		Game.CellsList.Add(new CellsPattern(Grids.Parse(Grids.Puzzle)));
		Game.CellsList.Add(new CellsPattern(Grids.Parse(Transposed)));
		BaseGameForm.ForLevel = Teltaren.Sudoku.GameLevel.Advanced; // 24-31 givens
		using (var form = new NewGameForm { UseCounts = true, OnlySolved = true, GenerateNewGame = true })
		{
			form.InitControls();
			form.FillData();
			Assert.True(form.GetNextGame()); // Alt+New: no dialog
			var first = (StartSet)form.SelectedGame;
			Assert.Equal(Teltaren.Sudoku.GameLevel.Advanced, first.Level);
			Assert.True(new Sudoku.GameSolver().ResolveGame(first.Digits, false)); // Solved only
			Assert.Contains(first, Game.GamesList.list.ToArray());

			// The first game now counts as played; the finder sees it only after BuildPlayedList,
			// so the next game has to be another one.
			Game.PlayedList.Add(Finish(first, player));
			Sudoku.GameFinder.BuildPlayedList();
			Assert.True(form.GetNextGame());
			var digits = new byte[9, 9];
			form.SelectedGame.GetDigits(digits); // what Select puts in the grid
			Assert.NotEqual(Grids.Text(first.Digits), Grids.Text(digits));
			Assert.Equal(Teltaren.Sudoku.GameLevel.Advanced, form.SelectedGame.Level);
		}
	}

	[Fact]
	public void StartRefusesAWrongSetEachTimeAndTakesItCorrected()
	{
		JoinLists();
		Set("statLine", new InfoLabel());
		Put(WrongSet);
		// Started twice, so the refusal holds on a repeated start and not only on the first.
		for (int start = 0; start < 2; start++)
		{
			Call("SolveDigitsAndWait");
			Assert.True((bool)Get("wrongSet"));
			// Application_Idle then says "Wrong set - some cells cannot be filled" and clears the solving
			Assert.True((bool)Get("showSolved") && !(bool)Get("solveForSave"));
		}
		// The shown solving has to be cleared before the corrected grid is solved again.
		Call("ClearShowSolving");
		Put(Grids.Puzzle);
		Call("SolveDigitsAndWait");
		Assert.False((bool)Get("wrongSet"));
		Assert.True((bool)Get("isSolved"));
	}

	[Fact]
	public void FindTakesAPlayedGameFromTypedDigits()
	{
		var player = JoinLists();
		var set = new StartSet(Grids.Parse(Grids.Puzzle));
		Game.GamesList.Add(set);
		Game.PlayedList.Add(Finish(set, player));
		var typed = new byte[9, 9];
		typed[0, 0] = 5; typed[0, 1] = 3; typed[1, 0] = 6; // Ctrl+Shift+F finds it by these
		Assert.NotNull(Game.PlayedList.Matchs(new StartSet(typed)));
		Assert.Same(set, Game.GamesList.Matchs(new StartSet(typed)));
		// A typed digit outside the givens rules the play out, although the play holds it as a
		// written digit.
		typed[0, 2] = 4; // a digit the player wrote, not a given
		Assert.Null(Game.PlayedList.Matchs(new StartSet(typed)));
	}

	[Fact]
	public void PatternModeReflectsAndSavesThePattern()
	{
		JoinLists();
		Put("530000000600000000098000000" + new string('0', 54));
		// Central symmetry sends (r, c) to (8-r, 8-c): the 5 at (0,0) goes to (8,8) and the 8 at
		// (2,2) to (6,6).
		Call("ReflectDigits", 6); // ReflectIt: central symmetry
		var digits = Game.GameDigits.digits;
		Assert.Equal(8, digits[6, 6]);
		Assert.Equal(5, digits[8, 8]);
		Assert.True(Game.GameDigits.CanUndo);
		Call("SavePatterns", digits, true, false, false, false); // Pattern, Ctrl+Shift+S
		Assert.Equal(1, Game.CellsList.Count);
		Assert.Equal(1, Game.GroupList.Count);
		// Five givens and their five reflections make the pattern's 10 cells.
		Assert.Equal(10, ((CellsPattern)Game.CellsList.Get(0)).Count);
		Call("SavePatterns", digits, true, false, false, false); // "Is already saved"
		Assert.Equal(1, Game.CellsList.Count);
	}

	[Fact]
	public void FinishChecksTheFullGridAndCountsTheWinOncePerDay()
	{
		var player = JoinLists();
		var solver = (Sudoku.GameSolver)Get("gameSolver");
		var full = Grids.Parse(Grids.Solution);
		full[0, 7] = 2; full[0, 8] = 1; // two digits swapped: "Wrong game - some cells have not valid items"
		Assert.False(solver.IsDigitsValid(full));
		Assert.True(solver.IsDigitsValid(Grids.Parse(Grids.Solution))); // corrected: "Game is finished"

		var set = new StartSet(Grids.Parse(Grids.Puzzle));
		Game.GamesList.Add(set);
		Assert.Equal(DateTime.MinValue, Sudoku.GameFinder.LastPlayed(set, player, true)); // the first win counts
		set.Winned = 1;
		Game.PlayedList.Add(Finish(set, player));
		Sudoku.GameFinder.BuildPlayedList();
		Assert.True(Sudoku.GameFinder.IsPlayed(set, false));
		// Now the last win is within the day, so a win today is not counted again.
		Assert.True(DateTime.Now - Sudoku.GameFinder.LastPlayed(set, player, true) < TimeSpan.FromDays(1)); // a second one today does not
	}

	[Fact]
	public void AGridKeptAtTheFinishGivesGamesWithAllTheirGivens()
	{
		var player = JoinLists();
		var played = Finish(new StartSet(Grids.Parse(Grids.Puzzle)), player);
		Game.SaveDigits(played.Digits); // the finished grid, its written digits marked
		var kept = ((DigitSet)Game.DigitList.Get(0)).Digits;
		Assert.Equal(Grids.Parse(Grids.Solution), kept);
		var digits = new byte[9, 9];
		// Kept equals the plain solution, so the written marks were dropped; the game takes the
		// digits at Transposed's 30 cells, none of them written.
		new CellsPattern(Grids.Parse(Transposed)).MaskDigits(kept, digits); // as the generator builds a game
		var game = new StartSet(digits);
		Assert.Equal(30, game.StartBy);
		Assert.Equal(0, game.Written);
	}

	[Fact]
	public void EachLevelTakesItsOwnCountsOfGivens()
	{
		var any = Teltaren.Sudoku.GameLevel.Count;
		Assert.Equal(17, GameBase.GetLevelCount(any, 0));
		Assert.Equal(54, GameBase.GetLevelCount(any, 1));
		Assert.Equal(24, GameBase.GetLevelCount(Teltaren.Sudoku.GameLevel.Advanced, 0)); // the puzzle's 30 givens
		Assert.Equal(31, GameBase.GetLevelCount(Teltaren.Sudoku.GameLevel.Advanced, 1));
		// Levels 4 down to 0 must cover 17-54 with no gap or overlap: each range starts one past
		// the end of the one before, and the last ends at 54.
		int next = 17;
		for (int i = 4; i >= 0; i--)
		{
			var level = (Teltaren.Sudoku.GameLevel)i;
			int from = GameBase.GetLevelCount(level, 0), to = GameBase.GetLevelCount(level, 1);
			Assert.Equal(next, from);
			Assert.Equal(level, GameBase.CountLevel(from));
			Assert.Equal(level, GameBase.CountLevel(to));
			next = to + 1;
		}
		Assert.Equal(55, next);
	}

	[Fact]
	public void NothingIsGeneratedWithoutSolvedGridsOrOutsideTheCounts()
	{
		JoinLists();
		Game.CellsList.Add(new CellsPattern(Grids.Parse(Grids.Puzzle)));
		var generator = new GameGenerator();
		// No solved grid has been kept yet, so there is nothing to mask.
		Assert.Null(generator.GenerateGame(17, 54, false));
		Game.DigitList.Add(new DigitSet(Grids.Parse(Grids.Solution)));
		// The only pattern has 30 givens, outside 32-40.
		Assert.Null(generator.GenerateGame(32, 40, true)); // no pattern of 32-40 givens
		Assert.NotNull(generator.GenerateGame(24, 31, true));
	}

	[Fact]
	public void AStartSetEqualsOnlyTheSameGivens()
	{
		var set = new StartSet(Grids.Parse(Grids.Puzzle));
		var fewer = Grids.Parse(Grids.Puzzle);
		fewer[0, 0] = 0;
		Assert.False(set.Equals(new StartSet(fewer))); // the lists keep both
		Assert.True(set.Equals(new StartSet(Grids.Parse(Grids.Puzzle))));
		var player = new GamePlayer("Bob", "");
		var played = Finish(set, player);
		Assert.True(played.Matchs(set)); // a play belongs to its set by the givens
		Assert.False(played.Matchs(new StartSet(Grids.Parse(Transposed))));
	}
}
