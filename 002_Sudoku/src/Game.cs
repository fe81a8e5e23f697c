using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Drawing;
using System.Collections.Specialized;
using System.Windows.Forms;

using Microsoft.Win32;

static class Game
{
	static MainForm mainForm;
	static OneDigits oneDigits;
	static AllDigits allDigits;
	static GameDigits gameDigits;
	static CellDigits cellDigits;
	static LineDigits lineDigits;
	static ColumnDigits colmDigits;
	static TimerButtons timerButtons;
	static GamesButtons gamesButtons;
	static TimerControl timerControl;
	static UpCheckSet upCheckSet;
	static DnCheckSet dnCheckSet;
	static InfoLabel infoLine;
	static InfoLabel statLine;
	static Control[] listControls;
	static ImageButton btnGameLayout;
	static ImageButton btnSizeMinus;
	static ImageButton btnSizePlus;
	static ImageButton btnReflect;
	static ImageButton btnPattern;
	static PlayerInfo playerInfo = new PlayerInfo();
	static GameSolver gameSolver = new GameSolver();
	static GameTester gameTester;
	static bool setPatternsText;
	static FillPage fillPage = FillPage.Saved | FillPage.Plays | FillPage.Synced |
		FillPage.Players | FillPage.Common | FillPage.PCount | FillPage.PGroup | FillPage.PCells;
	static GameState gameState = GameState.InPreset;
	static bool canUndo = true;
	static bool canRedo = true;
	static bool canCell = true;
	static bool lockClear;
	static bool canOutsides;
	static bool showRemained;
	static bool lockProposed;
	static bool nextProposed;
	static bool hideProposed = true;
	static bool canChangeSize = true;
	static System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
	static System.Windows.Forms.Timer timerSolving = new System.Windows.Forms.Timer();
	static bool inLayout;
	static string folderName = "";
	static string itemsFolder = "";
	static string imagesFolder = "";
	static bool commonPrev;
	static GameLayout layoutPrev;
	static string usedPath;
	static string prevPath;
	static string wallPath;
	static GameLayout gameLayout = GameLayout.Basic;
	static bool showDigits = AppSettings.BPlusDigits;
	static bool rightDigits = AppSettings.RightDigits;
	static Size tbSize;
	static bool hasOutsides;
	static int minCellSize;
	static int maxCellSize;
	static int midCellSize;
	static int gapXY;
	static int fromSideL;
	static int fromSideT;
	static int fromSideR;
	static int fromSideB;
	static int cellSize;

	static bool firstTime;
	static Config config = Config.GetConfig();

	static string[] commonColor = { "FrameColor", "GroupColor", "CellsColor", "LinesColor" };
	static string[] excSettings = { "LargeFonts", "AutoDetect", "RunMultiple", "DownloadIn", "CheckEvery",
		"CommonPath", "ShowNewItems", "ItemsPath", "MiniButtons", "PatternPlus", "StartLayout", "PrintCellSize" };
	static int loadCount;
	static int saveCount; // saves queued to the pool and not ended yet
	static DigitList listDigitSys = new DigitList();
	static GamesList listGamesSys = new GamesList();
	static CountList listCountSys = new CountList();
	static GroupList listGroupSys = new GroupList();
	static CellsList listCellsSys = new CellsList();

	static DigitList listDigitPls = new DigitList();
	static GamesList listGamesPls = new GamesList();
	static CountList listCountPls = new CountList();
	static GroupList listGroupPls = new GroupList();
	static CellsList listCellsPls = new CellsList();

	static DigitList listDigitUsr = new DigitList();
	static GamesList listGamesUsr = new GamesList();
	static CountList listCountUsr = new CountList();
	static GroupList listGroupUsr = new GroupList();
	static CellsList listCellsUsr = new CellsList();

	static bool showPlusItems = AppSettings.ShowNewItems;
	internal static PlayedList listPlayed = new PlayedList();
	internal static PlayerList listPlayer = new PlayerList();
	static bool loadLists = true;
	static bool combineLists = true;
	static bool listsCombined;

	static bool inSaving;
	static System.Threading.ReaderWriterLock rwLock = new System.Threading.ReaderWriterLock();
	static bool abortSync;
	static bool isContinue;
	static bool isFinished;

	static StartSet startSet;
	static PlayedGame playedGame;
	static bool exitIsDone;
	static bool forRestart;

	static bool buildPairs = true;
	static HelpAbout helpAbout;

	static bool fillPlayer = true;
	static bool playersAreCreated;
	static PlayerForm playerForm;
	static GamePlayer gamePlayer;
	static GetGameForm getGameForm;
	static NewGameForm newGameForm;

	static bool canStart = true;
	static bool canAccept = true;
	static bool introShown;
	static bool wrongSet;
	static bool clearInfo;

	static bool showSolved;
	static bool showSolving;
	static bool nextSolving;
	static string password;
	static string userName;
	static string setImage;
	static ArrayList lists;
	static DateTime waitForSystem = DateTime.MinValue;
	static object showInfo;

	static int solved;
	static int remained;
	static int existCount;
	static int digitCount = -1;
	static bool inFlags;
	static bool isSolved;
	static bool isExist;
	static bool isClear;
	static bool isMulti;
	static bool solveError;
	static bool digitsFound;
	static bool solveForSave;

	public static bool showEdits;
	public static bool canNew;
	public static bool canGames;
	public static bool canClear;
	public static bool canEmpty;
	public static bool canSave;
	public static bool canPattern;
	public static bool canPreset;

	[DllImport("user32.dll", EntryPoint = "SystemParametersInfo")]
	static extern bool SystemParametersInfo(uint action, uint param, StringBuilder inOut, uint flags);

	[DllImport("user32.dll", EntryPoint = "WindowFromPoint")]
	static extern IntPtr WindowFromPoint(Point point);

#if NET20
	public static GameDigits GameDigits { get { return gameDigits; } }

	static GameTester GameTester
	{
		get
		{
			if (gameTester == null)
			{
				return gameTester = new GameTester();
			}
			return gameTester;
		}
	}

	static Game()
	{
		SetMinMaxCellSizes();
	}
#else
	public static GameDigits GameDigits => gameDigits;

	static GameTester GameTester => gameTester ?? (gameTester = new GameTester());

	static Game() => SetMinMaxCellSizes();
#endif

	static void SetMinMaxCellSizes()
	{
		minCellSize = AppSettings.StartCellSize;

		maxCellSize = minCellSize + AppSettings.GameCellsPlus;
		midCellSize = minCellSize + (AppSettings.GameCellsPlus + 1) / 2;
	}

	public static bool Initiate(string[] args)
	{
		var form = mainForm = (MainForm)Program.MainForm;
		BaseForm.ColorsLeader = form;

		form.Name = "Sudoku";
		form.Icon = Icons.GetIcon("Project");

		form.AllowDrop = true;
		form.DragDrop += MainForm_DragDrop;
		form.DragOver += MainForm_DragOver;
		form.DoubleClick += MainForm_DoubleClick;
		form.ApplySettings += ProcessSettings;

		GameFinder.listDigit = DigitList;
		GameFinder.listGames = GamesList;
		GameFinder.listCells = CellsList;
		GameFinder.listPlayed = PlayedList;

		GameGenerator.listDigit = DigitList;
		GameGenerator.autoAddSolved = AppSettings.AutoAddSolved;
		GameGenerator.autoSaveClear = AppSettings.AutoSaveClear;

		DigitsHolder.GameSymbols = AppSettings.UseSymbols;
		DigitsHolder.MaxGroupLuma = AppSettings.MaxGroupLight;

		InfoLabel infoLine = Game.infoLine = new InfoLabel();
		InfoLabel statLine = Game.statLine = new InfoLabel();
		infoLine.InfoTime = AppSettings.ShowInfoSpan;
		statLine.InfoTime = AppSettings.ShowStatSpan;
		TimerControl.NShowText = AppSettings.TimerShown;
		TimerControl.OnEndText = AppSettings.TimerOnEnd;
		TimerControl.IsOffText = AppSettings.TimerIsOff;
		StartSet.CanDeleteItems = AppSettings.CanDeleteGames;
		PlayedGame.CanDeleteItems = AppSettings.CanDeletePlayed;
		GamePlayer.CanDeleteItems = AppSettings.CanDeletePlayer;
		GroupPattern.CanDeleteItems = AppSettings.CanDeleteGroup;
		CountPattern.CanDeleteItems = AppSettings.CanDeleteCount;
		CellsPattern.CanDeleteItems = AppSettings.CanDeleteCells;
		NewGameForm.ShowPlayedCount = AppSettings.ShowPlayedCount;

		SetupStaticColors();
		LoadPreferences();
		SetStaticPreferences();
		SetupSelfDrawnMenu(true);

		timerButtons = new TimerButtons();
		gameDigits = new GameDigits(true);

		listControls = new Control[]
		{
			allDigits = new AllDigits(), oneDigits = new OneDigits(), gameDigits,
			colmDigits = new ColumnDigits(), lineDigits = new LineDigits(), cellDigits = new CellDigits(),
			gamesButtons = new GamesButtons(), timerControl = timerButtons.timer,
			upCheckSet = new UpCheckSet(), dnCheckSet = new DnCheckSet(),
		};

		var isSmallScreen = Program.SmallScreen;
		var cs = isSmallScreen ? 21 : 27;
		fromSideR = fromSideT = fromSideL = cs;

		if (!isSmallScreen)
		{
			fromSideL = Program.GetScaledSize(fromSideL);
		}
		fromSideL += 2;
		fromSideR += 2;
		fromSideT += PaintedForm.topSize;

		gameDigits.Parent = form;
		cellDigits.Parent = colmDigits.Parent = lineDigits.Parent =
			oneDigits.Parent = allDigits.Parent = form;
		form.showMenu = allDigits;
		timerButtons.Parent = form;
		statLine.Parent = infoLine.Parent = dnCheckSet.Parent =
			upCheckSet.Parent = playerInfo.Parent =
			gamesButtons.Parent = form;

		timerControl.SetFocus = gameDigits;
		statLine.TextAlign = StringAlignment.Far;

		infoLine.Click += InfoLine_Click;
		statLine.Click += InfoLine_Click;
		playerInfo.DoubleClick += Player_Click;
		timerSolving.Interval = 1000;
		timer.Tick += Timer_Tick;
		timerSolving.Tick += Solve_Tick;
		ControlSet.Click += Control_Click;

		var btnSize = Program.GetScaledSize(13);
		var tbs = new Size(btnSize, btnSize);
		if (AppSettings.MiniButtons)
		{
			var btnLayout = btnGameLayout = new ImageButton();
			var btnMinus = btnSizeMinus = new ImageButton();
			var btnPlus = btnSizePlus = new ImageButton();
			btnLayout.Size = btnMinus.Size = btnPlus.Size = tbs;

			btnPlus.Parent = btnMinus.Parent = btnLayout.Parent = form;
			btnLayout.Name = "GLayout";
			btnMinus.Name = "SizeSub";
			btnPlus.Name = "SizeAdd";
			Local.SetToolTip(btnLayout);
			Local.SetToolTip(btnMinus);
			Local.SetToolTip(btnPlus);
			btnLayout.Click += Button_ChangeGameLayout;
			btnMinus.Click += Button_ChangeSize;
			btnPlus.Click += Button_ChangeSize;

			btnLayout.ImageIndex = 0;
			btnMinus.ImageIndex = 4;
			btnPlus.ImageIndex = 5;
		}


		if (AppSettings.PatternPlus)
		{
			var btnReflect = Game.btnReflect = new ImageButton();
			var btnPattern = Game.btnPattern = new ImageButton();
			btnReflect.Size = btnPattern.Size = tbs;

			btnPattern.Parent = btnReflect.Parent = form;
			btnReflect.Name = "ReflectIt";
			btnReflect.Click += InPattern_Click;
			btnPattern.Name = "InPattern";
			btnPattern.Click += InPattern_Click;

			btnPattern.ImageIndex = 6;
			btnReflect.ImageIndex = 7;
			btnPattern.Visible = false;
			Local.SetToolTip(btnPattern);
			btnReflect.Visible = false;
			Local.SetToolTip(btnReflect);
		}
		SetupGameColors(null);
		NewControlsLayout();
		SetPreferences(firstTime);
		var conf = Config.GetConfig();

		if (!firstTime || !AppSettings.CommonItems)
		{
			LoadLists();
		}
		if (args.Length > 0)
		{
			foreach (string curArg in args)
			{
				string tmpArg = curArg.ToLower();
				if ((tmpArg.StartsWith("/") || tmpArg.StartsWith("-")) && (tmpArg.IndexOf("n:") == 1 || tmpArg.IndexOf("p:") == 1))
				{
					switch (tmpArg.Substring(1, 2))
					{
						case "n:":
							userName = TrimQuotes(curArg.Substring(3));
							break;
						case "p:":
							password = TrimQuotes(curArg.Substring(3));
							break;
					}
				}
				else
				{
					string fullPath = curArg;
					if (!Path.IsPathRooted(fullPath))
					{
						string combpath = Paths.Combine(Paths.ApplicationPath, fullPath);
						if (!File.Exists(combpath))
						{
							combpath = Paths.Combine(Paths.PrivateDataPath, fullPath);
						}
						if (File.Exists(combpath))
						{
							fullPath = combpath;
						}
					}
					if (Common.IsImageFile(fullPath))
					{
						setImage = fullPath;
					}
					else if (Common.IsItemsFile(fullPath))
					{
						if (lists == null)
						{
							lists = new ArrayList();
						}
						lists.Add(fullPath);
					}
				}
			}
		}
		InputLanguage.CurrentInputLanguage = conf.CommonInputLanguage;

		string lang = conf.Language;
		bool bHasLang = lang == "" ? Local.SetUserLanguage(false) : false;
		if (!bHasLang && lang != "" && lang != "Internal")
		{
			bHasLang = Local.SetLanguage(lang, false);
		}
		ApplyLanguage();
		SoundService.PlaySound("Begin");
		SetupLanguagesMenu(form);
		SetupContextMenu(form);
		SetupBacksMenu(form);

		var soundHandler = new EventHandler(Sound_Selected);
		ContextMenuEx cm = ContextMenuEx.GetContextMenu(form);
		MenuItemEx miSet = cm.Add("Sounds");
		miSet.Popup += SoundsMenu_Popup;
		miSet.Add("PlaySounds", soundHandler);
		miSet.AddSeparator();
		foreach (string sn in SoundService.SoundNames)
		{
			miSet.Add(sn, soundHandler);
		}

		var buttonsHandler = new EventHandler(Buttons_Selected);
		cm = ContextMenuEx.GetContextMenu(gamesButtons);
		cm.Popup += Buttons_Popup;
		if (Application.RenderWithVisualStyles)
		{
			cm.Add("SysShape", buttonsHandler);
		}
		cm.Add("BoldFont", buttonsHandler);
		cm.Add("HideThem", buttonsHandler);

		Application.Idle += Application_Idle;
		form.Activated += MainForm_Activated;
		form.Deactivate += MainForm_Deactivated;

		digitCount = -1;

		return true;
	}

	static void SetAppSettingsProperty(string name, string nameGet, object target)
	{
		SetAppSettingsProperty(name, nameGet, nameGet, target);
	}

	static void SetAppSettingsProperty(string name, string nameGet, string nameSet, object target)
	{
		if (IsThisName(name, nameGet))
		{
			AppSettings.SetProperty(nameGet, nameSet, target);
		}
	}

	static void SetupStaticColors()
	{
		DigitsHolder.CmnFrameColor = AppSettings.FrameColor;
		DigitsHolder.CmnCellsColor = AppSettings.CellsColor;
		DigitsHolder.CmnGroupColor = AppSettings.GroupColor;
		DigitsHolder.CmnLinesColor = AppSettings.LinesColor;
	}

	static void SetupGameColors(string name)
	{
		OneDigits oneDigits = Game.oneDigits;
		AllDigits allDigits = Game.allDigits;
		GameDigits gameDigits = Game.gameDigits;
		CellDigits cellDigits = Game.cellDigits;
		LineDigits lineDigits = Game.lineDigits;
		ColumnDigits colmDigits = Game.colmDigits;

		if (AppSettings.NewBacksColors &&
			(!AppSettings.OnlyCommon || !AppSettings.IsExist("CellsColor")))
		{
			SetAppSettingsProperty(name, "HorzCellsColor", "CellsColor", lineDigits);
			SetAppSettingsProperty(name, "VertCellsColor", "CellsColor", colmDigits);

			SetAppSettingsProperty(name, "BlocCellsColor", "CellsColor", cellDigits);
			SetAppSettingsProperty(name, "BlocCellsColor", cellDigits);

			SetAppSettingsProperty(name, "CAllCellsColor", "CellsColor", allDigits);
			SetAppSettingsProperty(name, "COneCellsColor", "CellsColor", oneDigits);

			SetAppSettingsProperty(name, "GameCellsColor", "CellsColor", gameDigits);
		}
		else
		{
			cellDigits.BlocCellsColor = AppSettings.CellsColor;
		}

		if (AppSettings.NewBacksColors)
		{
			SetAppSettingsProperty(name, "SameGradColor", gameDigits);
			SetAppSettingsProperty(name, "CellGradColor", cellDigits);
			SetAppSettingsProperty(name, "BlocGradColor", cellDigits);
			SetAppSettingsProperty(name, "CellCellsColor", cellDigits);
			SetAppSettingsProperty(name, "CAllGradColor", "GradColor2", allDigits);
			SetAppSettingsProperty(name, "COneGradColor", "GradColor2", oneDigits);
			SetAppSettingsProperty(name, "GameGradColor", "GradColor2", gameDigits);
			SetAppSettingsProperty(name, "HorzGradColor", "GradColor2", lineDigits);
			SetAppSettingsProperty(name, "VertGradColor", "GradColor2", colmDigits);
		}

		if (AppSettings.NewLinesColors)
		{
			if (!AppSettings.OnlyCommon || !AppSettings.IsExist("GroupColor"))
			{
				SetAppSettingsProperty(name, "HorzGroupColor", "GroupColor", lineDigits);
				SetAppSettingsProperty(name, "VertGroupColor", "GroupColor", colmDigits);
				SetAppSettingsProperty(name, "BlocGroupColor", "GroupColor", cellDigits);
				SetAppSettingsProperty(name, "CAllGroupColor", "GroupColor", allDigits);
				SetAppSettingsProperty(name, "COneGroupColor", "GroupColor", oneDigits);
				SetAppSettingsProperty(name, "GameGroupColor", "GroupColor", gameDigits);
			}
		}

		if (AppSettings.NewLinesColors)
		{
			if (!AppSettings.OnlyCommon || !AppSettings.IsExist("LinesColor"))
			{
				SetAppSettingsProperty(name, "HorzLinesColor", "LinesColor", lineDigits);
				SetAppSettingsProperty(name, "VertLinesColor", "LinesColor", colmDigits);
				SetAppSettingsProperty(name, "BlocLinesColor", "LinesColor", cellDigits);
				SetAppSettingsProperty(name, "CAllLinesColor", "LinesColor", allDigits);
				SetAppSettingsProperty(name, "COneLinesColor", "LinesColor", oneDigits);
				SetAppSettingsProperty(name, "GameLinesColor", "LinesColor", gameDigits);
			}
		}

		if (AppSettings.NewFrameColors)
		{
			SetAppSettingsProperty(name, "CAllCellColor", "CellColor", allDigits);
			SetAppSettingsProperty(name, "GameCellColor1", "CellColor1", gameDigits);
			SetAppSettingsProperty(name, "GameCellColor2", "CellColor2", gameDigits);
		}

		if (AppSettings.NewDigitColors)
		{
			SetAppSettingsProperty(name, "CAllDigitColor", "DigitColor", allDigits);
			SetAppSettingsProperty(name, "COneDigitColor", "DigitColor", oneDigits);
			SetAppSettingsProperty(name, "GameDigitColor", "DigitColor", gameDigits);

			OutsideDigits.CommonDigitColor = AppSettings.OutsDigitColor;

			SetAppSettingsProperty(name, "CAllCurrColor", "CurrColor", allDigits);

			SetAppSettingsProperty(name, "GameCurrColor", "CurrColor", gameDigits);
			SetAppSettingsProperty(name, "GameSameColor", "SameColor", gameDigits);
			SetAppSettingsProperty(name, "GameBothColor", "BothColor", gameDigits);
			SetAppSettingsProperty(name, "GameNextColor", "NextColor", gameDigits);
			OutsideDigits.CommonSameColor = AppSettings.OutsSameColor;

			SetAppSettingsProperty(name, "GameUsersColor", "UsersColor", gameDigits);
			SetAppSettingsProperty(name, "CAllCountColor", "UsersColor", allDigits);
			SetAppSettingsProperty(name, "COneCountColor", "UsersColor", oneDigits);
			SetAppSettingsProperty(name, "CAllRemndColor", "RemainedColor", allDigits);
			SetAppSettingsProperty(name, "COneRemndColor", "RemainedColor", oneDigits);
			SetAppSettingsProperty(name, "GameKeepColor1", "KeepColor1", gameDigits);
			SetAppSettingsProperty(name, "GameKeepColor2", "KeepColor2", gameDigits);
		}
		if (IsThisName(name, "TimerTextColor")) timerControl.ForeColor = AppSettings.TimerTextColor;
		if (IsThisName(name, "TimerBackColor")) timerControl.BackColor = AppSettings.TimerBackColor;
	}

