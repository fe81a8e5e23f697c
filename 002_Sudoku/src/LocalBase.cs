/*
 * Holds the program's built-in English interface texts and a few tooltip helpers. Each protected
 * table is a flat string array of key/text pairs, with even indexes holding keys and odd indexes
 * the shown text, and derived classes reach them directly. The public static members look up
 * single letters through Common and set or read tooltips through the BaseForm that owns a control.
 * The static constructor runs before any static field is read and replaces the help text with a
 * string from the assembly's resources. GetShownTip pads single-line tips and GetCurrentTip strips
 * that padding again, so the two must be changed together.
 */
using System;
using System.Drawing;
using System.Resources;
using System.Reflection;
using System.Windows.Forms;
#pragma warning disable 0436

/// <summary>
/// Abstract, so it is never created directly; it serves only as a static text store and as a base
/// whose subclasses see the protected tables.
/// </summary>
abstract class LocalBase
{
	/// <summary>
	/// Composite format string with three placeholders, {0} to {2}; the two newlines make it a
	/// three-line block. Being a const, its value is compiled into callers, so reading it does not
	/// trigger the static constructor.
	/// </summary>
	public const string InfoText = "Sudoku Game v. {0}\nCopyright © {1}\nEstonia. Tallinn. {2}";
	/// <summary>
	/// Also copied into Name_HelpText at index 1, but the static constructor overwrites that array
	/// slot; this const keeps the three-placeholder text for callers that format it themselves.
	/// </summary>
	public const string HelpText = "Author: {0}.\nTallinn. Estonia. {1}\n.NET Framework version: {2}";

	/// <summary>
	/// Public and mutable; its starting value equals the "Internal" key found in both Name_Menus
	/// and Name_Helps.
	/// </summary>
	public static string Language = "Internal";

	/// <summary>
	/// Six key/text pairs, one per difficulty level from "Any" to "Master", and in every pair the
	/// key and the text are identical.
	/// </summary>
	protected static string[] Name_Levels = new string[]
	{
		"Any", "Any",
		"Simple", "Simple",
		"Beginning", "Beginning",
		"Intermediate", "Intermediate",
		"Advanced", "Advanced",
		"Master", "Master"
	};
	/// <summary>
	/// Maps each option name to a one-letter code. The 25 keys are distinct and so are the 25
	/// letters, so a lookup works in either direction and gives one answer. For example, "ToNext"
	/// maps to "M" and "Prevent" to "W", so the letter need not match the name's first letter.
	/// </summary>
	protected static string[] Name_Letters = new string[]
	{
		"Digits", "D",
		"Count", "C",
		"Remained", "R",
		"Exists", "E",
		"ToNext", "M",
		"Current", "K",
		"Prevent", "W",
		"SProposed", "V",
		"LProposed", "P",
		"NProposed", "A",
		"Minimize", "H",
		"BothInfo", "B",
		"Seconds", "T",
		"Letters", "I",
		"Layout", "L",
		"Player", "Q",
		"Games", "G",
		"New", "N",
		"Open", "O",
		"Save", "S",
		"Game", "X",
		"Solve", "F",
		"Group", "U",
		"Refresh", "Y",
		"SetPlace", "Z"
	};

