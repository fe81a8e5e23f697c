/*
 * Runs a game-list window: a tab holder lists games, a level combo box filters them, and a
 * read-only digit grid on the right previews the selected game in one of three modes (as in the
 * game, for print, or for an image). The level combo box writes the shared static ForLevel and
 * makes the tab holder reload. Selection, print, preview and image actions all read the game
 * through SelectedGame, and copy the form's options into the static PrintDigits settings before
 * they run. Redraws and button enabling are deferred to the Application.Idle handler through the
 * refreshAll flag and the cached canPrint, canSetPage and isSelected values. InitControls must run
 * after construction, before the form is shown.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

internal class
BaseGameForm: EscapeForm
{
	/// <summary>
	/// Shared placeholder game; ShowSelectedGame shows it when nothing is selected, and IsSelected
	/// treats lastGame pointing at it as "no real selection".
	/// </summary>
	protected static GameBase	emptyGame = new StartSet();
	protected GameDigits
				gameItself { get { return Game.GameDigits; } }
	/// <summary>
	/// Explicit game set through the SelectedGame setter (PrintGame sets and clears it); while
	/// non-null it overrides the tab selection.
	/// </summary>
	protected GameBase		showGame;
	/// <summary>
	/// Last game read from the selected page or made by the generator; starts as the empty
	/// placeholder.
	/// </summary>
	protected GameBase		lastGame = emptyGame;
	protected InfoLabel		infoLine;
	protected TabsHolder		tabsHolder;
	private Panel			forChecks = new Panel();
	private Panel			forRadios = new Panel();
	private CheckBox		checkShowDate = new CheckBox();
	private CheckBox		checkGradient = new CheckBox();
	private CheckBox		checkProposed = new CheckBox();
	private RadioButton		forGames = new RadioButton();
	private RadioButton		forPrint = new RadioButton();
	private RadioButton		forImage = new RadioButton();
	/// <summary>
	/// Print and image options are stored in pairs; the mode-dependent properties below pick the
	/// pair member that matches the checked radio button.
	/// </summary>
	private bool			printGrayed, printColored;
	private bool			grayedImage, coloredImage;
	private bool			printBackGrad, imageBackGrad;
	private bool			printGradient, imageGradient;
	private bool			printLikeInGame, imageLikeInGame;
	public bool			AddGameInfo;
	protected Label			labelFor = new Label();
	protected ComboBox		comboBox = new ComboBox();
	private NumericUpDown		udCellSize = new NumericUpDown();
	private Label			labelSize = new Label();
	public AcceptAction		ButtonClick;
	protected GameDigits		gameDigits = new GameDigits(false);
	private bool			canProposed;
	/// <summary>
	/// When true, the page count is recomputed as the cell size changes; when false, CountPerPage
	/// recomputes it on every read.
	/// </summary>
	protected bool			countOnSize = true;
	protected int			countPerPage = 6;
	public bool			AddGameID = true;
	public bool			PrintGameID = true;
	private static int		cellSize;
	private static int		setWidth;
	private static int		setHeight;
	/// <summary>
	/// Set only while ApplyLevel forces the combo box handler, so the level data reloads even if
	/// ForLevel did not change.
	/// </summary>
	private static bool		byApplyLevel;
	private static bool		bySelectedIndex;
	/// <summary>
	/// GameLevel.Count stands for "any level", shown as the first combo box item.
	/// </summary>
	public static GameLevel		ForLevel = GameLevel.Count;
	private int			upHeight, fromTop, fromSides, downSide, clientWidth, clientHeight;
	private Size			gmSize;
	/// <summary>
	/// Number of buttons added so far; AddButton gives the button at index 1 the remainder width.
	/// </summary>
	private int			index;
	private int			buttonLeft;
	protected int			buttonHeight, buttonWidth, specialWidth;
	protected int			buttonTop;
	protected ArrayList		buttons = new ArrayList();
	protected static String[]	names = { "Page", "PView", "Print", "Select", "Cancel" };
	/// <summary>
	/// Re-entry guard for LayoutControls, which resizes the form while it runs.
	/// </summary>
	private bool			inLayout;
	private static GameFinder	gameFinder;
	private static GameGenerator	gameGenerator;
	/// <summary>
	/// One-shot delegate run by the next idle pass and then cleared.
	/// </summary>
	internal MethodInvoker		invoke;
	/// <summary>
	/// Last states applied to the buttons; the idle handler changes Enabled only when a freshly
	/// computed state differs.
	/// </summary>
	private bool			canPrint, canSetPage, isSelected;
	/// <summary>
	/// Request for a full grid redraw on the next idle pass.
	/// </summary>
	private bool			refreshAll;
	/// <summary>
	/// Position within the selected games used by GetNextGame; -1 means no iteration is in
	/// progress.
	/// </summary>
	protected int			nextGameIndex = -1;

	//--------------------------------------------------------------------------

	static
	BaseGameForm()
	{
		// The grid is nine cells plus one pixel for the closing line; with a cell size of 20 that
		// gives 181, and the fixed extras are added for the list area and the controls.
		int	size = (cellSize = AppSettings.GamesCellSize) * 9 + 1;

		setWidth = size + Program.GetScaledSize(468);
		setHeight = size + Program.GetScaledSize(104);
	}

	//--------------------------------------------------------------------------

	protected
	BaseGameForm(String name, TabsHolder tabsHolder, bool canProposed):
	base(name)
	{
		this.Name = name;
		Icon = Icons.GetIcon(name);
		canGradient = Application.RenderWithVisualStyles;
		this.tabsHolder = tabsHolder;
		this.canProposed = canProposed;
		CaptureBySize = false;
		SetNonSystemColoring(Application.RenderWithVisualStyles);

		ClientSize = new Size(setWidth, setHeight);
		// The minimum width is taken from the initial size, 50 pixels narrower with large fonts;
		// height 0 is replaced by LayoutControls with the laid-out size.
		MinimumSize = new Size(Width - (Program.LargeFonts ? 50 : 0), 0);
		MaximumSize = new Size(999, 777);
		refreshAll = false;
		canPrint = true;
		canSetPage = true;
		isSelected = true;
		// Starts the idle loop that does deferred redraws and button enabling; the three flags set
		// to true just above are the baseline it compares against.
		Application.Idle += new EventHandler(Application_Idle);
		// The preview grid serves as the menu target for the base form.
		showMenu = gameDigits;
	}

	//--------------------------------------------------------------------------

	public virtual void
	InitControls()
	{
		GameDigits	gd = gameDigits;
		TabsHolder	th = tabsHolder;
		RadioButton	rgm = forGames;
		RadioButton	rpr = forPrint;
		RadioButton	rim = forImage;
		ComboBox	cb = comboBox;
		Panel		cp = forChecks;
		Panel		rp = forRadios;
		Label		lz = labelSize;
		Label		lf = labelFor;
		NumericUpDown	ud = udCellSize;
		CheckBox	cd = checkShowDate;
		CheckBox	cg = checkGradient;
		CheckBox	cr = checkProposed;

		//labelFor
		lf.Name = "Level";
		lf.Parent = this;
		lf.TextAlign = ContentAlignment.MiddleRight;

		//comboBox
		cb.Parent = this;
		cb.Name = "Levels";
		cb.DropDownStyle = ComboBoxStyle.DropDownList;
		// The items must exist before ApplyLevel sets an index in them; the event is attached
		// afterwards because ApplyLevel calls the handler itself.
		SetLevelItems();
		ApplyLevel();
		cb.SelectionChangeCommitted += new EventHandler(ComboBox_SelectedIndexChanged);

		// The radio and check panels sit at the same place; SetControlsVisible shows at most one
		// of them.
		th.Parent = rp.Parent = cp.Parent = this;
		rgm.Checked = true;
		rim.Parent = rpr.Parent = rgm.Parent = rp;

		rgm.Name = "ForGames";
		rpr.Name = "ForPrint";
		rim.Name = "ForImage";
		rpr.FlatStyle = rim.FlatStyle = rgm.FlatStyle = CommonStyles.CheckStyle;

		EventHandler rbhandler = new EventHandler(RadioButton_CheckedChanged);
		rgm.CheckedChanged += rbhandler;
		rpr.CheckedChanged += rbhandler;
		rim.CheckedChanged += rbhandler;

		cg.Name = "GameBack";
		cd.Name = "ShowDate";
		cr.Name = "Proposed";
		cd.Parent = cr.Parent = cg.Parent = cp;
		cd.FlatStyle = cr.FlatStyle = cg.FlatStyle = CommonStyles.CheckStyle;
		cg.CheckedChanged += new EventHandler(Gradient_CheckedChanged);
		cr.CheckedChanged += new EventHandler(Proposed_CheckedChanged);

		//labelSize
		lz.Name = "Size";
		lz.Parent = this;
		lz.TextAlign = ContentAlignment.MiddleRight;

		//udCellSize
		ud.Parent = this;
		ud.Controls[1].Name = "CellSize";
		ud.TextAlign = HorizontalAlignment.Center;

		gd.toShow = true;
		//avoid return options to default colors
		gd.CopyColors(gameItself);
		gd.DigitFont = Fonts.GetFont("PrintGameFont", "Arial", 16);
		gd.ProposedFont = Fonts.GetFont("PrintKeepFont", "Arial", 8);
		gd.Parent = this;
		gd.TabStop = false;
		gd.Enabled = false;
		gd.SetToShow();

		//layout
		{
			int	h4 = FontHeight;

			downSide = h4 * 5 / 3;
			// Margins scale with the font height; for a font height of 12, downSide is 20 and the
			// top and side margins are 16.
			fromTop = fromSides = h4 * 4 / 3;
			clientWidth = ClientSize.Width;
			clientHeight = ClientSize.Height;
			upHeight = fromTop + th.ItemHeight;

			// gmSize has to be known before the buttons are added, because the first AddButton
			// call derives all button sizes from it.
			gmSize = gd.SetCellSize(cellSize);
			gd.Left = clientWidth - fromSides - gmSize.Width;

		//buttons
			foreach (String name in names) {
				AddButton(name);
			}

		//Games
			th.ItemSelected += new EventHandler(Games_ItemSelected);
			th.ItemActivate += new EventHandler(Games_ItemActivate);
			th.SelectedIndexChanged += new EventHandler(Pages_SelectedIndexChanged);

		//infoLine
			InfoLabel il = infoLine = new InfoLabel();
			il.Parent = this;
			il.InfoTime = AppSettings.ShowInfoSpan;
			il.Click += new EventHandler(InfoLine_Click);

			// Minimum and maximum are set before ValueChanged is hooked, so clamping the value
			// does not trigger a page count update.
			SetControlsValues();
			SetControlsVisible();
			Local.SetupLocals(this);
			ud.ValueChanged += new EventHandler(CellSize_ValueChanged);
		//tabIndex
			th.TabIndex = 1;
			lf.TabIndex = 2;
			cb.TabIndex = 3;

			LayoutControls();
			SetGameDigitsColors();
			th.InitControls();
		}
	}

	//--------------------------------------------------------------------------

	public static bool AnyLevel { get { return ForLevel == GameLevel.Count; } }

	public bool
	ApplyLevel()
	{
		//	"Any" is the first item in '0', GameLevels are next
		int	nextIndex = ForLevel == GameLevel.Count? 0: (byte)ForLevel + 1;

		// Only when the index differs is the handler forced with byApplyLevel set, which makes the
		// data reload even if ForLevel already matched; the return value tells the caller whether
		// that happened.
		if (comboBox.SelectedIndex != nextIndex) {
			byApplyLevel = true;
			comboBox.SelectedIndex = nextIndex;
			ComboBox_SelectedIndexChanged(null, null);
			byApplyLevel = false;
			return true;
		}
		return false;
	}

	//--------------------------------------------------------------------------

	public virtual void
	ApplyLanguage()
	{
		ComboBox	cb = comboBox;

		cb.BeginUpdate();
		{
			int	index = cb.SelectedIndex;
			// Rebuilds the items so their names follow the new language, then restores the
			// previous index; BeginUpdate/EndUpdate keep the list from redrawing in between.
			SetLevelItems();
			cb.SelectedIndex = index;
		}
		cb.EndUpdate();
		SetLabelForWidth();

		AdjustCaption(false);
	}

	//--------------------------------------------------------------------------

	public void
	AdjustCaption(bool fromStart)
	{
		if (fromStart)
			Local.SetLabel(this);
		// With fromStart false the suffixes are appended to the current caption text.
		Text += Local.GetPlaced();
		if (AppSettings.ShowNewItems)
			Text += " [ + ]";
	}

	//--------------------------------------------------------------------------

	private void
	SetLabelForWidth()
	{
		Label	lf = labelFor;

		//Label labelFor: AutoSize = true works not quite good (not updated)
		lf.Width = Common.GetStringWidth(lf);
		lf.Left = comboBox.Left - lf.Width - 4;
	}

	//--------------------------------------------------------------------------

	protected virtual void
	Level_IsChanged()
	{
		tabsHolder.FillData();
	}

	//--------------------------------------------------------------------------

	private void
	ComboBox_SelectedIndexChanged(Object sender, EventArgs ea)
	{
		int		currIndex = comboBox.SelectedIndex;
		//	'0' is "Any"
		GameLevel	nextLevel = currIndex > 0? (GameLevel)(currIndex - 1): GameLevel.Count;

		//SelectedIndexChanged is fired when ANY change is during process
		bySelectedIndex = (ForLevel != nextLevel);

		if (byApplyLevel || bySelectedIndex) {
			ForLevel = nextLevel;
			// The wait cursor covers the reload done by Level_IsChanged; GC.Collect then runs
			// before the cursor is reset.
			Cursor.Current = Cursors.WaitCursor;
			Level_IsChanged();
			GC.Collect();

			bySelectedIndex = false;
			Cursor.Current = Cursors.Arrow;
		}
	}

	//--------------------------------------------------------------------------

	public void
	SetupContextMenu()
	{
		EventHandler	eventHandler = new EventHandler(MenuItem_Click);
		ContextMenuEx	cm = ContextMenuEx.GetContextMenu(this);

		cm.Popup += new EventHandler(ContextMenu_Popup);
		cm.Add("GameInfo", eventHandler);
		cm.AddSeparator();
		cm.Add("GameColor", eventHandler);
		cm.Add("GameBack", eventHandler);
		cm.Add("BackGrad", eventHandler);
		cm.AddSeparator();
		cm.Add("ShowDate", eventHandler);
		// The "Proposed" item exists only for forms built with canProposed.
		if (canProposed)
			cm.Add("Proposed", eventHandler);
		cm.Add("WholeSet", eventHandler);
		cm.Add("PrintID", eventHandler);
		cm.AddSeparator();
		cm.AddRadio("ForGames", eventHandler);
		cm.AddRadio("ForPrint", eventHandler);
		cm.AddRadio("ForImage", eventHandler);
		cm.AddSeparator();
		cm.Add("GrayPrint", eventHandler);
		cm.Add("SamePrint", eventHandler);
		cm.AddSeparator();
		cm.Add("GrayImage", eventHandler);
		cm.Add("SameImage", eventHandler);
		cm.AddSeparator();
		cm.Add("CopyImage", eventHandler);
		cm.Add("SaveImage", eventHandler);
		cm.AddSeparator();
		cm.Add("AddGameID", eventHandler);
	}

	//--------------------------------------------------------------------------

	private void
	ContextMenu_Popup(Object sender, EventArgs ea)
	{
		// Refreshes the check and enable state of every named item each time the menu opens, so
		// the menu mirrors the current options and mode.
		IEnumerator	items = ((Menu)sender).MenuItems.GetEnumerator();
		while (items.MoveNext()) {
			MenuItemEx	item = (MenuItemEx)items.Current;
			bool		check = false;
			bool		enable = true;

			switch (item.Name) {
//Games
				case "GameColor":
					check = LikeInGame;
					// In games mode the preview uses the game's own colors, so the color options
					// are disabled there.
					enable = ! ShowForGames;
					break;
				case "GameBack":
					check = CellGradient;
					enable = DigitsHolder.CanGradient && ! ShowForGames && ! LikeInGame;
					break;
				case "BackGrad":
					check = CellBackGrad;
					enable = DigitsHolder.CanGradient && ! ShowForGames && ! LikeInGame && CellGradient;
					break;
				case "ShowDate":
					check = PrintDate;
					break;
				case "Proposed":
					check = ShowProposed;
					break;
				case "WholeSet":
					// Shown only when the setting is on and never enabled.
					item.Visible = AppSettings.SolvedGame;
					enable = false;
					break;
				case "PrintID":
					check = PrintGameID;
					break;
//print
				case "ForGames":
					check = ShowForGames;
					break;
				case "ForPrint":
					check = ShowForPrint;
					break;
				case "ForImage":
					check = ShowForImage;
					break;
//Save/Copy
				case "GrayPrint":
					check = PrintGrayed;
					break;
				case "SamePrint":
					check = PrintColored;
					break;

				case "AddGameID":
					check = AddGameID;
					break;

				case "GameInfo":
					check = AddGameInfo;
					break;

				case "GrayImage":
					check = GrayedImage;
					break;
				case "SameImage":
					check = ColoredImage;
					break;
				case "CopyImage": case"SaveImage":
					enable = CanSaveImage;
					break;
				default:
					// Separators and unknown items are left untouched.
					continue;
			}
			item.Checked = check;
			item.Enabled = enable;
		}
	}

	//--------------------------------------------------------------------------

	private void
	MenuItem_Click(Object sender, EventArgs ea)
	{
		switch (((MenuItemEx)sender).Name) {
			case "GameColor":
				LikeInGame = ! LikeInGame;
				break;
			case "GameBack":
				CellGradient = ! CellGradient;
				break;
			case "BackGrad":
				CellBackGrad = ! CellBackGrad;
				break;
			case "ShowDate":
				PrintDate = ! PrintDate;
				break;
			case "Proposed":
				ShowProposed = ! ShowProposed;
				break;
			case "PrintID":
				PrintGameID = ! PrintGameID;
				break;
			case "ForGames":
				// Radio items only switch a mode on; clicking the active mode does nothing.
				if (! ShowForGames)
					ShowForGames = true;
				break;
			case "ForPrint":
				if (! ShowForPrint)
					ShowForPrint = true;
				break;
			case "ForImage":
				if (! ShowForImage)
					ShowForImage = true;
				break;
			case "AddGameID":
				AddGameID = ! AddGameID;
				break;
			case "GameInfo":
				// With Shift held, this item toggles the printed-count setting instead of the game
				// info flag.
				if (Common.IsShift)
					AppSettings.PrintedCount = ! AppSettings.PrintedCount;
				else
					AddGameInfo = ! AddGameInfo;
				break;
			case "GrayPrint":
				PrintGrayed = ! PrintGrayed;
				// Gray and same-color output exclude each other: turning one on clears the other,
				// and turning one off leaves both off.
				if (PrintGrayed)
					PrintColored = false;
				break;
			case "SamePrint":
				PrintColored = ! PrintColored;
				if (PrintColored)
					PrintGrayed = false;
				break;
			case "GrayImage":
				GrayedImage = ! GrayedImage;
				if (GrayedImage)
					ColoredImage = false;
				break;
			case "SameImage":
				ColoredImage = ! ColoredImage;
				if (ColoredImage)
					GrayedImage = false;
				break;
			case "CopyImage":
				SaveImage(true);
				break;
			case "SaveImage":
				SaveImage(false);
				break;
		}
	}

	//--------------------------------------------------------------------------

	public bool ShowForGames { get { return forGames.Checked; } set { forGames.Checked = value; } }
	public bool ShowForPrint { get { return forPrint.Checked; } set { forPrint.Checked = value; } }
	public bool ShowForImage { get { return forImage.Checked; } set { forImage.Checked = value; } }

	//--------------------------------------------------------------------------

	public bool
	PrintGradient {
		get { return printGradient; }
		set {
			printGradient = value;
			if(ShowForPrint)
				checkGradient.Checked = value;
	} }

	//--------------------------------------------------------------------------

	public bool
	ImageGradient {
		get { return imageGradient; }
		set {
			imageGradient = value;
			if(ShowForImage)
				checkGradient.Checked = value;
	} }

	//--------------------------------------------------------------------------

	public bool
	PrintLikeInGame {
		get { return printLikeInGame; }
		set {
			printLikeInGame = value;
			if(ShowForPrint)
				SetGameDigitsColors();
	} }

	//--------------------------------------------------------------------------

	public bool
	ImageLikeInGame {
		get { return imageLikeInGame; }
		set {
			imageLikeInGame = value;
			if(ShowForImage)
				SetGameDigitsColors();
	} }

	//--------------------------------------------------------------------------

	public bool
	ImageBackGrad {
		get { return imageBackGrad; }
		set {
			imageBackGrad = value;
			if(ShowForImage)
				SetGameDigitsColors();
	} }

	//--------------------------------------------------------------------------

	public bool
	PrintBackGrad {
		get { return printBackGrad; }
		set {
			printBackGrad = value;
			if(ShowForPrint)
				SetGameDigitsColors();
	} }

	//--------------------------------------------------------------------------

	public bool
	LikeInGame {
		// In games mode this reads true; the setter writes the image flag whenever print mode is
		// not active, games mode included.
		get { return ShowForPrint? PrintLikeInGame:
			ShowForImage? ImageLikeInGame: true; }
		set {
			if (ShowForPrint)
				PrintLikeInGame = value;
			else
				ImageLikeInGame = value;
	} }

	//--------------------------------------------------------------------------

	public bool
	CellGradient {
		// In games mode the value comes from the live game; the setter ignores writes in games
		// mode.
		get { return ShowForPrint? printGradient:
			ShowForImage? imageGradient: gameItself.Gradiented; }
		set {
			if (ShowForPrint)
				PrintGradient = value;
			else if (ShowForImage)
				ImageGradient = value;
	} }

	//--------------------------------------------------------------------------

	public bool
	CellBackGrad {
		// Reads from the live game in games mode; the setter writes the image flag unless print
		// mode is active.
		get { return ShowForPrint? printBackGrad:
				ShowForImage? imageBackGrad: gameItself.BackGradient; }
		set {
			if (ShowForPrint)
				PrintBackGrad = value;
			else
				ImageBackGrad = value;
	} }

	//--------------------------------------------------------------------------

	public bool			ShowProposed {
		get { return checkProposed.Checked; }
		// Keeps the preview grid and the check box in step with one assignment.
		set { gameDigits.ShowProposed = checkProposed.Checked = value; }
	}

	//--------------------------------------------------------------------------

	public bool			PrintDate {
		get { return checkShowDate.Checked; }
		set { checkShowDate.Checked = value; }
	}

	//--------------------------------------------------------------------------

	public bool
	PrintGrayed {
		get { return printGrayed; }
		set {
			printGrayed = value;
			if(ShowForPrint)
				SetGameDigitsColors();
	} }

	//--------------------------------------------------------------------------

	public bool
	PrintColored {
		get { return printColored; }
		set {
			printColored = value;
			if(ShowForPrint)
				SetGameDigitsColors();
	} }

	//--------------------------------------------------------------------------

	public bool
	GrayedImage {
		get { return grayedImage; }
		set {
			grayedImage = value;
			if(ShowForImage)
				SetGameDigitsColors();
	} }

	//--------------------------------------------------------------------------

	public bool
	ColoredImage {
		get { return coloredImage; }
		set {
			coloredImage = value;
			if(ShowForImage)
				SetGameDigitsColors();
	} }

	//--------------------------------------------------------------------------

	public int
	PrintCellSize {
		get {
			int	value = (int)udCellSize.Value;
			// A non-positive value falls back to the configured print cell size.
			return value <= 0? Config.GetConfig().PrintCellSize: value;
		}
		set {
			udCellSize.Value = (decimal)value;
			// A changed cell size changes how many games fit on a page.
			SetCountPerPage();
		}
	}

	//--------------------------------------------------------------------------

	public int
	CountPerPage {
		get {
			if (! countOnSize)
				SetCountPerPage();
			return countPerPage;
		}
	}

	//--------------------------------------------------------------------------

	public byte
	ShowForCase {
		// Packs the mode into a bit: 1 games, 2 print, 4 image; 4 is also returned whenever
		// neither of the first two is checked.
		get { return (byte)
			(ShowForGames? 1:
			ShowForPrint? 2: 4); }
		set {
			// Each radio button receives its own bit; for example, value 2 unchecks games and
			// image and checks print.
			ShowForGames = (value & 1) != 0;
			ShowForPrint = (value & 2) != 0;
			ShowForImage = (value & 4) != 0;
		}
	}

	//--------------------------------------------------------------------------

	public void
	ClearHelp()
	{
		infoLine.ClearInfo();
	}

	//--------------------------------------------------------------------------

	public void
	ShowInfo(String info)
	{
		infoLine.ShowInfo(info);
	}

	//--------------------------------------------------------------------------

	public void
	ShowNamedHelp(String name)
	{
		Game.ShowNamedHelp(infoLine, name);
	}

	//--------------------------------------------------------------------------

	public void
	SetControlsVisible()
	{
		forRadios.Visible = AppSettings.RadioButtons;
		// Radio buttons take precedence, so the check panel shows only when check boxes are on and
		// radio buttons are off.
		forChecks.Visible = AppSettings.CheckBoxes && ! AppSettings.RadioButtons;
	}

	//--------------------------------------------------------------------------

	public void
	SetControlsValues()
	{
		udCellSize.Minimum = AppSettings.MinPrintCSize;
		udCellSize.Maximum = AppSettings.MaxPrintCSize;
	}

	//--------------------------------------------------------------------------

	protected Button
	GetButton(String name)
	{
		// Linear search by button name; returns null when no button has that name.
		IEnumerator	items = buttons.GetEnumerator();
		while (items.MoveNext()) {
			Button	but = (Button)items.Current;
			if (but.Name == name)
				return but;
		}
		return null;
	}

	//--------------------------------------------------------------------------

	protected Button
	AddButton(String name)
	{
		Button	button = new Button();

		button.Parent = this;
		button.Name = name;
		button.FlatStyle = CommonStyles.ButtonStyle;
		button.Click += new EventHandler(Button_Click);
		button.Anchor = (AnchorStyles)(AnchorStyles.Bottom | AnchorStyles.Right);

		// Sizes are derived once, on the first call: with gmSize.Width 190, hor is 174,
		// buttonWidth 34 and specialWidth 38, so five buttons with four 4-pixel gaps span exactly
		// the grid width.
		if (buttonHeight == 0) {
			int	hor = gmSize.Width - 16;
			buttonHeight = button.Height + (Program.LargeFonts? 4: 2);
			buttonWidth = hor / 5;
			specialWidth = hor - buttonWidth * 4;
			buttonLeft = gameDigits.Left;
			// Uses the client height before LayoutControls resizes the form; the bottom-right
			// anchor moves the buttons with later size changes.
			buttonTop = clientHeight - buttonHeight - downSide;
		}
		button.Height = buttonHeight;
		// The second button takes the rounding remainder.
		button.Width = index == 1? specialWidth: buttonWidth;
		button.Top = buttonTop;
		button.Left = buttonLeft;

		buttons.Add(button);

		// Buttons run left to right from the grid's left edge with 4-pixel gaps.
		buttonLeft += button.Width + 4;

		++index;
		return button;
	}

	//--------------------------------------------------------------------------

	private void
	LayoutControls()
	{
		if(inLayout)
			return;
		inLayout = true;
		GameDigits	gd = gameDigits;
		Label		lf = labelFor;
		Label		lz = labelSize;
		Panel		cp = forChecks;
		Panel		rp = forRadios;
		ComboBox	cb = comboBox;
		InfoLabel	il = infoLine;
		RadioButton	rgm = forGames;
		RadioButton	rpr = forPrint;
		RadioButton	rim = forImage;
		NumericUpDown	ud = udCellSize;
		CheckBox	cd = checkShowDate;
		CheckBox	cg = checkGradient;
		CheckBox	cr = checkProposed;
		const int	hh = 3;
		int		h4 = FontHeight;

		// Client height is the grid, the bottom margin, one text line plus 3 pixels, the top strip
		// and the button row.
		ClientSize = new Size(clientWidth, gmSize.Height + downSide + h4 + hh + upHeight + buttonHeight);

		// The constructor left the minimum height at 0; the first layout fixes the minimum at this
		// laid-out size.
		if (MinimumSize.Height == 0)
			MinimumSize = Size;

		int	hz = clientHeight = ClientSize.Height;

		// Places the grid above the button row and the text line, anchored so it keeps that offset
		// when the form is resized.
		gd.Top = hz - gmSize.Height - downSide - buttonHeight - h4;
		gd.Anchor = (AnchorStyles)(AnchorStyles.Bottom | AnchorStyles.Right);

		tabsHolder.Top = fromTop;
		tabsHolder.Left = fromSides;

		int	wz = gd.Left - h4;
		// The combo box sits at the bottom of the top strip, just above where the tabs' items
		// begin.
		int	wy = upHeight - cb.Height - 1;
		tabsHolder.Width = wz - fromSides;
		tabsHolder.Height = hz - fromTop - downSide;
		tabsHolder.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);

//Level
		cb.Width = Program.LargeFonts? 125: 110;
		cb.Location = new Point(tabsHolder.Right - cb.Width - 1, wy);

		lf.Height = cb.Height;
		SetLabelForWidth();
		lf.Top = wy;

		lf.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Right);
		cb.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Right);

		++wy;
		// The option controls are measured in grid cells: each panel is six cells wide, each radio
		// button two, and each check box three.
		int	wx = cellSize * 3;
		int	wh = ud.Height;

		cp.Width = rp.Width = wx * 2;
		cp.Location = rp.Location = new Point(gd.Left, wy);
		cp.Height = rp.Height = cr.Height = cg.Height = cd.Height = rgm.Height = rpr.Height = rim.Height = wh;

		rgm.Width = rpr.Width = rim.Width = cellSize * 2;
		cd.Width = cg.Width = cr.Width = wx;

		rpr.Left = cellSize * 2;
		rim.Left = cellSize * 4;
		// The date and proposed check boxes share one slot, and canProposed decides which one is
		// visible.
		cd.Left = cr.Left = wx;
		cd.Visible = ! canProposed;
		cr.Visible = canProposed;

		ud.Width = Program.LargeFonts? 50: 42;
		// The cell size box and its label are right-aligned to the grid, over the last three
		// cells.
		ud.Location = new Point(gd.Right - ud.Width, wy);
		lz.Height = wh;
		lz.Width = wx - ud.Width - 2;
		lz.Location = new Point(gd.Right - wx, wy);

		il.SetSize(new Size(tabsHolder.Width, 0));
		il.Location = new Point(fromSides, hz - 2 - il.Height);
		il.Anchor = (AnchorStyles)(AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
		rp.Anchor = (AnchorStyles)(AnchorStyles.Bottom | AnchorStyles.Right);
		cp.Anchor = (AnchorStyles)(AnchorStyles.Bottom | AnchorStyles.Right);
		lz.Anchor = (AnchorStyles)(AnchorStyles.Bottom | AnchorStyles.Right);
		ud.Anchor = (AnchorStyles)(AnchorStyles.Bottom | AnchorStyles.Right);
		inLayout = false;
	}

	//--------------------------------------------------------------------------

	private void SetLevelItems() {
		ComboBox	cb = comboBox;
		String[]	names = Enum.GetNames(typeof(GameLevel));

		cb.Items.Clear();
		cb.Items.Add(new Name("Any"));
		// Adds "Any" and then each enum name except the last, which the index mappings in
		// ApplyLevel and the combo box handler treat as Count.
		for (int i = 0, n = names.Length - 1; i < n; ++i)
		//	except GameLevel.Count
			cb.Items.Add(new Name(names[i]));
	}

	//--------------------------------------------------------------------------

	public void
	FillData()
	{
		// Clears the preview before the tabs reload, then shows whatever ends up selected.
		gameDigits.ClearCells();
		tabsHolder.FillData();
		ShowSelectedGame();
	}

	//--------------------------------------------------------------------------

	public void
	FillData(FillPage fillPage)

	{
		gameDigits.ClearCells();
		tabsHolder.FillData(fillPage);
		ShowSelectedGame();
	}

	//--------------------------------------------------------------------------

	protected GamePage SelectedPage { get { return (GamePage)tabsHolder.SelectedTab; } }
	public virtual bool CanSaveImage { get { return IsSelected; } }
	public virtual int SelectedCount { get { return SelectedPage.SelectedCount; } }

	//--------------------------------------------------------------------------

	public virtual GameBase
	GetSelectedGame(int index)
	{
		return SelectedPage.GetSelectedGame(index);
	}

	//--------------------------------------------------------------------------

	public virtual GameBase
	SelectedGame {
		get {
			// Order: an explicit showGame wins; then, during GetNextGame iteration with a
			// non-empty selection, the selected game at nextGameIndex; otherwise the page's
			// selected game, which is also stored in lastGame.
			return showGame != null ? showGame:
				nextGameIndex >= 0 && SelectedCount > 0 ?
					GetSelectedGame(nextGameIndex):
					(lastGame = SelectedPage.SelectedGame);
		}
		set { showGame = value; }
	}

	//--------------------------------------------------------------------------

	public virtual bool
	IsSelected { get { return SelectedGame != null && (showGame != null || ! Object.ReferenceEquals(lastGame, emptyGame)); } }

	//--------------------------------------------------------------------------

	public int
	SelectedTabIndex { get { return tabsHolder.SelectedIndex; } set { tabsHolder.SelectedIndex = value; } }

	//--------------------------------------------------------------------------

	public static GameFinder GameFinder { get { return gameFinder == null? gameFinder = new GameFinder(): gameFinder; } }

	//--------------------------------------------------------------------------

	public static GameGenerator GameGenerator { get { return gameGenerator == null? gameGenerator = new GameGenerator(): gameGenerator; } }

	//--------------------------------------------------------------------------

	public virtual void ClearNextGame() { nextGameIndex = -1; }

	//--------------------------------------------------------------------------

	public virtual bool
	GetNextGame()
	{
		// With selected games this advances through them: starting from -1 with 3 selected, calls
		// return true for indexes 0, 1 and 2 and false at 3. With no selection, it generates one
		// game within the level's bounds into lastGame.
		int	count = SelectedCount;
		if (count > 0)
			return ++nextGameIndex < count;

	//generated
		GameBase	game = lastGame = GameGenerator.GenerateGame(GameBase.GetLevelCount(ForLevel, 0), GameBase.GetLevelCount(ForLevel, 1), false);
		return game != null;
	}

	//--------------------------------------------------------------------------

	public static void
	CorrectLevelColumn(ListViewEx listView)
	{
		// With a single level chosen, the second column is collapsed to zero width, but only if
		// its header is the localized "Level".
		if (! AnyLevel && listView.Columns[1].Text == Local.GetName("Level"))
			listView.Columns[1].Width = 0;
	}

	//--------------------------------------------------------------------------

	public virtual bool CanPrint { get { return PrintDigits.CanPrint && (IsSelected || SelectedCount > 0); } }

	//--------------------------------------------------------------------------

	private void
	SetInPrintDigits(bool forImage)
	{
		// Copies the form's options into the static PrintDigits settings; image output takes the
		// image variants of color and gradient, and print output the print variants.
		PrintDigits.PrintDate = PrintDate;
		PrintDigits.PrintGameID = PrintGameID;
		PrintDigits.ShowProposed = ShowProposed;

		if (forImage) {
			PrintDigits.LikeInGame = ImageLikeInGame;
			PrintDigits.CellGradient = ImageGradient;
			PrintDigits.BackGradient = ImageBackGrad;
		} else {
			PrintDigits.LikeInGame = PrintLikeInGame;
			PrintDigits.CellGradient = PrintGradient;
			PrintDigits.BackGradient = PrintBackGrad;
		}
		PrintDigits.AddGameID = AddGameID;
		PrintDigits.PrintGrayed = PrintGrayed;
		PrintDigits.PrintColored = PrintColored;
		PrintDigits.PrintCellSize = PrintCellSize;
		PrintDigits.SaveColored = ColoredImage;
		PrintDigits.SaveGrayed = GrayedImage;
	}

	//--------------------------------------------------------------------------

	private void
	SetPrintDigits(bool forImage)
	{
//PrintDigits
		SetInPrintDigits(forImage);

		int	selectedCount = SelectedCount;
		// A single game is output when nothing is multi-selected, when saving an image, or when a
		// game was set explicitly; otherwise every selected game goes into listSets, so 3 selected
		// games print as 3 sets.
		bool	forSelected = selectedCount == 0 || forImage || showGame != null;

		PrintDigits.PrintCurrent = forSelected;
		if (forSelected)
			PrintDigits.game = SelectedGame;
		else {
			PrintDigits.listSets.Clear();
			for (int i = 0; i < selectedCount; ++i)
				PrintDigits.listSets.Add(GetSelectedGame(i));
		}
	}

	//--------------------------------------------------------------------------

	private void
	PrintPreview()
	{
		if (! CanPrint)
			return;

		SetPrintDigits(false);

		Config	config = Config.GetConfig();
		bool	vAlign = config.PViewAlign;

		// Shift reverses the stored alignment choice and saves it.
		if (Common.IsShift)
			config.PViewAlign = vAlign = ! vAlign;

		Rectangle	ptRect;
		// The preview width runs from the form's left edge to the grid, adjusted by the frame
		// border on each side.
		int		border = (Width - ClientSize.Width) / 2;
		int		wid = gameDigits.Left
				+ border - 8 + (Program.NextWindows? border: 0);

		Size	sz = new Size(wid, Height);
		bool	isCaptured = Console.CapsLock;

		ptRect = config.PViewBounds;
		// The first preview gets a third of the form's in-bounds rectangle, which is then saved.
		if (ptRect.IsEmpty) {
			ptRect = Common.InBounds(this, SystemInformation.WorkingArea, false);
			ptRect.Width /= 3;
			config.PViewBounds = ptRect;
		}
		// With Caps Lock on or alignment enabled, the preview is put at the form's location; Caps
		// Lock or a missing saved size uses the computed size.
		if (isCaptured || vAlign) {
			Size	isSz = config.PViewSize;
			ptRect = new Rectangle(Location, isCaptured || isSz.IsEmpty? sz: isSz);
		}
		PrintDigits.SetPreviewBounds(ptRect, sz);

		PrintDigits.PrintPreview(this);
		// Redisplays the selection after the preview closes.
		ShowSelectedGame();
	}

	//--------------------------------------------------------------------------

	private void
	PageSetup()
	{
		// Shift turns this into a toggle of the solved-game setting, with no page dialog.
		if (Common.IsShift) {
			AppSettings.SolvedGame = ! AppSettings.SolvedGame;
			return;
		}
		PrintDigits.PageSetup(this);
		// The page settings may change how many games fit per page.
		SetCountPerPage();
	}

	//--------------------------------------------------------------------------

	private void
	PrintSelected()
	{
		if (! CanPrint)
			return;

		SetPrintDigits(false);
		PrintDigits.Print(this);
		ShowSelectedGame();
	}

	//--------------------------------------------------------------------------

	private void
	SaveImage(bool copyImage)
	{
		if (! CanSaveImage)
			return;

		SetPrintDigits(true);
		// The confirmation appears only when saving or copying succeeded and the setting asks for
		// it.
		if (PrintDigits.SaveImage(copyImage) && AppSettings.ShowImageSaved)
			Common.ShowNamedInfo(copyImage? "IsCopied": "IsSaved");
		ShowSelectedGame();
	}

	//--------------------------------------------------------------------------

	public void
	PrintGame(GameBase game, bool saveImage, bool copyImage)
	{
		// showGame makes SelectedGame return this game and forces single-game output; it is
		// cleared afterwards so the tab selection applies again.
		SelectedGame = game;

		if (saveImage || copyImage)
			SaveImage(copyImage);
		else if(AppSettings.PrintPreview)
			PrintPreview();
		else
			PrintSelected();

		SelectedGame = null;
	}

	//--------------------------------------------------------------------------

	protected override void
	OnVisibleChanged(EventArgs ea)
	{
		base.OnVisibleChanged(ea);

		if (Visible) {
			ReturnFocus();
			ShowSelectedGame();
		}
	}

	//--------------------------------------------------------------------------

	protected override Boolean
	ProcessDialogKey(Keys keyData)
	{
		Keys	keyCode = keyData & Keys.KeyCode;
		Keys	modifiers = keyData & Keys.Modifiers;
		bool	isLeft = (keyCode == Keys.Left);
		bool	isRight = (keyCode == Keys.Right);

		if (modifiers == Keys.None && keyCode == Keys.F4) {
			Game.OpenSettings();
			return true;
		}
		// Alt+Left/Right cycles the tabs with wrap-around: with 3 tabs, Left from 0 goes to 2 and
		// Right from 2 goes to 0.
		if (modifiers == Keys.Alt && (isLeft || isRight)) {
			//move tab index
			int	maxIndex = tabsHolder.TabCount - 1;
			int	currIndex = tabsHolder.SelectedIndex;

			currIndex += isLeft? -1: +1;
			if (currIndex < 0)
				currIndex = maxIndex;
			if (currIndex > maxIndex)
				currIndex = 0;

			tabsHolder.SelectedIndex = currIndex;

			return true;
		}

		// Ctrl shortcuts apply when Alt is not held; Shift is allowed and is needed for Y.
		if ((modifiers & Keys.Control) != 0 && (modifiers & Keys.Alt) == 0) {
			switch (keyCode) {

				case Keys.C: case Keys.I:
					SaveImage(keyCode == Keys.C);
					break;
				case Keys.E:
					PageSetup();
					break;
				case Keys.V:
					PrintPreview();
					break;
				case Keys.P:
					PrintSelected();
					break;
				case Keys.S:
					udCellSize.Focus();
					break;
				case Keys.L:
					comboBox.Focus();
					break;
				case Keys.W:
					AppSettings.SolvedGame = ! AppSettings.SolvedGame;
					break;
				case Keys.Y:
					if ((modifiers & Keys.Shift) != 0)
						Game.RefreshGame();
					break;
				case Keys.Insert:
					if (IsSelected)
						Common.SetToClipboard(SelectedGame);
					break;
				case Keys.Space:
					// The context menu's result decides whether the key counts as handled.
					return ShowContextMenu();
				default:
					return base.ProcessDialogKey(keyData);
			}
			return true;
		}
		return base.ProcessDialogKey(keyData);
	}

	//--------------------------------------------------------------------------

	private void
	Application_Idle(Object obj, EventArgs ea)
	{
		// Deferred work happens only while the form is visible.
		if (! Common.IsFormVisible(this))
			return;

		// A pending redraw takes the whole pass; button states and invoke wait for the next idle
		// pass.
		if (refreshAll) {
			refreshAll = false;
			gameDigits.RefreshAll();
			return;
		}

		bool	print = CanPrint;
		bool	selected = IsSelected;
		bool	page = PrintDigits.CanPrint;

		// Each button's Enabled is written only when its computed state changes from the cached
		// one.
		if (isSelected != selected)
			GetButton("Select").Enabled = isSelected = selected;
		if (canSetPage != page)
			GetButton("Page").Enabled = canSetPage = page;
		if (canPrint != print) {
			canPrint = print;
			GetButton("Print").Enabled = print;
			GetButton("PView").Enabled = print;
		}

		// The delegate is cleared after it runs, so it runs once per assignment.
		if (invoke != null) {
			invoke();
			invoke = null;
		}
	}

	//--------------------------------------------------------------------------

	private void
	Button_Click(Object sender, EventArgs ea)
	{
		// Button names match the action names in ActionSelected.
		ActionSelected(((Button)sender).Name);
	}

	//--------------------------------------------------------------------------

	protected virtual void
	Games_ItemActivate(Object sender, EventArgs ea)
	{
		// Activating a list item counts as pressing Select.
		ActionSelected("Select");
	}

	//--------------------------------------------------------------------------

	protected virtual void
	Games_ItemSelected(Object sender, EventArgs ea)
	{
		ShowSelectedGame();
	}

	//--------------------------------------------------------------------------

	protected virtual void
	Pages_SelectedIndexChanged(Object sender, EventArgs ea)
	{
		Games_ItemSelected(sender, ea);
	}

	//--------------------------------------------------------------------------

	private void
	Proposed_CheckedChanged(Object sender, EventArgs ea)
	{
		// The redraw is left to the idle handler.
		gameDigits.SetShowProposed(ShowProposed, false);
		refreshAll = true;
	}

	//--------------------------------------------------------------------------

	private void
	Gradient_CheckedChanged(Object sender, EventArgs ea)
	{
		// Stores the box into the current mode's flag; in games mode the setter ignores it, and
		// SetGameDigitsColors disables the box there.
		CellGradient = checkGradient.Checked;
		SetGameDigitsColors();
	}

	//--------------------------------------------------------------------------

	private void
	RadioButton_CheckedChanged(Object sender, EventArgs ea)
	{
		// CheckedChanged fires on both the radio button being unchecked and the one being checked;
		// only the newly checked one does the work, so it runs once per switch.
		if (((RadioButton)sender).Checked) {
			SetGradientChecked();
			SetGameDigitsColors();
		}
	}

	//--------------------------------------------------------------------------

	private void
	CellSize_ValueChanged(Object sender, EventArgs ea)
	{
		if (countOnSize)
			SetCountPerPage();
	}

	//--------------------------------------------------------------------------

	protected virtual void
	SetCountPerPage()
	{
		countPerPage = PrintDigits.GetMaxCountForPage(PrintCellSize);
	}

	//--------------------------------------------------------------------------

	private void
	SetGradientChecked()
	{
		checkGradient.Checked = CellGradient;
	}

	//--------------------------------------------------------------------------

	public void
	SetGameDigitsColors()
	{
		GameDigits	gd = gameDigits;
		// The gradient box is usable only outside games mode and when not using the game's own
		// colors.
		checkGradient.Enabled = ! ShowForGames && ! LikeInGame;
		if (ShowForGames) {
			// Games mode copies line thickness from the live game; print and image modes treat a
			// configured width of 1.5 or more as thick, so a group line of 2.0 draws thick and 1.0
			// thin.
			gd.ThickGroup = gameItself.ThickGroup;
			gd.ThickEdges = gameItself.ThickEdges;
			PrintDigits.SetupColoring(gd);
		} else {
			PrintDigits.CellGradient = CellGradient;
			PrintDigits.BackGradient = CellBackGrad;
			if (ShowForPrint) {
				gd.ThickGroup = AppSettings.PrintGroupLine >= 1.5;
				gd.ThickEdges = AppSettings.PrintEdgeWidth >= 1.5;
				PrintDigits.SetupColoring(gd, printColored, printGrayed, printLikeInGame, false);
			} else {
				gd.ThickGroup = AppSettings.ImageGroupLine >= 1.5;
				gd.ThickEdges = AppSettings.ImageEdgeWidth >= 1.5;
				PrintDigits.SetupColoring(gd, coloredImage, grayedImage, imageLikeInGame, true);
			}
		}

		refreshAll = true;
	}

	//--------------------------------------------------------------------------

	protected void
	ActionSelected(String name)
	{
		switch (name) {
			case "Page":
				PageSetup();
				break;
			case "PView":
				PrintPreview();
				break;
			case "Print":
				PrintSelected();
				break;
			case "Image":
				SaveImage(false);
				break;
			case "Cancel":
				this.DialogResult = DialogResult.Cancel;
				Close();
				// Returning here skips ReturnFocus on a form that is closing.
				return;
			case "Select":
				// The ButtonClick delegate decides whether Select closes the form with OK; if it
				// declines, the form is reactivated and stays open.
				if (ButtonClick(this)) {
					this.DialogResult = DialogResult.OK;
					Close();
					return;
				}
				Activate();
				break;
		}
		ReturnFocus();
	}

	//--------------------------------------------------------------------------

	protected void
	ReturnFocus()
	{
		SelectedPage.Selected();
	}

	//--------------------------------------------------------------------------

	protected void
	InfoLine_Click(Object sender, EventArgs ea)
	{
		GameBase	game = SelectedGame;

		if (game != null) {
			// Shift shows the game info; Ctrl shows the game's text and also copies it to the
			// clipboard.
			if (Common.IsShift)
				ShowSelectedInfo(false);
			else if (Common.IsControl) {
				String	text = game.ToString();
				ShowInfo(text);
				Common.SetToClipboard(text);
			}
		}
	}

	//--------------------------------------------------------------------------

	protected void
	ShowSelectedInfo(bool clear)
	{
		if (IsSelected) {
			GameBase game = SelectedGame;
			String	result = Local.GetInfoString("GameID", game);

			// Adds printed and imaged counts when nonzero, and a "+" when a count equals 0xFFFF.
			if (AddGameInfo) {
				if (game.Printed > 0)
					result += ". " + Local.GetInfoString("Printed", game.Printed);
				if (game.Printed == 0xFFFF)
					result += "+";
				if (game.Imaged > 0)
					result += ". " + Local.GetInfoString("Imaged", game.Imaged);
				if (game.Imaged == 0xFFFF)
					result += "+";
			}
			ShowInfo(result);
		} else if (clear)
			ClearHelp();
	}

	//--------------------------------------------------------------------------

	protected void
	ShowSelectedGame()
	{
		if (! Common.IsFormVisible(this))
			return;

		GameBase	game = SelectedGame;

		// A missing game shows the empty placeholder, so the grid gets that set's digits.
		if (Object.ReferenceEquals(game, null))
			game = emptyGame;
		game.GetDigits(gameDigits.digits);
		// Only played games carry proposed digits; for any other game they are cleared.
		if (game is PlayedGame)
			((PlayedGame)game).GetProposed(gameDigits.proposed);
		else
			gameDigits.ClearAllProposed(false);
		refreshAll = true;

		if (IsSelected) {
			// A nonzero printed count from the last print reaches the IsPrinted hook once, and is
			// then reset.
			if (PrintDigits.Printed != 0)
				IsPrinted();
			PrintDigits.Printed = 0;
		}
		ShowSelectedInfo(true);
	}

	//--------------------------------------------------------------------------

	protected virtual void IsPrinted() {}
}