	// Shows the context menu of the control chosen by the function key
	static void ShowContextMenu(Keys keyCode)
	{
		Control control = mainForm;
		switch (keyCode)
		{
			case Keys.F5: control = gameDigits; break;
			case Keys.F6: control = cellDigits; break;
			case Keys.F7: control = lineDigits; break;
			case Keys.F8: control = colmDigits; break;
			case Keys.F9: control = allDigits; break;
			case Keys.F10: control = dnCheckSet; break;
			case Keys.F11: control = gamesButtons; break;
			case Keys.F12: control = timerControl; break;
		}
		if (control.Visible)
		{
			ContextMenu cm = control.ContextMenu;
			if (cm != null)
			{
				cm.Show(control == mainForm ? mainForm.showMenu : control, Point.Empty);
			}
		}
	}

	static void SetupContextMenu(BaseForm form)
	{
		var handler = new EventHandler(MenuItem_Click);
		var cm = ContextMenuEx.GetContextMenu(form);
		cm.Popup += ContextMenu_Popup;
		cm.Add("HelpItem", handler, Shortcut.F1);
		cm.Add("ToolTips", handler, Shortcut.F2);
		cm.Add("AlignAll", handler, Shortcut.F3);
	}

	static void SetupLanguagesMenu(Form form)
	{
		if (Languages.Names.Count == 0)
		{
			return;
		}
		var handler = new EventHandler(Language_Selected);
		var cm = ContextMenuEx.GetContextMenu(form);
		MenuItemEx mi = cm.Add("Language");
		mi.Popup += ContextMenu_Popup;
		mi.Add("Internal", handler);
		mi.AddSeparator();
		foreach (string name in Languages.Names)
		{
			mi.Add(name, handler);
		}
		mi.AddSeparator();
		mi.Add("Refresh", handler);
	}

	static void SetupBacksMenu(Form form)
	{
		var handler = new EventHandler(Backs_Selected);
		var cm = ContextMenuEx.GetContextMenu(form);
		MenuItemEx mi = cm.Add("Backs");
		mi.Popup += BacksMenu_Popup;
		cm.Add("Gradient", handler);
		cm.Add("SameBack", handler);
		cm.AddSeparator();
		cm.Add("SysColor", handler);
		cm.Add("LightTop", handler);
		cm.AddSeparator();
		cm.Add("SetItems", handler);
		cm.Add("Settings", handler, Shortcut.F4);
		cm.Add("ForItems", handler);
		cm.AddSeparator();
		cm.Add("GameBack", handler);
		cm.Add("FontMode", handler);
		cm.Add("SetFocus", handler);

		mi.Add("OneImage", handler);
		mi.Add("Textured", handler);
		mi.Add("ITexture", handler);
		mi.AddSeparator();

		var names = BacksService.Names;
		if (names.Count > 0)
		{
			foreach (string name in names)
			{
				mi.Add(name, handler);
			}
			mi.AddSeparator();
		}
		int count = BacksService.FolderCount;
		if (count > 0)
		{
			for (int i = 0; i < count; i++)
			{
				string name = (string)BacksService.FolderNames[i];
				var files = (string[])BacksService.FolderFileNames[i];
				MenuItemEx node = mi.Add(name, null, Shortcut.None, true);
				node.Select += FolderMenu_Select;
				node.Popup += FolderMenu_Popup;
				for (int j = 0; j < files.Length; j++)
				{
					node.Add(files[j], BacksPlus_Selected, Shortcut.None, true);
				}
			}
			mi.AddSeparator();
		}
		mi.Add("ExtImage", handler);
	}

	static void Buttons_Popup(object sender, EventArgs ea)
	{
		Config conf = Config.GetConfig();
		foreach (MenuItemEx mi in ((Menu)sender).MenuItems)
		{
			bool chk = false;
			switch (mi.Name)
			{
				case "BoldFont": chk = conf.BoldGameButtons; break;
				case "SysShape": chk = conf.SystemGameButtons; break;
				case "HideThem": chk = conf.HideDisabledButtons; break;
				default: continue;
			}
			mi.Checked = chk;
		}
	}

	static void ContextMenu_Popup(object sender, EventArgs ea)
	{
		Config conf = Config.GetConfig();
		foreach (MenuItemEx mi in ((Menu)sender).MenuItems)
		{
			bool chk = false;
			bool enb = true;
			switch (mi.Name)
			{
				case "ToolTips": chk = conf.ShowToolTips; break;
				case "AlignAll": chk = conf.CaptureThem; break;
				case "SameBack": chk = conf.HaveSameBack; break;
				case "GameBack": chk = conf.ColoredCell; break;
				case "FontMode": chk = !conf.SystemSmoothing; break;
				case "Gradient": chk = conf.GradientBacks; break;
				case "SetFocus": chk = conf.SetFocusFrame; break;
				case "SysColor": chk = conf.ColorsSystem; break;
				case "LightTop": enb = BrushedForm.CanGradient; chk = BrushedForm.BackGradient; break;
				case "SetItems": enb = !AppSettings.InRemovable; chk = conf.CommonItems; break;
				case "Refresh": enb = LocalBase.Language != "Internal"; break;
				default: chk = mi.Name == LocalBase.Language; break;
			}
			mi.Checked = chk;
			mi.Enabled = enb;
		}
	}

	static void BacksMenu_Popup(object sender, EventArgs ea)
	{
		folderName = "";
		Config conf = Config.GetConfig();
		string filename, foldername, fullname;
		conf.GetCurrentTexture(out filename, out foldername, out fullname);

		foreach (MenuItemEx mi in ((Menu)sender).MenuItems)
		{
			string name = mi.Name;
			string sc = mi.Text;
			if (MenuItemEx.IsSeparator(sc))
				continue;
			bool chk = false;
			if (Common.IsEmpty(name))
			{
				mi.DefaultItem = mi.IsParent && foldername == sc;
			}
			else
			{
				switch (name)
				{
					case "Textured": chk = conf.MainTextured; break;
					case "OneImage": chk = conf.CommonForAll; break;
					case "ITexture": chk = (filename == "" && fullname == ""); break;
					case "ExtImage": chk = fullname != ""; break;
					default: chk = foldername == "" && filename == name; break;
				}
			}
			mi.Checked = chk;
		}
	}

	static void FolderMenu_Popup(object sender, EventArgs ea)
	{
		string filename, foldername, fullname;
		config.GetCurrentTexture(out filename, out foldername, out fullname);
		bool select = foldername == folderName;
		foreach (MenuItemEx mi in ((Menu)sender).MenuItems)
		{
			mi.Checked = select && filename == mi.Text;
		}
	}

	static void FolderMenu_Select(object sender, EventArgs ea)
	{
		folderName = ((MenuItem)sender).Text;
	}

	static void SoundsMenu_Popup(object sender, EventArgs ea)
	{
		var mi = (Menu)sender;
		mi.MenuItems[0].Checked = SoundService.PlaySounds;
		for (int i = 2, count = mi.MenuItems.Count; i < count; i++)
		{
			mi.MenuItems[i].Checked =
				(SoundService.SoundParts & (1 << (i - 2))) != 0;
		}
	}

	static void Language_Selected(object sender, EventArgs ea)
	{
		string name = ((MenuItemEx)sender).Name;
		bool isOk = name == "Refresh" ? Local.SetLanguage(LocalBase.Language, true) :
			Local.SetLanguage(name, false);
		if (isOk)
		{
			ApplyLanguage();
		}
	}

	static void Sound_Selected(object sender, EventArgs ea)
	{
		int index = ((MenuItem)sender).Index;
		if (index == 0)
		{
			SoundService.PlaySounds = !SoundService.PlaySounds;
		}
		else
		{
			SoundService.SoundParts ^= (1 << (index - 2));
		}
	}

	static void MenuItem_Click(object sender, EventArgs ea)
	{
		var item = (MenuItemEx)sender;
		switch (item.Name)
		{
			case "HelpItem": ShowHelpAbout(); break;
			case "ToolTips": ChangeToolTips(); break;
			case "AlignAll": ChangeAlignAll(); break;
		}
	}

	static void Buttons_Selected(object sender, EventArgs ea)
	{
		MenuItemEx item = (MenuItemEx)sender;
		switch (item.Name)
		{
			case "SysShape": ChangeSysShape(false, false); break;
			case "BoldFont": ChangeBoldFont(false, false); break;
			case "HideThem": ChangeHideThem(false, false); break;
		}
	}

	static void BacksPlus_Selected(object sender, EventArgs ea)
	{
		ChangeTexture(folderName, ((MenuItem)sender).Text, "", false, false);
	}

	static void Backs_Selected(object sender, EventArgs ea)
	{
		folderName = "";
		Config conf = Config.GetConfig();
		var name = ((MenuItemEx)sender).Name;
		switch (name)
		{
			case "Settings": OpenSettings(); break;
			case "ExtImage": BrowseForImage(); break;
			case "Textured": ChangeTextured(); break;
			case "Gradient": ChangeGradient(); break;
			case "SysColor": ChangeSysColor(Common.IsShift); break;
			case "LightTop": ChangeBackGrad(Common.IsShift, Common.IsControl); break;
			case "OneImage": ChangeAllForLayout(!conf.CommonForAll); break;
			case "SetFocus":
				conf.SetFocusFrame = !conf.SetFocusFrame;
				RefreshFocused();
				break;
			case "SameBack": BaseForm.SameColors = conf.HaveSameBack = !conf.HaveSameBack; break;
			case "GameBack": DigitsHolder.CanGradient = conf.ColoredCell = !conf.ColoredCell; break;
			case "FontMode": DigitsHolder.SystemSmoothing = conf.SystemSmoothing = !conf.SystemSmoothing; break;
			case "ForItems":
				Program.Open(Common.IsNone ? Paths.UsersFilesPath : Paths.PrivateDataPath); break;
			case "SetItems":
				conf.CommonItems = Common.AskFor("UseItems");
				if (conf.CommonItems != AppSettings.CommonItems &&
					Common.AskFor("Restart"))
				{
					Exit(forRestart = true);
				}
				break;
			default: ChangeTexture("", name, "", false, false); break;
		}
	}

	static void MainForm_DoubleClick(object sender, EventArgs ea)
	{
		BrowseForImage();
	}

	static void BrowseForImage()
	{
		string filename, foldername, fullname;
		config.GetCurrentTexture(out filename, out foldername, out fullname);
		BrowseForStuff(false, fullname);
	}

	static void BrowseForStuff(bool forItems, string filePath)
	{
		string fullPath = "";
		OpenFileDialog dlg = (OpenFileDialog)Local.LocalizeFileDialog(true);
		dlg.FileName = "";
		dlg.Multiselect = forItems;

		if (filePath != "")
		{
			fullPath = Path.GetDirectoryName(filePath);
			if (Directory.Exists(fullPath))
			{
				dlg.FileName = Path.GetFileName(filePath);
			}
			else
			{
				fullPath = "";
			}
		}
		if (fullPath == "")
		{
			fullPath = forItems ? config.SudokuItemsDir : config.TexturesDir;
		}
		if (fullPath == "")
		{
			fullPath = forItems ? itemsFolder : imagesFolder;
		}
		if (fullPath == "" || !Directory.Exists(fullPath))
		{
			fullPath = forItems ? Paths.UsersFilesPath : Paths.PrivateDataPath;
		}
		dlg.FilterIndex = forItems ? 2 : 1;
		dlg.InitialDirectory = fullPath;

		if (dlg.ShowDialog() == DialogResult.OK)
		{
			SetStuff(dlg.FileNames);
		}
		else
		{
			fullPath = dlg.InitialDirectory;
			if (dlg.FilterIndex == 1)
				imagesFolder = fullPath;
			else if (dlg.FilterIndex == 2)
				itemsFolder = fullPath;
			else if (forItems)
				itemsFolder = fullPath;
			else
				imagesFolder = fullPath;
		}
	}

	static void SetStuff(string[] filePaths)
	{
		string filePath = filePaths[0];
		if (Common.IsImageFile(filePath))
		{
			SetTexture(filePath);
		}
		else if (Common.IsItemsFile(filePath))
		{
			ImportItems(filePaths);
		}
		else
		{
			Common.ShowNamedInfo("Extension");
		}
	}

	static void SetTexture(string filePath)
	{
		if (File.Exists(filePath))
		{
			ChangeTexture("", "", filePath, false, false);
			imagesFolder = config.TexturesDir = Path.GetDirectoryName(filePath);
		}
	}

	static void ChangeAllForLayout(bool common)
	{
		ChangeBoldFont(true, common);
		ChangeSysShape(true, common);
		ChangeHideThem(true, common);
		ChangeTexture("", "", "", true, common);
		SetConfigLayout(common);
	}

	static void SetConfigLayout(bool common)
	{
		config.CommonForAll = common;
		config.GameLayout = gameLayout;
	}

	static void SetLayoutPref(bool common)
	{
		layoutPrev = config.GameLayout;
		commonPrev = config.CommonForAll;
		SetConfigLayout(common);
	}

	static void ResetLayoutPref()
	{
		config.GameLayout = layoutPrev;
		config.CommonForAll = commonPrev;
	}

	static void SetButtonsFont(ButtonSet buttons)
	{
		bool isTM = buttons == timerButtons;
		var font0 = Fonts.GetFont("ButtonsFont", "Arial", 9f);
		float size = Convert.ToSingle(Math.Round((isTM ? 0.6f : 0.48f) * font0.Size * buttons.ButtonHeight / font0.Height, 2));
		buttons.Font = Fonts.GetFont(font0.Name, size < font0.Size ? font0.Size : size,
			(config.BoldGameButtons ? FontStyle.Bold : 0));
	}

	static void SetButtonsHiding()
	{
		timerButtons.HideButtons = gamesButtons.HideButtons = config.HideDisabledButtons;
	}

	static void SetButtonsStyle()
	{
		TimerButtons tb = timerButtons;
		GamesButtons gb = gamesButtons;

		if (config.SystemGameButtons)
		{
			gb.ControlStyle = FlatStyle.Standard;
			tb.Button.FlatStyle = FlatStyle.Standard;
			if (Application.RenderWithVisualStyles)
			{
				gb.ForeColor = tb.Button.ForeColor = Color.Black;
			}
		}
		else
		{
			gb.ControlStyle = FlatStyle.Popup;
			tb.Button.FlatStyle = FlatStyle.Popup;
			if (Application.RenderWithVisualStyles)
			{
				gb.ForeColor = tb.Button.ForeColor = mainForm.ControlFore;
			}
		}
	}

	static void ChangeHideThem(bool byLayout, bool common)
	{
		Config conf = Config.GetConfig();
		bool oldValue = conf.HideDisabledButtons;
		bool newValue;
		if (byLayout)
		{
			SetLayoutPref(common);
			newValue = conf.HideDisabledButtons;
		}
		else
		{
			newValue = !oldValue;
			conf.HideDisabledButtons = newValue;
		}
		if (newValue != oldValue)
		{
			SetButtonsHiding();
		}
		if (byLayout)
		{
			ResetLayoutPref();
		}
	}

	static void ChangeBoldFont(bool byLayout, bool common)
	{
		Config conf = Config.GetConfig();
		bool oldValue = conf.BoldGameButtons;
		bool newValue;
		if (byLayout)
		{
			SetLayoutPref(common);
			newValue = conf.BoldGameButtons;
		}
		else
		{
			newValue = !oldValue;
			conf.BoldGameButtons = newValue;
		}
		if (newValue != oldValue)
		{
			SetButtonsFont(timerButtons);
			SetButtonsFont(gamesButtons);
		}
		if (byLayout)
		{
			ResetLayoutPref();
		}
	}

	static void ChangeSysShape(bool byLayout, bool common)
	{
		Config conf = Config.GetConfig();
		bool oldValue = conf.SystemGameButtons;
		bool newValue;
		if (byLayout)
		{
			SetLayoutPref(common);
			newValue = conf.SystemGameButtons;
		}
		else
		{
			newValue = !oldValue;
			conf.SystemGameButtons = newValue;
		}
		if (newValue != oldValue)
		{
			SetButtonsStyle();
		}
		if (byLayout)
		{
			ResetLayoutPref();
		}
	}

	static bool SetWallpaper()
	{
		if (!File.Exists(usedPath))
		{
			var wallpaper = new System.Text.StringBuilder(260);
			if (SystemParametersInfo(0x0073, (uint)wallpaper.Capacity, wallpaper, 0))
			{
				usedPath = wallpaper.ToString();
			}
			if (!File.Exists(usedPath))
			{
				// Если пока неизвестен путь к файлу, ничего не выполняем
				return false;
			}
		}
		try
		{
			var wallExist = File.Exists(wallPath);
			var usedLength = new FileInfo(usedPath).Length;
			// Если размеры файлов, используемого и временного отличаются
			var wallLength = wallExist ? new FileInfo(wallPath).Length : 0;
			if (wallLength != usedLength)
			{
				// Определить имя для нового временного файла как 'Desktop_1' или 'Desktop_2'
				string newNamePart = wallExist ? Path.GetFileNameWithoutExtension(wallPath) : "_2";
				newNamePart = "Desktop" + (newNamePart.EndsWith("_2") ? "_1" : "_2");
				string wallCopy = Path.Combine(Paths.UserAppDataPath, newNamePart + Path.GetExtension(usedPath));
				// Перезаписать текущий временный файл тем, что используется как десктоп
				File.Copy(usedPath, wallCopy, true);
				// Дожидаться появления файла на диске
				int times = 10;
				while (!File.Exists(wallCopy) && --times > 0)
				{
					Thread.Sleep(90);
				}
				if (!File.Exists(wallCopy))
				{
					return false;
				}
				// Используемый файл стал неиспользуемым, подлежащим стиранию
				prevPath = wallPath;
				// Файл, который теперь используется в качестве десктопа
				wallPath = wallCopy;
				return true;
			}
		}
		catch { }
		return false;
	}

	static bool WallpaperUsage(bool back, bool next)
	{
		Config conf = Config.GetConfig();
		if (back)
		{
			showInfo = conf.DesktopBack = !conf.DesktopBack;
			SetMainFormBack();
			return true;
		}
		else if (next)
		{
			showInfo = conf.ChangeBacks = !conf.ChangeBacks;
			return true;
		}
		return false;
	}

	static void ChangeTexture(string folder, string name, string path, bool byLayout, bool common)
	{
		bool isInternal = name == "ITexture";
		if (isInternal && WallpaperUsage(Common.IsShift, Common.IsControl))
		{
			return;
		}
		Config conf = Config.GetConfig();
		string filename, foldername, fullname;
		conf.GetCurrentTexture(out filename, out foldername, out fullname);
		if (byLayout)
		{
			SetLayoutPref(common);
		}
		else if (isInternal)
		{
			conf.SetCurrentTexture("", "", "");
		}
		else if (path != "")
		{
			conf.SetCurrentTexture("", "", path);
			conf.DesktopBack = false;
		}
		else if (BacksService.GetPath(folder, name) != null)
		{
			conf.SetCurrentTexture(name, folder, "");
			conf.DesktopBack = false;
		}
		if (!conf.SameCurrentTexture(filename, foldername, fullname) && !conf.DesktopBack)
		{
			SetMainFormBack();
		}
		if (byLayout)
		{
			ResetLayoutPref();
		}
	}

	static void SetMainFormBack()
	{
		Config conf = Config.GetConfig();
		MainForm form = mainForm;
		if (conf.DesktopBack)
		{
			SetWallpaper();
			form.SetTexture(wallPath);
		}
		else
		{
			string foldername, filename, fullPath;
			conf.GetCurrentTexture(out filename, out foldername, out fullPath);
			if (fullPath == "")
			{
				fullPath = BacksService.GetPath(foldername, filename);
			}
			BrushedForm.FullImageSize = conf.FullImageSize;
			if (fullPath != null && File.Exists(fullPath))
			{
				form.SetTexture(fullPath);
			}
			else
			{
				form.SetTexture(Images.GetBitmap("Back"));
			}
		}
		SetBackColors();
	}

