using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Teltaren.Sudoku;
using Sudoku;
using Xunit;

// Playing a game (issue 6: S4 digits and check sets, S5 proposals, S6 undo and redo, S9 timer, S10 saved lists):
// the parts that Game.Initiate makes and joins, driven through Game's own key and click handlers.
public class PlayTests
{
	static readonly Type game = typeof(Game);

	// Game.Initiate hands every click of a button or check set to Game.Control_Click.
	static PlayTests()
	{
		// A static constructor runs once, so the handler is added once and a click is never
		// handled twice.
		ControlSet.Click += (NamedEvent)Delegate.CreateDelegate(typeof(NamedEvent),
			game.GetMethod("Control_Click", BindingFlags.Static | BindingFlags.NonPublic));
	}

	/// <summary>
	/// Picks the overload by the number of arguments and the type of the first; a null first
	/// argument matches any type.
	/// </summary>
	static object Call(string name, params object[] args)
	{
		foreach (MethodInfo method in game.GetMethods(BindingFlags.Static | BindingFlags.NonPublic))
			if (method.Name == name && method.GetParameters().Length == args.Length &&
				(args.Length == 0 || args[0] == null || method.GetParameters()[0].ParameterType.IsInstanceOfType(args[0])))
				return method.Invoke(null, args);
		throw new MissingMethodException(name);
	}

	static void Set(string field, object value)
	{
		game.GetField(field, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, value);
	}

	static bool Key(Keys keys)
	{
		return Game.ProcessDialogKey(keys);
	}

