using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Teltaren.Sudoku;
using Xunit;

// The look of the game (issue 8: S16 layouts, S17 menus, S18 backgrounds, S19 languages, S20 sounds,
// S21 settings, S22 printing, S23 help): the main form and its panels as Game.Initiate makes and joins them,
// driven through Game's own keys, menus and handlers.
public class LookTests : IDisposable
{
	static readonly Type game = typeof(Game);

	// Game's state as the other tests left it, given back after each test here.
	readonly Hashtable state = new Hashtable();

	/// <summary>
	/// xUnit makes a new instance for each test, so the constructor saves Game's static fields and
	/// Dispose restores them. Constants and readonly fields are skipped: they cannot be set.
	/// </summary>
	public LookTests()
	{
		foreach (FieldInfo field in game.GetFields(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public))
			if (!field.IsLiteral && !field.IsInitOnly)
				state[field] = field.GetValue(null);
	}

	public void Dispose()
	{
		foreach (DictionaryEntry field in state)
			((FieldInfo)field.Key).SetValue(null, field.Value);
	}

	static object Call(string name, params object[] args)
	{
		// Matches by name and argument count only; among overloads of the same count, the first
		// found is used.
		foreach (MethodInfo method in game.GetMethods(BindingFlags.Static | BindingFlags.NonPublic))
			if (method.Name == name && method.GetParameters().Length == args.Length)
				return method.Invoke(null, args);
		throw new MissingMethodException(name);
	}

	static void Set(string field, object value)
	{
		game.GetField(field, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, value);
	}