	static Control RefreshFocused()
	{
		Control control = mainForm.ActiveControl;
		if (control != null)
		{
			if (!(control is BaseControl))
			{
				control = control.Parent;
			}
			var baseControl = control as BaseControl;
			if (baseControl != null)
			{
				baseControl.RefreshAll();
			}
			return baseControl;
		}
		return null;
	}

	static void SetBackColors()
	{
		Config conf = Config.GetConfig();
		mainForm.SetBackColor(conf.SetWallpaper);
		BaseForm.SetFormsColors();

		if (Application.RenderWithVisualStyles)
		{
			gamesButtons.ForeColor = timerButtons.Button.ForeColor =
				conf.SystemGameButtons ? Color.Black : mainForm.ControlFore;
		}
		Control focused = conf.SetFocusFrame ? RefreshFocused() : null;
		DigitsHolder.RefreshForGroups(focused);
		Caption.RefreshAll();
	}

	static void ChangeSysColor(bool shift)
	{
		Config conf = Config.GetConfig();
		if (shift)
		{
			showInfo = BaseForm.ActiveColor = conf.ActiveColor = !conf.ActiveColor;
			BaseForm.SetSystemColors();
		}
		else
		{
			showInfo = BaseForm.SystemLeader = conf.ColorsSystem = !conf.ColorsSystem;
		}
		SetBackColors();
	}

	static void ChangeBackGrad(bool shift, bool control)
	{
		Config conf = Config.GetConfig();
		if (control)
		{
			showInfo = BaseForm.LightSystem = conf.LightSystem = !conf.LightSystem;
		}
		else if (shift)
		{
			showInfo = BaseForm.BlackSystem = conf.BlackSystem = !conf.BlackSystem;
		}
		else
		{
			BrushedForm.BackGradient = conf.BackwardGradient = !conf.BackwardGradient;
		}
		SetBackColors();
	}

	static void ChangeTextured()
	{
		MainForm form = mainForm;
		Config conf = Config.GetConfig();
		form.Textured = conf.MainTextured = !conf.MainTextured;
		form.InitBackground();
		if (conf.ColorsSystem)
		{
			SetBackColors();
		}
		form.Refresh();
	}

	static void ChangeToolTips()
	{
		BaseForm.ShowToolTips = config.ShowToolTips = !config.ShowToolTips;
	}

	static void ChangeAlignAll()
	{
		if (CapturedForm.CaptureThem = config.CaptureThem = !config.CaptureThem)
		{
			mainForm.TestBounds();
		}
	}

	static void ChangeGradient()
	{
		BrushedForm.CanGradient = config.GradientBacks = !config.GradientBacks;
		BrushedForm.ApplyBackgrounds();
	}

	public static void RefreshGame()
	{
		if (LocalBase.Language != "Internal" &&
			Local.SetLanguage(LocalBase.Language, true))
		{
			ApplyLanguage();
		}
	}

	static void MainForm_DragOver(object sender, DragEventArgs dea)
	{
		if (dea.Data.GetDataPresent(DataFormats.FileDrop))
		{
			var files = (string[])dea.Data.GetData(DataFormats.FileDrop);
			string name = files[0];
			if ((Common.IsImageFile(name) && files.Length == 1) ||
				Common.IsItemsFile(name) || Directory.Exists(name))
			{
				dea.Effect = Type.GetType("Mono.Runtime") == null ? DragDropEffects.Move : DragDropEffects.Copy; // Mono's X11 drop takes only an effect the source offers: Copy
			}
		}
	}

	static void MainForm_DragDrop(object sender, DragEventArgs dea)
	{
		if (dea.Data.GetDataPresent(DataFormats.FileDrop))
		{
			string[] files = (string[])dea.Data.GetData(DataFormats.FileDrop);
			string name = files[0];
			bool isDir = Directory.Exists(name);
			if (files.Length == 1 && Common.IsImageFile(name))
			{
				SetTexture(name);
			}
			else if (isDir || Common.IsItemsFile(name))
			{
				ImportItems(isDir ? Directory.GetFiles(name, "*.sud") : files);
			}
		}
	}

	static void AddTipForLevel(Control control)
	{
		if (control != null)
		{
			var level = BaseGameForm.ForLevel;
			string text = level == GameLevel.Count ? "Any" : level.ToString();
			LocalBase.SetToolTip(control, Local.GetToolTip(control) + " - " + Local.GetLevel(text));
		}
	}

	static void AdjustNewGamesToolTips()
	{
		AddTipForLevel(gamesButtons.GetControl("New"));
		AddTipForLevel(gamesButtons.GetControl("Games"));
	}

	static void ApplyLanguage()
	{
		if (!Program.IsToShow)
		{
			Exit();
		}
		Local.SetupLocals(mainForm);
		Local.SetupLocals(playerForm);
		Local.SetupLocals(getGameForm);
		Local.SetupLocals(newGameForm);
		Local.SetupLocals(helpAbout);
		PrintDigits.ApplyLanguage();
		AdjustNewGamesToolTips();
		ClearInfo();
		ClearStat();
	}

	static void CheckCellSizeForBounds()
	{
		if (cellSize < minCellSize)
		{
			cellSize = minCellSize;
		}
		if (cellSize > maxCellSize)
		{
			cellSize = maxCellSize;
		}
	}

	static void SetupSides()
	{
		bool isSmallScreen = Program.SmallScreen;
		int cs = isSmallScreen ? 21 : 27;
		fromSideR = fromSideT = fromSideL = cs;

		if (!isSmallScreen)
		{
			fromSideL = Program.GetScaledSize(fromSideL);
		}
		fromSideL += 2;
		fromSideR += 2;
		fromSideT += PaintedForm.topSize;
	}

	static void NewControlsLayout()
	{
		if (inLayout)
		{
			return;
		}
		inLayout = true;
		PauseTimer();
		Config conf = Config.GetConfig();

		switch (gameLayout)
		{
			case GameLayout.Basic:
				OutsideDigits.maxDigits = conf.MaxInBasic;
				OutsideDigits.MaxDigits = 5;
				cellSize = conf.CellBasic;
				break;
			case GameLayout.BasicPlus:
				OutsideDigits.maxDigits = conf.MaxInBasicPlus;
				OutsideDigits.MaxDigits = 6;
				cellSize = conf.CellBasicPlus;
				break;
			case GameLayout.Extended:
				OutsideDigits.maxDigits = conf.MaxInExtended;
				OutsideDigits.MaxDigits = 5;
				cellSize = conf.CellExtended;
				break;
		}
		CheckCellSizeForBounds();

		hasOutsides = gameLayout == GameLayout.Extended ||
			(gameLayout == GameLayout.BasicPlus && showDigits);
		upCheckSet.SetVisible("Digits", hasOutsides);

		allDigits.Vertical = gameLayout == GameLayout.Basic;
		LayoutControls(true);
		gameDigits.RefreshOutsides();
		ChangeAllForLayout(conf.CommonForAll);
		ResumeTimer();
		inLayout = false;
	}

	static void LayoutControls()
	{
		if (inLayout)
		{
			return;
		}
		inLayout = true;
		LayoutControls(false);
		inLayout = false;
	}

	static void LayoutControls(bool newLayout)
	{
		var mainForm = Game.mainForm;
		var allDigits = Game.allDigits;
		var oneDigits = Game.oneDigits;
		var gameDigits = Game.gameDigits;
		var cellDigits = Game.cellDigits;
		var timerButtons = Game.timerButtons;

		if (!newLayout)
		{
			PauseTimer();
		}
		int size = cellSize;
		oneDigits.SetCellSize(size);
		allDigits.SetCellSize(size);
		gameDigits.SetCellSize(size);
		lineDigits.SetCellSize(size);
		colmDigits.SetCellSize(size);
		cellDigits.SetCellSize(size);

		statLine.SetSize(new Size(size * 4, 0));
		int gapXY = Game.gapXY = (mainForm.Font.Height + size - minCellSize) / 2 + 1;
		int gapX2 = gapXY / 2;
		tbSize = timerButtons.SetSize(new Size(size * 3, size * 2));
		if (gameLayout == GameLayout.Extended && tbSize.Width >= timerButtons.ButtonsWidth + gapX2)
		{
			tbSize = timerButtons.SetSize(new Size(tbSize.Width - gapX2, tbSize.Height));
		}
		gamesButtons.SetSize(new Size(tbSize.Width, cellDigits.Height));

		fromSideB = InfoLabel.MinHeight + gapXY;
		fromSideB += 2;

		switch (gameLayout)
		{
			case GameLayout.Basic: LayoutBasic(newLayout); break;
			case GameLayout.Extended: LayoutExtended(newLayout); break;
			case GameLayout.BasicPlus: LayoutBasicPlus(newLayout); break;
		}
		int btnSize = Program.GetScaledSize(13);
		int btnX = (fromSideL - btnSize) / 2 + 1;

		var btnPattern = Game.btnPattern;
		var btnGameLayout = Game.btnGameLayout;
		if (btnGameLayout != null)
		{
			btnGameLayout.Location = new Point(btnX, allDigits.Top);
			btnSizeMinus.Location = new Point(btnX, btnGameLayout.Bottom + 2);
			btnSizePlus.Location = new Point(btnX, btnSizeMinus.Bottom + 2);
			btnSizePlus.Enabled = canChangeSize && size < maxCellSize;
			btnSizeMinus.Enabled = canChangeSize && size > minCellSize;
		}
		if (btnPattern != null)
		{
			btnPattern.Location = new Point(btnX, gameDigits.Bottom - btnPattern.Height - 1);
			btnReflect.Location = new Point(btnX, btnPattern.Top - btnReflect.Height - 2);
		}
		SetButtonsFont(timerButtons);
		SetButtonsFont(gamesButtons);
		infoLine.MaxWidth = statLine.Right - infoLine.Left;

		if (CapturedForm.CaptureThem)
		{
			mainForm.TestBounds();
		}
		if (!newLayout)
		{
			ResumeTimer();
		}
		ShowGameInfo("");
	}

	static int LayoutChecks(int leftSide, int fromSideD)
	{
		var timerButtons = Game.timerButtons;
		var cellDigits = Game.cellDigits;
		int width = timerButtons.Left - leftSide;
		int checksWidth = width - gapXY - 4;
		upCheckSet.SetSize(new Size(checksWidth, cellSize * 2));
		dnCheckSet.SetSize(new Size(checksWidth, cellDigits.Height));
		int checkX = leftSide + (width - upCheckSet.Width) / 2;
		upCheckSet.Location = new Point(checkX, fromSideT);
		dnCheckSet.Location = new Point(checkX, fromSideD);
		return checkX;
	}

	static void LayoutBasic(bool newLayout)
	{
		var allDigits = Game.allDigits;
		var gameDigits = Game.gameDigits;
		var playerInfo = Game.playerInfo;
		var timerButtons = Game.timerButtons;
		int gameX;
		if (rightDigits)
		{
			gameDigits.Location = new Point(fromSideL, fromSideT);
			allDigits.Location = new Point(gameDigits.Right + gapXY, fromSideT);
			allDigits.TabIndex = 1;
			gameDigits.TabIndex = 0;
			gameX = allDigits.Right + gapXY;
		}
		else
		{
			allDigits.Location = new Point(fromSideL, fromSideT);
			gameDigits.Location = new Point(allDigits.Right + gapXY, fromSideT);
			allDigits.TabIndex = 0;
			gameDigits.TabIndex = 1;
			gameX = gameDigits.Right + gapXY;
		}
		int fromSideD = gameDigits.Bottom - cellDigits.Height;
		mainForm.ClientSize = new Size(gameX + cellSize * 4 + fromSideR, gameDigits.Bottom + fromSideB);
		int rightSide = mainForm.ClientSize.Width;

		timerButtons.Location = new Point(rightSide - fromSideR - tbSize.Width, fromSideT);
		gamesButtons.Location = new Point(timerButtons.Left, fromSideD);

		LayoutChecks(rightDigits ? allDigits.Right : gameDigits.Right, fromSideD);

		int infoY = gameDigits.Bottom + 4;
		infoLine.Location = new Point(fromSideL, infoY);
		statLine.Location = new Point(gameX, infoY);
		infoLine.SetSize(new Size(gameDigits.Width + allDigits.Width + gapXY, 0));
		playerInfo.Location = new Point(timerButtons.Left - 16, upCheckSet.Bottom + gapXY);
		playerInfo.Width = timerButtons.Width + 32;
		playerInfo.Height = dnCheckSet.Top - upCheckSet.Bottom - gapXY * 2;
		playerInfo.SizeKind = 1;
		playerInfo.TextAlign = StringAlignment.Center;
		canChangeSize = true;
		if (newLayout)
		{
			colmDigits.Visible = false;
			lineDigits.Visible = false;
			oneDigits.Visible = false;
			cellDigits.Visible = false;
			colmDigits.Location = lineDigits.Location =
				oneDigits.Location = cellDigits.Location = Point.Empty;
		}
		config.CellBasic = cellSize;
	}

	static void LayoutBasicPlus(bool newLayout)
	{
		var allDigits = Game.allDigits;
		var oneDigits = Game.oneDigits;
		var gameDigits = Game.gameDigits;
		var playerInfo = Game.playerInfo;
		var timerButtons = Game.timerButtons;
		var gapXY = Game.gapXY;
		allDigits.Location = new Point(fromSideL, fromSideT);
		gameDigits.Location = new Point(fromSideL, allDigits.Bottom + gapXY);
		int oneX = gameDigits.Right + gapXY;
		int fromSideD = gameDigits.Bottom - cellDigits.Height;
		oneDigits.Location = showDigits ? new Point(oneX, fromSideT) : Point.Empty;
		cellDigits.Location = showDigits ? new Point(oneX, fromSideD) : Point.Empty;
		mainForm.ClientSize = new Size(oneX + gapXY +
			cellSize * (showDigits ? 5 : 4) + fromSideR, gameDigits.Bottom + fromSideB);
		int rightSide = mainForm.ClientSize.Width;

		timerButtons.Location = new Point(rightSide - fromSideR - tbSize.Width + 1, fromSideT);
		gamesButtons.Location = new Point(timerButtons.Left, fromSideD);

		int checkX = LayoutChecks(showDigits ? oneDigits.Right : gameDigits.Right, fromSideD);

		int infoY = gameDigits.Bottom + 4;
		infoLine.Location = new Point(fromSideL, infoY);
		statLine.Location = new Point(checkX, infoY);
		infoLine.SetSize(new Size(gameDigits.Width + (hasOutsides ? cellDigits.Width + gapXY : 0), 0));
		playerInfo.Location = new Point(showDigits ? gameDigits.Right + gapXY : timerButtons.Left, upCheckSet.Bottom + gapXY);
		playerInfo.Width = timerButtons.Right - playerInfo.Left;
		playerInfo.Height = dnCheckSet.Top - upCheckSet.Bottom - gapXY * 2;
		playerInfo.SizeKind = 2;
		playerInfo.TextAlign = StringAlignment.Center;
		canChangeSize = true;
		if (newLayout)
		{
			colmDigits.Visible = false;
			lineDigits.Visible = false;
			oneDigits.Visible = cellDigits.Visible = showDigits;
			colmDigits.Location = lineDigits.Location = Point.Empty;
		}
		config.CellBasicPlus = cellSize;
	}

	static void LayoutExtended(bool newLayout)
	{
		var allDigits = Game.allDigits;
		var oneDigits = Game.oneDigits;
		var gameDigits = Game.gameDigits;
		var playerInfo = Game.playerInfo;
		var colmDigits = Game.colmDigits;
		var timerButtons = Game.timerButtons;
		var gapXY = Game.gapXY;
		allDigits.Location = new Point(fromSideL, fromSideT);
		int lineY = allDigits.Bottom + gapXY;
		gameDigits.Location = new Point(fromSideL, lineY);
		int oneX = gameDigits.Right + gapXY;
		int oneY = gameDigits.Bottom + gapXY;
		colmDigits.Location = new Point(fromSideL, oneY);
		lineDigits.Location = new Point(oneX, lineY);
		oneDigits.Location = new Point(oneX, fromSideT);
		cellDigits.Location = new Point(oneX, oneY);
		mainForm.ClientSize = new Size(lineDigits.Right + fromSideR, colmDigits.Bottom + fromSideB);
		int rightSide = mainForm.ClientSize.Width;

		timerButtons.Location = new Point(rightSide - fromSideR - tbSize.Width, fromSideT);
		gamesButtons.Location = new Point(timerButtons.Left, oneY);

		int infoY = colmDigits.Bottom + 4;
		int checkX = LayoutChecks(oneDigits.Right, oneY);
		statLine.Location = new Point(checkX, infoY);
		infoLine.Location = new Point(fromSideL, infoY);
		infoLine.SetSize(new Size(gameDigits.Width + cellDigits.Width + gapXY, 0));
		playerInfo.Location = new Point(fromSideL, 0);
		playerInfo.Width = cellSize * 6;
		playerInfo.Height = fromSideT;
		playerInfo.SizeKind = 0;
		playerInfo.Height -= 18;
		playerInfo.Top = 18;
		playerInfo.TextAlign = StringAlignment.Near;
		canChangeSize = !Program.SmallScreen;
		if (newLayout)
		{
			colmDigits.Visible = true;
			lineDigits.Visible = true;
			oneDigits.Visible = true;
			cellDigits.Visible = true;
		}
		config.CellExtended = cellSize;
	}

	static void ChangeGameLayout(bool next)
	{
		int planned = (int)gameLayout + (next ? 1 : -1);
		if (planned > 2)
		{
			planned = 0;
		}
		if (planned < 0)
		{
			planned = 2;
		}
		gameLayout = (GameLayout)planned;
		NewControlsLayout();
	}

	static void Button_ChangeGameLayout(object sender, EventArgs ea)
	{
		ChangeGameLayout(!Common.IsShift);
		DigitsHolder.ReturnFocus();
	}

	static void Button_ChangeSize(object sender, EventArgs ea)
	{
		Config conf = Config.GetConfig();
		if (Common.IsShift)
		{
			conf.CellBasic = conf.CellExtended = conf.CellBasicPlus = cellSize;
		}
		else
		{
			cellSize += sender == btnSizePlus ? 1 : -1;
			LayoutControls();
		}
		DigitsHolder.ReturnFocus();
	}

	static void SwitchShowWritten()
	{
		gameDigits.ShowWritten = !gameDigits.ShowWritten;
		dnCheckSet.SetChecked("Prevent", config.PreventBad);
	}

	static void ShowMiniButtons()
	{
		if (btnGameLayout != null)
		{
			btnGameLayout.Visible = btnSizeMinus.Visible = btnSizePlus.Visible = config.ShowMiniButtons;
		}
	}

	static void ClearInPatternMode()
	{
		SetInPatternMode(false);
	}

	static void SwitchInPatternMode()
	{
		SetInPatternMode(!gameDigits.InPattern);
		if (!Game_CanStartChanged(true))
			UpdateGameState();
	}

	static void SetInPatternMode(bool mode)
	{
		gameDigits.InPattern = mode;
		if (btnPattern != null)
		{
			btnPattern.Visible = btnReflect.Visible = mode;
		}
		digitCount = mode ? -1 : GetDigitCount();
		UpdateViewState("Count");
	}

	static void InPattern_Click(object sender, EventArgs ea)
	{
		if (sender == btnReflect)
		{
			ReflectDigits(6);
		}
		else
		{
			SwitchInPatternMode();
		}
		DigitsHolder.ReturnFocus();
	}

	static void ReflectDigits(int forCase)
	{
		if (forCase < 0)
		{
			forCase = 6;
		}
		byte[,] digits = gameDigits.digits;
		byte[,] reflect = DigitsService.RotateReflectDigits(digits, 1 << forCase);
		bool wasUndo = false;
		for (int i = 0; i < 9; i++)
		{
			for (int j = 0; j < 9; j++)
			{
				byte b1 = digits[i, j];
				byte r1 = reflect[i, j];
				if (b1 == 0 && r1 != 0)
				{
					digits[i, j] = r1;
					gameDigits.SetUndo(b1, r1, i, j, wasUndo);
					wasUndo = true;
				}
			}
		}
		gameDigits.RefreshAll();
	}

	static void SavePreferences()
	{
		config.Save(Paths.PreferencesPath);
	}

	static void LoadPreferences()
	{
		if (!(firstTime = Paths.FirstTime))
		{
			config.Load(Paths.PreferencesPath);
		}
	}