	/// <summary>
	/// Menu captions keyed by option name. Keys are unique only within this array; "Letters" and
	/// "Current" also appear in Name_Letters with different texts, so the table passed to a lookup
	/// decides which text comes back.
	/// </summary>
	protected static string[] Name_Menus = new string[]
	{
		"ToolTip", "Show tip",
		"HelpItem", "Quick help",
		"ToolTips", "Show tips",
		"AlignAll", "Capture",
		"Backs", "Backs",
		"Gradient", "Gradient",
		"SameBack", "Same colored",
		"ForBack", "Own back",
		"Rounded", "And round",
		"Checks", "Letter checks",
		"Letters", "Standard letters",
		"SysShape", "System",
		"BoldFont", "Bold font",
		"HideThem", "Hide buttons",
		"TWritten", "To new items",
		"Current", "Mark current",
		"SWritten", "Mark written",
		"ShowCell", "Show for cell",
		"SetPlace", "Place selected",
		"GameBack", "Colored cells",
		"FontMode", "Smooth items",
		"SetFocus", "Colored frame",
		"SwapRect", "Swap frames",
		"BackGrad", "Back gradient",
		"Reverted", "Revert current",
		"DblEdges", "Thick edges",
		"DblFocus", "Thick focus",
		"DblGroup", "Thick groups",
		"GroupAll", "Group items",
		"SetGroup", "Set group color",
		"TimerYes", "Game time",
		"TimerSet", "Don't show",
		"TimerEnd", "Only on end",
		"TimerOff", "It's no matter",
		"TimerAdd", "If not playing",
		"SetPause", "Autoset pause",
		"TimerCur", "Current day time",
		"TimerApp", "From sudoku start",
		"TimerCmp", "From computer start",
		"TimerAny", "That can be reset",
		"TimerRsm", "Resume timer",
		"TimerRst", "Reset timer",
		"TimerStp", "Stop timer",
		"ShowDate", "Current date",
		"Proposed", "Candidates",
		"WholeSet", "Solved set",
		"PrintID", "Game's ID",
		"GameInfo", "Game info",
		"GameColor", "Game color",
		"ForGames", "For gaming",
		"ForPrint", "For printing",
		"ForImage", "For imaging",
		"GrayPrint", "Print grayed",
		"SamePrint", "Print colored",
		"GrayImage", "Grayed image",
		"SameImage", "Colored image",
		"CopyImage", "Copy as image",
		"SaveImage", "Save as image",
		"PrintGame", "Print the game",
		"AddGameID", "Name with game",
		"Sounds", "Sound effects",
		"PlaySounds", "Play sounds",
		"Begin", "Begin",
		"Digit", "Item",
		"Kept", "Kept",
		"Message", "Message",
		"SolvedGame", "Solved game",
		"OneImage", "One for all",
		"Textured", "Textured",
		"ITexture", "Internal",
		"ExtImage", "Browse...",
		"SysColor", "System colors",
		"LightTop", "Light left - top",
		"Settings", "'AppSettings'",
		"SetItems", "For all users",
		"ForItems", "Items folder",
		"Language", "Interface",
		"Internal", "Internal",
		"Refresh", "Refresh",
		"French", "French",
		"English", "English",
		"Russian", "Russian",
		"German", "German",
		"Italian", "Italian",
		"Spanish", "Spanish",
		"Local", "Local",
		"Goodwill", "Good luck!"
	};
	/// <summary>
	/// Texture names. Keys and texts are equal except "SeaGreen", whose shown text is hyphenated as
	/// "Sea-Green", so code must look up by key rather than compare with the shown text.
	/// </summary>
	protected static string[] Name_Textures = new string[]
	{
		"Granite", "Granite",
		"Bricks", "Bricks",
		"Clouds", "Clouds",
		"Galaxy", "Galaxy",
		"Marble", "Marble",
		"Nature", "Nature",
		"Rhombs", "Rhombs",
		"Stars", "Stars",
		"Paper", "Paper",
		"Water", "Water",
		"Wood", "Wood",
		"Sun", "Sun",
		"Blue", "Blue",
		"Brown", "Brown",
		"Gold", "Gold",
		"Gray", "Gray",
		"Green", "Green",
		"Olive", "Olive",
		"Orange", "Orange",
		"Ruby", "Ruby",
		"Rosy", "Rosy",
		"Purple", "Purple",
		"SeaGreen", "Sea-Green",
		"Violet", "Violet",
		"Abstract", "Abstract"
	};
	/// <summary>
	/// Longer help texts, mostly under the same keys as Name_Menus (such as "TimerYes") so a menu
	/// caption and its help share one key. The texture keys repeat here with texts equal to
	/// Name_Textures. Shortcut hints inside the texts are plain text only and bind no keys.
	/// </summary>
	protected static string[] Name_Helps = new string[]
	{
		"ToolTip", "Show over control tip",
		"HelpItem", "About program and quick help",
		"ToolTips", "Show over control tips (at all)",
		"AlignAll", "Capture forms by screen or game edges",
		"ForBack", "Own simple back or only letters",
		"Rounded", "Round white checks with letters",
		"Checks", "Show letter checks instead of standard (double click)",
		"Letters", "Show standard letters for checks instead of localized",
		"TWritten", "Can move only to new items in game playing (Ctrl-Shift + E)",
		"SWritten", "Show written items by its color (Ctrl-Shift + W)",
		"Current", "Mark all current items. Use also: Ctrl + K, Ctrl-Shift + K",
		"ShowCell", "Show remained items for current cell or for group",
		"SetPlace", "Auto-select first available cell (Ctrl-Shif + Z)",
		"GameBack", "Cells with colored back",
		"BackGrad", "Colored cells - backward",
		"Reverted", "Revert background for current cell",
		"SwapRect", "Swap colors for cell's frame in preset and game modes",
		"FontMode", "Use font smoothing for items (or as defined in system)",
		"SetFocus", "Change color for focused frame according to common color",
		"DblEdges", "Draw double width border lines",
		"DblFocus", "Draw double width focused frame",
		"DblGroup", "Draw double width group lines",
		"GroupAll", "Group cells by 3 items in group",
		"SetGroup", "Color for group lines is based on the common color",
		"TimerYes", "Show playing time (Ctrl - Click, Alt + T)",
		"TimerSet", "Don't show playing time (Ctrl - Click, Alt + T)",
		"TimerEnd", "Show time only on the game end",
		"TimerOff", "Don't record playing time",
		"TimerAdd", "Show some time if not in the playing (Alt - Click, Alt + O)",
		"SetPause", "Autoset game in pause if it losts focus (Ctrl-Alt - Click, Alt + P)",
		"TimerCur", "Current day time",
		"TimerApp", "From sudoku start",
		"TimerCmp", "From computer start",
		"TimerAny", "Any timer that can be reset",
		"TimerRst", "Reset timer (Ctrl - Click)",
		"TimerStp", "Stop timer (Shift - Click)",
		"TimerRsm", "Resume timer (Click, Shift - Click)",
		"ShowDate", "Print out current date",
		"Proposed", "Show and print proposed items (candidates)",
		"WholeSet", "Use in printing and imaging whole (solved) item set",
		"PrintID", "Print out for each game its identifier",
		"GameInfo", "Show for game also imaged and printed counts (Shift - in the lists)",
		"GameColor", "Print or save images with coloring from game",
		"ForGames", "Show coloring for game",
		"ForImage", "Show coloring for imaging",
		"ForPrint", "Show coloring for printing",
		"GrayPrint", "Print images as grayed regardless of printer",
		"SamePrint", "Print images as colored regardless of printer",
		"GrayImage", "Save images as grayed regardless of printer",
		"SameImage", "Save images as colored regardless of printer",
		"SaveImage", "Save current game as an image file (Ctrl + Shift + I)",
		"CopyImage", "Copy current game as an image to clipboard (Ctrl + Shift + C)",
		"PrintGame", "Print out current digits (as in 'Games...'. Ctrl + Shift + P)",
		"AddGameID", "Add to the file name GameID (36-123456)",
		"Sounds", "Sounds for wrong items, proposed, messages...",
		"PlaySounds", "Play sounds at all",
		"Begin", "At the game start",
		"Digit", "Item already exists in line-column-group",
		"Kept", "Proposed item already exists in line-column-group",
		"Message", "For any message",
		"SolvedGame", "Game is finished (solved)",
		"Backs", "Background image and common color for Sudoku",
		"ITexture", "Use internal texture (Shift - desktop image, Ctrl - changeable: Alt + W, C)",
		"OneImage", "One texture (image) for all layouts",
		"ExtImage", "Open and set image from other location",
		"Textured", "Game has background with texture (internal,...)",
		"Gradient", "Backs with gradient color (if non-textured)",
		"SameBack", "Other forms have the same back color as the game",
		"SysColor", "Game with system colors if non-textured. Shift - active color: Alt + A",
		"LightTop", "Gradient - light is the left-top corner. Shift - dark system color, Ctrl - light: Alt + D, L",
		"Settings", "Open 'AppSettings' - .config file (F4. Ctrl - *.config, Shift - *.cfg folder)",
		"SetItems", "Use common for all users lists of games (requires restart)",
		"ForItems", "Open folder with game items. Ctrl - private items",
		"SysShape", "Use system style for buttons",
		"BoldFont", "Use bold font for buttons text",
		"HideThem", "Hide disabled buttons (or as in the system)",
		"Granite", "Granite",
		"Bricks", "Bricks",
		"Clouds", "Clouds",
		"Galaxy", "Galaxy",
		"Marble", "Marble",
		"Nature", "Nature",
		"Rhombs", "Rhombs",
		"Stars", "Stars",
		"Paper", "Paper",
		"Water", "Water",
		"Wood", "Wood",
		"Sun", "Sun",
		"Blue", "Blue",
		"Brown", "Brown",
		"Gold", "Gold",
		"Gray", "Gray",
		"Green", "Green",
		"Olive", "Olive",
		"Orange", "Orange",
		"Ruby", "Ruby",
		"Rosy", "Rosy",
		"Purple", "Purple",
		"SeaGreen", "Sea-Green",
		"Violet", "Violet",
		"Abstract", "Abstract",
		"Language", "Interface language - internal or some external",
		"Internal", "Use internal language (English)",
		"Refresh", "Refresh current interface language (Ctrl-Shift + Y)",
		"French", "Do you speak French ?",
		"English", "External set of items",
		"Russian", "From Russia with love",
		"Italian", "Rome, Venice...",
		"Spanish", "Do you know to dance ?",
		"German", "Geute and not only",
		"Local", "Set of items for local language"
	};

