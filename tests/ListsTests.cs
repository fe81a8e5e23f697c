using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Sudoku.Forms;
using Xunit;

// The Games dialog, the item lists, import, players, exit and restore (issue 7: S12-S15, S24):
// the parts that Game.Initiate makes and joins, driven through Game's own handlers.
public class ListsTests
{
	static readonly Type game = typeof(Game);

	/// <summary>
	/// Finds a private static method of Game by name and argument count; among overloads, the first
	/// argument's type picks one. A null first argument matches any overload, so the first found is
	/// invoked.
	/// </summary>
	static object Call(string name, params object[] args)
	{
		foreach (MethodInfo method in game.GetMethods(BindingFlags.Static | BindingFlags.NonPublic))
			if (method.Name == name && method.GetParameters().Length == args.Length &&
				(args.Length == 0 || args[0] == null || method.GetParameters()[0].ParameterType.IsInstanceOfType(args[0])))
				return method.Invoke(null, args);
		throw new MissingMethodException(name);
	}

	static object Get(string field) => game.GetField(field, BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);

	static void Set(string field, object value) => game.GetField(field, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, value);

	/// <summary>
	/// The method is chosen by the exact runtime types of the arguments; GetType is called on each,
	/// so no argument may be null.
	/// </summary>
	static object Protected(object target, string name, params object[] args) =>
		target.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic, null,
			args.Select(a => a.GetType()).ToArray(), null).Invoke(target, args);

	// Runs an action that shows modal dialogs; each dialog, once shown, is handed to answer.
	// Returns the texts of the dialogs' labels.
	static string Modal(Action action, Action<Form> answer)
	{
		string texts = "";
		// Runs on every idle turn, including those of a modal dialog's own message loop: that is
		// how a dialog shown inside action gets answered.
		EventHandler idle = delegate
		{
			// ToArray copies the open forms first, since answering one closes it and changes the
			// collection. DialogResult None marks a dialog not yet answered, so each is read and
			// answered once.
			foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
				if (form.Modal && form.Visible && form.DialogResult == DialogResult.None)
				{
					// Labels with empty text are left out; "|" ends each dialog's texts.
					texts += string.Join(" ", form.Controls.OfType<Label>().Select(l => l.Text).Where(t => t != "")) + "|";
					answer(form);
				}
		};
		Application.Idle += idle;
		// The handler is removed even when action throws, so no later dialog is answered by it.
		try { action(); }
		finally { Application.Idle -= idle; }
		return texts;
	}

	// A click on a button of a form (PerformClick asks for a shown window).
	static void Press(Form form, string button) => Protected(form.Controls[button], "OnClick", EventArgs.Empty);

	// The main window's parts that a chosen game is handed to, as Game.Initiate makes them,
	// with empty lists, a player and no game in play.
	static GameDigits Window(GamePlayer player)
	{
		// No constructor runs on this form, so it gets no window or controls; SuppressFinalize
		// keeps the finalizer from running on it.
		var form = (MainForm)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(MainForm));
		GC.SuppressFinalize(form);
		var timerButtons = new TimerButtons();
		var gameDigits = new GameDigits(true);
		Set("gamesButtons", new GamesButtons());
		Set("infoLine", new InfoLabel());
		Set("statLine", new InfoLabel());
		Set("mainForm", form);
		Set("gameDigits", gameDigits);
		Set("allDigits", new AllDigits());
		Set("oneDigits", new OneDigits());
		new ColumnDigits(); new LineDigits(); new CellDigits();
		Set("timerButtons", timerButtons);
		Set("timerControl", timerButtons.timer);
		Set("upCheckSet", new UpCheckSet());
		Set("dnCheckSet", new DnCheckSet());
		Set("gameState", GameState.CanStart);
		Set("listsCombined", true);
		Set("showPlusItems", false); // as the game's own settings have it (the tests' config shows the new items)
		Set("startSet", null);
		Set("playedGame", null);
		// These lists are static and shared by all tests; each test starts with them empty.
		foreach (ItemList list in new ItemList[] { Game.GamesList, (ItemList)Get("listGamesPls"), Game.PlayedList, Game.PlayerList, Game.CellsList })
			list.list.Clear();
		Game.PlayerList.Add(player);
		Set("gamePlayer", player);
		// GameFinder keeps its own references to the lists and the player; they must be the same
		// objects Game uses.
		GameFinder.listGames = Game.GamesList;
		GameFinder.listPlayed = Game.PlayedList;
		GameFinder.GamePlayer = player;
		DigitsHolder.ShowOnly = false;
		return gameDigits;
	}

	static GameState State => (GameState)Get("gameState");

	/// <summary>
	/// The puzzle with four more cells of row 0 filled from the solution: 30 + 4 = 34 non-zero
	/// cells, a different game.
	/// </summary>
	static StartSet Set34()
	{
		var digits = Grids.Parse(Grids.Puzzle);
		// Solution[column] lies in row 0, since the first nine characters are the first row. These
		// four cells are empty in Puzzle.
		foreach (int column in new[] { 2, 3, 5, 8 })
			digits[0, column] = (byte)(Grids.Solution[column] - '0');
		return new StartSet(digits);
	}

	// A play of the puzzle: two written digits, a proposal, a move to redo and 3 seconds, an hour ago.
	static PlayedGame Play(GamePlayer player, StartSet of)
	{
		var digits = Grids.Parse(Grids.Puzzle);
		// Written digits, not givens. After Select, 0x14 reads back as digit 4 with GetDigitState
		// 1.
		digits[0, 2] = 0x14;
		digits[0, 3] = 0x16;
		var proposed = new byte[9, 18];
		proposed[0, 0] = 7 + 1; // digit 1 proposed in cell (0, 7)
		// An hour ago is outside the 30-minute wait that a recent play of the player's own gets.
		var played = new PlayedGame { Guid = of.Guid, Player = player.Guid, DateLast = DateTime.Now.AddHours(-1) };
		played.SetDigits(digits, proposed);
		var undo = new Stack();
		// Pushed 11 then 12; the grid's undo stack lists 12 first.
		undo.Push(11u); undo.Push(12u);
		var redo = new Stack();
		redo.Push(13u);
		played.SetStuf(undo, redo, TimeSpan.FromSeconds(3));
		return played;
	}

	// Lists whose window was made before their page's, pages whose window was made before the tab control's:
	// Mono leaves such a window outside the form, unseen.
	static int outside;

	/// <summary>
	/// With the default GameLevel.Count both test games are listed; with a level, only the games of
	/// that level.
	/// </summary>
	static GetGameForm Dialog(GameLevel level = GameLevel.Count)
	{
		BaseGameForm.ForLevel = level;
		var form = new GetGameForm();
		outside = 0;
		var holder = (TabControl)typeof(BaseGameForm).GetField("tabsHolder", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
		// A page counts when its window exists before the tab control's; a list counts when its
		// window is made before its page's.
		foreach (TabPage page in holder.TabPages)
		{
			if (page.IsHandleCreated && !holder.IsHandleCreated)
				outside++;
			foreach (ListViewEx list in page.Controls.OfType<ListViewEx>())
				list.HandleCreated += delegate { if (!page.IsHandleCreated) outside++; };
		}
		// Select and the other buttons go through Game's own handler, as Game.Initiate joins them.
		form.ButtonClick += sender => (bool)Call("GetNew_ButtonClick", sender);
		form.InitControls();
		form.ClearHelp();
		form.Show();
		return form;
	}

	/// <summary>
	/// Page 0 holds the saved games, page 1 the current player's plays.
	/// </summary>
	static ListViewEx List(GetGameForm form, int page) =>
		form.Controls.OfType<ListsHolder>().Single().TabPages[page].Controls.OfType<ListViewEx>().Last();

	// S12: the Games dialog lists the saved games and the player's plays; Select starts the chosen game,
	// and a chosen play comes back with its written digits, proposals, moves to undo and redo, and time.
	[Fact]
	public void TheGamesDialogStartsAChosenGameOrPlay()
	{
		var ann = new GamePlayer("Ann", null);
		GameDigits grid = Window(ann);
		var set30 = new StartSet(Grids.Parse(Grids.Puzzle)) { Played = 1 };
		StartSet set34 = Set34();
		Game.GamesList.Add(set30);
		Game.GamesList.Add(set34);
		Game.PlayedList.Add(Play(ann, set30));
		Game.PlayedList.Add(new PlayedGame { Player = Guid.NewGuid() }); // another player's

		GetGameForm form = Dialog();
		Assert.Equal(2, List(form, 0).Items.Count);
		// Only Ann's play is listed: the other player's is left out.
		Assert.Equal(1, List(form, 1).Items.Count);
		Assert.Equal(0, outside);

		foreach (ListViewItem item in List(form, 0).Items)
			item.Checked = true;
		form.ClearNextGame();
		Assert.True(form.GetNextGame() && form.GetNextGame()); // the checked games, one by one
		Assert.NotNull(form.SelectedGame);
		Assert.False(form.GetNextGame()); // then the dialog is shown
		foreach (ListViewItem item in List(form, 0).Items)
			item.Checked = false;
		form.ClearNextGame();

		form.SelectedTabIndex = 1;
		Press(form, "Select");
		Assert.Equal(GameState.Prepared, State);
		Assert.Equal(4, grid.GetDigit(0, 2));
		Assert.Equal(1, grid.GetDigitState(0, 2));
		// The proposal set in Play comes back as it was stored: 7 + 1 = 8.
		Assert.Equal(8, grid.proposed[0, 0]);
		// The pushed order 11, 12, read from the top.
		Assert.Equal(new object[] { 12u, 11u }, grid.undo.ToArray());
		Assert.Equal(new object[] { 13u }, grid.redo.ToArray());
		Assert.Equal(TimeSpan.FromSeconds(3), ((TimerButtons)Get("timerButtons")).Time);

		form.SelectedTabIndex = 0;
		List(form, 0).SelectedObject = set34;
		// A cell size and a window give the grid a client size and let it raise Invalidated.
		grid.SetCellSize(20);
		grid.CreateControl();
		bool whole = false;
		// whole becomes true once any invalidation covers the full client area.
		grid.Invalidated += (sender, ea) => whole |= ea.InvalidRect.Size == grid.ClientSize;
		Press(form, "Select");
		Assert.True(whole); // drawn whole, not only the cells of the current digit
		Assert.Equal(Grids.Text(set34.Digits), Grids.Text(grid.digits));
		Assert.Equal(set34, Get("startSet"));
		Assert.Equal(0, grid.undo.Count);
		// A new game starts the timer from zero, unlike a play, which brings back its 3 seconds.
		Assert.Equal(TimeSpan.Zero, ((TimerButtons)Get("timerButtons")).Time);
		form.Dispose();
	}

	// The rules under S12: the level combo lists only the games of its level; a play of the player's
	// own within 30 minutes is not started again.
	[Fact]
	public void TheLevelFiltersTheListsAndARecentPlayWaits()
	{
		var ann = new GamePlayer("Ann", null);
		Window(ann);
		var set30 = new StartSet(Grids.Parse(Grids.Puzzle)) { Played = 1 };
		Game.GamesList.Add(set30);
		Game.GamesList.Add(Set34());
		PlayedGame play = Play(ann, set30);
		// Ten minutes ago is inside the 30-minute wait, so Select refuses it and the state stays
		// CanStart.
		play.DateLast = DateTime.Now.AddMinutes(-10);
		Game.PlayedList.Add(play);

		GetGameForm form = Dialog(GameLevel.Advanced);
		// At Advanced only set30 is listed; Set34 is not.
		Assert.Same(set30, List(form, 0).Items.Cast<ListViewItem>().Single().Tag);
		form.SelectedTabIndex = 1;
		string said = Modal(() => Press(form, "Select"), info => info.DialogResult = DialogResult.OK);
		Assert.Contains("Wait for 30 minutes", said);
		Assert.Equal(GameState.CanStart, State);
		Assert.Null(Get("startSet"));
		form.Dispose();
	}

	// S13: Delete takes the chosen game, and only it, out of the list when it was never played or when
	// the settings allow it (CanDeleteGames); a pattern goes with Ctrl+Del only.
	[Fact]
	public void ListItemsAreDeletedAsTheSettingsAllow()
	{
		Window(new GamePlayer("Ann", null));
		var set30 = new StartSet(Grids.Parse(Grids.Puzzle)) { Played = 1 };
		StartSet set34 = Set34();
		// The solution's first 40 cells, then 41 empty ones: 40 + 41 = 81.
		var other = new StartSet(Grids.Parse(Grids.Solution.Substring(0, 40) + new string('0', 41)));
		Game.GamesList.Add(set30);
		Game.GamesList.Add(set34);
		Game.GamesList.Add(other);
		GetGameForm form = Dialog();
		ListViewEx list = List(form, 0);
		list.SelectedObject = set34;
		// True means the key was taken to delete the chosen item.
		Assert.True((bool)Protected(list, "IsInputKey", Keys.Delete));
		Protected(list, "IsInputKey", Keys.Delete); // Mono asks twice for one press
		// DoEvents runs the pending messages before the list is checked.
		Application.DoEvents();
		Assert.Equal(new[] { set30, other }, Game.GamesList.list.Cast<StartSet>());
		// After a delete, the item that followed is chosen: other follows set34.
		Assert.Same(other, list.SelectedObject);
		list.SelectedObject = set30;
		// set30 has been played, so without CanDeleteItems the key is not taken and the game
		// stays.
		Assert.False((bool)Protected(list, "IsInputKey", Keys.Delete));
		Assert.True(Game.GamesList.Contains(set30));
		StartSet.CanDeleteItems = true;
		Assert.True((bool)Protected(list, "IsInputKey", Keys.Delete));
		// CanDeleteItems is static; it goes back to the setting before the next assertion can
		// fail.
		StartSet.CanDeleteItems = AppSettings.CanDeleteGames;
		Assert.Equal(new[] { other }, Game.GamesList.list.Cast<StartSet>());
		form.Dispose();

		// Plain Delete is handled but leaves the pattern; only Ctrl+Delete removes it.
		CellsPattern.CanDeleteItems = AppSettings.CanDeleteCells;
		var pattern = new CellsPattern(set34.Digits);
		Game.CellsList.Add(pattern);
		var page = new CellsPatternPage();
		// FillData reads Game.CellsList, so the page is filled only after the pattern is added.
		page.FillData();
		PatternList patterns = page.Controls.OfType<PatternList>().Single();
		Assert.True(patterns.ProcessKey(Keys.Delete));
		Assert.True(Game.CellsList.Contains(pattern));
		Assert.True(patterns.ProcessKey(Keys.Control | Keys.Delete));
		Assert.False(Game.CellsList.Contains(pattern));
		page.Dispose();

		// Of two patterns the one after the deleted is chosen; Space with none chosen does nothing
		Game.CellsList.Add(pattern);
		Game.CellsList.Add(new CellsPattern(Grids.Parse(Grids.Puzzle)));
		page = new CellsPatternPage();
		page.FillData();
		patterns = page.Controls.OfType<PatternList>().Single();
		patterns.SelectedIndex = 0;
		// Counts ItemSelected: one event as the next pattern takes the deleted one's place.
		int selected = 0;
		patterns.ItemSelected += delegate { selected++; };
		Assert.True(patterns.ProcessKey(Keys.Control | Keys.Delete));
		Assert.Equal(1, selected);
		// With nothing chosen, Space is not handled.
		patterns.UnselectControl();
		Assert.False(patterns.ProcessKey(Keys.Space));
		page.Dispose();
	}

	// S13: Ctrl+Insert copies the game's ID; Ctrl+F in a list finds the game by it (InputForm),
	// and says so when no game has the typed ID.
	[Fact]
	public void TheCopiedIdFindsTheGameInTheList()
	{
		Window(new GamePlayer("Ann", null));
		Game.GamesList.Add(new StartSet(Grids.Parse(Grids.Puzzle)));
		StartSet set34 = Set34();
		Game.GamesList.Add(set34);
		Set("startSet", set34);
		// The ID copied is that of startSet, set just before, not that of the chosen list row.
		Assert.True(Game.ProcessDialogKey(Keys.Control | Keys.Insert));
		Assert.Equal(set34.ToString(), Clipboard.GetText());

		GetGameForm form = Dialog();
		ListViewEx list = List(form, 0);
		// Another game is chosen first, so finding set34 has to move the choice.
		list.SelectedIndex = list.Items.Cast<ListViewItem>().First(item => item.Tag != set34).Index;
		TabPage page = form.Controls.OfType<ListsHolder>().Single().TabPages[0];
		string asked = Modal(() => Protected(page, "ProcessDialogKey", Keys.Control | Keys.F), input =>
		{
			// The input form's second control holds the text; it opens with the copied ID.
			Assert.Equal(set34.ToString(), input.Controls[1].Text);
			input.Controls[1].Text = set34.ToString().Substring(3); // its last digits are enough
			input.DialogResult = DialogResult.OK;
		});
		Assert.Contains("ID", asked);
		Assert.Same(set34, list.SelectedObject);
		// GameID keeps the full ID of the game found, not the shortened text that was typed.
		Assert.Equal(set34.ToString(), GetGameForm.GameID);

		Modal(() => Protected(page, "ProcessDialogKey", Keys.Control | Keys.F), input =>
		{
			// No game has this ID: the choice stays where it was and the info line says so.
			input.Controls[1].Text = "777777";
			input.DialogResult = DialogResult.OK;
		});
		Assert.Equal("Cannot find: 777777", form.Controls.OfType<InfoLabel>().Single().Text);
		Assert.Same(set34, list.SelectedObject);
		form.Dispose();
	}

	// Where Game writes its lists and preferences: a folder of the test's own.
	static string Folder()
	{
		// A fresh folder for each run, so no files left by other runs are read; it is deleted at
		// the end.
		string folder = Path.Combine(Path.GetTempPath(), "h7-lists-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(folder);
		// Every Paths field starting Usr or Pls, and the played and player list paths, move into
		// the folder, each file named after its field.
		foreach (FieldInfo field in typeof(Paths).GetFields())
			if (field.Name.StartsWith("Usr") || field.Name.StartsWith("Pls") || field.Name == "PlayedList" || field.Name == "PlayerList")
				field.SetValue(null, Path.Combine(folder, field.Name + ".sud"));
		Paths.PreferencesPath = Path.Combine(folder, "Sudoku-SF.cfg");
		return folder;
	}

	static string Write(string folder, string name, ItemList list)
	{
		string path = Path.Combine(folder, name);
		using (var writer = new FileWriter(path))
			list.Save(writer);
		return path;
	}

	// A list file as the next start reads it; Game writes its lists on pool threads (after the former file is
	// kept as *.bak) and waits for them.
	static T Read<T>(string path) where T : ItemList, new()
	{
		var list = new T();
		// Pair is a private nested type of Game, so it is made by reflection.
		Call("LoadList", Activator.CreateInstance(game.GetNestedType("Pair", BindingFlags.NonPublic), path, list));
		return list;
	}

	static string Info => ((InfoLabel)Get("infoLine")).Text;

	// S14: .sud files dropped on the main window are imported: each item goes into the list of its kind,
	// one already there is not added twice, "Imported N items" is said and the lists are saved.
	[Fact]
	public void DroppedItemFilesGoIntoTheirListsAndAreSaved()
	{
		Window(new GamePlayer("Ann", null));
		var set30 = new StartSet(Grids.Parse(Grids.Puzzle));
		Game.GamesList.Add(set30);
		string folder = Folder();
		StartSet set34 = Set34();
		string games = Write(folder, "games.sud", new GamesList { set34, new StartSet(Grids.Parse(Grids.Puzzle)) });
		var bob = new GamePlayer("Bob", "bb");
		string players = Write(folder, "players.sud", new PlayerList { bob });

		var data = new DataObject(DataFormats.FileDrop, new[] { games, players });
		var over = new DragEventArgs(data, 0, 0, 0, DragDropEffects.Copy, DragDropEffects.None);
		Call("MainForm_DragOver", null, over);
		Assert.Equal(DragDropEffects.Copy, over.Effect); // Mono takes a drop from another program only with Copy, all it offers
		Call("MainForm_DragDrop", null, new DragEventArgs(data, 0, 0, 0, DragDropEffects.All, DragDropEffects.Move));

		// 2 = set34 and Bob. The second game in the file is already in the list as set30 and is
		// not counted.
		Assert.Equal("Imported 2 items", Info);
		Assert.Equal(new[] { set30, set34 }.OrderBy(s => s).Cast<object>(), Game.GamesList.list.Cast<object>());
		Assert.Equal(new[] { "Ann", "Bob" }, Game.PlayerList.Cast<GamePlayer>().Select(p => p.Name).OrderBy(n => n));
		Assert.Equal(2, Read<GamesList>(Paths.UsrGamesList).Count);
		Assert.Equal(2, Read<PlayerList>(Paths.PlayerList).Count);
		// SudokuItemsPath keeps the path of the first dropped file.
		Assert.Equal(games, Config.GetConfig().SudokuItemsPath);
		Directory.Delete(folder, true);
	}

	// The rules under S14: a file that holds no items imports nothing;
	// a file of another kind is passed over, whatever it holds.
	[Fact]
	public void AFileWithoutItemsImportsNothing()
	{
		Window(new GamePlayer("Ann", null));
		string folder = Folder();
		string broken = Path.Combine(folder, "broken.sud");
		// Not a list file: reading it finds no items.
		File.WriteAllText(broken, "no items");
		// A real list, but with a .txt extension, so it is passed over.
		string text = Write(folder, "games.txt", new GamesList { Set34() });
		// The cast keeps the array as one argument instead of letting params spread it.
		Call("ImportItems", (object)new[] { text, broken });
		Assert.Equal("Imported 0 items", Info);
		Assert.Equal(0, Game.GamesList.Count);
		Directory.Delete(folder, true);
	}

	/// <summary>
	/// The first NamedText takes the name, the second the password; NewPlayer says whether a new
	/// player is set up.
	/// </summary>
	static void Type(PlayerForm form, string name, string pass, bool newPlayer)
	{
		NamedText[] texts = form.Controls.OfType<NamedText>().ToArray();
		texts[0].TextValue = name;
		texts[1].TextValue = pass;
		((CheckBox)form.Controls["NewPlayer"]).Checked = newPlayer;
	}

	// S15: OK in the players form chooses a player with its password, sets up a new one,
	// or renames the current one; a wrong password is refused.
	[Fact]
	public void PlayersAreChosenWithTheirPasswordsAddedAndRenamed()
	{
		var root = new GamePlayer("root", null);
		Window(root);
		var bob = new GamePlayer("Bob", "bb");
		Game.PlayerList.Add(bob);
		var form = new PlayerForm(Game.PlayerList);
		form.ButtonClick += sender => (bool)Call("Players_ButtonClick", sender);
		Set("playerForm", form);
		form.FillList();
		form.Show();

		form.GamePlayer = bob;
		Type(form, "Bob", "xx", false);
		// The refusal is a modal message; after OK the form stays open for another try.
		string said = Modal(() => Press(form, "OK"), info => info.DialogResult = DialogResult.OK);
		Assert.Contains("Password is incorrect", said);
		Assert.Same(root, Game.GamePlayer);
		Assert.True(form.Visible);

		Type(form, "Bob", "bb", false);
		Press(form, "OK");
		Assert.Same(bob, Game.GamePlayer);
		Assert.False(form.Visible);

		Type(form, "Carl", "cc", true);
		Press(form, "OK");
		GamePlayer carl = Game.GamePlayer;
		Assert.Equal("Carl", carl.Name);
		Assert.Equal("cc", carl.Pass);
		Assert.True(Game.PlayerList.Contains(carl));

		// FillList again, so the list holds Carl before he is chosen for the rename.
		form.FillList();
		form.GamePlayer = carl;
		Type(form, "Carla", "cc", false);
		Press(form, "OK");
		Assert.Same(carl, Game.GamePlayer);
		Assert.Equal("Carla", carl.Name);
		// A rename marks the player list changed, so it is written at the exit.
		Assert.True(Game.PlayerList.IsChanged);
		form.Dispose();
	}

	// The rules under S15: a new player with a name that is there already is asked about: No with another
	// password keeps the form with that player chosen, Yes adds the new one; a too short name does nothing.
	[Fact]
	public void ANewPlayerOfAKnownNameIsAskedAbout()
	{
		var root = new GamePlayer("root", null);
		Window(root);
		var bob = new GamePlayer("Bob", "bb");
		Game.PlayerList.Add(bob);
		var form = new PlayerForm(Game.PlayerList);
		Set("playerForm", form);
		form.FillList();

		Type(form, "Bob", "zz", true);
		// Starts true, so a false afterwards can only come from the handler.
		bool chosen = true;
		string asked = Modal(() => chosen = (bool)Call("Players_ButtonClick", form), question => question.DialogResult = DialogResult.No);
		Assert.Contains("same name", asked);
		Assert.False(chosen);
		Assert.Same(bob, form.GamePlayer);
		Assert.Same(root, Game.GamePlayer);

		Type(form, "Bob", "zz", true); // choosing Bob in the form emptied what was typed
		Modal(() => chosen = (bool)Call("Players_ButtonClick", form), question => question.DialogResult = DialogResult.Yes);
		Assert.True(chosen);
		// 3 = root, the old Bob and the new Bob.
		Assert.Equal(3, Game.PlayerList.Count);
		Assert.Equal("Bob", Game.GamePlayer.Name);
		Assert.NotSame(bob, Game.GamePlayer);

		// A one-letter name is too short: nothing is added.
		Type(form, "B", "", true);
		Assert.False((bool)Call("Players_ButtonClick", form));
		Assert.Equal(3, Game.PlayerList.Count);
		form.Dispose();
	}

	// S15: at the start the player named by /n: and /p: is chosen; on the first run, with no players yet,
	// the user's own name becomes the player.
	[Fact]
	public void TheStartChoosesTheNamedPlayerOrMakesTheUsersOwn()
	{
		Window(new GamePlayer("root", null));
		var bob = new GamePlayer("Bob", "bb");
		Game.PlayerList.Add(bob);
		Set("gamePlayer", null);
		// The start as Application_Idle runs it: no lists to load and no player yet; userName and
		// password stand for /n: and /p:.
		Set("playersAreCreated", false);
		Set("loadLists", false);
		Set("combineLists", false);
		Set("loadCount", 17);
		Set("userName", "Bob");
		Set("password", "bb");
		Call("Application_Idle", null, EventArgs.Empty);
		Assert.Same(bob, Game.GamePlayer);

		// With no players at all, the user's own name becomes the first player.
		Game.PlayerList.list.Clear();
		Set("gamePlayer", null);
		Call("Application_Idle", null, EventArgs.Empty);
		Assert.Equal(Environment.UserName, Game.GamePlayer.Name);
		Assert.Same(Game.GamePlayer, Game.PlayerList.Get(0));
	}

	// S24: at the exit Game writes its preferences (Sudoku-SF.cfg) and its changed lists;
	// the next start reads them again: the window's place, layout, colours, player and lists.
	[Fact]
	public void ThePreferencesAndListsWrittenAtTheExitAreReadAtTheNextStart()
	{
		var ann = new GamePlayer("Ann", null);
		Window(ann);
		string folder = Folder();
		var set30 = new StartSet(Grids.Parse(Grids.Puzzle));
		Game.GamesList.Add(set30);
		Write(folder, "UsrGamesList.sud", new GamesList { Set34() }); // the former file, kept as *.bak
		Config conf = Config.GetConfig();
		conf.Player = ann.Guid;
		conf.GameLocation = new System.Drawing.Point(376, 328);
		conf.GameLayout = GameLayout.BasicPlus;
		conf.ColorsSystem = true;
		conf.GetGameTabIndex = 1;
		// WaitSaveLoad comes before any file is read back: the lists are written on pool threads.
		Call("SaveLists", false);
		Call("WaitSaveLoad");
		Call("SavePreferences");

		// Every value is changed, so LoadPreferences has to bring each one back from the file.
		conf.Player = Guid.Empty;
		conf.GameLocation = System.Drawing.Point.Empty;
		conf.GameLayout = GameLayout.Basic;
		conf.ColorsSystem = false;
		conf.GetGameTabIndex = 0;
		// FirstTime follows whether the preferences file exists; it was just written, so it is
		// false.
		Paths.FirstTime = !File.Exists(Paths.PreferencesPath);
		Call("LoadPreferences");
		Assert.False((bool)Get("firstTime"));
		Assert.Equal(ann.Guid, conf.Player);
		Assert.Equal(new System.Drawing.Point(376, 328), conf.GameLocation);
		Assert.Equal(GameLayout.BasicPlus, conf.GameLayout);
		Assert.True(conf.ColorsSystem);
		Assert.Equal(1, conf.GetGameTabIndex);
		Assert.Equal(set30, Read<GamesList>(Paths.UsrGamesList).Get(0));
		Assert.Equal("Ann", ((GamePlayer)Read<PlayerList>(Paths.PlayerList).Get(0)).Name);

		// A list that cannot be written while another holds the lists keeps its file
		var rwLock = (System.Threading.ReaderWriterLock)Get("rwLock");
		// -1 waits without a time-out.
		rwLock.AcquireWriterLock(-1);
		Game.GamesList.Add(Set34());
		Call("SaveList", Paths.UsrGamesList, Game.GamesList);
		Call("WaitSaveLoad");
		// Released only after the wait, so the save cannot slip in before the file is read.
		rwLock.ReleaseWriterLock();
		Assert.Equal(set30, Read<GamesList>(Paths.UsrGamesList).Get(0));
		Directory.Delete(folder, true);
	}

	// The first start asks whether the item lists are common to all users; the lists are loaded only after
	// the answer (the question's own loop goes idle too): No keeps them in the user's own folder.
	[Fact]
	public void TheFirstStartsListsComeFromTheAnsweredFolder()
	{
		Window(new GamePlayer("Ann", null));
		// CommonItems is static; the value found is put back in finally.
		bool common = AppSettings.CommonItems;
		AppSettings.CommonItems = Config.GetConfig().CommonItems = true;
		Set("loadLists", true);
		Set("firstTime", true);
		Set("introShown", false);
		Set("combineLists", false);
		// Game's own idle handler is joined, so the idle turns of the question's loop run it as at
		// a real start.
		var idle = (EventHandler)Delegate.CreateDelegate(typeof(EventHandler),
			game.GetMethod("Application_Idle", BindingFlags.Static | BindingFlags.NonPublic));
		Application.Idle += idle;
		string said;
		try
		{
			// The question has a No button; any other message is answered with OK.
			said = Modal(() => Call("Application_Idle", null, EventArgs.Empty), info =>
				info.DialogResult = info.Controls["No"] != null ? DialogResult.No : DialogResult.OK);
		}
		finally
		{
			Application.Idle -= idle;
			AppSettings.CommonItems = common;
		}
		Assert.Contains("Use common for all users items", said);
		Assert.False(Config.GetConfig().CommonItems);
		// After No, the player list lies under the user's own application data.
		Assert.StartsWith(Paths.UserAppDataPath, Paths.PlayerList);

		// A shared folder that cannot be made (here even by root) leaves the items in the user's own folder
		var paths = typeof(Paths).GetFields().ToDictionary(field => field, field => field.GetValue(null));
		string commonPath = AppSettings.CommonPath;
		AppSettings.CommonItems = true;
		AppSettings.CommonPath = "/sys/Sudoku items";
		try
		{
			// Invoking the type initializer reruns Paths' static set-up as at the start.
			typeof(Paths).TypeInitializer.Invoke(null, null); // the start
			Assert.False(AppSettings.CommonItems);
		}
		finally
		{
			AppSettings.CommonItems = common;
			AppSettings.CommonPath = commonPath;
			foreach (var field in paths)
				field.Key.SetValue(null, field.Value);
		}
	}
}