	// A click on a button of the form (PerformClick asks for a shown window).
	static void Click(Control control)
	{
		typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { EventArgs.Empty });
	}

	// The grid, its digit panels, check sets and timer as Game.Initiate makes them and hands to Game,
	// with the puzzle's givens and a game in play.
	static GameDigits Play(string puzzle = Grids.Puzzle)
	{
		// The main form is only asked for its active control: made without its constructor, which would
		// make it Program.MainForm, the form whose colours every other test's controls fall back to.
		var form = (MainForm)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(MainForm));
		// No constructor ran on this form, so its finalizer must not run on fields that were never
		// set.
		GC.SuppressFinalize(form);
		var timerButtons = new TimerButtons();
		var gameDigits = new GameDigits(true);
		var all = new AllDigits();
		var one = new OneDigits();
		var upCheckSet = new UpCheckSet();
		var dnCheckSet = new DnCheckSet();
		new ColumnDigits(); new LineDigits(); new CellDigits();
		Set("gamesButtons", new GamesButtons());
		Set("infoLine", new InfoLabel());
		Set("statLine", new InfoLabel());
		Set("mainForm", form);
		Set("gameDigits", gameDigits);
		Set("allDigits", all);
		Set("oneDigits", one);
		Set("timerButtons", timerButtons);
		Set("timerControl", timerButtons.timer);
		Set("upCheckSet", upCheckSet);
		Set("dnCheckSet", dnCheckSet);
		Set("gameState", GameState.InGame);
		Config conf = Config.GetConfig();
		// The tests below start from these switches: bad digits refused, the arrows stopping on
		// existing digits, moving on to the next cell, and counts shown.
		conf.PreventBad = conf.ToExisting = conf.MoveToNext = conf.ShowCount = true;
		// The givens go in before StartGame, which starts the game from them.
		Array.Copy(Grids.Parse(puzzle), gameDigits.digits, 81);
		DigitsHolder.ShowOnly = false;
		gameDigits.InPreset = false;
		gameDigits.StartGame();
		timerButtons.CanStart = true;
		timerButtons.Start();
		// The tests expect this cell, empty in the puzzle, to be the current one.
		gameDigits.SelectCell(0, 2);
		return gameDigits;
	}

	static string Text(GameDigits digits) => Grids.Text(digits.digits);

	// The proposed digits of a cell in one of the two groups, as "124".
	static string Proposed(GameDigits grid, int line, int column, bool second = false)
	{
		string digits = "";
		for (int digit = 0; digit < 9; digit++)
			for (int k = 0; k < 18; k++)
			{
				int data = grid.proposed[digit, k] - 1;
				if (data >= 0 && (data & 0x7F) == line * 9 + column && (data >= 0x80) == second)
					digits += digit + 1;
			}
		return digits;
	}

	static GameState State => (GameState)game.GetField("gameState",
		BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);

	// S4: keys 1-9 write a digit into the current cell, Del takes it away, Space writes the current digit,
	// the arrows move to the next cell; a given cannot be changed.
	[Fact]
	public void DigitsAreEnteredWithKeys()
	{
		GameDigits grid = Play();
		Assert.True(grid.ProcessKey(Keys.D4));
		Assert.Equal(4, grid.GetDigit(0, 2));
		Assert.Equal(1, grid.GetDigitState(0, 2));
		Assert.Equal(1, grid.GetWrittenCount());
		grid.ProcessKey(Keys.Delete);
		Assert.Equal(0, grid.GetDigit(0, 2));
		DigitsHolder.SetCurrent(4);
		grid.ProcessKey(Keys.Space);
		Assert.Equal(4, grid.GetDigit(0, 2));
		grid.ProcessKey(Keys.Right);
		grid.ProcessKey(Keys.D6);
		Assert.Equal(6, grid.GetDigit(0, 3));
		grid.ProcessKey(Keys.Right);
		grid.ProcessKey(Keys.Delete);
		// Delete on the given of (0,4) leaves its 7.
		Assert.Equal(7, grid.GetDigit(0, 4));
		Assert.Equal(Grids.Puzzle.Substring(9), Text(grid).Substring(9));
	}

	// S4: the Ctrl+letter switches of the check sets change what the grid takes and shows.
	[Fact]
	public void CheckSetsSwitchTheGridsRules()
	{
		GameDigits grid = Play();
		grid.ProcessKey(Keys.D5);
		// Refused while bad digits are prevented.
		Assert.Equal(0, grid.GetDigit(0, 2));
		Assert.True(Key(Keys.Control | Keys.W));
		Assert.False(grid.PreventBad);
		Assert.False(((LabelCheck)((DnCheckSet)game.GetField("dnCheckSet", BindingFlags.Static |
			BindingFlags.NonPublic).GetValue(null)).Controls["Prevent"]).Checked);
		grid.ProcessKey(Keys.D5);
		Assert.Equal(5, grid.GetDigit(0, 2));
		Assert.True(Key(Keys.Control | Keys.W));
		Assert.True(grid.PreventBad);

		grid.SelectCell(1, 2);
		grid.ProcessKey(Keys.Down);
		Assert.Equal(8, grid.GetDigit(2, 2));
		Assert.True(Key(Keys.Control | Keys.E));
		Assert.False(grid.ToExisting);
		// With ToExisting off, Down passes the given at (2,2) and stops on (3,2), where the 9 is
		// then written.
		grid.SelectCell(1, 2);
		grid.ProcessKey(Keys.Down);
		Assert.Equal(0, grid.GetDigit(3, 2));
		grid.ProcessKey(Keys.D9);
		Assert.Equal(9, grid.GetDigit(3, 2));

		Assert.True(Key(Keys.Control | Keys.M));
		Assert.False(grid.MoveToNext);
		Assert.True(Key(Keys.Control | Keys.C));
		Assert.False(Config.GetConfig().ShowCount);
	}

	// S5: Shift+digit proposes a digit, Ctrl+digit takes it back, NProposed keeps a second group,
	// LProposed makes the digit keys propose, and Accept writes the proposals of the group.
	[Fact]
	public void ProposedDigitsAreKeptAndAccepted()
	{
		GameDigits grid = Play();
		grid.ProcessKey(Keys.Shift | Keys.D1);
		grid.ProcessKey(Keys.Shift | Keys.D2);
		grid.ProcessKey(Keys.Shift | Keys.D4);
		grid.ProcessKey(Keys.Shift | Keys.D6);
		Assert.Equal("124", Proposed(grid, 0, 2));
		grid.ProcessKey(Keys.Control | Keys.D1);
		grid.ProcessKey(Keys.Control | Keys.D2);
		Assert.Equal("4", Proposed(grid, 0, 2));
		Assert.True(Key(Keys.Control | Keys.A));
		grid.ProcessKey(Keys.Shift | Keys.D2);
		Assert.Equal("2", Proposed(grid, 0, 2, true));
		Assert.True(Key(Keys.Control | Keys.A));
		grid.ProcessKey(Keys.Right);
		grid.ProcessKey(Keys.Shift | Keys.D6);
		// Ctrl+A switched back to the first group, so the 6 is accepted along with the 4.
		Call("Control_Click", "Accept");
		Assert.Equal(4, grid.GetDigit(0, 2));
		Assert.Equal(6, grid.GetDigit(0, 3));
		Assert.Equal(2, grid.GetWrittenCount());
		Assert.True(Key(Keys.Control | Keys.P));
		grid.SelectCell(0, 5);
		// With the digit keys proposing, 8 becomes a proposal and the cell stays empty.
		grid.ProcessKey(Keys.D8);
		Assert.Equal(0, grid.GetDigit(0, 5));
		Assert.Equal("8", Proposed(grid, 0, 5));
		Assert.True(Key(Keys.Control | Keys.P));
	}

	// S6: Alt+Left/Right and Ctrl+Z/Y take back and redo a move, Alt+Up/Down all of them, and so do the buttons.
	[Fact]
	public void MovesAreUndoneAndRedone()
	{
		GameDigits grid = Play();
		grid.ProcessKey(Keys.D4);
		grid.ProcessKey(Keys.Right);
		grid.ProcessKey(Keys.D6);
		grid.SelectCell(0, 5);
		grid.ProcessKey(Keys.D8);
		string played = Text(grid);
		Assert.True(Key(Keys.Alt | Keys.Left));
		Assert.Equal(0, grid.GetDigit(0, 5));
		Assert.True(Key(Keys.Alt | Keys.Right));
		Assert.Equal(8, grid.GetDigit(0, 5));
		Assert.True(Key(Keys.Control | Keys.Z));
		Assert.True(Key(Keys.Control | Keys.Z));
		Assert.Equal(0, grid.GetDigit(0, 3));
		Assert.True(Key(Keys.Control | Keys.Y));
		Assert.Equal(6, grid.GetDigit(0, 3));
		Assert.True(Key(Keys.Alt | Keys.Up));
		Assert.Equal(Grids.Puzzle, Text(grid));
		// At the start of the moves there is nothing to take back, so the key is not handled.
		Assert.False(Key(Keys.Alt | Keys.Left));
		Assert.True(Key(Keys.Alt | Keys.Down));
		Assert.Equal(played, Text(grid));
		Call("Control_Click", "Undo");
		Assert.Equal(0, grid.GetDigit(0, 5));
		Call("Control_Click", "Redo");
		Assert.Equal(played, Text(grid));
	}

	// Under S6 and S3: a move taken back repaints its cell when its digit is the current one,
	// and Empty takes the proposals away before it repaints the grid; under S4 another current digit
	// repaints the cells of the former one as not selected, also in the current cell's line.
	[Fact]
	public void AnUndoneCellAndEmptiedProposalsAreRepainted()
	{
		GameDigits grid = Play();
		const int cell = 20;
		grid.SetCellSize(cell);
		var form = new BrushedForm(); // a form of the game, whose colours it paints with
		grid.Parent = form;
		form.Show();
		var repainted = new System.Collections.Generic.List<System.Drawing.Rectangle>();
		bool proposalsRepainted = false;
		// Records whether proposals were still there at each repaint; Empty has to clear them
		// first.
		grid.Invalidated += (sender, ea) => { repainted.Add(ea.InvalidRect); proposalsRepainted |= grid.HasProposed; };
		grid.ProcessKey(Keys.D4);
		DigitsHolder.SetCurrent(4);
		repainted.Clear();
		Assert.True(Key(Keys.Control | Keys.Z));
		// The centre of cell (0,2) at a size of 20 is (50, 10).
		Assert.Contains(repainted, rect => rect.Contains(2 * cell + cell / 2, cell / 2));

		DigitsHolder.SetCurrent(5);
		repainted.Clear();
		bool fiveSelected = true;
		// The centre of cell (7,8) is (170, 150); the flag keeps what the last paint of that cell
		// saw.
		grid.Paint += (sender, ea) => { if (ea.ClipRectangle.Contains(8 * cell + cell / 2, 7 * cell + cell / 2)) fiveSelected = grid.InSelected(7, 8); };
		DigitsHolder.SetCurrent(7);
		Assert.Contains(repainted, rect => rect.Contains(cell / 2, cell / 2)); // the 5 in the first line
		Assert.False(fiveSelected); // the 5 of the last column is painted as not selected

		grid.ProcessKey(Keys.Shift | Keys.D4);
		Assert.True(grid.HasProposed);
		proposalsRepainted = false;
		Call("Empty");
		Assert.False(grid.HasProposed);
		Assert.False(proposalsRepainted);
		form.Dispose();
	}

	// S9: the timer button pauses the game, hides the grid and stops the time, and resumes it;
	// Ctrl+T hides the seconds and Ctrl+Shift+T switches the timer's mode.
	[Fact]
	public void TheTimerPausesAndResumesTheGame()
	{
		GameDigits grid = Play();
		var timer = (TimerButtons)game.GetField("timerButtons", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
		Click(timer.Button);
		Assert.Equal(GameState.Paused, State);
		Assert.Equal("Resume", timer.Button.Name);
		TimeSpan paused = timer.Time;
		Assert.False(grid.ProcessKey(Keys.D4));
		Assert.Equal(0, grid.GetDigit(0, 2));
		// Longer than a second, so a running timer would have ticked; DoEvents lets a pending tick
		// run.
		System.Threading.Thread.Sleep(1100);
		Application.DoEvents();
		Assert.Equal(paused, timer.Time);
		Click(timer.Button);
		Assert.Equal(GameState.InGame, State);
		Assert.Equal("Pause", timer.Button.Name);
		Assert.True(grid.ProcessKey(Keys.D4));
		Assert.Equal(4, grid.GetDigit(0, 2));
		bool seconds = timer.ShowSeconds;
		Assert.True(Key(Keys.Control | Keys.T));
		Assert.NotEqual(seconds, timer.ShowSeconds);
		TimerMode mode = timer.TimerMode;
		Assert.True(Key(Keys.Control | Keys.Shift | Keys.T));
		Assert.NotEqual(mode, timer.TimerMode);
	}

	// S10: a game in play is saved as a play of its player (Save, Ctrl+S); the list is written
	// (the former file kept as *.bak) and read again with the digits, proposals and moves.
	[Fact]
	public void ASavedPlayIsWrittenAndReadAgain()
	{
		GameDigits grid = Play();
		var startSet = new StartSet(Grids.Parse(Grids.Puzzle));
		Game.GamesList.AddNew(startSet);
		Set("startSet", startSet);
		GameFinder.listGames = Game.GamesList;
		GameFinder.listPlayed = Game.PlayedList;
		Game.GamePlayer = new GamePlayer("Ann", null);
		grid.ProcessKey(Keys.D4);
		grid.ProcessKey(Keys.Right);
		grid.ProcessKey(Keys.Shift | Keys.D6);
		Assert.True(Key(Keys.Control | Keys.S));
		var saved = (PlayedGame)Game.PlayedList.Matchs(new PlayedGame { Guid = startSet.Guid, Player = Game.GamePlayer.Guid });
		Assert.NotNull(saved);

		string file = Path.Combine(Path.GetTempPath(), "h6b-Played.sud");
		string bak = Path.ChangeExtension(file, "bak");
		// Removed first, so the backup read below can only come from this save.
		File.Delete(bak);
		File.WriteAllText(file, "former");
		Type pair = game.GetNestedType("Pair", BindingFlags.NonPublic);
		Call("SaveList", Activator.CreateInstance(pair, file, Game.PlayedList));
		Assert.Equal("former", File.ReadAllText(bak));
		var read = new PlayedList();
		Call("LoadList", Activator.CreateInstance(pair, file, read));
		var back = (PlayedGame)read.Matchs(saved);
		Assert.NotNull(back);
		var digits = new byte[9, 9];
		var proposed = new byte[9, 18];
		back.GetDigits(digits, proposed);
		Assert.Equal(Text(grid), Grids.Text(digits));
		Assert.Equal(grid.proposed, proposed);
		Assert.Equal(grid.undo.ToArray(), back.GetUndo().ToArray());
		File.Delete(file);
		File.Delete(bak);
	}

	// The rules under the digit keys: a tenth of a digit is refused even when bad digits are let in,
	// and the last digit fills the grid.
	[Fact]
	public void NoTenthOfADigitAndTheLastDigitFillsTheGrid()
	{
		// The solution with only its second cell empty and a 5 in the first, so 5 already stands
		// nine times.
		GameDigits grid = Play("5" + "0" + Grids.Solution.Substring(2));
		grid.SelectCell(0, 1);
		Assert.True(Key(Keys.Control | Keys.W));
		// Refused even with bad digits let in, since a tenth 5 would be written.
		grid.ProcessKey(Keys.D5);
		Assert.Equal(0, grid.GetDigit(0, 1));
		Assert.False(grid.IsFinished);
		grid.ProcessKey(Keys.D3);
		Assert.True(grid.IsFinished);
		Assert.Equal(Grids.Solution, Text(grid));
	}

	// Accepted proposals are taken back and redone as one move; a new move after an undo drops the redo.
	[Fact]
	public void AcceptedProposalsAreOneMoveAndANewMoveDropsTheRedo()
	{
		GameDigits grid = Play();
		grid.ProcessKey(Keys.Shift | Keys.D4);
		grid.ProcessKey(Keys.Right);
		grid.ProcessKey(Keys.Shift | Keys.D6);
		grid.ProposeDigit(4, 2, 4);
		// The two key proposals and the one at (2,4) make 3 written digits, undone below by one
		// Alt+Left.
		Assert.Equal(3, grid.AcceptAllProposed());
		Assert.True(Key(Keys.Alt | Keys.Left));
		Assert.Equal(Grids.Puzzle, Text(grid));
		Assert.True(Key(Keys.Alt | Keys.Right));
		Assert.Equal(3, grid.GetWrittenCount());
		Assert.True(Key(Keys.Alt | Keys.Left));
		grid.SelectCell(0, 5);
		grid.ProcessKey(Keys.D8);
		// The 8 written after the undo dropped the redo of the accepted proposals.
		Assert.Equal(0, grid.RedoCount);
		Assert.False(Key(Keys.Alt | Keys.Right));
		Assert.Equal(8, grid.GetDigit(0, 5));
	}

	// A digit keeps at most 18 proposals: the 19th pushes the oldest out.
	[Fact]
	public void ADigitKeepsEighteenProposals()
	{
		// Digit 1 is proposed in cells 0 to 18; the 19th, at (2,0), pushes out the one at (0,0).
		GameDigits grid = Play(new string('0', 81));
		for (int cell = 0; cell < 19; cell++)
			grid.ProposeDigit(1, cell / 9, cell % 9);
		Assert.Equal("", Proposed(grid, 0, 0));
		Assert.Equal("1", Proposed(grid, 0, 1));
		Assert.Equal("1", Proposed(grid, 2, 0));
	}

	// A list file that is not there is read as an empty list and still counts as loaded:
	// the start waits for all the lists.
	[Fact]
	public void AMissingListFileReadsEmptyAndCountsAsLoaded()
	{
		FieldInfo loaded = game.GetField("loadCount", BindingFlags.Static | BindingFlags.NonPublic);
		int before = (int)loaded.GetValue(null);
		var list = new PlayedList();
		// The folder does not exist either, so the file cannot be there.
		Call("LoadList", Activator.CreateInstance(game.GetNestedType("Pair", BindingFlags.NonPublic),
			Path.Combine(Path.GetTempPath(), "h6b-none", "Played.sud"), list));
		Assert.Equal(0, list.Count);
		Assert.Equal(before + 1, (int)loaded.GetValue(null));
	}
}