	/// <summary>
	/// Form titles, button and label captions. An "&amp;" marks the next character as the WinForms
	/// mnemonic, so "Pag&amp;e" shows "Page" with the "e" as its access key. "SaveDate" is a date
	/// format string giving four-digit year, month and day joined by hyphens. "SaveName" pads its
	/// second value to two digits, so formatting with "Game" and 7 gives "SI_Game_07".
	/// </summary>
	protected static string[] Name_Labels = new string[]
	{
		"Sudoku", "Sudoku Game",
		"GetGame", "Sudoku. Saved games",
		"NewGame", "Sudoku. New games",
		"Players", "Sudoku. Players",
		"InfoAsk", "Sudoku. Info",
		"InfoShow", "Sudoku. Info",
		"FindGame", "Sudoku. Find Game",
		"Preview", "Sudoku. Print preview",
		"OpenFile", "Sudoku. Open ...",
		"SaveFile", "Sudoku. Save Image",
		"Common", "Common",
		"Private", "Private",
		"Yes", "Yes",
		"No", "No",
		"OK", "OK",
		"Close", "Close",
		"Cancel", "Cancel",
		"Waits", "Cannot start",
		"Start", "Start",
		"Pause", "Pause",
		"Resume", "Resume",
		"Finish", "Finished",
		"Games", "Games...",
		"New", "New...",
		"Empty", "Empty",
		"Clear", "Clear",
		"Save", "Save",
		"Exit", "Exit",
		"Solve", "Find",
		"Accept", "Accept",
		"Preset", "Preset",
		"Pattern", "Sample",
		"Page", "Pag&e",
		"PView", "Pre&view",
		"Print", "&Print",
		"Select", "Select",
		"Generate", "&Generate",
		"ZeroGame", "&Clear",
		"ZeroList", "&Clear",
		"Saved", "Games",
		"Plays", "Played",
		"Name", "&Name:",
		"Pass", "&Password:",
		"Level", "&Level:",
		"Size", "Cell &Size:",
		"GameID", "ID:",
		"NewPlayer", "Ne&w player",
		"GameBack", "Colored &cells",
		"ShowDate", "Current &date",
		"Proposed", "Proposed &items",
		"ForGames", "Game",
		"ForPrint", "Print",
		"ForImage", "Image",
		"Solved", "Solved",
		"ChQty", "Several",
		"LChecks", "Use next:",
		"LCounts", "Quantity:",
		"CCounts", "Quantity",
		"CDigits", "Digits",
		"CGroups", "Groups",
		"CPCells", "Cells",
		"CPrecise", "Precise",
		"LQty", "Q-ty:",
		"LFrom", "From:",
		"LTo", "To:",
		"QFilter", "&Filter",
		"HelpCaption", "Quick Help",
		"HelpTitle", "About",
		"HelpSite", "Visit site",
		"HelpMail", "Write letter",
		"Player", "Player",
		"NoYet", "No yet",
		"IsOff", "Is off",
		"Images", "Back images",
		"Items", "Inner items",
		"AllFiles", "All stuff",
		"SaveDate", "yyyy-MM-dd",
		"SaveName", "SI_{0}_{1:D2}"
	};
	/// <summary>
	/// Tab captions. The key "Common" shows the text "New", so captions must be found by key, not
	/// by matching text.
	/// </summary>
	protected static string[] Name_TabHeaders = new string[]
	{
		"Saved", "Games",
		"Plays", "Played",
		"Synced", "Synced",
		"Players", "Players",
		"Common", "New",
		"PCount", "Digits",
		"PGroup", "Groups",
		"PCells", "Cells"
	};
	/// <summary>
	/// Column header texts for the game, play and player lists.
	/// </summary>
	protected static string[] Name_ListHeaders = new string[]
	{
		"Name", "Name",
		"Created", "Created",
		"Last", "Last time",
		"Saved", "Saved",
		"Level", "Level",
		"Played", "Played",
		"Printed", "Printed",
		"Finished", "Finished",
		"BestTime", "Best time",
		"Count", "Count",
		"Written", "Written",
		"Total", "Total",
		"Time", "Time"
	};
	/// <summary>
	/// Tooltip texts keyed by control or option name. Entries here are plain strings; before
	/// display, SetToolTip may pad single-line ones with spaces. Some keys, such as "Current" and
	/// "Proposed", repeat keys from other tables with different wording.
	/// </summary>
	protected static string[] Name_ToolTips = new string[]
	{
		"GenButtons", "General buttons (F11)",
		"UpCheckSet", "Show remained items, counts (F10)",
		"DnCheckSet", "Control states, common (3 up) and game only (4 down)",
		"Digits", "Show remained items (Ctrl + D)",
		"Count", "Show count of items (Ctrl + C)",
		"Remained", "Show remained count (Ctrl + R)",
		"Exists", "Can move to existing (Ctrl + E)",
		"ToNext", "Move to next line-column (Ctrl + M)",
		"Current", "Mark all current items (Ctrl + K)",
		"Prevent", "Don't write wrong items (Ctrl + W, Shift - Pattern / Color)",
		"SProposed", "Show proposed items (Ctrl + V, Shift - Hide wrong)",
		"LProposed", "Lock proposed items input (Ctrl + P)",
		"NProposed", "Alternative proposed group (Ctrl + A)",
		"Close", "Close (Alt + F4)",
		"Cancel", "Close it (Escape)",
		"Minimize", "Minimize (Ctrl + H)",
		"Start", "Start game (Ctrl + X)",
		"Pause", "Pause game (Escape, Ctrl + X)",
		"Resume", "Resume paused game (Escape, Ctrl + X)",
		"Games", "Saved games to play in or print out (Ctrl + G), Alt - ...",
		"New", "New games to play in or print out (Ctrl + N), Alt - ...",
		"Empty", "Prepare new game (Ctrl-Shift + N)",
		"Clear", "Clear written cells",
		"Save", "Save current game (Ctrl + S)",
		"Exit", "Exit from Sudoku (Alt + F4)",
		"Solve", "Find out decision (Ctrl + F)",
		"Accept", "Accept proposed items",
		"Preset", "Change existing items",
		"Pattern", "Save patterns based on the current items (Ctrl-Shift + S)",
		"Page", "Page setup (Ctrl + E. Shift - Solved games printing)",
		"PView", "Print preview (Ctrl + V. Shift - Change size)",
		"PName", "Current printer. Click (Shift) - Change size",
		"Print", "Print out the games (Ctrl + P)",
		"Select", "Select game to play in",
		"Generate", "Generate new game(s)",
		"ZeroGame", "Clear game items",
		"ZeroList", "Clear games list",
		"Lock", "Lock clear (Ctrl + Alt + Space)",
		"Cell", "Clear cell (Ctrl + Space)",
		"Undo", "Undo item (Alt + <--)",
		"Redo", "Redo item (Alt + -->)",
		"GLayout", "Change game layout (Ctrl + L)",
		"SizeAdd", "Increase size by one pixel for cell (Ctrl + Dn)",
		"SizeSub", "Decrease size by one pixel for cell (Ctrl + Up)",
		"InPattern", "In pattern prepare mode (Ctrl-Shift + W)",
		"ReflectIt", "Reflect - complement items (Ctrl + 7)",
		"Saved", "Saved games",
		"Plays", "Played games",
		"Players", "Existing players",
		"GameDigits", "Game items (F5)",
		"OneDigits", "Current item",
		"AllDigits", "All items - current and counts (F9)",
		"LineDigits", "Lines - remained items (F7)",
		"ColumnDigits", "Columns - remained items (F8)",
		"GroupDigits", "Group - remained items (F6)",
		"CellDigits", "Cell - remained items (Ctrl + U)",
		"Name", "Player name - at least _ letters",
		"Pass", "Password - at least _ letters",
		"Player", "Double click or Ctrl-Q to become a player",
		"GameID", "ID: 36-123456. Find: …456",
		"GenGame", "Generate new games (Ctrl + N)",
		"Solved", "Must be solved by inner solver",
		"NewInfo", "Info about selections in the sections",
		"ChQty", "Several games to print out and select from",
		"UdQty", "Games quantity to print out and select from",
		"CCounts", "Use total quantity in the generation",
		"CDigits", "Use items quantities in the generation",
		"CGroups", "Use quantities in groups in the generation",
		"CPCells", "Use places (filled cells) in the generation",
		"CPrecise", "Use precise quantity in the generation",
		"Qty", "Precise quantity of items",
		"QFrom", "Quantity of items, from:",
		"QTo", "Quantity of items, to:",
		"QFilter", "Filter templates by quantity (with Ctrl - in all tabs)",
		"Timer", "Timer",
		"Seconds", "Show seconds (Ctrl + T)",
		"NewPlayer", "Setup new player",
		"GameBack", "Cells with colored back",
		"Played", "Show already played (checked) or not yet played (Ctrl + G)",
		"ShowDate", "Print out current date",
		"Proposed", "Show and print proposed items (candidates)",
		"ForGames", "Show colors as in game",
		"ForPrint", "Show colors for printing",
		"ForImage", "Show colors for imaging",
		"Levels", "Show only for level...",
		"CellSize", "Cell size for printing",
		"HelpSite", "Sudoku and other programs on the site",
		"HelpMail", "Write letter in your default email client",
		"Goodwill", "Goodwill sign (visit place to make it)"
	};