	static void SetStaticPreferences()
	{
		Config conf = Config.GetConfig();
		AppSettings.SolvedGame = conf.SolvedGame;
		AppSettings.PairsCount = conf.PairsCount;
		AppSettings.PrintedGames = conf.PrintedGames;
		AppSettings.PrintedCount = conf.PrintedCount;
		AppSettings.PrintPreview = conf.PrintPreview;
		AppSettings.MinNameLength = conf.MinNameLength;
		AppSettings.MinPassLength = conf.MinPassLength;

		AppSettings.SelfDrawnMenu = conf.SelfDrawnMenu;
		AppSettings.SystemMenuFont = conf.SystemMenuFont;
		AppSettings.FormBasedColor = conf.FormBasedColor;
		AppSettings.GradientSelect = conf.GradientSelect;
		AppSettings.MenuItemHeight = conf.MenuItemHeight;
		AppSettings.MaxGroupLight = conf.MaxGroupLight;
		AppSettings.MenuLightFrom = conf.MenuLightFrom;
		AppSettings.MenuLightPlus = conf.MenuLightPlus;
		AppSettings.MenuDarkPlus = conf.MenuDarkPlus;
		AppSettings.MenuLightGrad = conf.MenuLightGrad;
		AppSettings.MenuBlackGrad = conf.MenuBlackGrad;
		AppSettings.MenuBaseColor = conf.MenuBaseColor;
		AppSettings.MenuItemsFont = conf.MenuItemsFont;

		AppSettings.GenMinDynam = conf.GenMinDynam;
		AppSettings.GenMinMixed = conf.GenMinMixed;
		AppSettings.GenMaxDynam = conf.GenMaxDynam;
		AppSettings.GenMaxMixed = conf.GenMaxMixed;

		BaseForm.SystemLeader = conf.ColorsSystem;
		BaseForm.ActiveColor = conf.ActiveColor;
		BaseForm.BlackSystem = conf.BlackSystem;
		BaseForm.LightSystem = conf.LightSystem;
		BaseForm.SameColors = conf.HaveSameBack;
		BaseForm.ShowToolTips = conf.ShowToolTips;
		BrushedForm.CanGradient = conf.GradientBacks;
		BrushedForm.BackGradient = conf.BackwardGradient;

		GetGameForm.GameID = conf.GameID;
		BaseGameForm.ForLevel = conf.ShowForLevel;

		CapturedForm.CaptureThem = conf.CaptureThem;

		switch (AppSettings.StartLayout)
		{
			case StartLayout.Last:
				gameLayout = conf.GameLayout;
				break;
			case StartLayout.Basic:
				gameLayout = GameLayout.Basic;
				break;
			case StartLayout.Extended:
				gameLayout = GameLayout.Extended;
				break;
			case StartLayout.BasicPlus:
				gameLayout = GameLayout.BasicPlus;
				break;
		}
		GameGenerator.maxMixedCount = conf.MaxMixedCount;
		GameGenerator.maxDynamCount = conf.MaxDynamCount;

		CheckSet.StandardLetters = conf.StandardLetters;
		CheckSet.LabelChecks = conf.LabelChecks;
		CheckSet.RoundChecks = conf.RoundChecks;
		CheckSet.BackLetters = conf.BackLetters;

		SoundService.PlaySounds = conf.PlaySounds;
		SoundService.SoundParts = conf.SoundParts;

		PrintDigits.SaveDate = conf.SaveDate;
		PrintDigits.SaveIndex = conf.SaveIndex;
		PrintDigits.UseCounter = conf.UseCounter;
		PrintDigits.deltaW = conf.PrintClipDeltaW;
		PrintDigits.deltaH = conf.PrintClipDeltaH;
		PrintDigits.clipName = conf.PrinterClipName;

		PrintDigits.ImagesFolder = conf.ImagesFolder;
		PrintDigits.ImageFileName = conf.ImageFileName;
		PrintDigits.ImageExtension = conf.ImageExtension;

		DigitsHolder.CanGradient = conf.ColoredCell;
		DigitsHolder.SystemSmoothing = conf.SystemSmoothing;

		OutsideDigits.PlaceCurrent = conf.PlaceCurrent;
		OutsideDigits.ShowCurrent = conf.OutsideCurrent;
		AllDigits.DigitGroups = conf.DigitGroups;
	}

	static void SetupSelfDrawnMenu(bool init)
	{
		if (init)
		{
			MenuItemEx.ItemHeight = AppSettings.MenuItemHeight;
			MenuItemEx.SelfDrawnMenu = AppSettings.SelfDrawnMenu;
			MenuItemEx.SystemMenuFont = AppSettings.SystemMenuFont;
		}
		Colors.LightFrom = AppSettings.MenuLightFrom;

		MenuItemEx.FormBasedColor = AppSettings.FormBasedColor;
		MenuItemEx.GradientSelect = AppSettings.GradientSelect;
		MenuItemEx.MenuBlack = AppSettings.MenuDarkPlus;
		MenuItemEx.MenuLight = AppSettings.MenuLightPlus;
		MenuItemEx.MenuColor = AppSettings.MenuBaseColor;
		MenuItemEx.LightGrad = AppSettings.MenuLightGrad;
		MenuItemEx.BlackGrad = AppSettings.MenuBlackGrad;
	}

	static void SetPreferences(bool firstTime)
	{
		Config conf = Config.GetConfig();
		AllDigits allDigits = Game.allDigits;
		OneDigits oneDigits = Game.oneDigits;
		GameDigits gameDigits = Game.gameDigits;
		TimerButtons timerButtons = Game.timerButtons;
		TimerControl timerControl = Game.timerControl;

		if (firstTime)
		{
			Common.MoveInScreen(mainForm, ScreenPosition.Center);
		}
		else
		{
			mainForm.Location = conf.GameLocation;
		}
		timerButtons.TimerMode = conf.TimerMode;
		timerButtons.ShowSeconds = conf.ShowSeconds;
		timerControl.ShowTimerPlus = conf.ShowTimerPlus;
		timerControl.AutoPauseGame = conf.AutoPauseGame;
		if (AppSettings.KeepLockClear)
		{
			gameDigits.LockClear = lockClear = conf.LockClear;
			timerButtons.SetPushed("Lock", lockClear);
		}
		gameDigits.OnlyWritten = conf.ToWritten;
		gameDigits.ShowWritten = conf.UseWrittenColor;
		gameDigits.SwapColors = conf.SwapFrameColors;

		allDigits.SetBackGradient(conf.GradientAll, conf.BackGradientAll);
		oneDigits.SetBackGradient(conf.GradientOne, conf.BackGradientOne);
		gameDigits.SetBackGradient(conf.GradientGame, conf.BackGradientGame);
		lineDigits.SetBackGradient(conf.GradientLine, conf.BackGradientLine);
		cellDigits.SetBackGradient(conf.GradientGroup, conf.BackGradientGroup);
		colmDigits.SetBackGradient(conf.GradientColumn, conf.BackGradientColumn);

		mainForm.Textured = conf.MainTextured;
		allDigits.ThickFocus = conf.CurrDoubleFocus;
		allDigits.ThickGroup = conf.CurrDoubleGroup;
		allDigits.ThickEdges = oneDigits.ThickEdges = conf.CurrDoubleEdges;

		gameDigits.ThickEdges = conf.GameDoubleEdges;
		gameDigits.ThickFocus = conf.GameDoubleFocus;
		gameDigits.ThickGroup = conf.GameDoubleGroup;

		OutsideDigits.SetForEach("ThickEdges", conf.OutsDoubleEdges);
		OutsideDigits.SetForEach("ThickGroup", conf.OutsDoubleGroup);

		allDigits.SameGroups = conf.CurrSameGroups;
		gameDigits.SameGroups = conf.GameSameGroups;
		OutsideDigits.SetForEach("SameGroups", conf.OutsSameGroups);

		SetMainFormBack();

		SetButtonsFont(timerButtons);
		SetButtonsFont(gamesButtons);
		SetButtonsStyle();
		SetButtonsHiding();
		ShowMiniButtons();

		int offt = conf.OffToolTips;
		for (int i = 0, count = listControls.Length; i < count; i++)
		{
			if ((offt & (1 << i)) != 0)
			{
				BaseControl.ClearToolTip(listControls[i]);
			}
		}
	}

	static bool ProcessSettings(string name, string item)
	{
		if (name == "ApplyValues")
		{
			AppSettings.SetValue(name, item);
			return true;
		}
		if (Array.IndexOf(excSettings, name) >= 0 || !AppSettings.ApplyValues)
		{
			return false;
		}
		var newForm = newGameForm;
		var getForm = getGameForm;
		bool bColors = false;
		Font font;
		if (Fonts.listNamed.Contains(name) || (name.EndsWith("Font") && item.IndexOf(',') > 0))
		{
			font = Fonts.SetFont(name, item);
			if (name == "PlayerNameFont")
			{
				playerInfo.Refresh();
			}
			else if (name == "MenuItemsFont")
			{
				MenuItemEx.ItemsFont = AppSettings.MenuItemsFont = font;
			}
			else if (name == "Letter-Checks")
			{
				CheckSet.InvalidateChecks();
			}
			else if (name == "ButtonsFont")
			{
				SetButtonsFont(timerButtons);
				SetButtonsFont(gamesButtons);
			}
			else if (name.StartsWith("Show") || name.StartsWith("Game"))
			{
				DigitsHolder.RefreshAllControls(false);
			}
			return true;
		}
		AppSettings.SetValue(name, item);
		AppSettings.TestForValues();
		if (name == "ItemsInCaption")
		{
			if (GetGamesIsCreated)
			{
				getForm.AdjustCaption(true);
			}
			if (NewGamesIsCreated)
			{
				newForm.AdjustCaption(true);
			}
		}
		else if (name.IndexOf("Caption") >= 0)
		{
			Caption.RefreshAll();
		}
		else if (AppSettings.FieldTypeIs(name, "Color"))
		{
			if (name == "FocusColor")
			{
				RefreshFocused();
				return true;
			}
			if (Array.IndexOf(commonColor, name) >= 0)
			{
				SetupStaticColors();
				bColors = true;
			}
			else
			{
				SetupGameColors(name);
			}
			if (name == "SameGradColor")
			{
				gameDigits.RefreshAll();
			}
			else if (name.StartsWith("Game"))
			{
				SetGameDigitsColors();
				gameDigits.RefreshAll();
			}
			else if (name.StartsWith("CAll"))
			{
				allDigits.RefreshAll();
			}
			else if (name.StartsWith("COne"))
			{
				oneDigits.RefreshAll();
			}
			else if (name.StartsWith("Outs"))
			{
				OutsideDigits.RefreshAllControls();
			}
			else if (name.StartsWith("Horz"))
			{
				lineDigits.RefreshAll();
			}
			else if (name.StartsWith("Vert"))
			{
				colmDigits.RefreshAll();
			}
			else if (name.EndsWith("Part"))
			{
				bColors = true;
			}
			else if (!(name.StartsWith("Cell") || name.StartsWith("Bloc")))
			{
				SetGameDigitsColors();
			}
		}
		if (name.StartsWith("Menu"))
		{
			SetupSelfDrawnMenu(false);
		}
		switch (name)
		{
			case "CommonItems":
				config.CommonItems = AppSettings.CommonItems; break;
			case "MaxGroupBright":
				DigitsHolder.MaxGroupLuma = AppSettings.MaxGroupLight; break;
			case "UseSymbols":
				DigitsHolder.GameSymbols = AppSettings.UseSymbols;
				bColors = true; break;
			case "RightDigits":
				rightDigits = AppSettings.RightDigits; break;
			case "BPlusDigits":
				showDigits = AppSettings.BPlusDigits; break;
			case "CanDeleteGames":
				StartSet.CanDeleteItems = AppSettings.CanDeleteGames; break;
			case "CanDeletePlayed":
				PlayedGame.CanDeleteItems = AppSettings.CanDeletePlayed; break;
			case "CanDeletePlayer":
				GamePlayer.CanDeleteItems = AppSettings.CanDeletePlayer; break;
			case "CanDeleteGroup":
				GroupPattern.CanDeleteItems = AppSettings.CanDeleteGroup; break;
			case "CanDeleteCount":
				CountPattern.CanDeleteItems = AppSettings.CanDeleteCount; break;
			case "CanDeleteCells":
				CellsPattern.CanDeleteItems = AppSettings.CanDeleteCells; break;
			case "AutoAddSolved":
				GameGenerator.autoAddSolved = AppSettings.AutoAddSolved; break;
			case "AutoSaveClear":
				GameGenerator.autoSaveClear = AppSettings.AutoSaveClear; break;
			case "ShowInfoSpan":
				infoLine.InfoTime = AppSettings.ShowInfoSpan; break;
			case "ShowStatSpan":
				statLine.InfoTime = AppSettings.ShowStatSpan; break;
			case "TimerShown":
				TimerControl.NShowText = AppSettings.TimerShown; break;
			case "TimerIsOff":
				TimerControl.IsOffText = AppSettings.TimerIsOff; break;
			case "TimerOnEnd":
				TimerControl.OnEndText = AppSettings.TimerOnEnd; break;
			case "GenMinDynam":
			case "GenMinMixed":
			case "GenMaxDynam":
			case "GenMaxMixed": GameGenerator.SetMinMaxCounts(); break;
			case "StartCellSize":
			case "GameCellsPlus": SetMinMaxCellSizes(); break;
			case "ShowPlayedCount": NewGameForm.ShowPlayedCount = AppSettings.ShowPlayedCount; break;
			case "CheckBoxes":
			case "RadioButtons":
				if (GetGamesIsCreated)
				{
					getForm.SetControlsVisible();
				}
				if (NewGamesIsCreated)
				{
					newForm.SetControlsVisible();
				}
				break;
			case "MaxPrintCSize":
			case "MinPrintCSize":
				if (GetGamesIsCreated)
				{
					getForm.SetControlsValues();
				}
				if (NewGamesIsCreated)
				{
					newForm.SetControlsValues();
				}
				break;
			case "FullImageSizeAll":
			case "FullImageSizeBas":
			case "FullImageSizeExt":
			case "FullImageSizePls":
				BrushedForm.FullImageSize = config.FullImageSize; break;
			case "OnlyCommon":
			case "NewDigitColors":
			case "NewFrameColors":
			case "NewBacksColors":
			case "NewLinesColors": SetupGameColors(null); break;
			case "FormBasedColor":
			case "GradientSelect": SetupSelfDrawnMenu(false); break;
		}
		if (bColors)
		{
			DigitsHolder.RefreshAllControls(false);
		}
		return true;
	}

	static void SetGameDigitsColors()
	{
		if (GetGamesIsCreated) getGameForm.SetGameDigitsColors();
		if (NewGamesIsCreated) newGameForm.SetGameDigitsColors();
	}

	static void GetPreferences()
	{
		Config conf = Config.GetConfig();
		OneDigits oneDigits = Game.oneDigits;
		AllDigits allDigits = Game.allDigits;
		GameDigits gameDigits = Game.gameDigits;
		LineDigits lineDigits = Game.lineDigits;

		conf.SolvedGame = AppSettings.SolvedGame;
		conf.PairsCount = AppSettings.PairsCount;
		conf.PrintedGames = AppSettings.PrintedGames;
		conf.PrintedCount = AppSettings.PrintedCount;
		conf.PrintPreview = AppSettings.PrintPreview;
		conf.MinNameLength = AppSettings.MinNameLength;
		conf.MinPassLength = AppSettings.MinPassLength;

		conf.SelfDrawnMenu = AppSettings.SelfDrawnMenu;
		conf.SystemMenuFont = AppSettings.SystemMenuFont;
		conf.FormBasedColor = AppSettings.FormBasedColor;
		conf.GradientSelect = AppSettings.GradientSelect;
		conf.MenuItemHeight = AppSettings.MenuItemHeight;
		conf.MaxGroupLight = AppSettings.MaxGroupLight;
		conf.MenuLightFrom = AppSettings.MenuLightFrom;
		conf.MenuLightGrad = AppSettings.MenuLightGrad;
		conf.MenuBlackGrad = AppSettings.MenuBlackGrad;
		conf.MenuLightPlus = AppSettings.MenuLightPlus;
		conf.MenuDarkPlus = AppSettings.MenuDarkPlus;
		conf.MenuBaseColor = AppSettings.MenuBaseColor;
		conf.MenuItemsFont = AppSettings.MenuItemsFont;

		conf.GenMinDynam = AppSettings.GenMinDynam;
		conf.GenMinMixed = AppSettings.GenMinMixed;
		conf.GenMaxDynam = AppSettings.GenMaxDynam;
		conf.GenMaxMixed = AppSettings.GenMaxMixed;

		conf.Language = LocalBase.Language;

		conf.GameID = GetGameForm.GameID;
		conf.ShowForLevel = BaseGameForm.ForLevel;

		conf.OutsideCurrent = OutsideDigits.ShowCurrent;
		conf.PlaceCurrent = OutsideDigits.PlaceCurrent;
		conf.DigitGroups = AllDigits.DigitGroups;
		conf.ToWritten = gameDigits.OnlyWritten;
		conf.GameCurrent = gameDigits.ShowSelected;
		conf.SwapFrameColors = gameDigits.SwapColors;
		conf.UseWrittenColor = gameDigits.ShowWritten;
		conf.GameLayout = gameLayout;
		conf.GameLocation = mainForm.Bounds.Location;

		conf.MaxMixedCount = GameGenerator.maxMixedCount;
		conf.MaxDynamCount = GameGenerator.maxDynamCount;

		conf.StandardLetters = CheckSet.StandardLetters;
		conf.LabelChecks = CheckSet.LabelChecks;
		conf.RoundChecks = CheckSet.RoundChecks;
		conf.BackLetters = CheckSet.BackLetters;

		conf.PlaySounds = SoundService.PlaySounds;
		conf.SoundParts = SoundService.SoundParts;

		conf.SaveDate = PrintDigits.SaveDate;
		conf.SaveIndex = PrintDigits.SaveIndex;
		conf.UseCounter = PrintDigits.UseCounter;
		conf.PrintClipDeltaW = PrintDigits.deltaW;
		conf.PrintClipDeltaH = PrintDigits.deltaH;
		conf.PrinterClipName = PrintDigits.clipName;

		conf.ImagesFolder = PrintDigits.ImagesFolder;
		conf.ImageFileName = PrintDigits.ImageFileName;
		conf.ImageExtension = PrintDigits.ImageExtension;

		conf.SystemSmoothing = DigitsHolder.SystemSmoothing;
		conf.TimerMode = timerButtons.TimerMode;
		conf.ShowSeconds = timerButtons.ShowSeconds;
		conf.ShowTimerPlus = timerControl.ShowTimerPlus;
		conf.AutoPauseGame = timerControl.AutoPauseGame;
		conf.CommonInputLanguage = InputLanguage.CurrentInputLanguage;

		conf.GradientAll = allDigits.Gradiented;
		conf.GradientOne = oneDigits.Gradiented;
		conf.GradientGame = gameDigits.Gradiented;
		conf.GradientLine = lineDigits.Gradiented;
		conf.GradientGroup = cellDigits.Gradiented;
		conf.GradientColumn = colmDigits.Gradiented;

		conf.BackGradientAll = allDigits.BackGradient;
		conf.BackGradientOne = oneDigits.BackGradient;
		conf.BackGradientGame = gameDigits.BackGradient;
		conf.BackGradientLine = lineDigits.BackGradient;
		conf.BackGradientGroup = cellDigits.BackGradient;
		conf.BackGradientColumn = colmDigits.BackGradient;

		int offt = 0;
		int i = 0, j = listControls.Length;
		for (; i < j; i++)
		{
			if (!BaseControl.HasToolTip(listControls[i]))
			{
				offt |= 1 << i;
			}
		}
		conf.OffToolTips = offt;

		conf.CurrDoubleEdges = allDigits.ThickEdges;
		conf.CurrDoubleFocus = allDigits.ThickFocus;
		conf.CurrDoubleGroup = allDigits.ThickGroup;

		conf.GameDoubleEdges = gameDigits.ThickEdges;
		conf.GameDoubleFocus = gameDigits.ThickFocus;
		conf.GameDoubleGroup = gameDigits.ThickGroup;

		conf.OutsDoubleEdges = lineDigits.ThickEdges;
		conf.OutsDoubleGroup = lineDigits.ThickGroup;

		conf.CurrSameGroups = allDigits.SameGroups;
		conf.GameSameGroups = gameDigits.SameGroups;
		conf.OutsSameGroups = lineDigits.SameGroups;

		if (HasPlayer)
		{
			conf.Player = gamePlayer.Guid;
		}
		if (GetGamesIsCreated)
		{
			conf.PrintProposed = getGameForm.ShowProposed;
			conf.GetGameTabIndex = getGameForm.SelectedTabIndex;
		}
		if (NewGamesIsCreated)
		{
			NewGameForm newGameForm = Game.newGameForm;
			conf.UseCounts = newGameForm.UseCounts;
			conf.UseDigits = newGameForm.UseDigits;
			conf.UseGroups = newGameForm.UseGroups;
			conf.UsePCells = newGameForm.UsePCells;
			conf.UsePrecise = newGameForm.UsePrecise;
			conf.NewSeveral = newGameForm.NewSeveral;
			conf.OnlySolved = newGameForm.OnlySolved;
			conf.NewQuantity = newGameForm.NewQuantity;
			conf.GenerateNewGame = newGameForm.GenerateNewGame;
			conf.NewGameTabIndex = newGameForm.SelectedTabIndex;
		}

		try
		{
			conf.Landscape = PrintDigits.pageSettings.Landscape;
			conf.PaperName = PrintDigits.pageSettings.PaperSize.PaperName;
		}
		catch { }
	}