	static T Get<T>(string field)
	{
		return (T)game.GetField(field, BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
	}

	static Delegate Handler(Type type, string name)
	{
		return Delegate.CreateDelegate(type, game.GetMethod(name, BindingFlags.Static | BindingFlags.NonPublic));
	}

	// The main form with its panels, buttons and check sets as Game.Initiate makes them and hands to Game.
	static MainForm Window()
	{
		var form = new MainForm { Name = "Sudoku" };
		Set("mainForm", form);
		BaseForm.ColorsLeader = form;
		var timerButtons = new TimerButtons();
		Set("timerButtons", timerButtons);
		Set("timerControl", timerButtons.timer);
		timerButtons.Parent = form;
		// Each part is set into Game's field of that name and placed on the form. A Hashtable
		// keeps no order, so no part may rely on another being added first.
		foreach (DictionaryEntry part in new Hashtable
		{
			{ "gameDigits", new GameDigits(true) }, { "allDigits", new AllDigits() }, { "oneDigits", new OneDigits() },
			{ "colmDigits", new ColumnDigits() }, { "lineDigits", new LineDigits() }, { "cellDigits", new CellDigits() },
			{ "gamesButtons", new GamesButtons() }, { "upCheckSet", new UpCheckSet() }, { "dnCheckSet", new DnCheckSet() },
			{ "infoLine", new InfoLabel() }, { "statLine", new InfoLabel() },
		})
		{
			Set((string)part.Key, part.Value);
			((Control)part.Value).Parent = form;
		}
		// playerInfo is already held by Game; it only needs the form as its parent.
		Get<Control>("playerInfo").Parent = form;
		// Last, once every part is in its field.
		Call("SetupSides");
		return form;
	}

	static MenuItemEx Item(Menu menu, string name)
	{
		foreach (MenuItemEx item in menu.MenuItems)
			if (item.Name == name)
				return item;
		throw new ArgumentException(name);
	}

	static Point At(string field) => Get<Control>(field).Location;

	// S16: Ctrl+L goes Basic -> Basic+ -> Extended -> Basic, Ctrl+Shift+L back; Ctrl+arrows change the cells.
	[Fact]
	public void LayoutsPlaceThePanelsAndCtrlArrowsSizeTheCells()
	{
		Window();
		Set("gameLayout", GameLayout.Basic);
		// Places the panels for the layout just set.
		Call("NewControlsLayout");
		GameDigits grid = Game.GameDigits;
		Assert.True(At("allDigits").X > grid.Right);
		Assert.Equal(Point.Empty, At("lineDigits"));
		// Its result is not checked: it only sets a starting cell size.
		Game.ProcessDialogKey(Keys.Control | Keys.Shift | Keys.Left);
		int width = grid.Width;
		Assert.True(Game.ProcessDialogKey(Keys.Control | Keys.Right));
		// One step adds 9 pixels to the grid, one for each of its nine cells.
		Assert.Equal(width + 9, grid.Width);
		Assert.True(At("allDigits").X > grid.Right);
		Assert.True(Game.ProcessDialogKey(Keys.Control | Keys.Left));
		Assert.Equal(width, grid.Width);

		Assert.True(Game.ProcessDialogKey(Keys.Control | Keys.L));
		// Basic+ puts allDigits above the grid; lineDigits stays unplaced at (0, 0).
		Assert.True(Get<Control>("allDigits").Bottom < grid.Top);
		Assert.Equal(Point.Empty, At("lineDigits"));

		Assert.True(Game.ProcessDialogKey(Keys.Control | Keys.L));
		// Extended places the line digits right of the grid and the column digits below it.
		Assert.True(At("lineDigits").X > grid.Right && At("lineDigits").Y == grid.Top);
		Assert.True(At("colmDigits").Y > grid.Bottom && At("colmDigits").X == grid.Left);

		// Ctrl+Shift+L goes back one layout; from Basic+, two Ctrl+L wrap round to Basic.
		Assert.True(Game.ProcessDialogKey(Keys.Control | Keys.Shift | Keys.L));
		Assert.Equal(GameLayout.BasicPlus, Get<GameLayout>("gameLayout"));
		Assert.True(Game.ProcessDialogKey(Keys.Control | Keys.L));
		Assert.True(Game.ProcessDialogKey(Keys.Control | Keys.L));
		Assert.Equal(GameLayout.Basic, Get<GameLayout>("gameLayout"));
		Assert.Equal(Point.Empty, At("lineDigits"));
	}

	/// <summary>
	/// Gives the tests access to BaseForm's protected ProcessDialogKey.
	/// </summary>
	class Probe : BaseForm
	{
		public bool Press(Keys keys) { return ProcessDialogKey(keys); }
	}

	// S16: Alt+Home/End/PageUp/PageDown put a form at an edge of the screen, with Ctrl at a corner,
	// Ctrl+Alt+NumPad at the place the key has on the pad, Ctrl+Alt+arrows move it by 8 pixels.
	[Fact]
	public void WindowKeysPutTheFormAtTheEdgesOfTheScreen()
	{
		var form = new Probe { Bounds = new Rectangle(100, 100, 200, 150) };
		// The working area as InBounds fits it to this form; every expected place below is
		// measured from it.
		Rectangle screen = Common.InBounds(form, SystemInformation.WorkingArea, false);
		Assert.True(form.Press(Keys.Alt | Keys.End));
		// 200 is the form's width; the 150 further down is its height.
		Assert.Equal(new Point(screen.Right - 200, 100), form.Location);
		Assert.True(form.Press(Keys.Alt | Keys.Home));
		Assert.Equal(new Point(screen.Left, 100), form.Location);
		Assert.True(form.Press(Keys.Alt | Keys.PageDown));
		Assert.Equal(screen.Bottom - 150, form.Top);
		Assert.True(form.Press(Keys.Alt | Keys.PageUp));
		Assert.Equal(screen.Top, form.Top);
		Assert.True(form.Press(Keys.Control | Keys.Alt | Keys.PageDown));
		Assert.Equal(new Point(screen.Right - 200, screen.Bottom - 150), form.Location);
		Assert.True(form.Press(Keys.Control | Keys.Alt | Keys.Home));
		Assert.Equal(screen.Location, form.Location);
		// NumPad3 is the pad's lower right key, so the form goes to the lower right corner.
		Assert.True(form.Press(Keys.Control | Keys.Alt | Keys.NumPad3));
		Assert.Equal(new Point(screen.Right - 200, screen.Bottom - 150), form.Location);
		form.Location = new Point(100, 100);
		// From (100, 100) to (104, 100): Right moves the form 4 pixels.
		Assert.True(form.Press(Keys.Control | Keys.Alt | Keys.Right));
		Assert.Equal(new Point(104, 100), form.Location);
		// Alt+Insert is no window key, so it is not handled.
		Assert.False(form.Press(Keys.Alt | Keys.Insert));
		form.Dispose();
	}

	// S16: with Capture (F3) on, a form moved near an edge of the screen is drawn to it; off, it stays.
	[Fact]
	public void CaptureDrawsAMovedFormToTheScreenEdge()
	{
		// CaptureThem is static; the value found is put back at the end.
		bool capture = CapturedForm.CaptureThem;
		var form = new CapturedForm { Bounds = new Rectangle(200, 200, 200, 150) };
		form.Show();
		int left = SystemInformation.WorkingArea.Left;
		CapturedForm.CaptureThem = true;
		// 10 pixels from the left edge is near enough to be drawn to it.
		form.Location = new Point(left + 10, 200);
		Assert.Equal(left, Common.InBounds(form, form.Bounds, true).Left);
		CapturedForm.CaptureThem = false;
		form.Location = new Point(left + 10, 220);
		Assert.Equal(left + 10, form.Left);
		CapturedForm.CaptureThem = capture;
		form.Dispose();
	}

	// S17: the form's menu switches the gradient (children of the form's colour show it through)
	// and its light corner, F2 the tips; the buttons menu the bold font and the hiding of disabled buttons.
	[Fact]
	public void TheMenusSwitchGradientTipsAndButtons()
	{
		MainForm form = Window();
		Call("NewControlsLayout");
		Get<Control>("infoLine").Text = Get<Control>("statLine").Text = ""; // Mono makes no window for a null Text
		form.Show();
		Call("SetupContextMenu", form);
		Call("SetupBacksMenu", form);
		Call("SetMainFormBack");
		form.Textured = false;
		form.InitBackground();
		Config conf = Config.GetConfig();
		Control info = Get<Control>("infoLine");
		// Both values are kept, so Gradient can be clicked to a known state and back again.
		bool canGradient = BrushedForm.CanGradient, gradient = conf.GradientBacks;
		// Turned on first if it is off, so the next click surely switches it off.
		if (!gradient)
			Item(form.ContextMenu, "Gradient").PerformClick();
		Assert.True(BrushedForm.CanGradient && conf.GradientBacks);
		// With the gradient on, a child in the form's colour is transparent so the gradient shows
		// through.
		Assert.Equal(Color.Transparent, info.BackColor);
		Item(form.ContextMenu, "Gradient").PerformClick();
		Assert.False(BrushedForm.CanGradient || conf.GradientBacks);
		Assert.Equal(form.ControlBack, info.BackColor);
		// Clicked once more only if it was on at the start, leaving GradientBacks as it was found.
		if (gradient)
			Item(form.ContextMenu, "Gradient").PerformClick();
		BrushedForm.CanGradient = canGradient;
		bool repainted = false;
		form.Invalidated += delegate { repainted = true; };
		Item(form.ContextMenu, "LightTop").PerformClick(); // Light left - top repaints the form
		Assert.True(repainted);
		// Clicked again to undo the change.
		Item(form.ContextMenu, "LightTop").PerformClick();

		bool tips = conf.ShowToolTips;
		Item(form.ContextMenu, "ToolTips").PerformClick();
		Assert.Equal(!tips, form.ToolTip.Active);
		Item(form.ContextMenu, "ToolTips").PerformClick();
		Assert.Equal(tips, form.ToolTip.Active);

		var buttons = Get<GamesButtons>("gamesButtons");
		// The buttons menu handler is called directly with a new item; only the item's name picks
		// the action.
		var click = (EventHandler)Handler(typeof(EventHandler), "Buttons_Selected");
		bool bold = conf.BoldGameButtons;
		click(new MenuItemEx("BoldFont", null, Shortcut.None), EventArgs.Empty);
		Assert.Equal(!bold, buttons.Font.Bold);
		click(new MenuItemEx("BoldFont", null, Shortcut.None), EventArgs.Empty);
		Assert.Equal(bold, buttons.Font.Bold);
		bool hide = conf.HideDisabledButtons;
		click(new MenuItemEx("HideThem", null, Shortcut.None), EventArgs.Empty);
		Assert.Equal(!hide, conf.HideDisabledButtons);
		click(new MenuItemEx("HideThem", null, Shortcut.None), EventArgs.Empty);
		Assert.Equal(hide, conf.HideDisabledButtons);

		// An item of a form's main menu is drawn in the form's colours too
		var menu = new MainMenu();
		MenuItemEx top = MenuItemEx.Add(menu, "Game", null, Shortcut.None, true);
		// No assertion: drawing the item only has to complete without throwing.
		using (var menuForm = new Form { Menu = menu })
		using (var bitmap = new Bitmap(80, 20))
		using (Graphics grfx = Graphics.FromImage(bitmap))
			typeof(MenuItemEx).GetMethod("OnDrawItem", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(top,
				new object[] { new DrawItemEventArgs(grfx, form.Font, new Rectangle(0, 0, 80, 20), 0, DrawItemState.None) });
	}

	/// <summary>
	/// An 8 by 8 PNG of one colour in the temporary folder; the caller deletes it.
	/// </summary>
	static string Picture(Color color)
	{
		string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
		using (var bitmap = new Bitmap(8, 8))
		{
			using (var grfx = Graphics.FromImage(bitmap))
				grfx.Clear(color);
			bitmap.Save(path);
		}
		return path;
	}

	// S18: an image dropped on the form becomes its texture and gives it its colour; Backs - Internal
	// brings back the game's own texture; a file that is not an image is not taken.
	[Fact]
	public void ADroppedImageBecomesTheTextureAndInternalBringsBackTheOwn()
	{
		MainForm form = Window();
		form.Textured = true;
		Call("SetupBacksMenu", form);
		form.DragDrop += (DragEventHandler)Handler(typeof(DragEventHandler), "MainForm_DragDrop");
		MethodInfo drop = typeof(Control).GetMethod("OnDragDrop", BindingFlags.Instance | BindingFlags.NonPublic);
		string path = Picture(Color.Red);
		string name, folder, full;

		// OnDragDrop raises DragDrop, so the joined Game handler runs as it would on a real drop.
		drop.Invoke(form, new object[] { new DragEventArgs(new DataObject(DataFormats.FileDrop, new[] { path }),
			0, 0, 0, DragDropEffects.Move, DragDropEffects.Move) });
		Config.GetConfig().GetCurrentTexture(out name, out folder, out full);
		Assert.Equal(path, full);
		Assert.True(form.IsTextured);
		// The image's colour becomes the form's: red for an all-red image.
		Assert.Equal(Color.Red.ToArgb(), form.ControlBack.ToArgb());

		Item(Item(form.ContextMenu, "Backs"), "ITexture").PerformClick();
		Config.GetConfig().GetCurrentTexture(out name, out folder, out full);
		Assert.Equal("", full);
		Assert.NotEqual(Color.Red.ToArgb(), form.ControlBack.ToArgb());

		string text = Path.ChangeExtension(path, ".txt");
		File.WriteAllText(text, "no image");
		drop.Invoke(form, new object[] { new DragEventArgs(new DataObject(DataFormats.FileDrop, new[] { text }),
			0, 0, 0, DragDropEffects.Move, DragDropEffects.Move) });
		Config.GetConfig().GetCurrentTexture(out name, out folder, out full);
		Assert.Equal("", full);
		File.Delete(path);
		File.Delete(text);
	}

	// S19: the shipped German.lng, listed in the Language menu, renames the window's texts through Local;
	// Refresh reads the file again; Internal brings back the built-in texts.
	[Fact]
	public void AShippedLanguageRenamesTheWindowAndInternalBringsItBack()
	{
		// German.lng is copied out, so the copy can be rewritten without touching the shipped
		// file.
		string shipped = Path.Combine(Path.GetDirectoryName(typeof(LookTests).Assembly.Location), "Languages", "German.lng");
		string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".lng");
		File.Copy(shipped, path);
		var language = new Language(path);
		Assert.Equal("German", language.Name);
		// listed as Languages lists the files of the Languages folders
		var languages = (ArrayList)typeof(Languages).GetField("languages", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
		var names = (ArrayList)Languages.Names.Clone();
		var listed = (ArrayList)languages.Clone();
		Languages.Names.Insert(0, "German");
		languages.Insert(0, language);

		MainForm form = Window();
		Call("SetupLanguagesMenu", form);
		Call("SetupContextMenu", form);
		MenuItemEx menu = Item(form.ContextMenu, "Language");
		// Throws unless the Language menu has a German item.
		Item(menu, "German");
		Button exit = (Button)Get<GamesButtons>("gamesButtons").GetControl("Exit");
		try
		{
			Assert.True(Local.SetLanguage("German", false));
			Local.SetupLocals(form);
			Assert.Equal("Beenden", exit.Text);
			Assert.Equal("Sudoku-Spiel", form.Text);
			Assert.Equal("Kurzhilfe", Item(form.ContextMenu, "HelpItem").Text);
			Assert.Equal("Neu laden", Item(menu, "Refresh").Text);

			// Only the Exit text changes in the copy.
			File.WriteAllText(path, File.ReadAllText(shipped).Replace("Exit = Beenden", "Exit = Ende"));
			// Without a refresh, a language already set is not read again, so false; with one, the
			// file is read anew.
			Assert.False(Local.SetLanguage("German", false));
			Assert.True(Local.SetLanguage("German", true));
			Local.SetupLocals(form);
			Assert.Equal("Ende", exit.Text);
		}
		finally
		{
			Local.SetLanguage("Internal", false);
			Local.SetupLocals(form);
			File.Delete(path);
			Languages.Names.Clear();
			Languages.Names.AddRange(names);
			languages.Clear();
			languages.AddRange(listed);
		}
		Assert.Equal("Exit", exit.Text);
		Assert.Equal("Quick help", Item(form.ContextMenu, "HelpItem").Text);
		// An unknown language is refused.
		Assert.False(Local.SetLanguage("Nowhere", false));
	}

	/// <summary>
	/// A file of that many zero bytes; only its length and extension matter here.
	/// </summary>
	static string Sound(int bytes, string extension = ".wav")
	{
		string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + extension);
		File.WriteAllBytes(path, new byte[bytes]);
		return path;
	}

	// S20: the Sounds menu switches all sounds and each event; an event's sound plays through SoundPlayer
	// (sndPlaySound) or, for a "Begin" or a non-wave file, through the MCI player; a file too short is not played.
	[Fact]
	public void TheSoundsMenuSwitchesEventsAndSoundsPlayThroughThePlayers()
	{
		Window();
		var menu = new MenuItemEx("Sounds", null, Shortcut.None);
		var handler = (EventHandler)Handler(typeof(EventHandler), "Sound_Selected");
		menu.Add("PlaySounds", handler);
		menu.AddSeparator();
		foreach (string name in SoundService.SoundNames)
			menu.Add(name, handler);
		bool play = SoundService.PlaySounds;
		int parts = SoundService.SoundParts;
		Item(menu, "PlaySounds").PerformClick();
		Assert.Equal(!play, SoundService.PlaySounds);
		Item(menu, "Kept").PerformClick();
		// Kept is the bit 4; clicking it flips only that bit.
		Assert.Equal(parts ^ 4, SoundService.SoundParts);
		// PlaySounds and Kept are clicked again to give back the values found.
		Item(menu, "PlaySounds").PerformClick();
		Item(menu, "Kept").PerformClick();
		Assert.Equal(parts, SoundService.SoundParts);

		var player = new MediaPlayer("LookTests");
		string wave = Sound(4000);
		Assert.True(player.PlaySound(wave));
		Assert.True(player.HasInList(wave));
		// With UseSoundPlayer off, the MCI player plays the file and keeps it open until Close.
		player.UseSoundPlayer = false;
		Assert.True(player.PlaySound(Sound(4000, ".mp3")));
		Assert.True(player.IsOpen);
		player.Close();
		Assert.False(player.IsOpen);
		// 40 bytes is too short to be played.
		Assert.False(player.PlaySound(Sound(40)));
		Assert.False(player.PlaySound(Path.Combine(Path.GetTempPath(), "none.wav"))); // a sound file not there
	}

	/// <summary>
	/// The same name gives the same message number in every process, so these numbers match what
	/// MainForm registers.
	/// </summary>
	[DllImport("User32.dll")]
	static extern int RegisterWindowMessage(string name);

	// The settings program hands a value to the game: its name and text a character a message.
	static bool Send(MainForm form, string name, string value)
	{
		MethodInfo wndProc = typeof(MainForm).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic);
		Func<string, int, int, object[]> message = (part, w, l) => new object[]
			{ Message.Create(IntPtr.Zero, RegisterWindowMessage("Sudoku_" + part), (IntPtr)w, (IntPtr)l) };
		// First the lengths of name and value, then one message per character of each, then
		// ProcessAll.
		wndProc.Invoke(form, message("SendValues", name.Length, value.Length));
		foreach (char c in name)
			wndProc.Invoke(form, message("DefineName", 0, c));
		foreach (char c in value)
			wndProc.Invoke(form, message("SetupValue", 0, c));
		object[] args = message("ProcessAll", 0, 0);
		wndProc.Invoke(form, args);
		// ProcessAll puts 1 in Result when the value was taken.
		return ((Message)args[0]).Result == (IntPtr)1;
	}

