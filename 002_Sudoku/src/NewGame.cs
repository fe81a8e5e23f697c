/*
 * Builds new Sudoku games from the patterns chosen on a set of tab pages, either one game or a
 * list of several, and shows the current one with a short info line. NewGameForm reads the choices
 * through NewGamesHolder in PrepareValues, passes them to the shared GameGenerator, and keeps the
 * result in prevGame or listGames; lastGame remembers what was last shown. The Generate button's
 * Name doubles as state, switching between "Generate", "ZeroGame" and "ZeroList" so one button
 * both generates and clears. NewGamesHolder owns four pattern pages and exposes their counts,
 * checked lists and selected pattern. NewGamePage is their abstract base, and static filter values
 * set through SetFilter are read by every page via IsToAddItem.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

#region NewGameForm : BaseGameForm
internal class NewGameForm : BaseGameForm {
	#region Controls
	/// <summary>
	/// Single generated game; "no game" is the emptyGame instance, tested by reference in IsEmpty,
	/// and prevGame is reset to it before regenerating or clearing.
	/// </summary>
	GameBase prevGame;
	NewGamesHolder gamesHolder;
	public static NamedEvent ListChanged;
	Button buttonGen;
	CheckBox checkGen = new CheckBox();
	Label labelInfo = new Label();
	public bool UseCounts, UseDigits, UseGroups, UsePCells, UsePrecise;
	public static bool ShowPlayedCount;
	/// <summary>
	/// Copied into GameGenerator.GenerateNewGame before each generation call.
	/// </summary>
	public bool GenerateNewGame { get { return checkGen.Checked; } set { checkGen.Checked = value; } }
	#endregion
	#region local fields
	CheckBox checkQty = new CheckBox();
	CheckBox checkSolved = new CheckBox();
	OneFromPanel oneFrom = new OneFromPanel();
	NumericUpDown udQty = new NumericUpDown();
	/// <summary>
	/// Remembered so Info_Click can toggle between page and all-pages text and ApplyLanguage can
	/// redraw the same kind.
	/// </summary>
	InfoItem lastInfoItem = InfoItem.AllPagesInfo;

	/// <summary>
	/// hasSeveral caches HasSeveral at the last SetSeveralVisibility call (read as InSeveral);
	/// forSeveral is set only by SetMaxAvailableCount.
	/// </summary>
	bool hasSeveral, forSeveral;
	/// <summary>
	/// Static, so the filter set by SetFilter applies to every page through IsToAddItem until
	/// ResetFilter.
	/// </summary>
	static bool fillByFilter;
	static int toValue, fromValue;
	int countMin, countMax;
	/// <summary>
	/// Set by PrepareValues(false); generation tries the sources in the order multiple, pattern,
	/// min/max.
	/// </summary>
	bool useMinMax, usePattern, useMultiple;
	GamePattern gamePattern;
	ArrayList listCounts = new ArrayList();
	ArrayList listGroups = new ArrayList();
	ArrayList listExists = new ArrayList();
	/// <summary>
	/// Generated list; while GenerateGames runs it is also GameFinder.ExceptList.
	/// </summary>
	ArrayList listGames = new ArrayList();
	#endregion

	/// <summary>
	/// The base receives the new holder as tabsHolder; it is cast back here and its ItemsChanged
	/// hooked so the info label follows page edits.
	/// </summary>
	public NewGameForm(): base("NewGame", new NewGamesHolder(), false) {
		gamesHolder = (NewGamesHolder)tabsHolder;
		gamesHolder.GameDigits = gameDigits;
		gamesHolder.ItemsChanged += Games_ItemsChanged;
	}
	/// <summary>
	/// With a list, steps to the next entry; otherwise clears the single game and generates
	/// another, returning whether one was produced.
	/// </summary>
	public override bool GetNextGame() {
		if(HasSeveral) { oneFrom.SelectedIndex++; return true; }
		prevGame = emptyGame;
		return GenerateGame();
	}
	public override void InitControls() {
		checkGen.Parent = this;
		checkGen.Name = "GenGame";
		checkGen.FlatStyle = CommonStyles.CheckStyle;
		oneFrom.Parent = this;
		oneFrom.TabStop = false;
		base.InitControls();

		// Shrinks the tabs so their bottom lines up with gameDigits: bottom 300 and gameDigits
		// bottom 280 cut the height by 20.
		tabsHolder.Height -= tabsHolder.Bottom - gameDigits.Bottom;
		int ficHeight = udQty.Height;
		buttonTop = ((Button)buttons[0]).Top;
		// Centres the row of small controls on the buttons: button height 23 and control height 20
		// give an offset of 1.
		int ficTop = buttonTop + (buttonHeight - ficHeight) / 2;

		#region checkGen
		checkGen.Top = labelFor.Top;
		checkGen.Width = checkGen.Height = labelFor.Height;
		checkGen.Anchor = AnchorStyles.Top | AnchorStyles.Right;
		checkQty.Parent = this;
		checkQty.Name = "ChQty";
		checkQty.FlatStyle = CommonStyles.CheckStyle;
		checkQty.CheckedChanged += Qty_CheckedChanged;
		checkGen.CheckedChanged += Gen_CheckedChanged;
		#endregion
		#region udQties 
		udQty.Parent = this;
		udQty.Controls[1].Name = "UdQty";
		// A list needs at least two games; the maximum comes from SetMaxAvailableCount.
		udQty.Minimum = 2;
		SetMaxAvailableCount();
		udQty.TextAlign = HorizontalAlignment.Center;
		checkSolved.Parent = this;
		checkSolved.Name = "Solved";
		checkSolved.FlatStyle = CommonStyles.CheckStyle;
		labelInfo.Parent = this;
		labelInfo.Name = "NewInfo";
		labelInfo.TextAlign = ContentAlignment.MiddleLeft;
		labelInfo.Click += Info_Click;
		#endregion
		// The Name given here is the button's starting state, read by Generate_Click.
		Button buttonGen = this.buttonGen = AddButton("Generate");
		buttonGen.Click += Generate_Click;
		oneFrom.NextClick += PrevNext_Click;
		oneFrom.PrevClick += PrevNext_Click;
		if(Program.LargeFonts) {
			udQty.Width = 46; checkQty.Width = 100;
			checkSolved.Width = 100; buttonGen.Width = 100;
		}
		else {
			udQty.Width = 38; checkQty.Width = 82;
			checkSolved.Width = 80; buttonGen.Width = 80;
		}
		checkQty.Left = tabsHolder.Left;
		udQty.Left = checkQty.Right;
		buttonGen.Left = tabsHolder.Right - buttonGen.Width;
		checkSolved.Left = buttonGen.Left - checkSolved.Width;
		labelInfo.Left = udQty.Right + 6;
		labelInfo.Width = checkSolved.Left - labelInfo.Left;
		//-------------------------------------------------------
		oneFrom.Top = buttonGen.Bottom + (Program.LargeFonts? 4: 2);
		oneFrom.Left = buttonGen.Left; oneFrom.Width = buttonGen.Width;
		oneFrom.Height = 16;
		checkQty.Top = udQty.Top = checkSolved.Top = ficTop;
		checkQty.Height = udQty.Height = checkSolved.Height = ficHeight;
		// The info label is two rows tall, raised half a row so it stays centred on the same line.
		labelInfo.Height = ficHeight * 2; labelInfo.Top = ficTop - ficHeight / 2;
		//-------------------------------------------------------
		udQty.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
		checkQty.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
		oneFrom.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
		checkSolved.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
		labelInfo.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
		//-------------------------------------------------------
		Local.SetupLocals(this);
		// Lets the holder refresh pattern texts when the generator reports a pattern change.
		BaseGameForm.GameGenerator.PatternChanged += gamesHolder.PatternCountChanged;
	}
	protected override void OnVisibleChanged(EventArgs ea) {
		base.OnVisibleChanged(ea);
		// Page capacity may have changed while hidden, so the quantity limit and list display are
		// recomputed.
		if(Visible) { SetMaxAvailableCount(); SetSeveralVisibility(); }
	}
	protected override void Games_ItemActivate(object sender, EventArgs ea) {
		// Ignored while a list is shown; otherwise regenerates from the current pattern and passes
		// activation on only when IsSelected.
		if(!InSeveral) {
			SetupAndShowSelectedGame();
			if(IsSelected) { base.Games_ItemActivate(sender, ea); }
		}
	}
	void Games_ItemsChanged(object sender, EventArgs ea) {
		ShowInfoFor(InfoItem.SelectedPage);
	}
	protected override void Games_ItemSelected(object sender, EventArgs ea) {
		SetupAndShowSelectedGame();
		ShowInfoFor(InfoItem.SelectedItem);
	}
	protected override void Pages_SelectedIndexChanged(object sender, EventArgs ea) {
		SetupAndShowSelectedGame();
		ShowInfoFor(InfoItem.SelectedPage);
	}
	protected override void Level_IsChanged() {
		gamePattern = null;
		base.Level_IsChanged();
		ShowInfoFor(InfoItem.SelectedPage);
	}
	void Qty_CheckedChanged(object sender, EventArgs ea) {
		SetMaxAvailableCount(); SetSeveralVisibility(); SetGenerateButton();
		ShowCurrentGame();
		ReturnFocus();
	}
	void Gen_CheckedChanged(object sender, EventArgs ea) {
	 // Only when the option is turned on and no game exists; the refresh is stored in invoke
	 // instead of being called here.
	 if(GenerateNewGame && IsEmpty(SelectedGame)) {
			invoke = new MethodInvoker(SetupAndShowSelectedGame); 
		}
		ReturnFocus();
	}
	/// <summary>
	/// Acts on the button's state name: "Generate" tries a list first in quantity mode (needs more
	/// than one game) and otherwise falls back to a single game; if both fail the name stays.
	/// "ZeroList" and "ZeroGame" clear their result and return to "Generate".
	/// </summary>
	void Generate_Click(object sender, EventArgs ea) {
		Button buttonGen = this.buttonGen;
		string name = buttonGen.Name;
		if(name == "Generate") {
			if(ForSeveral&& GenerateGames()) {
				SetSeveralVisibility();
	      Local.ApplyName(buttonGen, "ZeroList");
			}
			else if(GenerateGame()) { Local.ApplyName(buttonGen, "ZeroGame"); }
			ShowCurrentGame(); return;
		}
		if(name == "ZeroList") { listGames.Clear(); SetSeveralVisibility(); }
		if(name == "ZeroGame") { prevGame = emptyGame; }
		Local.ApplyName(buttonGen, "Generate"); ShowSelectedGame();
	}
	void Info_Click(object sender, EventArgs ea) {
		ShowInfoFor(lastInfoItem != InfoItem.AllPagesInfo 
			? InfoItem.AllPagesInfo: InfoItem.SelectedPage);
	}
	/// <summary>
	/// With a list shown, Shift+Right/Up and Shift+Left/Down step through it; Ctrl+G generates and
	/// Ctrl+C clears only when the button is in the matching state; Ctrl+N toggles the new-game
	/// option.
	/// </summary>
	protected override bool ProcessDialogKey(Keys keyData) {
		Keys keyCode = keyData & Keys.KeyCode;
		Keys modifiers = keyData & Keys.Modifiers;
		if(keyCode>=Keys.Left && keyCode<=Keys.Down && modifiers==Keys.Shift && InSeveral) {
			if(InSeveral) { 
				if(keyCode==Keys.Right || keyCode==Keys.Up) oneFrom.SetToNext();
				if(keyCode==Keys.Left || keyCode==Keys.Down) oneFrom.SetToPrev();
			}
			return true;
		}
		if(modifiers == Keys.Control) {
			if(keyCode==Keys.C || keyCode==Keys.G) {
				string name = buttonGen.Name;
				if(keyCode==Keys.C&&(name=="ZeroList"||name=="ZeroGame") ||
					keyCode==Keys.G&&(name=="Generate")) {
					Generate_Click(buttonGen, EventArgs.Empty); return true;
				}
			}
			if(keyCode==Keys.N) {GenerateNewGame=!GenerateNewGame; return true;}
		}
		return base.ProcessDialogKey(keyData);
	}
	/// <summary>
	/// For SelectedGame the text is "level: StartBy" of lastGame; with no game, or for other items,
	/// the holder supplies the text.
	/// </summary>
	void ShowInfoFor(InfoItem infoItem) {
		string infoText = null;
		lastInfoItem = infoItem;
		if(infoItem == InfoItem.SelectedGame) {
			GameBase game = lastGame;
			infoText = game != emptyGame 
				? Local.GetLevel(game.Level.ToString())+": "+game.StartBy : null;
		}
		if(infoText == null) infoText = gamesHolder.GetInfoFor(infoItem);
		labelInfo.Text = infoText;
	}
	public bool OnlySolved { get { return checkSolved.Checked; } set { checkSolved.Checked = value; } }
	public bool NewSeveral {
		get { return checkQty.Checked; }
		// Assigns the box and recomputes the limit only when the value is true.
		set { if(checkQty.Checked = value) SetMaxAvailableCount(); }
	}
	/// <summary>
	/// A list counts only with more than one generated game.
	/// </summary>
	public bool HasSeveral { get { return ForSeveral && listGames!=null && listGames.Count>1; } }
	public bool InSeveral { get { return hasSeveral; } }
	public bool ForSeveral { get { return NewQuantity > 0; } }
	public int MinSeveral { get { return (int)udQty.Minimum; } }
	public int MaxSeveral { get { return (int)udQty.Maximum; } }
	/// <summary>
	/// Zero outside quantity mode; otherwise clamped, so with range 2..5 a value of 7 reads as 5.
	/// </summary>
	public int NewQuantity {
		get { 
			if(!forSeveral) return 0;
			int value = (int)udQty.Value;
			if(value < MinSeveral)	value = MinSeveral;
			if(value > MaxSeveral) value = MaxSeveral;
			return value;
		}
		set {
			if(value < MinSeveral) value = MinSeveral;
			if(value > MaxSeveral) value = MaxSeveral;
			udQty.Value = value;
		}
	}
	public void SetPatternsText(FillPage fillPage) { gamesHolder.SetPatternsText(fillPage); }
	public override void ApplyLanguage() {
		base.ApplyLanguage(); SetGenGameLocation();
		ShowInfoFor(lastInfoItem);
	}
	void SetGenGameLocation() {
		checkGen.Left = labelFor.Left - checkGen.Width;
	}
	void PrevNext_Click(object sender, EventArgs ea) { ShowCurrentGame(); }
	void ShowCurrentGame() { ShowSelectedGame(); ShowInfoFor(InfoItem.SelectedGame); }
	public override bool CanPrint { get { return PrintDigits.CanPrint; } }
	public override bool CanSaveImage { get { return true; } }
	/// <summary>
	/// The requested quantity, which also caps the indexes GetSelectedGame(int) accepts.
	/// </summary>
	public override int SelectedCount { get { return NewQuantity; } }
	public override GameBase SelectedGame { get { return GetSelectedGame(); } }
	bool IsPrevEmpty{ get { return IsEmpty(prevGame); } }
	/// <summary>
	/// Null is treated as the empty game.
	/// </summary>
	bool IsEmpty(GameBase game) {
		if(game==null) game = emptyGame;
		return object.ReferenceEquals(game, emptyGame);
	}
	void SetSeveralVisibility() {
		// Sets oneFrom visibility and hasSeveral together; with a list the info line stops 2
		// pixels left of oneFrom, otherwise it spans the tabs.
		infoLine.Width =(oneFrom.Visible = hasSeveral = HasSeveral)
			? oneFrom.Left-infoLine.Left-2 :tabsHolder.Width;
	}
	GameBase GetSelectedGame() {
		// Also stores the result in lastGame, which ShowInfoFor uses for SelectedGame.
		return lastGame = HasSeveral ? GetSelectedGame(oneFrom.SelectedIndex)
			: !IsPrevEmpty ? prevGame : emptyGame;
	}
	public override GameBase GetSelectedGame(int index) {
		// Out of range gives emptyGame, including indexes at or past the quantity: 5 games with
		// quantity 3 make index 4 empty.
		return listGames == null || index < 0 || index >= listGames.Count || index>=SelectedCount
			? emptyGame: (GameBase)listGames[index];
	}
	public static void ResetFilter() { fillByFilter = false; }
	public static void SetFilter(int setFrom, int setTo) { 
		fromValue = setFrom; toValue = setTo; fillByFilter = true;
	}
	/// <summary>
	/// Passes when the level matches (or any level is allowed) and, with a filter, the count is
	/// inside the inclusive range: filter 20..25 accepts 22 and rejects 26.
	/// </summary>
	public static bool IsToAddItem(GamePattern pattern) {
		return (BaseGameForm.AnyLevel || BaseGameForm.ForLevel == pattern.Level)
			&& (!fillByFilter|| pattern.Count>= fromValue && pattern.Count <= toValue);
	}
	/// <summary>
	/// With current true, only clears prevGame and takes the current tab's pattern. Otherwise
	/// resets every source, collects checked patterns, the current pattern and the min/max counts,
	/// and reports whether any source applies.
	/// </summary>
	bool PrepareValues(bool current) {
		gamePattern = null;
		NewGamesHolder holder = gamesHolder;
		if(current) {
			prevGame = emptyGame; return (gamePattern=holder.CurrentGamePattern) != null;
		}
		countMin = countMax = 0;
		useMinMax = usePattern = useMultiple = false;
		listCounts.Clear(); listGroups.Clear(); listExists.Clear();
		if(useMultiple = holder.UseMultiplePatterns) {
			if(holder.CountPatternsCount>0) listCounts.AddRange(holder.CountPatterns);
			if(holder.GroupPatternsCount>0) listGroups.AddRange(holder.GroupPatterns);
			if(holder.CellsPatternsCount>0) listExists.AddRange(holder.CellsPatterns);
		}
		if(usePattern = holder.UseCurrentPattern) gamePattern = holder.CurrentGamePattern;
		if(useMinMax = holder.UseCounts) { countMin = holder.MinCount; countMax = holder.MaxCount; }
	return useMultiple || usePattern || useMinMax;
	}
	/// <summary>
	/// Each later source runs only if the earlier ones left prevGame empty; true means a game was
	/// produced.
	/// </summary>
	bool GenerateGame() {
		GameGenerator gameGen = BaseGameForm.GameGenerator;
		gameGen.GenerateNewGame = GenerateNewGame;
		if(!PrepareValues(false)) return false;
		bool onlySolved = OnlySolved;
		if(useMultiple)
			prevGame = gameGen.GenerateGame(listCounts, listGroups, listExists, onlySolved);
		if(usePattern && IsPrevEmpty) prevGame = gameGen.GenerateGame(gamePattern, onlySolved);
		if(useMinMax && IsPrevEmpty) prevGame = gameGen.GenerateGame(countMin, countMax, onlySolved);
		return !IsPrevEmpty;
	}
	/// <summary>
	/// Later sources only top the list up to the requested count. Already generated games are
	/// excluded through ExceptList, which is cleared afterwards. True only when more than one game
	/// results, with the first selected.
	/// </summary>
	bool GenerateGames() {
		listGames.Clear();
		if(!PrepareValues(false))	return false;
		int count = SelectedCount;
		bool onlySolved = OnlySolved;
		GameFinder.ExceptList = listGames;
		GameGenerator gameGen = BaseGameForm.GameGenerator;
		gameGen.GenerateNewGame = GenerateNewGame;
		if(useMultiple)
			gameGen.GenerateGames(listGames, count, listCounts, listGroups, listExists, onlySolved);
		if(usePattern && listGames.Count<count)
			gameGen.GenerateGames(listGames, count, gamePattern, onlySolved);
		if(useMinMax && listGames.Count<count)
			gameGen.GenerateGames(listGames, count, countMin, countMax, onlySolved);
		GameFinder.ExceptList = null;
		oneFrom.ItemsCount = listGames.Count;
		if(listGames.Count>1) { oneFrom.SelectedIndex = 0; return true; }
		return false;
	}
	protected override void SetCountPerPage() {
		base.SetCountPerPage();	SetMaxAvailableCount();
	}
	/// <summary>
	/// Quantity mode needs the checkbox and a page holding more than one game; a capacity of 4
	/// makes 4 the maximum.
	/// </summary>
	void SetMaxAvailableCount() {
		int available = CountPerPage;
		if(udQty.Visible = forSeveral = NewSeveral && available>1) {
			udQty.Maximum = available;
		}
	}
	/// <summary>
	/// Regenerates the single game from the current tab's pattern; skipped while a list is shown.
	/// </summary>
	void SetupAndShowSelectedGame() {
		if(!InSeveral && PrepareValues(true)) {
			GameGenerator gameGen = BaseGameForm.GameGenerator;
			gameGen.GenerateNewGame = GenerateNewGame;
			prevGame = gameGen.GenerateGame(gamePattern, OnlySolved);
			SetGenerateButton(); ShowSelectedGame();
		}
	}
	void SetGenerateButton() {
		// "ZeroList" while a list is shown in quantity mode, "ZeroGame" for an existing single
		// game outside it, "Generate" otherwise, including quantity mode with no list.
		Local.ApplyName(buttonGen, (ForSeveral || !IsPrevEmpty) && (!ForSeveral || InSeveral)
			? InSeveral ? "ZeroList" : "ZeroGame"
			: "Generate");
	}
}
#endregion
#region NewGamesHolder : TabsHolder
internal class NewGamesHolder : TabsHolder {
	#region local data
	BuildOnValuePage buildOnValues = new BuildOnValuePage();
	CountPatternPage countPatterns = new CountPatternPage();
	GroupPatternPage groupPatterns = new GroupPatternPage();
	CellsPatternPage cellsPatterns = new CellsPatternPage();
	GameDigits gameDigits;
	#endregion
	public event EventHandler ItemsChanged {
		// Forwards the handler to every page present when subscribing.
		add { foreach(NewGamePage page in TabPages) page.ItemsChanged += value; }
		remove { foreach(NewGamePage page in TabPages) page.ItemsChanged -= value; }
	}
	/// <summary>
	/// AllPagesInfo joins each page's first title letter, a colon and its info, separated by two
	/// spaces, e.g. "A:3  B:5".
	/// </summary>
	public string GetInfoFor(InfoItem infoItem) {
		string infoText = null;
		NewGamePage selectedPage = SelectedPage;
		switch(infoItem) {
			case InfoItem.SelectedItem: infoText = selectedPage.GetInfoFor(infoItem); break;
			case InfoItem.SelectedPage: infoText = selectedPage.GetInfoFor(infoItem); break;
			case InfoItem.AllPagesInfo:
				foreach(NewGamePage page in TabPages) {
					if(infoText != null) infoText += "  ";
					infoText = infoText+page.Text[0]+":" + page.GetInfoFor(infoItem);
				}
				break;
		}
		return infoText;
	}
	public GameDigits GameDigits { set { gameDigits = value; } }
	/// <summary>
	/// Parenting order sets the tab indexes used by CurrentGamePattern: build 0, group 1, count 2,
	/// cells 3.
	/// </summary>
	public NewGamesHolder() {
		buildOnValues.Parent = this;
		groupPatterns.Parent = this;
		countPatterns.Parent = this;
		cellsPatterns.Parent = this;
		SelectedIndex = 0;
	}
	public NewGamePage SelectedPage { get { return (NewGamePage)SelectedTab; } }
	#region BuildOnValues
	public int MinCount { get { return buildOnValues.MinCount; } }
	public int MaxCount { get { return buildOnValues.MaxCount; } }
	public CountPattern CountPattern { get { return buildOnValues.CountPattern; } }
	public GroupPattern GroupPattern { get { return buildOnValues.GroupPattern; } }
	public CellsPattern CellsPattern { get { return buildOnValues.CellsPattern; } }
	#endregion
	#region For several patterns
	public int CountPatternsCount { get { return countPatterns.SelectedCount; } }
	public int GroupPatternsCount { get { return groupPatterns.SelectedCount; } }
	public int CellsPatternsCount { get { return cellsPatterns.SelectedCount; } }
	public ArrayList CountPatterns { get { return countPatterns.CheckedPatterns; } }
	public ArrayList GroupPatterns { get { return groupPatterns.CheckedPatterns; } }
	public ArrayList CellsPatterns { get { return cellsPatterns.CheckedPatterns; } }
	#endregion
	#region Selected Patterns
	public CountPattern SelectedCountPattern { get { return (CountPattern)countPatterns.SelectedPattern; } }
	public GroupPattern SelectedGroupPattern { get { return (GroupPattern)groupPatterns.SelectedPattern; } }
	public CellsPattern SelectedCellsPattern { get { return (CellsPattern)cellsPatterns.SelectedPattern; } }
	#endregion
  public bool UseCurrentPattern { get { return CurrentGamePattern != null; } }
	/// <summary>
	/// Count limits apply only while the build page is selected.
	/// </summary>
	public bool UseCounts { get { return SelectedPage == buildOnValues && buildOnValues.UseCounts; } }
	public bool UseMultiplePatterns { get { 
		// True when any of the three list pages has a checked pattern.
		return CountPatternsCount != 0 || GroupPatternsCount != 0 || CellsPatternsCount != 0; }
	}
	/// <summary>
	/// Maps the tab index to that page's pattern; an index outside 0..3 gives null.
	/// </summary>
	public GamePattern CurrentGamePattern {
		get {
			switch(SelectedIndex) {
				case 1: return SelectedGroupPattern;
				case 2: return SelectedCountPattern;
				case 3: return SelectedCellsPattern;
				case 0: return buildOnValues.GamePattern;
			}
			return null;
		}
	}
	public void SetPatternsText() { 
		countPatterns.SetPatternsText();
		groupPatterns.SetPatternsText();
		cellsPatterns.SetPatternsText();
	}
	/// <summary>
	/// Only pages whose flag is set in fillPage are refreshed.
	/// </summary>
	public void SetPatternsText(FillPage fillPage) { 
		if((fillPage & FillPage.PGroup) != 0) { groupPatterns.SetPatternsText(); }
		if((fillPage & FillPage.PCount) != 0) { countPatterns.SetPatternsText(); }
		if((fillPage & FillPage.PCells) != 0) { cellsPatterns.SetPatternsText(); }
	}
	/// <summary>
	/// A cells pattern always refreshes its entry on the cells page; the selected list page, unless
	/// it is the cells page, refreshes its selected pattern; the group page is marked for a later
	/// refresh unless it is the selected page.
	/// </summary>
	public void PatternCountChanged(GamePattern pattern) {
		if(pattern is CellsPattern) cellsPatterns.SetPatternText(pattern);
		ListPatternPage listPage = SelectedPage as ListPatternPage;
		if(listPage != null && listPage != cellsPatterns) listPage.SetPatternText(listPage.SelectedPattern);
		if(listPage != null && listPage != groupPatterns) groupPatterns.UpdatePatternsText = true;
	}
}
#endregion
#region abstract NewGamePage : GamePage
internal abstract class NewGamePage : GamePage {
	protected NewGameForm newGameForm;
	public abstract event EventHandler ItemsChanged;
	public abstract string GetInfoFor(InfoItem infoItem);
	/// <summary>
	/// The pattern lists come from static members of Game.
	/// </summary>
	protected CountList listDigits = Game.CountList;
	protected GroupList listGroups = Game.GroupList;
	protected CellsList listPCells = Game.CellsList;
	protected GameFinder gameFinder = BaseGameForm.GameFinder;
	protected NewGamePage(string name): base(name) { }
	protected virtual void BeforeFill() { }
	protected virtual void FillItems() { }
	protected virtual void AfterFill() { }
	protected virtual bool IsToAddItem(GamePattern pattern) { return NewGameForm.IsToAddItem(pattern); }
	/// <summary>
	/// Filling always runs BeforeFill, FillItems, AfterFill in that order.
	/// </summary>
	public override void FillData() { BeforeFill(); FillItems(); AfterFill(); }
	public override void InitControls() {
		base.InitControls();
		// The owning form is taken once from gameForm.
		if(newGameForm == null) newGameForm = (NewGameForm)gameForm;
	}
	/// <summary>
	/// Pages themselves offer no games to select.
	/// </summary>
	public override int	 SelectedCount { get { return 0; } }
	public override GameBase SelectedGame { get { return null; } }
	public override GameBase GetSelectedGame(int index) { return null; }
	/// <summary>
	/// Equal counts give one number; otherwise "ready:match", with ready replaced by played (match
	/// minus ready) when ShowPlayedCount is set: 3 and 10 give "3:10" or "7:10".
	/// </summary>
	public static string GetExistInfo(int readyCount, int matchCount) {
		if(readyCount == matchCount) return readyCount.ToString();
		if(NewGameForm.ShowPlayedCount) readyCount = matchCount-readyCount;
		return readyCount.ToString()+":"+matchCount.ToString();
	}
	/// <summary>
	/// Same choice as GetExistInfo with localized text; "Played1" is used when every match is
	/// played, that is when readyCount is 0.
	/// </summary>
	public static string GetMatchString(int readyCount, int matchCount) {
		if(readyCount == matchCount) return Local.GetInfoString("Exist1", readyCount);
		int count;	string matchKind;
		if(NewGameForm.ShowPlayedCount) {
			count = matchCount-readyCount;
			matchKind = count == matchCount ? "Played1" : "Played2";
		}
		else { matchKind = "Exist2"; count = readyCount; }
		return Local.GetInfoString(matchKind, count, matchCount);
	}
}
#endregion