	public static DigitList DigitList { get { return listDigitUsr; } }
	public static GamesList GamesList { get { return showPlusItems ? listGamesPls : listGamesUsr; } }
	public static CountList CountList { get { return showPlusItems ? listCountPls : listCountUsr; } }
	public static GroupList GroupList { get { return showPlusItems ? listGroupPls : listGroupUsr; } }
	public static CellsList CellsList { get { return showPlusItems ? listCellsPls : listCellsUsr; } }
	public static PlayedList PlayedList { get { return listPlayed; } }
	public static PlayerList PlayerList { get { return listPlayer; } }

	static void LoadLists()
	{
		if (!loadLists)
		{
			return;
		}
		loadLists = false;
		Paths.SetUsersFilesPath(config.CommonItems);
		config.CommonItems = AppSettings.CommonItems;

		LoadList(Paths.PlayerList, listPlayer);
		LoadList(Paths.PlayedList, listPlayed);

		LoadList(Paths.SysDigitList, listDigitSys);
		LoadList(Paths.SysGamesList, listGamesSys);
		LoadList(Paths.SysCountList, listCountSys);
		LoadList(Paths.SysGroupList, listGroupSys);
		LoadList(Paths.SysCellsList, listCellsSys);

		LoadList(Paths.PlsDigitList, listDigitPls);
		LoadList(Paths.PlsGamesList, listGamesPls);
		LoadList(Paths.PlsCountList, listCountPls);
		LoadList(Paths.PlsGroupList, listGroupPls);
		LoadList(Paths.PlsCellsList, listCellsPls);

		LoadList(Paths.UsrDigitList, listDigitUsr);
		LoadList(Paths.UsrGamesList, listGamesUsr);
		LoadList(Paths.UsrCountList, listCountUsr);
		LoadList(Paths.UsrGroupList, listGroupUsr);
		LoadList(Paths.UsrCellsList, listCellsUsr);
	}

	static void CombineLists()
	{
		WaitSaveLoad();

		combineLists = false;
		BeforeCombineLists();

		Config conf = Config.GetConfig();
		int syscount = listDigitSys.Count;
		int usrcount = listDigitUsr.Count;
		bool zero = usrcount == 0;
		if (zero || syscount > conf.SysDigitCount || syscount > usrcount)
		{
			listDigitUsr.AddRange(listDigitSys);
			if (zero) listDigitUsr.AddRange(listDigitPls);
			conf.SysDigitCount = syscount;
			BuildPairs(listDigitUsr);
		}
		if (listGamesUsr.Count == 0)
		{
			listGamesUsr.AddRange(listGamesSys);
			listGamesUsr.AddRange(listGamesPls);
		}
		if (listCountUsr.Count == 0)
		{
			listCountUsr.AddRange(listCountSys);
			listCountUsr.AddRange(listCountPls);
		}
		if (listGroupUsr.Count == 0)
		{
			listGroupUsr.AddRange(listGroupSys);
			listGroupUsr.AddRange(listGroupPls);
		}
		if (listCellsUsr.Count == 0)
		{
			listCellsUsr.AddRange(listCellsSys);
			listCellsUsr.AddRange(listCellsPls);
		}
		listDigitSys = null;
		listGamesSys = null;
		listCountSys = null;
		listGroupSys = null;
		listCellsSys = null;
		listsCombined = true;
	}

	static void SavePlayedList()
	{
		SaveList(Paths.PlayedList, listPlayed);
	}

	static void SavePlayerList()
	{
		SaveList(Paths.PlayerList, listPlayer);
	}

	static void SaveDigitList()
	{
		SaveList(Paths.UsrDigitList, listDigitUsr);
		SaveList(Paths.PlsDigitList, listDigitPls);
	}

	static void SaveGamesList()
	{
		SaveList(Paths.UsrGamesList, listGamesUsr);
		SaveList(Paths.PlsGamesList, listGamesPls);
	}

	static void SaveCountList()
	{
		SaveList(Paths.UsrCountList, listCountUsr);
		SaveList(Paths.PlsCountList, listCountPls);
	}

	static void SaveGroupList()
	{
		SaveList(Paths.UsrGroupList, listGroupUsr);
		SaveList(Paths.PlsGroupList, listGroupPls);
	}

	static void SaveCellsList()
	{
		SaveList(Paths.UsrCellsList, listCellsUsr);
		SaveList(Paths.PlsCellsList, listCellsPls);
	}

	static bool IsToSaveLists =>
		listPlayed.IsChanged || listPlayer.IsChanged ||
		listDigitUsr.IsChanged || listDigitPls.IsChanged ||
		listGamesUsr.IsChanged || listGamesPls.IsChanged ||
		listCountUsr.IsChanged || listCountPls.IsChanged ||
		listGroupUsr.IsChanged || listGroupPls.IsChanged ||
		listCellsUsr.IsChanged || listCellsPls.IsChanged;

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
	static void SaveLists()
	{
		SaveLists(true);
	}

	static void SaveLists(bool wait)
	{
		if (HasLists && !inSaving)
		{
			inSaving = true;

			SavePlayedList();
			SavePlayerList();

			SaveDigitList();
			SaveGamesList();
			SaveCountList();
			SaveGroupList();
			SaveCellsList();
			if (wait)
				WaitSaveLoad();
			inSaving = false;
		}
	}

	static void LoadList(string filePath, ItemList list)
	{
		ThreadPool.QueueUserWorkItem(LoadList, new Pair(filePath, list));
	}

	static void SaveList(string fileName, ItemList list)
	{
		if (list.IsChanged)
		{
			Interlocked.Increment(ref saveCount);
			ThreadPool.QueueUserWorkItem(state => { SaveList(state); Interlocked.Decrement(ref saveCount); }, new Pair(fileName, list));
		}
	}

	static bool EnterSaveLoad()
	{
		try
		{
			rwLock.AcquireReaderLock(3333);
			return rwLock.IsReaderLockHeld;
		}
		catch { }
		return false;
	}

	/// <summary>
	/// Блокирует записи и загрузки списков и ждет в них тех, кто не заблокирован.
	/// </summary>
	static void WaitSaveLoad()
	{
		try
		{
			SpinWait.SpinUntil(() => Interlocked.Add(ref saveCount, 0) == 0, 9999);
			rwLock.AcquireWriterLock(9999);
			if (rwLock.IsWriterLockHeld)
			{
				rwLock.ReleaseWriterLock();
			}
		}
		catch { }
	}

	static void ExitSaveLoad()
	{
		try
		{
			rwLock.ReleaseReaderLock();
		}
		catch { }
	}

	static void SaveList(object state)
	{
		var pair = (Pair)state;
		string fileName = (string)pair.First;
		ItemList list = (ItemList)pair.Second;

		// Для сохранения предыдущего файла - его переименовывают в *.bak
		bool entered = EnterSaveLoad();
		if (entered && File.Exists(fileName))
		{
			try
			{
				string bakName = Path.ChangeExtension(fileName, "bak");
				if (File.Exists(bakName))
				{
					File.Delete(bakName);
					Thread.Sleep(180);
				}
				File.Move(fileName, bakName);
				Thread.Sleep(180);
			}
			catch { }
		}
		if (entered)
		{
			Monitor.Enter(list);
			FileWriter writer = null;
			try
			{
				list.Save(writer = new FileWriter(fileName));
			}
			catch { }
			if (writer != null)
			{
				writer.Close();
			}
			Monitor.Exit(list);
			ExitSaveLoad();
		}
	}

	static void LoadList(object state)
	{
		if (EnterSaveLoad())
		{
			var pair = (Pair)state;
			string fileName = (string)pair.First;
			ItemList list = (ItemList)pair.Second;

			FileReader reader = null;
			try
			{
				list.Load(reader = new FileReader(fileName));
			}
			catch { }
			if (reader != null)
			{
				reader.Close();
			}
			ExitSaveLoad();
		}
		Interlocked.Increment(ref loadCount);
	}

	static void ImportItems(string[] filePaths)
	{
		if (HasLists)
		{
			int count = 0;
			Cursor.Current = Cursors.WaitCursor;
			foreach (string name in filePaths)
			{
				if (Common.IsItemsFile(name))
				{
					if (count == 0)
					{
						config.SudokuItemsPath = name;
						config.SudokuItemsDir = itemsFolder = Path.GetDirectoryName(name);
					}

					count += ImportItems(name);
				}
			}
			ShowNamedInfo("Imported", count);
			Cursor.Current = Cursors.Arrow;

			if (count > 0)
			{
				SaveLists();
			}
		}
	}

	/// <summary>
	/// Загрузка элементов и добавление существующих.
	/// </summary>
	/// <param name="filePath">Путь файла набора.</param>
	/// <returns>Число загруженных элементов.</returns>
	static int ImportItems(string filePath)
	{
		ItemList inputList = new ItemList();
		FileReader reader = null;

		try
		{
			reader = new FileReader(filePath);
			inputList.Load(reader);
		}
		catch { }
		if (reader != null)
		{
			reader.Close();
		}
		ItemList list0 = null, list1 = null;
		bool usrFolder = filePath.StartsWith(Paths.UsersFilesPath, StringComparison.OrdinalIgnoreCase);
		int count0 = 0, count1 = 0;
		FillPage storePage = fillPage;

		switch (inputList.itemType)
		{
			case ItemType.PlayedGame:
				if (string.Compare(filePath, Paths.PlayedList, true) != 0)
				{
					list0 = listPlayed;
				}
				fillPage |= FillPage.Plays | FillPage.Synced | FillPage.Players;
				setPatternsText = true;
				break;
			case ItemType.GamePlayer:
				if (string.Compare(filePath, Paths.PlayerList, true) != 0)
					list0 = listPlayer;
				fillPage |= FillPage.Players;
				fillPlayer = true;
				break;
			case ItemType.DigitSet:
				if (string.Compare(filePath, Paths.UsrDigitList, true) != 0)
					list0 = listDigitUsr;
				if (!usrFolder && string.Compare(filePath, Paths.PlsDigitList, true) != 0)
				{
					list1 = listDigitPls;
				}
				break;
			case ItemType.StartSet:
				if (string.Compare(filePath, Paths.UsrGamesList, true) != 0)
				{
					list0 = listGamesUsr;
				}
				if (!usrFolder && string.Compare(filePath, Paths.PlsGamesList, true) != 0)
				{
					list1 = listGamesPls;
				}
				fillPage |= FillPage.Saved | FillPage.Synced | FillPage.Players;
				setPatternsText = true;
				break;
			case ItemType.CountPattern:
				if (string.Compare(filePath, Paths.UsrCountList, true) != 0)
				{
					list0 = listCountUsr;
				}
				if (!usrFolder && string.Compare(filePath, Paths.PlsCountList, true) != 0)
				{
					list1 = listCountPls;
				}
				fillPage |= FillPage.Common | FillPage.PCount;
				break;
			case ItemType.GroupPattern:
				if (string.Compare(filePath, Paths.UsrGroupList, true) != 0)
				{
					list0 = listGroupUsr;
				}
				if (!usrFolder && string.Compare(filePath, Paths.PlsGroupList, true) != 0)
				{
					list1 = listGroupPls;
				}
				fillPage |= FillPage.Common | FillPage.PGroup;
				break;
			case ItemType.CellsPattern:
				if (string.Compare(filePath, Paths.UsrCellsList, true) != 0)
				{
					list0 = listCellsUsr;
				}
				if (!usrFolder && string.Compare(filePath, Paths.PlsCellsList, true) != 0)
				{
					list1 = listCellsPls;
				}
				fillPage |= FillPage.Common | FillPage.PCells;
				setPatternsText = true;
				break;
		}
		if (list0 != null)
		{
			lock (list0)
			{
				count0 = list0.AddRange(inputList);
			}
		}
		if (list1 != null)
		{
			lock (list1)
			{
				count1 = list1.AddRange(inputList, list0);
			}
		}
		if (count0 == 0)
			fillPage = storePage;
		if (count0 != 0 && list0 == listDigitUsr)
			BuildPairs(listDigitUsr);
		if (count1 != 0 && list1 == listDigitPls)
			BuildPairs(listDigitPls);
		return count0 != 0 ? count0 : count1;
	}

	static void BeforeCombineLists()
	{
	}

	static GameState GameState
	{
		get { return gameState; }
		set
		{
			if (gameState != value)
			{
				gameState = value;
				UpdateGameState();
			}
		}
	}

	#region timerButtons

	static void PauseTimer()
	{
		if (GameState_InGame)
		{
			timerButtons.Pause();
		}
	}

	static void ResumeTimer()
	{
		if (GameState_InGame)
		{
			timerButtons.Resume();
		}
	}

	static void ClickTimerButton()
	{
		timerButtons.Button.PerformClick();
	}

	static void StartPauseResume()
	{
		if (CanStart || GameState_InGame || GameState_Paused)
		{
			ClickTimerButton();
		}
	}

	#endregion timerButtons

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
	static bool StopSync()
	{
		timer.Stop();
		if (!abortSync)
		{
			return abortSync = true;
		}
		return false;
	}

	static void Timer_Tick(object obj, EventArgs ea)
	{
		if (!mainForm.ContainsFocus)
		{
			timer.Interval = 1000;
			return;
		}
		if (GameState_Prepared && StopSync())
		{
			ClickTimerButton();
		}
	}

	static void Preset()
	{
		if (StopSync())
		{
			NewStartSet(true);
			GameState = GameState.CanStart;
		}
	}

	static void Empty()
	{
		StopSync();
		NewStartSet(false);
		gameDigits.ClearGame(true);
		gameDigits.ResumeGame();
		upCheckSet.SetChecked("Remained", SetDigits.Remained = showRemained = false);
		GameState = GameState.InPreset;
	}

	static void Clear()
	{
		PauseTimer();
		gameDigits.ClearGame();
		if (BeforeGame)
		{
			Game_CanStartChanged(false);
		}
		ResumeTimer();
	}

	public static void Exit()
	{
		Exit(true);
	}

	public static void Exit(bool exit)
	{
		if (exitIsDone)
		{
			return;
		}
		Program.IsClosing = exitIsDone = true;
		Cursor.Current = Cursors.WaitCursor;

		bool isToSave = IsToSaveLists;
		if (isToSave)
		{
			SaveLists(false);
		}
		GetPreferences();
		SavePreferences();
		if (isToSave)
		{
			WaitSaveLoad();
		}
		Cursor.Current = Cursors.Arrow;
		mainForm.LetTexture();

		if (exit)
		{
			if (Common.IsShift || forRestart)
			{
				Application.Restart();
			}
			else
			{
				Application.Exit();
			}
		}
		try
		{
			if (File.Exists(prevPath))
			{
				File.Delete(prevPath);
			}
		}
		catch { }

		try
		{
			if (File.Exists(wallPath))
			{
				File.Delete(wallPath);
			}
		}
		catch { }
	}

	static void SaveGameState(GameBase gameItem)
	{
		Config conf = Config.GetConfig();
		gameItem.SetState(conf.ShowOutsides, conf.ShowCount,
			conf.ShowRemained = showRemained, conf.PreventBad, conf.ShowProposed,
			hideProposed, conf.PlaceCurrent);
	}

	static void SaveTimes(GameItem gameItem, DateTime now)
	{
		if (gameItem.DateFirst == DateTime.MinValue)
		{
			gameItem.DateFirst = now;
		}
		gameItem.DateLast = now;
		gameItem.IsChanged = true;
	}

	/// <summary>
	/// Сохранение паттернов из текущего расклада.
	/// </summary>
	static void SaveNewPatterns()
	{
		if (!CanStart)
		{
			return;
		}
		SavePatterns(gameDigits.digits, true, false, true, true);
	}

	static void SavePatterns(byte[,] digits, bool addCells, bool addCount, bool showInfo, bool saveLists)
	{
		bool countAdded = false;
		bool groupAdded = false;
		bool cellsAdded = false;

		if (addCells)
		{
			var gp = new GroupPattern(digits);
			var cp = new CellsPattern(digits);
			groupAdded = listGroupUsr.AddNew(gp);
			cellsAdded = listCellsUsr.AddNew(cp);
			listGroupPls.AddNew(gp);
			listCellsPls.AddNew(cp);
			if (IsToFillPages(cp))
			{
				if (groupAdded)
				{
					fillPage |= FillPage.Common | FillPage.PGroup;
				}
				if (cellsAdded)
				{
					fillPage |= FillPage.Common | FillPage.PCells;
					setPatternsText = true;
				}
			}
		}
		if (addCount)
		{
			var cp = new CountPattern(digits);
			countAdded = listCountUsr.AddNew(cp);
			listCountPls.AddNew(cp);
			if (countAdded && IsToFillPages(cp))
			{
				fillPage |= FillPage.Common | FillPage.PCount;
			}
		}
		countAdded = countAdded || groupAdded || cellsAdded;
		if (showInfo)
		{
			ShowNamedInfo(countAdded ? "PSaved" : "Exists");
		}
		if (countAdded)
		{
			if (saveLists)
				SaveLists();
		}
	}

	static void BuildPairs(object state)
	{
		DigitList listDigit = (DigitList)state;
		var tester = new GameTester();
		Monitor.Enter(listDigit);
		foreach (DigitSet digitSet in listDigit)
		{
			tester.GetPairs(digitSet);
		}
		Monitor.Exit(listDigit);
	}

	static void BuildPairs(DigitList listDigit)
	{
		ThreadPool.QueueUserWorkItem(BuildPairs, listDigit);
	}

	public static bool SaveDigits(DigitSet digitSet)
	{
		GameTester.GetPairs(digitSet);
		if (digitSet.PairsCount <= 40)
		{
			bool added = listDigitUsr.AddNew(digitSet);
			if (added)
			{
				listDigitPls.AddNew(digitSet);
			}
			if (added && buildPairs)
			{
				buildPairs = false;
				BuildPairs(listDigitUsr);
				BuildPairs(listDigitPls);
			}
			return added;
		}
		return false;
	}

	public static bool SaveDigits(byte[,] digits)
	{
		if (!gameSolver.IsDigitsValid(digits))
		{
			throw new Exception(Local.GetMessage("DigitSet"));
		}
		return SaveDigits(new DigitSet(digits));
	}

	/// <summary>
	/// Сохранение набора для текущей игры.
	/// </summary>
	/// <param name="startSet">Сохраняемая игра.</param>
	/// <param name="isSolved">Найдено ли решение набора.</param>
	/// <param name="saveCountPattern">Сохранять ли паттерн количества.</param>
	/// <returns>Истина, если набор добавлен.</returns>
	public static bool SaveGame(StartSet startSet,
		bool isSolved, bool saveCountPattern)
	{
		SaveGameState(startSet);
		startSet.DefineState = AppSettings.SetGameState;
		if (isSolved)
		{
			startSet.IsFound = true;
		}
		else if (isMulti)
		{
			startSet.IsMulti = true;
		}
		else if (isClear)
		{
			startSet.IsClear = true;
		}
		else if (isExist)
		{
			startSet.IsExist = true;
		}
		if (listGamesUsr.AddNew(startSet))
		{
			if (isSolved || AppSettings.SaveNotSolved)
			{
				listGamesPls.AddNew((StartSet)startSet.Clone());
			}
			if (IsToFillPages(startSet))
			{
				fillPage |= FillPage.Saved | FillPage.Synced | FillPage.Players;
				setPatternsText = true;
			}
			if (saveCountPattern)
			{
				SavePatterns(startSet.Digits,
					/*addCells:*/ false, /*addCount:*/ true, /*showInfo:*/ false,
					/*saveLists:*/ false);
			}
			return true;
		}
		return false;
	}