	// S21: a value sent through SettingsForm's registered messages is applied at once by Game.ProcessSettings:
	// a font always, another value only under a key that Sudoku.exe.config names; some keys are never taken.
	[Fact]
	public void SettingsMessagesApplyAValueAtOnce()
	{
		MainForm form = Window();
		form.ApplySettings += (ApplySettings)Handler(typeof(ApplySettings), "ProcessSettings");
		var buttons = Get<GamesButtons>("gamesButtons");
		TimerControl timer = Get<TimerControl>("timerControl");
		Color back = AppSettings.TimerBackColor;
		try
		{
			Assert.True(Send(form, "ButtonsFont", "Arial, 20pt"));
			Assert.True(buttons.Font.Size >= 20);
			Assert.True(Send(form, "TimerBackColor", "Red"));
			Assert.Equal(Color.Red.ToArgb(), timer.BackColor.ToArgb());
			Assert.True(Send(form, "TimerTextColor", "Red"));
			// TimerTextColor is not taken: the colour stays as it was.
			Assert.NotEqual(Color.Red.ToArgb(), timer.ForeColor.ToArgb());
			Assert.False(Send(form, "StartLayout", "Extended"));
		}
		finally
		{
			Send(form, "ButtonsFont", "Arial, 9pt");
			AppSettings.TimerBackColor = back;
		}
	}