	/// <summary>
	/// Status line texts. Entries containing {0} or {0}:{1} need that many arguments when
	/// formatted, for example "Written {0} items" with 12 gives "Written 12 items"; the others are
	/// used as they stand.
	/// </summary>
	protected static string[] Name_Infos = new string[]
	{
		"InClear", "Clear mode is on",
		"NoClear", "Clear mode is off",
		"Accept", "{0} proposed items are accepted",
		"Preset", "Prepare new game - fill up cells",
		"CStart", "Press start button to start the game",
		"IReady", "Press start button or the game will start in {0} seconds",
		"WaitFor", "Wait for 30 minutes to play already played game",
		"WrongSet", "Wrong set - some cells cannot be filled",
		"NotValid", "Wrong game - some cells have not valid items",
		"InGame", "Game is active",
		"Paused", "Game is paused",
		"Finish", "Game is finished",
		"GSaved", "Game is saved",
		"PSaved", "Pattern is saved",
		"Exists", "Is already saved",
		"Replaced", "Game is replaced",
		"Matched", "No matched game",
		"Solver", "Solver started...",
		"Solved", "Found {0} items",
		"Solving1", "Thinking...",
		"Solving2", "...Thinking",
		"IsFound", "Decision is found",
		"InExist", "Matched in existing: {0}",
		"Several", "Game has several decisions",
		"Counted", "Total {0} items",
		"Written", "Written {0} items",
		"Startby", "Start by {0} items",
		"Remained", "Remained {0} items",
		"NotFound", "Not found {0} items",
		"HasUndo", "Has {0} undo actions",
		"HasRedo", "Has {0} redo actions",
		"Imported", "Imported {0} items",
		"Printing", "Sudoku Game Printing",
		"GameID", "ID: {0}",
		"Imaged", "Imaged: {0}",
		"Printed", "Printed: {0}",
		"CantFind", "Cannot find: {0}",
		"Pairs", "Pairs: {0}",
		"Count", "Count: {0}",
		"Exist1", "Exist: {0}",
		"Exist2", "Exist: {0}:{1}",
		"Played1", "Played: {0}",
		"Played2", "Played: {0}:{1}",
		"Checked", "Total: {0}:{1}"
	};
	/// <summary>
	/// Message box texts. "IntroInfo" and "NewPlayer" contain newlines, so they show on several
	/// lines, and none of them has format placeholders.
	/// </summary>
	protected static string[] Name_Messages = new string[]
	{
		"IntroInfo", "To start a game you must become a player:\nDouble click on 'Player' or Ctrl-Q.\nContext menu: Right click\nQuick help: F1",
		"NewPlayer", "Player with the same name already exists.\nAdd new player anyway ?",
		"Restart", "Sudoku must be restarted. Restart it now ?",
		"UseItems", "Use common for all users items ?",
		"Password", "Password is incorrect",
		"Player", "Player is not selected",
		"Game", "Game is not selected",
		"SError", "Error in solving...",
		"IsSaved", "Image is saved",
		"IsCopied", "Image is copied",
		"Extension", "Extension is not supported",
		"DigitSet", "Invalid Item Set",
		"ItemType", "Invalid Item Type"
	};