	static PlayedGame CopyGame()
	{
		var cp = new PlayedGame();
		cp.Player = gamePlayer.Guid;
		if (startSet != null)
		{
			cp.Guid = startSet.Guid;
		}
		cp.SetDigits(gameDigits.digits, gameDigits.proposed);
		return cp;
	}

	static void SaveGame(bool justStarted)
	{
		StartSet startSet = Game.startSet;
		GameDigits gameDigits = Game.gameDigits;
		if (gameDigits.InPattern)
		{
			SaveNewPatterns();
			return;
		}
		bool gameIsSaved = false;
		bool gameIsReplaced = false;
		bool startSetAdded = false;
		bool playedAdded = false;
		bool playerChanged = false;
		int digitCount = GetDigitCount();
		if (digitCount < 17 || (justStarted && digitCount > 54))
		{
			return;
		}
		PauseTimer();
		bool isInit = !(gameDigits.HasWritten || gameDigits.HasProposed);
		if (isInit)
		{
			StartSet cp = new StartSet(gameDigits.digits);
			if (!listGamesUsr.Contains(cp))
			{
				Game.startSet = startSet = cp;
				SolveDigitsAndWait();
				if (wrongSet)
				{
					return;
				}
				gameIsSaved = startSetAdded =
					SaveGame(startSet, isSolved,
					/*saveCountPattern:*/ false);
				SavePatterns(startSet.Digits,
					/*addCells:*/ true, /*addCount:*/ true, /*showInfo:*/ false,
					/*saveLists:*/ true);
			}
			else
			{
				Game.startSet = startSet = (StartSet)listGamesUsr.GetSame(cp);
			}
		}
		else
		{
			startSet = (StartSet)listGamesUsr.GetSame(startSet);
			if (!isFinished)
			{
				var now = DateTime.Now;
				isFinished = IsFinished;
				PlayedGame cp = CopyGame();
				TimeSpan time = timerButtons.Time;
				if (time != TimeSpan.MaxValue && time != TimeSpan.Zero &&
					!isFinished)
				{
					DateTime previously = timerButtons.Play;
					DateTime savelast = gameDigits.LastTime;
					if (previously != DateTime.MinValue && savelast != DateTime.MinValue)
					{
						time -= (previously - savelast);
					}
				}
				cp.SetStuf(gameDigits.undo, gameDigits.redo, time);
				cp.DefineState = true;
				SaveGameState(playedGame = cp);
				if (!isContinue)
				{
					startSet.Played += 1;
					gamePlayer.AddPlayed((byte)startSet.Level);
				}
				if (isFinished)
				{
					SoundService.PlaySound("SolvedGame");
					SetFinished();
					startSet.Winned += 1;
					if (now - GameFinder.LastPlayed(startSet, gamePlayer, true) > TimeSpan.FromDays(1))
					{
						TimeSpan delta = playedGame.Time;
						gamePlayer.AddFinish((byte)startSet.Level, delta);
						if (startSet.BestTime == TimeSpan.Zero || startSet.BestTime > delta)
						{
							startSet.BestTime = delta;
						}
					}
				}
				startSet.Player = playedGame.Player;
				gameIsSaved = listPlayed.AddItem(playedGame);
				gameIsReplaced = !gameIsSaved;
				SaveTimes(startSet, now);
				SaveTimes(playedGame, now);
				SaveTimes(gamePlayer, now);
				if (gameIsSaved)
					GameFinder.BuildPlayedList();

				playerChanged = true;
				playedAdded = true;
				startSetAdded = true;
			}
		}
		if (!justStarted && !isFinished)
		{
			if (gameIsSaved)
			{
				EnableGames();
				ShowNamedInfo("GSaved");
			}
			else if (gameIsReplaced)
			{
				ShowNamedInfo("Replaced");
			}
			else
			{
				ShowNamedInfo("Exists");
			}
		}
		if (gameIsSaved || gameIsReplaced)
		{
			if (IsToFillPages(startSet))
			{
				if (!isInit)
				{
					fillPage |= FillPage.Synced;
				}
				if (startSetAdded)
				{
					fillPage |= FillPage.Saved | FillPage.Synced | FillPage.Players;
					setPatternsText = true;
				}
				if (playedAdded)
				{
					fillPage |= FillPage.Saved | FillPage.Plays | FillPage.Synced | FillPage.Players;
					setPatternsText = true;
				}
			}
			if (playerChanged)
			{
				gamePlayer.IsChanged = true;
			}
			SaveLists();
		}
		ResumeTimer();
		isContinue = !isInit;
	}

	static void EnableGames()
	{
		bool can = CanGames;
		if (canGames != can)
		{
			EnableGamesButton("New", canNew = can);
			EnableGamesButton("Games", canGames = can);
		}
	}

	static void SetupGamesForm(BaseGameForm form)
	{
		SetupLanguagesMenu(form);
		SetupContextMenu(form);
		form.SetupContextMenu();
		form.InitControls();
	}

	static bool GetGamesIsCreated => Common.IsValid(getGameForm);

	static bool NewGamesIsCreated => Common.IsValid(newGameForm);

	public static bool CanPrintSave => HasPlayer && GetDigitCount() > 0;

	/// <summary>
	/// Печать варианта.
	/// </summary>
	/// <param name="saveImage">Сохранять ли в файл.</param>
	/// <param name="copyImage">Копировать ли в буфер обмена.</param>
	public static void PrintGame(bool saveImage, bool copyImage)
	{
		if (CanPrintSave)
		{
			CreateGetGame();
			SetToGamesForm(getGameForm, false);
			getGameForm.PrintGame(CopyGame(), saveImage, copyImage);
		}
	}

	static void CreateGetGame()
	{
		if (!SudokuApp.TestTrialPeriod())
		{
			return;
		}
		Config conf = Config.GetConfig();
		if (!GetGamesIsCreated)
		{
			var form = getGameForm = new GetGameForm();
			form.ShowProposed = conf.PrintProposed;
			form.SelectedTabIndex = conf.GetGameTabIndex;
			SetupGamesForm(form);
			form.ButtonClick += GetNew_ButtonClick;
			form.VisibleChanged += NewGames_VisibleChanged;
		}
	}

	static void CreateNewGame()
	{
		if (!Program.IsToShow)
		{
			Exit();
		}
		Config conf = Config.GetConfig();
		if (!NewGamesIsCreated)
		{
			var form = newGameForm = new NewGameForm();
			form.UseCounts = conf.UseCounts;
			form.UseDigits = conf.UseDigits;
			form.UseGroups = conf.UseGroups;
			form.UsePCells = conf.UsePCells;
			form.UsePrecise = conf.UsePrecise;
			form.NewSeveral = conf.NewSeveral;
			form.OnlySolved = conf.OnlySolved;
			form.NewQuantity = conf.NewQuantity;
			form.GenerateNewGame = conf.GenerateNewGame;
			form.SelectedTabIndex = conf.NewGameTabIndex;
			SetupGamesForm(form);
			form.ButtonClick += GetNew_ButtonClick;
			form.VisibleChanged += NewGames_VisibleChanged;
		}
	}

	public static void Minimize()
	{
		ForVisbleForm(true); ForVisbleForm(true);
		mainForm.WindowState = FormWindowState.Minimized;
	}

	static bool CloseForm(Form form)
	{
		if (Common.IsFormVisible(form))
		{
			form.Close();
			return true;
		}
		return false;
	}

	static bool ForVisbleForm(bool close)
	{
		bool isHelpVisible = Common.IsFormVisible(helpAbout);
		if (close && isHelpVisible)
		{
			helpAbout.Close();
			return true;
		}
		Form form = Common.IsFormVisible(playerForm) ? playerForm :
			Common.IsFormVisible(getGameForm) ? getGameForm :
			Common.IsFormVisible(newGameForm) ? newGameForm : null;
		if (form != null)
		{
			if (close)
			{
				form.Close();
			}
			else
			{
				form.Activate();
			}
		}
		if (!close && isHelpVisible)
		{
			helpAbout.Activate();
			return true;
		}
		return form != null;
	}

	static void CreateHelpAbout()
	{
		if (!Common.IsValid(helpAbout))
			helpAbout = new HelpAbout();
	}

	static void ShowHelpAbout()
	{
		CreateHelpAbout();
		if (!helpAbout.Visible)
		{
			helpAbout.Show();
		}
		helpAbout.Activate();
	}

	public static void OpenSettings()
	{
		string appPath = Paths.ApplicationPath;
		if (Common.IsNone)
		{
			string exePath = Path.Combine(Path.GetDirectoryName(appPath), "AppSettings/AppSettings.exe");
			if (!File.Exists(exePath))
			{
				exePath = Path.Combine(appPath, "AppSettings/AppSettings.exe");
			}
			if (!File.Exists(exePath))
			{
				RegistryKey k = RegistryService.GetApplicationKey("AppSettings");
				string p = (string)k.GetValue(null);
				k.Close();
				if (!Common.IsEmpty(p))
					exePath = Path.Combine(p, "AppSettings.exe");
			}
			if (File.Exists(exePath))
			{
				OpenFile(exePath, Path.Combine(appPath, "Sudoku.exe.config"));
				return;
			}
		}
		else
		{
			Program.Open(Common.IsControl ? appPath : Path.GetDirectoryName(Paths.PreferencesPath));
		}
	}

	static void OpenFile(string program, string forFile)
	{
		forFile = '"' + forFile + '"';
		if (!Common.IsEmpty(program) && File.Exists(program))
			Process.Start(program, forFile);
		else
			Process.Start(forFile);
	}

	/// <summary>
	/// Определение текущего игрока.
	/// </summary>
	public static GamePlayer GamePlayer
	{
		get { return gamePlayer; }
		set
		{
			if (value != null)
			{
				if (!HasPlayer || gamePlayer.Guid != value.Guid)
				{
					setPatternsText = true;
					fillPage |= FillPage.Plays | FillPage.Synced;
					playerInfo.Player = GameFinder.GamePlayer = gamePlayer = value;
				}
			}
		}
	}

	static void Player_Click(object sender, EventArgs ea)
	{
		ChoosePlayer();
	}

	static bool CreatePlayers()
	{
		if (!playersAreCreated)
		{
			(playerForm = new PlayerForm(listPlayer)).ButtonClick += Players_ButtonClick;
			playerForm.VisibleChanged += Players_VisibleChanged;
			SetupLanguagesMenu(playerForm);
			SetupContextMenu(playerForm);
			return playersAreCreated = true;
		}
		return false;
	}

	static void ChoosePlayer()
	{
		if (AllLists && BeforeGame)
		{
			CloseForm(getGameForm);
			CloseForm(newGameForm);
			bool fill = CreatePlayers() || fillPlayer;
			if (!playerForm.Visible)
			{
				if (fill)
				{
					fillPlayer = false;
					playerForm.FillList();
					if (HasPlayer)
						playerForm.GamePlayer = gamePlayer;
					else if (config.Player != Guid.Empty)
					{
						playerForm.SetSelected(config.Player);
					}
				}
				playerForm.Show();
			}
			playerForm.Activate();
		}
	}

	/// <summary>
	/// Проверка введенных имени и пароля.
	/// </summary>
	/// <param name="send">Форма выбора игрока.</param>
	/// <returns>Истина, если игрок выбран.</returns>
	static bool Players_ButtonClick(object send)
	{
		string name = playerForm.UserName;
		string pass = playerForm.Password;
		if (name.Length < AppSettings.MinNameLength ||
			pass.Length < AppSettings.MinPassLength)
		{
			return false;
		}
		//1. Режим создания нового игрока.
		if (playerForm.NewPlayer)
		{
			var cp = new GamePlayer(name, pass);
			var choice = (GamePlayer)listPlayer.Matchs(cp);
			bool allClear = choice == null;
			if (!allClear)
			{
				if (Common.AskFor("NewPlayer"))
				{
					allClear = true;
				}
				else if (cp.Pass == choice.Pass)
				{
					GamePlayer = choice;
				}
				else
				{
					playerForm.GamePlayer = choice;
					return false;
				}
			}
			if (allClear)
			{
				listPlayer.Add(GamePlayer = cp);
			}
		}
		//2. Режим выбора из списка и ввода пароля (если необходимо).
		else
		{
			var newPlayer = playerForm.GamePlayer;
			if (newPlayer == null)
			{
				Common.ShowNamedInfo(playerForm, "Player");
				return false;
			}
			bool isCur = newPlayer == gamePlayer;
			bool newN = name != newPlayer.Name;
			bool newP = pass != newPlayer.Pass;
			if (isCur)
			{
				if (newN)
				{
					newPlayer.Name = name;
					listPlayer.IsChanged = true;
				}
				if (newP)
				{
					newPlayer.Pass = pass;
					listPlayer.IsChanged = true;
				}
			}
			else if (newP)
			{
				Common.ShowNamedInfo(playerForm, "Password");
				return false;
			}
			GamePlayer = newPlayer;
		}
		playerInfo.Player = gamePlayer;
		return true;
	}

	static void Players_VisibleChanged(object sender, EventArgs ea)
	{
		if (!playerForm.Visible && !Program.IsClosing)
		{
			if (playerForm.IsChanged)
			{
				listPlayer.IsChanged = true;
			}
			if (listPlayer.IsChanged)
			{
				fillPage |= FillPage.Players;
				fillPlayer = true;
				SavePlayerList();
			}
			playerForm.IsChanged = false;
			UpdateGameState();
		}
	}

	static void ClearFillGet()
	{
		fillPage = fillPage & (FillPage.Common | FillPage.PCount | FillPage.PGroup | FillPage.PCells);
	}

	static void ClearFillNew()
	{
		fillPage = fillPage & (FillPage.Saved | FillPage.Plays | FillPage.Synced | FillPage.Players);
		setPatternsText = false;
	}

	static FillPage FillPage
	{
		get { return fillPage; }
		set { fillPage = value; }
	}

	static bool IsToFillPages(GameBase gameItem)
	{
		GameLevel level = BaseGameForm.ForLevel;
		return level == GameLevel.Count || level == gameItem.Level;
	}

	static bool IsToFillPages(GamePattern pattern)
	{
		GameLevel level = BaseGameForm.ForLevel;
		return level == GameLevel.Count || level == pattern.Level;
	}

	/// <summary>
	/// Формирование и вывод на экран формы с выбранной игрой.
	/// </summary>
	/// <param name="justCreate"></param>
	/// <returns>Ложь, если игра уже в работе или не может быть запущена,
	/// что требует немедленного выбора.</returns>
	static bool GetGames(bool justCreate, string name)
	{
		if (Common.IsShift)
		{
			Empty();
			return true;
		}
		bool isNew = name == "New";
		abortSync = true;
		if (CanGames)
		{
			Cursor.Current = Cursors.WaitCursor;
			CloseForm(playerForm);
			if (isNew)
			{
				CreateNewGame();
				CloseForm(getGameForm);
				if (!newGameForm.ApplyLevel())
				{
					if ((fillPage & (FillPage.Common | FillPage.PCount | FillPage.PGroup | FillPage.PCells)) != 0)
					{
						newGameForm.FillData(fillPage);
					}
					if (setPatternsText && (fillPage ^ (FillPage.Common | FillPage.PCount | FillPage.PGroup | FillPage.PCells)) != 0)
					{
						newGameForm.SetPatternsText(fillPage ^ (FillPage.Common | FillPage.PCount | FillPage.PGroup | FillPage.PCells));
					}
				}
				ClearFillNew();
			}
			else
			{
				CreateGetGame();
				CloseForm(newGameForm);
				if (!getGameForm.ApplyLevel() && (fillPage & (FillPage.Saved | FillPage.Plays | FillPage.Synced | FillPage.Players)) != 0)
				{
					getGameForm.FillData(fillPage);
				}
				ClearFillGet();
			}
			Cursor.Current = Cursors.Arrow;
			BaseGameForm form = isNew ? (BaseGameForm)newGameForm : getGameForm;
			if (!justCreate || form.Visible || !form.GetNextGame())
			{
				SetToGamesForm(form, true);
				return false;
			}
			GetSelectedGame(form, true);
		}
		return true;
	}

	/// <summary>
	/// Подлаживает работу формы под данную партию.
	/// </summary>
	static void SetToGamesForm(BaseGameForm form, bool show)
	{
		form.ClearHelp();
		form.ClearNextGame();

		if (!form.Visible)
		{
			Config conf = Config.GetConfig();
			form.PrintDate = conf.PrintDate;
			form.PrintGameID = conf.PrintGameID;
			form.GrayedImage = conf.GrayedImage;
			form.PrintGrayed = conf.PrintGrayed;
			form.ShowForCase = conf.ShowForCase;
			form.ColoredImage = conf.ColoredImage;
			form.PrintColored = conf.PrintColored;
			form.AddGameID = conf.AddGameID;
			form.AddGameInfo = conf.AddGameInfo;
			form.PrintGradient = conf.PrintGradient;
			form.PrintBackGrad = conf.PrintBackGrad;
			form.ImageGradient = conf.ImageGradient;
			form.ImageBackGrad = conf.ImageBackGrad;
			form.ImageLikeInGame = conf.ImageLikeIn;
			form.PrintLikeInGame = conf.PrintLikeIn;
			form.PrintCellSize = conf.PrintCellSize;
			if (show)
			{
				form.Show();
			}
		}
		if (show)
		{
			form.Activate();
		}
	}

	static void GetFromGamesForm(BaseGameForm form)
	{
		Config conf = Config.GetConfig();
		conf.PrintDate = form.PrintDate;
		conf.PrintGameID = form.PrintGameID;
		conf.GrayedImage = form.GrayedImage;
		conf.PrintGrayed = form.PrintGrayed;
		conf.ShowForCase = form.ShowForCase;
		conf.ColoredImage = form.ColoredImage;
		conf.PrintColored = form.PrintColored;
		conf.AddGameID = form.AddGameID;
		conf.AddGameInfo = form.AddGameInfo;
		conf.PrintGradient = form.PrintGradient;
		conf.PrintBackGrad = form.PrintBackGrad;
		conf.ImageGradient = form.ImageGradient;
		conf.ImageBackGrad = form.ImageBackGrad;
		conf.ImageLikeIn = form.ImageLikeInGame;
		conf.PrintLikeIn = form.PrintLikeInGame;
		conf.PrintCellSize = form.PrintCellSize;
	}

	static void NewGames_VisibleChanged(object sender, EventArgs ea)
	{
		BaseGameForm form = (BaseGameForm)sender;
		if (!form.Visible && !Program.IsClosing)
		{
			GC.Collect();
			GetFromGamesForm(form);
			AdjustNewGamesToolTips();
			if (IsToSaveLists)
			{
				if (form == getGameForm)
				{
					setPatternsText = true;
				}
				else
				{
					fillPage |= FillPage.Saved | FillPage.Players;
				}
				SaveLists();
			}
		}
	}

	/// <summary>
	/// Отработка нажатия кнопки формы данной игры.
	/// </summary>
	/// <param name="send">Это форма данной игры.</param>
	/// <returns>Правда об удачном выборе игры от ошибки в момент нажатия.</returns>
	static bool GetNew_ButtonClick(object send)
	{
		return GetSelectedGame((BaseGameForm)send, false);
	}

	static bool GetSelectedGame(BaseGameForm form, bool forceItem)
	{
		var baseGame = form.SelectedGame;
		if (baseGame == null)
		{
			Common.ShowNamedInfo(form, "Game");
			return false;
		}
		return GetSelectedGame(baseGame, true, !forceItem);
	}