	// S22: a printed page shows the game's grid and digits (the preview draws it without the trial check);
	// an image of the game asks the trial check, which refuses here, so nothing is copied.
	[Fact]
	public void APrintedPageShowsTheGameAndAnImageAsksTheTrialCheck()
	{
		PrintDigits.PrintCellSize = 30;
		PrintDigits.PrintCurrent = true;
		PrintDigits.game = new StartSet(Grids.Parse(Grids.Puzzle));
		var page = new Bitmap(827, 1169);
		using (var grfx = Graphics.FromImage(page))
		{
			grfx.Clear(Color.White);
			typeof(PrintDigits).GetMethod("PrintDocument_PrintPage", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null,
				new object[] { null, new PrintPageEventArgs(grfx, new Rectangle(100, 100, 627, 969), new Rectangle(0, 0, 827, 1169), new PageSettings()) });
		}
		// The grid starts 40 pixels in: its first cell holds a 5, its third none.
		Func<int, int> dark = cell =>
		{
			int count = 0;
			// Each probe is the 20 by 20 middle of a 30-pixel cell: cell 0 spans 40 to 70, the
			// probe 45 to 65, 5 pixels in from each side.
			for (int x = 45 + cell * 30; x < 65 + cell * 30; x++)
				for (int y = 45; y < 65; y++)
					if (page.GetPixel(x, y).GetBrightness() < 0.5)
						count++;
			return count;
		};
		Assert.True(dark(0) > 10);
		Assert.Equal(0, dark(2));
		// A pixel on the grid's left line.
		Assert.True(page.GetPixel(40, 200).GetBrightness() < 0.5);

		// The refusal opens the registration page: through a browser that does nothing here.
		string browser = Environment.GetEnvironmentVariable("BROWSER");
		// true is the command that does nothing and succeeds, so no real browser opens.
		Environment.SetEnvironmentVariable("BROWSER", "true");
		var player = Get<GamePlayer>("gamePlayer");
		Set("gamePlayer", new GamePlayer("Ann", null));
		int imaged = PrintDigits.Imaged;
		// Imaged counts saved images; after a refusal it is unchanged.
		Assert.False(PrintDigits.SaveImage(true));
		Assert.Equal(imaged, PrintDigits.Imaged);
		Set("gamePlayer", player);
		Environment.SetEnvironmentVariable("BROWSER", browser);
	}