	/// <summary>
	/// A single key/text pair under the key "$Text", shaped like the other tables so the same pair
	/// lookup can serve it.
	/// </summary>
	protected static string[] Name_HelpInfo = new string[] { "$Text", InfoText };
	/// <summary>
	/// Starts as the "$Text" key plus HelpText, but index 1 is replaced by the static constructor
	/// before any code can read this array.
	/// </summary>
	protected static string[] Name_HelpText = new string[] { "$Text", HelpText };
	/// <summary>
	/// Static field initializers run before this body, so Name_HelpText already holds its two
	/// elements when index 1 is assigned. The constructor runs once, before the first use of a
	/// static field or method of this class.
	/// </summary>
	static LocalBase()
	{
		// Looks up the resource set named "HelpAbout" in the running assembly and takes its string
		// entry of the same name. GetString returns null when the set exists but the entry does
		// not, and throws MissingManifestResourceException when the set itself is absent, which
		// would make the type unusable.
		Name_HelpText[1] = new ResourceManager("HelpAbout", Assembly.GetExecutingAssembly()).GetString("HelpAbout");
	}

	/// <summary>
	/// Gives the letter code for an option name by passing the whole Name_Letters pair array and
	/// the name to Common.GetAssociated.
	/// </summary>
	public static string GetStandardLetter(string name)
	{
		// The lookup walks the flat pair array, so any entry added to Name_Letters must keep the
		// key-then-text order or every later pair shifts.
		return Common.GetAssociated(Name_Letters, name);
	}
	/// <summary>
	/// The reverse of GetStandardLetter: hands a letter to Common.GetName with the same table.
	/// Because all letters in Name_Letters are distinct, each letter belongs to one name.
	/// </summary>
	public static string FromStandardLetter(string letter)
	{
		// The result depends only on Name_Letters, so a new option needs a letter that no existing
		// entry uses.
		return Common.GetName(Name_Letters, letter);
	}