	/// <summary>
	/// Запускает выбранную партию.
	/// </summary>
	/// <param name="gameItem">Объект описания партии.</param>
	static bool GetSelectedGame(GameBase gameItem, bool startInfo, bool startWaiting)
	{
		Config conf = Config.GetConfig();
		GameDigits gameDigits = Game.gameDigits;
		GamesList listGames = listGamesUsr;
		PlayedGame played = gameItem as PlayedGame;
		TimerButtons timerButtons = Game.timerButtons;
		if (DateTime.Now - gameItem.DateLast < TimeSpan.FromMinutes(30) &&
			gameItem.Player == gamePlayer.Guid && !gameItem.IsFinished)
		{
			Common.ShowNamedInfo("WaitFor");
			return false;
		}
		if (played == null && showPlusItems)
		{
			if (!listGames.Contains(gameItem))
			{
				listGames.Add((StartSet)((StartSet)gameItem).Clone());
			}
			gameItem = (StartSet)listGames.GetSame(gameItem);
		}
		Game.playedGame = played;
		if (gameItem.DefineState)
		{
			gameItem.GetState(ref conf.ShowOutsides, ref conf.ShowCount, ref showRemained,
				ref conf.PreventBad, ref conf.ShowProposed, ref hideProposed, ref conf.PlaceCurrent);
		}
		else
		{
			upCheckSet.SetChecked("Remained", SetDigits.Remained = showRemained = conf.ShowRemained);
		}
		gameItem.GetDigits(gameDigits.digits);

		var lastTime = TimeSpan.Zero;
		if (played == null)
		{
			isContinue = false;
			startSet = (StartSet)gameItem;
			gameDigits.ClearUndoRedo();
			gameDigits.ClearAllProposed(false);
		}
		else
		{
			lastTime = played.Time;
			gameDigits.undo = played.GetUndo();
			gameDigits.redo = played.GetRedo();
			played.GetProposed(gameDigits.proposed);
			startSet = (StartSet)listGames.Matchs(played);
			if (startSet == null)
				startSet = new StartSet(gameDigits.digits);
			startSet.Guid = played.Guid;
			// если игра отсутствует, нужно добавить её в список
			bool added = listGames.AddNew(startSet);
			added |= listGamesPls.AddNew((StartSet)startSet.Clone());
			if (added)
			{
				SaveLists();
				if (IsToFillPages(startSet))
				{
					fillPage |= FillPage.Saved | FillPage.Synced | FillPage.Players;
				}
			}
			isContinue = true;
		}
		if (gameDigits.IsFinished)
		{
			SetFinished();
			timerButtons.Time = lastTime;
		}
		else
		{
			EnableGamesButton("Clear", canClear = false);
			if (gameItem.DefineState)
			{
				InitViewState(false);
				OutsideDigits.PlaceCurrent = conf.PlaceCurrent;
			}
			ClearInPatternMode();
			gameDigits.InPreset = abortSync = isFinished = false;
			DigitsHolder.ShowOnly = false;
			gameDigits.ShowGame = true;
			gameDigits.SelectFreeCell();
			DigitsHolder.CanProcess = false;
			GameState = GameState.Prepared;
			gameDigits.RefreshGame();
			gameDigits.RefreshAll();
			timerButtons.Clear(true);
			timerButtons.Time = lastTime;
			ClearShowSolving();
			if (startWaiting)
			{
				ShowNamedInfo("IReady", AppSettings.WaitForStart);
				timer.Interval = AppSettings.WaitForStart * 1000;
				timer.Start();
			}
			else if (startInfo)
			{
				ShowInfo(GetInfoString("Startby", gameDigits.GetStartbyCount()) + ". " + GetInfo("CStart"));
			}
			EnableGames();
		}
		return true;
	}

	static void Pause()
	{
		if (GameState_InGame)
		{
			gameDigits.PauseGame();
			GameState = GameState.Paused;
			ShowGameInfo("Paused");
		}
	}

	static void Resume()
	{
		if (GameState_Paused)
		{
			gameDigits.ResumeGame();
			GameState = GameState.InGame;
			ShowGameInfo("InGame");
		}
	}

	/// <summary>
	/// Подготовка к началу новой игры.
	/// </summary>
	static void NewStartSet(bool canStart)
	{
		startSet = null;
		playedGame = null;
		isContinue =
		isFinished =
		DigitsHolder.ShowOnly = false;
		DigitsHolder.CanProcess =
		gameDigits.InPreset =
		gameDigits.ShowSelect = true;
		ClearInPatternMode();
		ClearShowSolving();
		ShowNamedInfo("Preset");
		timerButtons.Clear(canStart);
	}

	static bool IsFinished
	{
		get
		{
			if (!isFinished)
			{
				GameDigits gameDigits = Game.gameDigits;
				if (timerButtons.IsFinished)
				{
					return true;
				}
				if (GameState_InGame && gameDigits.IsFinished)
				{
					if (gameSolver.IsDigitsValid(gameDigits.digits))
					{
						timerButtons.Finish();
						if (!startSet.IsFound)
						{
							startSet.IsFound = true;
							SaveDigits(gameDigits.digits);
						}
						return true;
					}
					ShowNamedInfo("NotValid");
				}
			}
			return false;
		}
	}

	static void SetFinished()
	{
		GameDigits gameDigits = Game.gameDigits;
		int digits = GetDigitCount();
		if (digits == 81)
		{
			gameDigits.InPreset = false;
			gameDigits.ShowSelect = false;
			OutsideDigits.ShowDigits = false;
			GameState = GameState.Finish;
			ShowNamedStat("Finish");
			DigitsHolder.ShowOnly = true;
			isFinished = true;
		}
		gameDigits.RefreshGame();
	}

	static void StartGame()
	{
		if (!gameDigits.HasWritten)
		{
			if (wrongSet) SolveDigitsAndWait();
			if (GameState_CanStart)
				SaveGame(true);
			if (wrongSet)
			{
				timerButtons.BreakStart = true;
				return;
			}
			SolveDigits(false);
		}
		if (!isContinue && !SudokuApp.TestTrialPeriod())
		{
			return;
		}
		GameState = GameState.InGame;
		ClearInPatternMode();
		gameDigits.StartGame();
		Game_CanClearChanged(true);
		Game_CanAcceptChanged(true);
		ShowGameInfo("InGame");
		if (!Program.IsToShow)
		{
			Exit();
		}
	}

	static void Solve_Tick(object obj, EventArgs ea)
	{
		if (!showSolved)
			showSolving = true;
	}

	static void Accept()
	{
		ShowNamedInfo("Accept", gameDigits.AcceptAllProposed());
	}

	static bool GameState_InPreset => gameState == GameState.InPreset;

	static bool GameState_CanStart => gameState == GameState.CanStart;

	static bool GameState_Prepared => gameState == GameState.Prepared;

	static bool GameState_InGame => gameState == GameState.InGame;

	static bool GameState_Paused => gameState == GameState.Paused;

	static bool GameState_IsOver => gameState == GameState.IsOver;

	static bool GameState_Finish => gameState == GameState.Finish;

	static bool BeforeGame => GameState_InPreset || GameState_CanStart;

	static bool BeforeStart => BeforeGame || GameState_Prepared;

	static bool CanGames => HasPlayer && HasLists && (BeforeStart || IsGameOver);

	static bool CanStart => HasPlayer && BeforeStart && !IsGameOver && gameDigits.CanStart;

	static bool CanSave => HasPlayer && (GameState_CanStart || GameState_InGame || GameState_Paused);

	static bool CanAccept => GameState_InGame && gameDigits.CanAcceptDigits;

	static bool CanEmpty => !GameState_InGame && gameDigits.CanEmptyGame;

	static bool CanClear => !GameState_Paused && !GameState_Prepared && gameDigits.CanClearGame;

	static bool AllLists => Interlocked.Add(ref loadCount, 0) == 17;

	static bool IsGameOver => isFinished || GameState_IsOver || GameState_Finish;

	public static bool HasLists => listsCombined;

	public static bool HasPlayer => gamePlayer != null;

	static bool ProcessDialogKey(string name, bool shift)
	{
		GameDigits gameDigits = Game.gameDigits;
		UpCheckSet upCheckSet = Game.upCheckSet;
		DnCheckSet dnCheckSet = Game.dnCheckSet;
		Config conf = Config.GetConfig();
		bool alt = Common.IsAlt;
		switch (name)
		{
			case "New":
			case "Games":
				GetGames(alt, name);
				return true;
			case "Current":
				if (!shift)
				{
					dnCheckSet.SetChecked(name, conf.ShowCurrent = !conf.ShowCurrent);
					return true;
				}
				if (conf.ShowCurrent)
				{
					conf.OutsideCurrent = OutsideDigits.ShowCurrent;
					bool isGame = conf.GameCurrent = gameDigits.ShowSelected;
					if (conf.GameCurrent == conf.OutsideCurrent)
					{
						conf.GameCurrent = !isGame;
					}
					gameDigits.ShowSelected = conf.OutsideCurrent;
					OutsideDigits.ShowCurrent = isGame;
					conf.GameCurrent = conf.OutsideCurrent;
					conf.OutsideCurrent = isGame; return true;
				}
				break;
			case "Exists":
				if (shift)
				{
					gameDigits.OnlyWritten = !gameDigits.OnlyWritten;
				}
				else
				{
					dnCheckSet.SetChecked(name, conf.ToExisting = !conf.ToExisting);
				}
				return true;
			case "Prevent":
				if (!BeforeGame && shift)
				{
					SwitchShowWritten();
				}
				else if (BeforeGame && (shift || gameDigits.InPattern))
				{
					SwitchInPatternMode();
				}
				else
				if (!shift)
				{
					dnCheckSet.SetChecked(name, gameDigits.PreventBad = conf.PreventBad = !conf.PreventBad);
				}
				return true;
			case "Open":
				if (shift)
				{
					BrowseForStuff(true, conf.SudokuItemsPath);
				}
				else
				{
					BrowseForImage();
				}
				return true;
			case "Save":
			case "Pattern":
				if (shift || name == "Pattern" || gameDigits.InPattern)
				{
					SaveNewPatterns();
				}
				else
				{
					SaveGame(false);
				}
				return true;
			case "Solve":
				return SolveDigits(shift);
			case "Layout":
				ChangeGameLayout(!shift);
				return true;
			case "Seconds":
				if (shift)
				{
					timerControl.SwitchTimerMode();
				}
				else
				{
					timerButtons.ShowSeconds = !timerButtons.ShowSeconds;
				}
				return true;
		}

		if (!shift)
		{
			switch (name)
			{
				case "Digits":
					upCheckSet.SetChecked(name, conf.ShowOutsides = !conf.ShowOutsides);
					break;
				case "Count":
					upCheckSet.SetChecked(name, conf.ShowCount = !conf.ShowCount);
					digitCount = -1;
					break;
				case "Remained":
					upCheckSet.SetChecked(name, showRemained = !showRemained);
					digitCount = -1;
					break;
				case "ToNext":
					dnCheckSet.SetChecked(name, conf.MoveToNext = !conf.MoveToNext);
					break;
				case "SProposed":
					dnCheckSet.SetChecked(name, conf.ShowProposed = !conf.ShowProposed);
					break;
				case "NProposed":
					dnCheckSet.SetChecked(name, nextProposed = !nextProposed);
					break;
				case "LProposed":
					dnCheckSet.SetChecked(name, lockProposed = !lockProposed);
					break;
				case "Minimize": Minimize(); break;
				case "Letters":
					CheckSet.StandardLetters = conf.StandardLetters = !CheckSet.StandardLetters;
					break;
				case "Group":
					cellDigits.ShowCell = !cellDigits.ShowCell;
					break;
				case "BothInfo":
					ClearInfo();
					ClearStat();
					break;
				case "Player":
					ChoosePlayer();
					break;
				case "Game":
					StartPauseResume();
					break;
				default:
					return false;
			}
			return true;
		}
		switch (name)
		{
			case "Refresh":
				RefreshGame();
				return true;
			case "SetPlace":
				OutsideDigits.PlaceCurrent = !OutsideDigits.PlaceCurrent;
				return true;
			case "SProposed":
				hideProposed = gameDigits.HideProposed = !hideProposed;
				break;
		}
		return false;
	}

	/// <summary>
	/// Вызывается для всех невнутренних событий игры.
	/// </summary>
	/// <param name="keyData">Описание кода клавишы.</param>
	/// <returns>Правда, если команда выполнена.</returns>
	public static bool ProcessDialogKey(Keys keyData)
	{
		GameDigits gameDigits = Game.gameDigits;
		TimerControl timerControl = Game.timerControl;
		Keys keyCode = keyData & Keys.KeyCode;
		Keys modifiers = keyData & Keys.Modifiers;
		bool ctrl = (modifiers & Keys.Control) != 0;
		bool shift = (modifiers & Keys.Shift) != 0;
		bool alt = (modifiers & Keys.Alt) != 0;
		bool none = modifiers == Keys.None;
		bool down = keyCode == Keys.Down;
		bool up = keyCode == Keys.Up;
		var holder = mainForm.ActiveControl as DigitsHolder;
		if (alt && keyCode == Keys.F4)
		{
			Exit();
			return true;
		}
		if (keyCode == Keys.F1)
		{
			if (none)
			{
				ShowHelpAbout();
			}
			return true;
		}
		if (keyCode == Keys.Escape)
		{
			if (!ForVisbleForm(true))
			{
				if (holder != gameDigits)
				{
					mainForm.ActiveControl = gameDigits;
				}
				else if (GameState_InGame || GameState_Paused)
				{
					ClickTimerButton();
				}
				else
				{
					ShowContextMenu(keyCode);
				}
			}
			return true;
		}
		if ((keyCode == Keys.Space || keyCode == Keys.Return) && none && GameState_Prepared)
		{
			ClickTimerButton();
			return true;
		}
		if (keyCode == Keys.Space && alt && !shift && ctrl)
		{
			ToggleLockClear();
			return true;
		}
		bool isDigit = keyCode >= Keys.D1 && keyCode <= Keys.D7;
		bool isNumPad = keyCode >= Keys.NumPad1 && keyCode <= Keys.NumPad7;
		if (!alt && ctrl && gameDigits.InPattern && (isDigit || isNumPad))
		{
			ReflectDigits(keyCode - (isDigit ? Keys.D1 : Keys.NumPad1));
			return true;
		}
		if (holder != null && holder.Focused && holder.ProcessKey(keyData))
		{
			return true;
		}
		int count = digitCount;
		if (modifiers == Keys.Alt)
		{
			int kind;
			switch (keyCode)
			{
				case Keys.Right: kind = 1; break;
				case Keys.Back:
				case Keys.Left: kind = 0; break;
				default: kind = up ? 2 : down ? 3 : -1; break;
			}
			if (ProcessUndoRedo(kind))
			{
				return true;
			}
			switch (keyCode)
			{
				case Keys.S: ChangeSysColor(false); return true;
				case Keys.A: ChangeSysColor(true); return true;
				case Keys.D: ChangeBackGrad(true, false); return true;
				case Keys.L: ChangeBackGrad(false, true); return true;
				case Keys.W: WallpaperUsage(true, false); return true;
				case Keys.C: WallpaperUsage(false, true); return true;
				case Keys.T: timerControl.SwitchTimerMode(); return true;
				case Keys.O: timerControl.ShowTimerPlus = !timerControl.ShowTimerPlus; return true;
				case Keys.P: timerControl.AutoPauseGame = !timerControl.AutoPauseGame; return true;
			}
		}
		if (ctrl && !alt && canChangeSize)
		{
			if (down || keyCode == Keys.Right || keyCode == Keys.Add)
			{
				if (cellSize < maxCellSize)
				{
					if (shift)
						cellSize = maxCellSize;
					else
						cellSize++;
					LayoutControls();
					return true;
				}
			}
			if (up || keyCode == Keys.Left || keyCode == Keys.Subtract)
			{
				if (cellSize > minCellSize)
				{
					if (shift)
						cellSize = minCellSize;
					else
						cellSize--;
					LayoutControls();
					return true;
				}
			}
			if (keyCode == Keys.Multiply || keyCode == Keys.Divide)
			{
				ChangeGameLayout(!shift);
				return true;
			}
		}
		if (keyCode < Keys.Space)
		{
			return false;
		}
		if (ctrl && keyCode >= Keys.A && keyCode <= Keys.Z)
		{
			string name = LocalBase.FromStandardLetter(keyCode.ToString());
			if (name != null && ProcessDialogKey(name, shift))
			{
				UpdateViewState(name);
				return true;
			}
		}
		if (ctrl && !alt)
		{
			if (keyCode == Keys.F && count > 1 && count < 17 && GameState_InPreset)
			{
				if (!HasPlayer)
				{
					ShowNamedInfo("Player");
				}
				else if (HasLists)
				{
					ItemList list = shift ? (ItemList)PlayedList : GamesList;
					var found = (GameBase)list.Matchs(new StartSet(gameDigits.digits));
					if (found != null)
					{
						if (GetSelectedGame(found, false, false))
						{
							ShowGameInfo(null);
						}
					}
					else
					{
						ShowNamedInfo("Matched");
					}
				}
				return true;
			}
			bool isUndo = keyCode == Keys.Z;
			if ((isUndo || keyCode == Keys.Y) &&
				ProcessUndoRedo((isUndo ? 0 : 1) | (shift ? 2 : 0)))
			{
				return true;
			}
			if (shift)
			{
				if (keyCode == Keys.B)
				{
					config.ShowMiniButtons = !config.ShowMiniButtons;
					ShowMiniButtons();
					return true;
				}
				bool saveImage = keyCode == Keys.I;
				bool copyImage = keyCode == Keys.C;
				if (keyCode == Keys.P || saveImage || copyImage)
				{
					PrintGame(saveImage, copyImage);
					return true;
				}
			}
			else if (keyCode == Keys.Insert && startSet != null)
			{
				Common.SetToClipboard(startSet);
				return true;
			}
		}
		if ((keyCode == Keys.Apps && (ctrl || shift)) ||
			(keyCode >= Keys.F5 && keyCode <= Keys.F12 && none))
		{
			ShowContextMenu(ctrl && shift ? Keys.F12 : ctrl ? Keys.F5 : shift ? Keys.F9 : keyCode);
			return true;
		}
		return false;
	}

	static bool ProcessUndoRedo(int kind)
	{
		if (kind < 0)
		{
			return false;
		}
		bool undo = (kind & 1) == 0;
		bool therestoo = (kind & 2) != 0;
		var gameDigits = Game.gameDigits;
		if (undo)
		{
			if (gameDigits.CanUndo)
			{
				if (therestoo)
				{
					PauseTimer();
					gameDigits.FullUndo();
					ResumeTimer();
				}
				else
				{
					gameDigits.ProcessUndo();
				}
				return true;
			}
		}
		else if (gameDigits.CanRedo)
		{
			if (therestoo)
			{
				PauseTimer();
				gameDigits.FullRedo();
				ResumeTimer();
			}
			else
			{
				gameDigits.ProcessRedo();
			}
			return true;
		}
		return false;
	}

	static string TrimQuotes(string value)
	{
		if (!Common.IsEmpty(value) && value[0] == '"')
		{
			return value.Trim('"');
		}
		return value;
	}

	static void MainForm_Activated(object obj, EventArgs ea)
	{
		Control control = Control.FromHandle(WindowFromPoint(Control.MousePosition));
		if (GameState_Prepared)
		{
			gameDigits.ShowGame = true;
		}
		if (control == null || control.FindForm() != mainForm)
		{
			if (!Common.IsNone || !ForVisbleForm(false))
			{
				if (!(mainForm.ActiveControl is DigitsHolder))
				{
					gameDigits.Select();
				}
			}
		}
	}

	static void MainForm_Deactivated(object obj, EventArgs ea)
	{
		if (GameState_Prepared)
		{
			gameDigits.ShowGame = false;
		}
	}