	// S22: a paper saved while there was a printer does not stop the start when there is none (as here, with no print queue).
	[Fact]
	public void ASavedPaperWithoutAPrinterStillMakesThePrintDocument()
	{
		Config cfg = Config.GetConfig();
		string paper = cfg.PaperName;
		cfg.PaperName = "A4";
		// printDocument is cleared, so CreatePrintDocument makes a new one with the saved paper.
		typeof(PrintDigits).GetField("printDocument", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		typeof(PrintDigits).GetMethod("CreatePrintDocument", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
		cfg.PaperName = paper;
		// CanPrint follows whether the default printer is valid; the saved paper name does not
		// make the start fail.
		Assert.Equal(new PrinterSettings().IsValid, PrintDigits.CanPrint);
	}

	// S22: in the print preview the first Up zooms in from the page as Mono fits it to the window, Down goes back to it
	// and the next Up starts from it again (Mono's Zoom reads 0, then the zoom left over), Shift+P prints.
	[Fact]
	public void PreviewKeysZoomAndShiftPPrints()
	{
		var preview = new PreviewDialog();
		PrintPreviewControl control = preview.previewControl;
		// an A4 page as Mono's preview makes and lays it out in a 1600x1200 screen (it needs a printer for that)
		BindingFlags inner = BindingFlags.Instance | BindingFlags.NonPublic;
		typeof(PrintPreviewControl).GetField("page_infos", inner).SetValue(control, new[] { new PreviewPageInfo(new Bitmap(827, 1169), new Size(827, 1169)) });
		typeof(PrintPreviewControl).GetField("image_size", inner).SetValue(control, new Size(392, 554));
		MethodInfo key = typeof(PreviewDialog).GetMethod("ProcessKey", BindingFlags.Instance | BindingFlags.NonPublic);
		Assert.True((bool)key.Invoke(preview, new object[] { Keys.Up }));
		Assert.False(control.AutoZoom);
		// The first Up zooms 1.2 times from the fitted page: 392 / 827 = 0.474, times 1.2 = 0.569.
		Assert.Equal(392 / 827.0 * 1.2, control.Zoom, 6);
		key.Invoke(preview, new object[] { Keys.Down });
		Assert.True(control.AutoZoom);
		// Up after Down starts again from the fitted zoom, not from the zoom left over.
		key.Invoke(preview, new object[] { Keys.Up });
		Assert.Equal(392 / 827.0 * 1.2, control.Zoom, 6);
		Assert.True((bool)key.Invoke(preview, new object[] { Keys.Shift | Keys.P }));
		// Shift+P closes the preview with OK.
		Assert.Equal(DialogResult.OK, preview.DialogResult);
		preview.Dispose();
	}

	// S23: Help/About shows the version, the quick help from the resources and the links.
	[Fact]
	public void HelpAboutShowsTheQuickHelpAndItsLinks()
	{
		var help = new HelpAbout();
		Assert.Equal(" Sudoku Game. Quick Help ", help.Text);
		var text = (TextBox)help.Controls["HelpText"];
		// Only the first line of the help text is compared, with its trailing space or carriage
		// return trimmed.
		Assert.StartsWith(Local.GetHelpText().Split('\n')[0].TrimEnd(), text.Lines[0]);
		Assert.Contains(text.Lines, line => line.Contains("Ctrl+Q"));
		// The form's third control holds the link and close buttons.
		Control buttons = help.Controls[2];
		Assert.Equal("Visit site", buttons.Controls["HelpSite"].Text);
		Assert.Equal("Write letter", buttons.Controls["HelpMail"].Text);
		Assert.Equal("Close", buttons.Controls["Close"].Text);
		help.Dispose();
	}
}