	/// <summary>
	/// Removes a control's tooltip by routing null through SetToolTip, so it needs the same owning
	/// BaseForm and is silently ignored when there is none.
	/// </summary>
	public static void ClearToolTip(Control control)
	{
		// GetShownTip returns null for text that Common.IsEmpty rejects, and ToolTip.SetToolTip
		// with a null caption removes the tooltip.
		SetToolTip(control, null);
	}
	/// <summary>
	/// Sets a control's tooltip on the shared ToolTip of its owning BaseForm after formatting the
	/// text with GetShownTip.
	/// </summary>
	public static void SetToolTip(Control control, string text)
	{
		// The owner is found through CommonColors.GetBaseForm; controls placed outside a BaseForm
		// get no tooltip at all.
		BaseForm owner = CommonColors.GetBaseForm(control);
		// A null owner makes the call do nothing, with no exception or fallback.
		if(owner != null)
		{
			// The stored text may carry added spaces, which is why GetCurrentTip strips them
			// before returning it.
			owner.ToolTip.SetToolTip(control, GetShownTip(text));
		}
	}
	/// <summary>
	/// Reads back a control's tooltip in its plain form, returning null when there is no owning
	/// BaseForm or the tooltip is empty.
	/// </summary>
	public static string GetCurrentTip(Control control)
	{
		// Uses the same owner lookup as SetToolTip, so a tip can only be read from the form that
		// set it.
		BaseForm owner = CommonColors.GetBaseForm(control);
		if(owner == null)
		{
			return null;
		}
		// Reads the raw text as stored, which may include padding added by GetShownTip.
		string text = owner.ToolTip.GetToolTip(control);
		// This check comes before the text[0] access below; an empty string would otherwise fail
		// there.
		if(Common.IsEmpty(text))
		{
			return null;
		}
		// The same condition as in GetShownTip, so the padding is only stripped in the mode where
		// it was added.
		if(Program.PrevWindows || !Application.RenderWithVisualStyles)
		{
			// Multi-line tips were never padded, so only single-line text that starts with a space
			// is treated as padded.
			if(text[0] == ' ' && text.IndexOf('\n') == -1)
			{
				// Drops the one leading space and every trailing space, so " Save current game
				// (Ctrl + S) " becomes "Save current game (Ctrl + S)". Trailing spaces that were
				// part of the original text are lost as well.
				text = text.Substring(1).TrimEnd(' ');
			}
		}
		// In the other mode, or for multi-line text, the stored text comes back unchanged.
		return text;
	}
	/// <summary>
	/// Turns a caption into the text actually stored in the ToolTip: empty input becomes null and
	/// otherwise the caption may be padded.
	/// </summary>
	private static string GetShownTip(string helpText)
	{
		// A null result is what lets ClearToolTip remove a tooltip instead of showing an empty
		// one.
		if(Common.IsEmpty(helpText))
		{
			return null;
		}
		// Padding applies only when Program.PrevWindows is set or
		// Application.RenderWithVisualStyles is false; with visual styles on, text passes through
		// as given.
		if(Program.PrevWindows || !Application.RenderWithVisualStyles)
		{
			// Multi-line tips skip padding entirely, matching the newline check in GetCurrentTip.
			if(helpText.IndexOf('\n') == -1)
			{
				// Each side is padded separately and only if it lacks a space, so "Timer" becomes
				// " Timer " and an already padded " Timer " stays the same; running it twice does
				// not add more spaces.
				if(!helpText.EndsWith(" "))
				{
					helpText += " ";
				}
				// The leading space is what GetCurrentTip looks for to recognise padded text, so
				// this step must stay in sync with that check.
				if(!helpText.StartsWith(" "))
				{
					helpText = " " + helpText;
				}
			}
		}
		// Returns the possibly padded text, which SetToolTip stores as is.
		return helpText;
	}
}