	static void Application_Idle(object obj, EventArgs ea)
	{
		TimerButtons timerButtons = Game.timerButtons;
		GameDigits gameDigits = Game.gameDigits;
		Config conf = Config.GetConfig();
		MainForm mainForm = Game.mainForm;
		if (Program.IsClosing)
		{
			return;
		}
		if (setImage != null)
		{
			SetTexture(setImage);
			setImage = null;
			return;
		}
		if (loadLists)
		{
			bool intro = firstTime && !introShown;
			if (intro)
			{
				introShown = true;
				mainForm.Activate();
				if (AppSettings.CommonItems)
				{
					loadLists = false; // the question's own loop is idle too: no lists before the answer
					conf.CommonItems = Common.AskFor("UseItems");
					loadLists = true;
				}
			}
			LoadLists();
			if (intro)
			{
				Common.ShowNamedInfo("IntroInfo");
			}
			return;
		}
		if (showInfo != null)
		{
			ShowInfo(showInfo.ToString(), 3);
			showInfo = null;
		}
		if (AllLists)
		{
			if (!HasPlayer && !playersAreCreated)
			{
				string winName = Environment.UserName;
				if (listPlayer.Count == 0)
				{
					userName = winName;
					password = null;
					listPlayer.Add(new GamePlayer(winName, null));
				}
				if (userName != null)
				{
					GamePlayer = (GamePlayer)listPlayer.Matchs(new GamePlayer(userName, password) { ExactMatch = true });
				}
				userName = password = null;
				if (HasPlayer)
				{
					return;
				}
				if (AppSettings.MinPassLength == 0)
				{
					foreach (GamePlayer next in listPlayer)
					{
						if (next.Pass.Length == 0 && next.Name == winName)
						{
							userName = winName;
							return;
						}
					}
					foreach (GamePlayer next in listPlayer)
					{
						if (next.Pass.Length == 0)
						{
							userName = next.Name;
							return;
						}
					}
				}
				CreatePlayers();
				return;
			}
			if (combineLists)
			{
				CombineLists();
				InitViewState(true);
				mainForm.Activate();
				return;
			}
		}
		if (lists != null && HasLists)
		{
			ImportItems((string[])lists.ToArray(typeof(string)));
			lists = null;
			return;
		}
		if (!Common.IsFormVisible(mainForm))
		{
			if (GameState_InGame)
			{
				ClickTimerButton();
			}
			return;
		}
		if (showSolving)
		{
			showSolving = false;
			if (!nextSolving)
			{
				nextSolving = true;
				ShowNamedStat("Solving1");
			}
			else
			{
				nextSolving = false;
				ShowNamedStat("Solving2");
			}
			return;
		}
		if (showSolved && !solveForSave)
		{
			ClearShowSolving();
			if (solveError || wrongSet)
			{
				if (wrongSet)
				{
					ShowNamedInfo("WrongSet");
					clearInfo = true;
				}
				else
				{
					ShowNamedStat("SError");
				}
			}
			else if (isSolved)
			{
				if (clearInfo)
				{
					ClearInfo();
				}
				clearInfo = false;
				ShowNamedStat("IsFound");
				if (!inFlags)
				{
					SaveDigits(gameSolver.Digits);
					if (AppSettings.PairsCount)
					{
						GameTester.GetPairs(gameSolver.Digits);
						ShowInfo(GetInfoString("Counted", digitCount) + ". " +
							GetInfoString("Pairs", gameTester.PairsCount));
					}
				}
				if (startSet != null)
					startSet.IsFound = true;
			}
			else
			{
				clearInfo = false;
				string notFound = null;
				string counted = GetInfoString("NotFound", remained);
				if (digitsFound)
				{
					notFound = isClear ? GetInfo("Several") : GetInfoString("InExist", existCount);
				}
				else
				{
					notFound = GetInfoString("Solved", solved) + ". " + counted;
				}
				ShowInfo(notFound, 30);
				ShowStat(counted);
				if (startSet != null && existCount > 0)
				{
					if (isMulti)
						startSet.IsMulti = true;
					else if (isClear)
						startSet.IsClear = true;
					else if (isExist)
						startSet.IsExist = true;
				}
			}
			existCount = 0;
			isMulti = false;
			isClear = false;
			isExist = false;
			return;
		}
		// если одновременно используются цвета формы и системные
		if (waitForSystem == DateTime.MinValue)
		{
			if (BaseForm.SystemLeader && BaseForm.ActiveColor && (!mainForm.IsTextured || !BaseForm.SameColors))
			{
				// Цвета обнаружены только после их изменения.
				if (BaseForm.SetSystemColors())
				{
					waitForSystem = DateTime.Now + TimeSpan.FromSeconds(0.888);
				}
			}
		}
		// в случае, если назначено наблюдение системы,
		// таймер вызывает обновление цветов формы  
		else if (DateTime.Now > waitForSystem)
		{
			waitForSystem = DateTime.MinValue;
			BaseForm.SetSystemColors();
			SetBackColors();
			return;
		}
		if (conf.SetWallpaper && conf.ChangeBacks)
		{
			if (SetWallpaper())
			{
				mainForm.SetTexture(wallPath);
				SetBackColors();
				return;
			}
		}
		if (mainForm.ContainsFocus && Form.ActiveForm != null) // Mono: ContainsFocus stays true when another program takes the focus
		{
			bool gameIsFinished = IsFinished;
			bool canUndo = gameDigits.CanUndo;
			bool canRedo = gameDigits.CanRedo;
			bool canCell = gameDigits.CanCell;
			if (Game.canUndo != canUndo)
			{
				timerButtons.EnableEdit("Undo", Game.canUndo = canUndo);
			}
			if (Game.canRedo != canRedo)
			{
				timerButtons.EnableEdit("Redo", Game.canRedo = canRedo);
			}
			if (Game.canCell != canCell)
			{
				timerButtons.EnableEdit("Cell", Game.canCell = canCell);
			}
			int digitCount = GetDigitCount();
			if (Game.digitCount != digitCount)
			{
				Game.digitCount = digitCount;
				if (digitCount > 0)
				{
					bool isInit = BeforeStart;
					if (!conf.ShowCount)
					{
						if (!isInit)
						{
							ShowNamedInfo("Written", gameDigits.GetWrittenCount());
						}
					}
					else
					{
						if (isInit)
						{
							ClearStat();
						}
						ShowInfo(showRemained && !gameDigits.InPattern
							? GetInfoString("Remained", 81 - digitCount)
							: GetInfoString("Counted", digitCount), 0);
					}
				}
				else
				{
					ClearInfo();
				}
				allDigits.RefreshAll();
				oneDigits.RefreshAll();
			}
			EnableGames();
			Game_CanClearChanged(false);
			Game_CanAcceptChanged(false);
			if (BeforeGame)
			{
				Game_CanStartChanged(false);
			}
			// Если игра найдена, ее нужно сохранить,
			// причем неважно, где она была начата.
			if (gameIsFinished)
			{
				SaveGame(false);
			}
		}
		else
		{
			if (GameState_InGame && timerControl.AutoPauseGame)
			{
				ClickTimerButton();
			}
		}
	}

	/// <summary>
	/// Решение расклада, запущенное отдельным потоком.
	/// Визуальный интерфейс в данном случае, остается незадействованным,
	/// и запущен через таймер, функция которого - проверка результатов решения,
	/// через отдельные флаги. Для решений из программы, можно подходить
	/// через метод SolveDigitsAndWait.
	/// </summary>
	static void SolveDigitsAndWait()
	{
		if (SolveDigits(solveForSave = true))
		{
			while (!showSolved)
			{
				Thread.Sleep(200);
			}
			if (solveForSave = !wrongSet)
			{
				ClearShowSolving();
			}
		}
		else
		{
			solveForSave = false;
		}
	}

	static void ClearShowSolving()
	{
		ClearStat();
		timerSolving.Stop();
		nextSolving =
		showSolving =
		showSolved =
		solveForSave = false;
	}

	static bool SolveDigits(bool force)
	{
		if (!CanStart || timerSolving.Enabled)
		{
			if (!HasPlayer)
			{
				ShowNamedInfo("Player");
			}
			return false;
		}
		existCount = 0;		// number of solutions found
		StartSet cp = startSet;
		isMulti =
		isClear =
		isExist =
		digitsFound =
		inFlags =
		wrongSet =
		solveError =
		showSolved = false;
		// Восстановление сведений из отметок игры.
		if (!force && cp != null)
		{
			if ((isSolved = cp.IsFound) || (isExist = cp.IsExist))
			{
				if (cp.Equals(gameDigits.digits))
				{
					inFlags = digitsFound = showSolved = true;
					isMulti = cp.IsMulti;
					isExist = cp.IsExist;
					isClear = cp.IsClear;
					return true;
				}
			}
		}
		if (ThreadPool.QueueUserWorkItem(StartSolver, gameDigits.digits))
		{
			timerSolving.Start();
			if (!solveForSave)
			{
				ShowNamedStat("Solver");
			}
		}
		return true;
	}

	static void StartSolver(object state)
	{
		GameSolver gameSolver = Game.gameSolver;
		try
		{
			digitsFound = gameSolver.ResolveGame((byte[,])state, true);
		}
		catch
		{
			solveError = true;
		}
		wrongSet = gameSolver.IsWrong;
		isSolved = gameSolver.IsSolved;
		if (!isSolved)
		{
			existCount = gameSolver.ExistCount;
			isMulti = existCount > 1;
			isExist = gameSolver.InExists;
			isClear = gameSolver.HasCleared;
			solved = gameSolver.Solved;
			remained = gameSolver.Remained;
		}
		if (isSolved && !gameSolver.IsValid) // расклад находится в некорректном состоянии
		{
			isSolved = false;
			solveError = true;
		}
		nextSolving =
		showSolving = false;
		showSolved = true;   // necessary last
	}

	#region newGame buttons

	static void Game_CanClearChanged(bool force)
	{
		if (force || canClear != CanClear)
		{
			EnableGamesButton("Clear", canClear = CanClear);
		}
		if (force || canEmpty != CanEmpty)
		{
			EnableGamesButton("Empty", canEmpty = CanEmpty);
		}
	}

	static void Game_CanAcceptChanged(bool force)
	{
		if (force || canAccept != CanAccept)
		{
			EnableGamesButton("Accept", canAccept = CanAccept);
		}
	}

	static bool Game_CanStartChanged(bool force)
	{
		bool chk = CanStart;
		bool changed = canStart != chk;
		if (changed || force)
		{
			timerButtons.CanStart = (canStart = chk) && !gameDigits.InPattern;
			GameState = chk ? GameState.CanStart : GameState.InPreset;
		}
		return changed;
	}

	static void Control_Click(string name)
	{
		GameDigits gameDigits = Game.gameDigits;
		Config conf = Config.GetConfig();
		bool ctrl = Common.IsControl;
		bool shift = Common.IsShift;
		bool alt = Common.IsAlt;
		bool isSimple = Common.IsNone;
		bool onlyShift = !alt && shift && !ctrl;
		bool waitFocus = true;
		GameState wasState = gameState;
		switch (name)
		{
			case "Digits":
				conf.ShowOutsides = !conf.ShowOutsides; break;
			case "Count":
				conf.ShowCount = !conf.ShowCount;
				digitCount = -1; break;
			case "Remained":
				showRemained = !showRemained;
				digitCount = -1; break;
			case "Exists": conf.ToExisting = !conf.ToExisting; break;
			case "ToNext": conf.MoveToNext = !conf.MoveToNext; break;
			case "Prevent":
				if (!BeforeGame && (onlyShift || ctrl))
				{
					SwitchShowWritten();
				}
				else if (BeforeGame && (onlyShift || ctrl || gameDigits.InPattern))
				{
					SwitchInPatternMode();
				}
				else if (!onlyShift)
				{
					conf.PreventBad = !conf.PreventBad;
				} break;
			case "SProposed":
				if (onlyShift)
				{
					hideProposed = !hideProposed;
					dnCheckSet.SetChecked(name, conf.ShowProposed); // show everytime
				}
				else
				{
					conf.ShowProposed = !conf.ShowProposed;
				} break;
			case "NProposed": nextProposed = !nextProposed; break;
			case "LProposed": lockProposed = !lockProposed; break;
			case "Current": conf.ShowCurrent = !conf.ShowCurrent; break;
			case "Lock": ToggleLockClear(); break;
			case "Cell":
				if (!alt)
				{
					if (onlyShift)
					{
						gameDigits.ClearPropose();
					}
					else if (ctrl)
					{
						if (!shift)
						{
							gameDigits.ClearAllProposed(DigitsHolder.GetCurrent());
						}
						else if (shift)
						{
							gameDigits.ClearAllProposed(true);
						}
					}
					else
					{
						gameDigits.ClearDigit();
					}
				} break;
			case "Undo": ProcessUndoRedo(isSimple ? 0 : 2); break;
			case "Redo": ProcessUndoRedo(isSimple ? 1 : 3); break;
			case "Exit": Exit(); return;
			case "Empty": Empty(); break;
			case "Pause": Pause(); break;
			case "Resume": Resume(); break;
			case "Preset": Preset(); break;
			case "Accept": Accept(); break;
			case "Start": StartGame(); break;
			case "Save":
			case "Pattern":
				if (shift || name == "Pattern" || gameDigits.InPattern)
				{
					SaveNewPatterns();
				}
				else
				{
					SaveGame(false);
				} break;
			case "Clear": Clear(); break;
			case "New":
			case "Games": waitFocus = GetGames(alt, name); break;
			default: return;
		}
		if (wasState != gameState)
		{
			UpdateGameState();
		}
		else if (upCheckSet.Names.Contains(name) || dnCheckSet.Names.Contains(name))
		{
			UpdateViewState(name);
		}
		if (waitFocus)
		{
			DigitsHolder.ReturnFocus();
		}
	}

	static void UpdateGameState()
	{
		if (GameState_InPreset || GameState_CanStart || GameState_InGame)
		{
			showEdits = canOutsides = true;
		}
		if (GameState_Prepared || GameState_Paused)
		{
			showEdits = canOutsides = false;
		}
		if (GameState_IsOver || GameState_Finish)
		{
			showEdits = true;
			canOutsides = false;
		}
		switch (gameState)
		{
			case GameState.InPreset:
				ChangeGamesButton("Accept", "Games");
				SetClearButton();
				break;
			case GameState.CanStart:
				ChangeGamesButton("Clear", "Pattern");
				ChangeGamesButton("Preset", "Pattern");
				break;
			case GameState.Prepared:
				if (playedGame == null)
				{
					ChangeGamesButton("Clear", "Preset");
					ChangeGamesButton("Pattern", "Preset");
				}
				else
				{
					SetClearButton();
				}
				break;
			case GameState.InGame:
				ChangeGamesButton("Games", "Accept");
				SetClearButton();
				break;
			case GameState.IsOver:
			case GameState.Finish:
				ChangeGamesButton("Accept", "Games");
				SetClearButton();
				break;
		}
		canPattern = CanSave && BeforeGame;
		canSave = CanSave && !gameDigits.InPattern;
		canPreset = GameState_Prepared && playedGame == null;
		canEmpty = CanEmpty;
		canClear = CanClear;
		canNew = canGames = CanGames;

		var controls = gamesButtons.Controls.GetEnumerator();
		var seen = new StringCollection();
		while (controls.MoveNext())
		{
			string name = ((Control)controls.Current).Name;
			object val = Common.GetField(typeof(Game), "can" + name);
			if (val != null)
			{
				gamesButtons.SetEnabled(name, (bool)val && !seen.Contains(name));
			}
			seen.Add(name);
		}

		UpdateViewState(null);
	}

	static void ChangeGamesButton(string oldName, string newName)
	{
		gamesButtons.ChangeName(oldName, newName);
	}

	static void EnableGamesButton(string name, bool enable)
	{
		gamesButtons.SetEnabled(name, enable);
	}

	static void SetClearButton()
	{
		ChangeGamesButton("Preset", "Clear");
		ChangeGamesButton("Pattern", "Clear");
	}

	static bool IsThisName(string name, string item)
	{
		return name == null || name == item;
	}

	static void InitViewState(bool full)
	{
		Config conf = Config.GetConfig();
		UpCheckSet upCheckSet = Game.upCheckSet;
		DnCheckSet dnCheckSet = Game.dnCheckSet;
		upCheckSet.SetChecked("Count", conf.ShowCount);
		upCheckSet.SetChecked("Digits", conf.ShowOutsides);
		upCheckSet.SetChecked("Remained", SetDigits.Remained = showRemained);
		dnCheckSet.SetChecked("SProposed", conf.ShowProposed);
		dnCheckSet.SetChecked("Prevent", conf.PreventBad);
		if (!full)
		{
			return;
		}
		dnCheckSet.SetChecked("Exists", conf.ToExisting);
		dnCheckSet.SetChecked("ToNext", conf.MoveToNext);
		dnCheckSet.SetChecked("Current", conf.ShowCurrent);
		UpdateGameState();
	}

	static void UpdateViewState(string name)
	{
		GameDigits gameDigits = Game.gameDigits;
		Config conf = Config.GetConfig();
		if (name == null)
		{
			timerButtons.ShowEdits = showEdits;
			gameDigits.InPreset = BeforeGame && !IsGameOver;
		}
		if (IsThisName(name, "Digits"))
		{
			OutsideDigits.ShowDigits = canOutsides && conf.ShowOutsides;
		}
		if (IsThisName(name, "Count"))
		{
			upCheckSet.SetEnabled("Remained", SetDigits.ShowCount = conf.ShowCount);
			dnCheckSet.SetChecked("Prevent", conf.PreventBad && !gameDigits.InPattern);
		}
		if (IsThisName(name, "Remained"))
		{
			if (gameState >= GameState.CanStart && gameState <= GameState.Paused)
			{
				conf.ShowRemained = showRemained;
			}
			SetDigits.Remained = showRemained;
		}
		if (IsThisName(name, "SProposed"))
		{
			gameDigits.HideProposed = hideProposed;
			gameDigits.ShowProposed = conf.ShowProposed;
		}
		if (IsThisName(name, "ToNext"))
		{
			gameDigits.MoveToNext = conf.MoveToNext;
		}
		if (IsThisName(name, "Exists"))
		{
			gameDigits.ToExisting = conf.ToExisting;
		}
		if (IsThisName(name, "Prevent"))
		{
			gameDigits.PreventBad = conf.PreventBad;
		}
		if (IsThisName(name, "Current"))
		{
			DigitsHolder.ShowCurrent = conf.ShowCurrent;
		}
		if (IsThisName(name, "NProposed"))
		{
			gameDigits.NextProposed = nextProposed;
		}
		if (IsThisName(name, "LProposed"))
		{
			gameDigits.LockProposed = lockProposed;
		}
	}

	static void ToggleLockClear()
	{
		timerButtons.SetPushed("Lock", config.LockClear = gameDigits.LockClear = lockClear = !lockClear);
		ShowNamedInfo(lockClear ? "InClear" : "NoClear");
	}
	#endregion

	static int GetDigitCount()
	{
		int result = gameDigits.GetDigitCount();
		SetDigits.CanCount = result > 0;
		return result;
	}

	static void ShowGameInfo(string name)
	{
		string info;
		if (name == "")
		{
			info = $"{cellSize - minCellSize + 1}: {mainForm.ClientSize.Width} x {mainForm.ClientSize.Height}";
		}
		else if (name == "Counted")
		{
			info = GetInfoString(name, digitCount);
		}
		else
		{
			GameDigits gameDigits = Game.gameDigits;
			info = GetInfoString("GameID", startSet) + ". " +
				(name != null ? GetInfo(name) + ". " : "") +
				GetInfoString("Startby", gameDigits.GetStartbyCount());
			int written = gameDigits.GetWrittenCount();
			int undo = gameDigits.UndoCount;
			int redo = gameDigits.RedoCount;
			if (written > 0)
			{
				info += ". " + GetInfoString("Written", written);
			}
			else if (undo > 0)
			{
				info += ". " + GetInfoString("HasUndo", undo);
			}
			else if (redo > 0)
			{
				info += ". " + GetInfoString("HasRedo", redo);
			}
			digitCount = GetDigitCount();
		}
		ShowInfo(info, 0);
	}

	static void InfoLine_Click(object sender, EventArgs ea)
	{
		InfoLabel ifl = sender as InfoLabel;
		StartSet sds = startSet;
		bool stat = ifl == statLine;
		if (Common.IsAlt && !stat)
		{
			ShowGameInfo("");
		}
		else if (sds != null)
		{
			if (stat || Common.IsControl)
			{
				string info = sds.ToString();
				ifl.ShowInfo(info);
				Common.SetToClipboard(info);
			}
			else
			{
				ShowGameInfo(null);
			}
		}
		else
		{
			ShowGameInfo("Counted");
		}
	}

	public static void ClearInfo()
	{
		infoLine.ClearInfo();
	}

	public static void ClearStat()
	{
		statLine.ClearInfo();
	}

	public static void ShowInfo(string info)
	{
		infoLine.ShowInfo(info);
	}

	public static void ShowStat(string info)
	{
		statLine.ShowInfo(info);
	}

	public static void ShowNamedInfo(string name)
	{
		ShowInfo(GetInfo(name));
	}

	public static void ShowNamedStat(string name)
	{
		ShowStat(GetInfo(name));
	}

	public static string GetInfo(string name)
	{
		return Local.GetInfoMessage(name);
	}

	public static void ShowInfo(string info, int secs)
	{
		infoLine.ShowInfo(info, secs);
	}

	static void ShowNamedInfo(string name, object item)
	{
		ShowInfo(GetInfoString(name, item));
	}

	public static string GetInfoString(string name, object item)
	{
		return Local.GetInfoString(name, item);
	}

	public static void ClearHelp()
	{
		ClearHelp(infoLine);
	}

	public static void ClearHelp(InfoLabel infoLine)
	{
		infoLine.ClearInfo();
	}

	public static void ShowNamedHelp(string name)
	{
		ShowNamedHelp(infoLine, name);
	}

	public static void ShowNamedHelp(InfoLabel infoLine, string name)
	{
		infoLine.ShowInfo(Local.GetHelp(name), AppSettings.ShowHelpSpan);
	}

	class Pair
	{
		public object First;
		public object Second;
		public Pair(object first, object second)
		{
			First = first;
			Second = second;
		}
	}
}
