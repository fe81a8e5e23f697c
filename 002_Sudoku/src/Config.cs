/*
 * Holds every user setting of the game as public instance fields on one shared object. The private
 * constructor creates that object once and GetConfig hands it out. Load and Save turn the fields
 * into a flat binary file by reflection: a version byte, then each field's value in the order
 * GetFields yields them, encoded according to the field's type. Several properties send a setting
 * either to a shared field or to a per-layout field, choosing first by CommonForAll and then by
 * GameLayout. The file carries no field names, so the reader and the writer stay in step only
 * while both see the same field list.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Globalization;

using Microsoft.Win32;

/// <summary>
/// Only the public instance fields declared here are stored. Adding or removing one changes the
/// layout of every saved file, and the file follows whatever order GetFields returns.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal class Config
{
	/// <summary>
	/// Written as the first byte of every saved file. Load stops and returns false when the stored
	/// byte differs, so a file laid out for another field list is not read into the wrong fields.
	/// </summary>
	private const byte CurrentVersion = 2;
	/// <summary>
	/// Built once when the class is initialized. Being static and private, it is skipped by
	/// GetFields and never saved.
	/// </summary>
	private static Config config = new Config();

	public string Language;
	/// <summary>
	/// Saved as the 16 bytes from ToByteArray and rebuilt from exactly 16 bytes on load.
	/// </summary>
	public Guid Player = Guid.Empty;

	public Point GameLocation;
	/// <summary>
	/// Saved as four ints in the order X, Y, Width, Height.
	/// </summary>
	public Rectangle PViewBounds;

	/// <summary>
	/// Only the culture identifier is stored. On load, a culture with no installed input language
	/// makes FromCulture yield null, and a null value is never assigned, so the current language
	/// stays.
	/// </summary>
	public InputLanguage CommonInputLanguage;
	public InputLanguage PlayerInputLanguage;

	/// <summary>
	/// Enum fields are stored as integers of their underlying type's width.
	/// </summary>
	public GameLevel ShowForLevel = GameLevel.Intermediate;
	public GameLayout GameLayout;
	public bool PreventBad = true;
	public bool LockProposed = false;
	public bool ShowProposed = true;
	public bool ShowCount = true;
	public bool ShowRemained = false;
	public bool ShowOutsides = true;
	public bool ShowCurrent = true;
	public bool GameCurrent = true;
	public bool OutsideCurrent = false;
	public bool ToExisting = true;
	public bool MoveToNext = true;
	public bool WrittenCount = false;
	public bool PlaceCurrent = true;
	public bool LockClear = false;
	public bool ShowSeconds = true;
	public bool CompareProposed = false;
	public bool LabelChecks = true;
	public bool StandardLetters = true;
	public bool GradientBacks = true;
	public bool BackwardGradient = true;
	public bool SwapFrameColors = false;
	public bool SystemSmoothing = false;
	public bool SetFocusFrame = true;
	public bool CaptureThem = true;
	public bool DigitGroups = true;
	public bool PlaySounds = false;
	public int SoundParts = 0xff;
	/// <summary>
	/// Each layout keeps its own cell size, and all three start from AppSettings.StartCellSize.
	/// </summary>
	public int CellBasic = AppSettings.StartCellSize;
	public int CellExtended = AppSettings.StartCellSize;
	public int CellBasicPlus = AppSettings.StartCellSize;
	public int PrintCellSize = AppSettings.PrintCellSize;
	public int MaxInBasic = 5;
	public int MaxInExtended = 5;
	public int MaxInBasicPlus = 6;
	public bool ShowToolTips = true;
	public bool ShowMiniButtons = true;
	public bool UseWrittenColor = true;
	public bool CommonItems = true;
	public bool ImageLikeIn = false;
	public bool PrintGameID = false;
	public bool AddGameID = true;
	public bool AddGameInfo = false;
	public bool ToWritten = false;
	public bool PrintDate = false;
	public bool PrintProposed = true;
	public bool PViewAlign = true;

	//image printing
	public bool PrintLikeIn = false;
	public bool PrintGrayed = false;
	public bool PrintColored = false;
	public int PrintClipDeltaW = 27;
	public int PrintClipDeltaH = 34;
	public string PrinterClipName;
	public int SaveIndex = 1;
	public bool UseCounter = true;
	public bool GrayedImage = false;
	public bool ColoredImage = false;
	/// <summary>
	/// DateTime fields are stored as ticks only, so their Kind is not kept across a save and a
	/// load.
	/// </summary>
	public DateTime SaveDate = DateTime.Today;
	public string ImagesFolder;
	public string ImageFileName;
	public string ImageExtension = "png";

	//gradient printing
	public bool PrintGradient = false;
	public bool PrintBackGrad = false;
	public bool ColoredCell = true;
	public bool GradientAll = true;
	public bool GradientOne = true;
	public bool GradientGame = true;
	public bool GradientLine = true;
	public bool GradientGroup = true;
	public bool GradientColumn = true;
	public bool BackGradientAll = false;
	public bool BackGradientOne = false;
	public bool BackGradientGame = false;
	public bool BackGradientLine = false;
	public bool BackGradientGroup = false;
	public bool BackGradientColumn = false;

	public string SudokuItemsDir;
	public string SudokuItemsPath;
	public int GetGameTabIndex;
	public int NewGameTabIndex;
	/// <summary>
	/// A byte field takes exactly one byte in the file.
	/// </summary>
	public byte ShowForCase = 1;
	public bool UseCounts = true;
	public bool UseDigits = false;
	public bool UseGroups = true;
	public bool UsePCells = true;
	public bool UsePrecise = false;
	public bool NewSeveral = false;
	public bool OnlySolved = true;
	public int NewQuantity = 2;
	public bool GameDoubleGroup = false;
	public bool GameDoubleFocus = false;
	public bool GameDoubleEdges = false;
	public bool CurrDoubleGroup = false;
	public bool CurrDoubleFocus = false;
	public bool CurrDoubleEdges = false;
	public bool OutsDoubleGroup = false;
	public bool OutsDoubleEdges = false;
	public bool GameSameGroups = false;
	public bool CurrSameGroups = false;
	public bool OutsSameGroups = false;
	public bool SystemButtons = false;
	public bool BoldButtons = false;
	public bool HideButtons = true;
	public bool SystemButtonsBas = false;
	public bool BoldButtonsBas = false;
	public bool HideButtonsBas = true;
	public bool SystemButtonsPls = false;
	public bool BoldButtonsPls = false;
	public bool HideButtonsPls = true;
	public bool SystemButtonsExt = false;
	public bool BoldButtonsExt = false;
	public bool HideButtonsExt = true;
	public bool MainTextured = true;
	public bool HaveSameBack = true;
	public bool ColorsSystem = false;
	public bool CommonForAll = true;
	public string TextureName;
	public string TexturePlus;
	public string TexturePath;
	public string TexturesDir;
	public string TextureNameBas;
	public string TexturePlusBas;
	public string TexturePathBas;
	public string TextureNamePls;
	public string TexturePlusPls;
	public string TexturePathPls;
	public string TextureNameExt;
	public string TexturePlusExt;
	public string TexturePathExt;
	/// <summary>
	/// Colors are stored as the ARGB value plus the KnownColor number, which is 0 for an unnamed
	/// color. On load, both numbers are passed to Common.GetColor.
	/// </summary>
	public Color GameGradColor = Color.Gainsboro;
	public Color AllGradColor = Color.PowderBlue;
	public Color OneGradColor = Color.PowderBlue;
	public Color CellGradColor = Color.Bisque;
	public Color LineGradColor = Color.PaleTurquoise;
	public Color GroupGradColor = Color.PaleTurquoise;
	public Color ColumnGradColor = Color.PaleTurquoise;
	public int MaxMixedCount = 0;
	public int MaxDynamCount = 0;
	public bool ShowWholeSet = false;
	public TimerMode TimerMode;
	public int OffToolTips = 0;
	public string GameID = "";
	public bool ImageGradient = true;
	public bool ImageBackGrad = false;
	public DateTime GamesDate;
	public int SysDigitCount = 0;
	public bool GenerateNewGame = true;
	public bool ShowTimerPlus = true;
	public bool Landscape = false;
	public string PaperName = "";
	public bool SelfDrawnMenu = true;
	public bool SystemMenuFont = false;
	public bool FormBasedColor = true;
	public int MenuItemHeight = 0;
	public int MenuLightFrom = 120;
	public int MenuLightPlus = 0;
	public int MenuDarkPlus = 30;
	public int MenuLightGrad = 90;
	public int MenuBlackGrad = -60;
	public Color MenuBaseColor = SystemColors.HotTrack;
	/// <summary>
	/// Stored as name, size and style. A null font is written as Arial 9, the same as this default.
	/// </summary>
	public Font MenuItemsFont = Fonts.GetFont("Arial", 9);
	public bool PrintedGames = true;
	public bool PrintedCount = true;
	public bool PairsCount = false;
	public int GenMinDynam = 33;
	public int GenMinMixed = 33;
	public int GenMaxDynam = 333;
	public int GenMaxMixed = 1111;
	public bool AutoPauseGame = true;
	public int MaxGroupLight = 120;
	public bool SolvedGame = false;
	public bool PrintPreview = true;
	public int MinPassLength = 0;
	public int MinNameLength = 2;
	public bool ActiveColor = true;
	public bool BlackSystem = true;
	public bool LightSystem = true;
	public bool ChangeBacks = true;
	public bool DesktopBack = false;
	public bool GradientSelect = false;
        /// <summary>
        /// GetLink in Program may overwrite these two values with downloaded ones, and since they
        /// are public fields any new value is saved with the rest.
        /// </summary>
        public string MailLink = "feedback@puzzles.example";
        public string SiteLink = "http://puzzles.example/WebSite/index.html";
        public bool RoundChecks = true;
	public bool BackLetters = true;

	public Size PViewSize = new Size(0, 0);

	/// <summary>
	/// Gives every string field an empty value so readers find "" rather than null. Both input
	/// languages start as the one active when the object is built.
	/// </summary>
	private Config()
	{
		Language = PaperName = PrinterClipName = ImageFileName = ImagesFolder = TextureName = TexturePlus = TexturePath = TexturesDir =
			TextureNameBas = TexturePlusBas = TexturePathBas = TextureNamePls = TexturePlusPls = TexturePathPls = TextureNameExt =
			TexturePlusExt = TexturePathExt = SudokuItemsDir = SudokuItemsPath = GameID = "";
		CommonInputLanguage = PlayerInputLanguage = InputLanguage.CurrentInputLanguage;
	}

	/// <summary>
	/// Returns the same instance on every call. Load changes that instance in place, so references
	/// taken earlier see the loaded values.
	/// </summary>
	public static Config GetConfig()
	{
		return config;
	}

	/// <summary>
	/// Example: DesktopBack on, MainTextured off and ColorsSystem on gives false. Turning
	/// ColorsSystem off or MainTextured on makes it true.
	/// </summary>
	public bool SetWallpaper
    	{
		get
		{
			return DesktopBack && (MainTextured || !ColorsSystem);
		}
	}

	/// <summary>
	/// When GameLayout holds Basic, Extended or BasicPlus, exactly one of these three properties is
	/// true; any other value makes all three false.
	/// </summary>
	public bool IsBasicLayout
    	{
		get
		{
			return (GameLayout == GameLayout.Basic);
		}
	}
	public bool IsExtendedLayout
    	{
		get
		{
			return (GameLayout == GameLayout.Extended);
		}
	}
	public bool IsBasicPlusLayout
    	{
		get
		{
			return (GameLayout == GameLayout.BasicPlus);
		}
	}

	/// <summary>
	/// With CommonForAll on, the getter and setter use the shared field. Otherwise they use the
	/// current layout's field, and any layout other than Basic or BasicPlus falls through to the
	/// Ext field.
	/// </summary>
	public bool BoldGameButtons
	{
		get
		{
			if (!CommonForAll)
			{
				if (IsBasicLayout)
					return BoldButtonsBas;
				else if (IsBasicPlusLayout)
					return BoldButtonsPls;
				return BoldButtonsExt;
			}
			return BoldButtons;
		}
		set
		{
			if (CommonForAll)
				BoldButtons = value;
			else if (IsBasicLayout)
				BoldButtonsBas = value;
			else if (IsBasicPlusLayout)
				BoldButtonsPls = value;
			else
				BoldButtonsExt = value;
		}
	}

	/// <summary>
	/// Routes values exactly like BoldGameButtons, over the SystemButtons fields.
	/// </summary>
	public bool SystemGameButtons
	{
		get
		{
			if (!CommonForAll)
			{
				if (IsBasicLayout)
					return SystemButtonsBas;
				else if (IsBasicPlusLayout)
					return SystemButtonsPls;
				return SystemButtonsExt;
			}
			return SystemButtons;
		}
		set
		{
			if (CommonForAll)
				SystemButtons = value;
			else if (IsBasicLayout)
				SystemButtonsBas = value;
			else if (IsBasicPlusLayout)
				SystemButtonsPls = value;
			else
				SystemButtonsExt = value;
		}
	}

	/// <summary>
	/// Routes values exactly like BoldGameButtons, over the HideButtons fields.
	/// </summary>
	public bool HideDisabledButtons
	{
		get
		{
			if (!CommonForAll)
			{
				if (IsBasicLayout)
					return HideButtonsBas;
				else if (IsBasicPlusLayout)
					return HideButtonsPls;
				return HideButtonsExt;
			}
			return HideButtons;
		}
		set
		{
			if (CommonForAll)
				HideButtons = value;
			else if (IsBasicLayout)
				HideButtonsBas = value;
			else if (IsBasicPlusLayout)
				HideButtonsPls = value;
			else
				HideButtonsExt = value;
		}
	}

	/// <summary>
	/// Uses ordinal string equality against whatever GetCurrentTexture picks, so the same arguments
	/// can match or not depending on CommonForAll and GameLayout.
	/// </summary>
	public bool SameCurrentTexture(string textureName, string texturePlus, string texturePath)
	{
		string txName, txPlus, txPath;
		GetCurrentTexture(out txName, out txPlus, out txPath);
		return (textureName == txName && texturePlus == txPlus && texturePath == txPath);
	}
	/// <summary>
	/// With CommonForAll off, a layout outside the three cases stores nothing. The shared texture
	/// fields are written only when CommonForAll is on.
	/// </summary>
	public void SetCurrentTexture(string textureName, string texturePlus, string texturePath)
	{
		if (!CommonForAll)
		{
			switch (GameLayout)
			{
				case GameLayout.Basic:
					TextureNameBas = textureName;
					TexturePlusBas = texturePlus;
					TexturePathBas = texturePath;
					return;
				case GameLayout.Extended:
					TextureNameExt = textureName;
					TexturePlusExt = texturePlus;
					TexturePathExt = texturePath;
					return;
				case GameLayout.BasicPlus:
					TextureNamePls = textureName;
					TexturePlusPls = texturePlus;
					TexturePathPls = texturePath;
					return;
				default:
					return;
			}
		}
		TextureName = textureName;
		TexturePlus = texturePlus;
		TexturePath = texturePath;
	}
	/// <summary>
	/// Starts from the shared texture and replaces it with the layout's own fields when
	/// CommonForAll is off. A layout outside the three cases therefore gets the shared texture,
	/// even though SetCurrentTexture stores nothing for it.
	/// </summary>
	public void GetCurrentTexture(out string textureName, out string texturePlus, out string texturePath)
	{
		textureName = TextureName;
		texturePlus = TexturePlus;
		texturePath = TexturePath;
		if (!CommonForAll)
		{
			switch (GameLayout)
			{
				case GameLayout.Basic:
					textureName = TextureNameBas;
					texturePlus = TexturePlusBas;
					texturePath = TexturePathBas;
					return;
				case GameLayout.Extended:
					textureName = TextureNameExt;
					texturePlus = TexturePlusExt;
					texturePath = TexturePathExt;
					return;
				case GameLayout.BasicPlus:
					textureName = TextureNamePls;
					texturePlus = TexturePlusPls;
					texturePath = TexturePathPls;
					return;
			}
		}
	}

	/// <summary>
	/// Unlike the button properties, a layout that is neither Basic nor Extended falls back to the
	/// BasicPlus size here.
	/// </summary>
	public Size FullImageSize
	{
		get
		{
			if (!CommonForAll)
			{
				if (IsBasicLayout)
					return AppSettings.FullImageSizeBas;
				else if (IsExtendedLayout)
					return AppSettings.FullImageSizeExt;
				return AppSettings.FullImageSizePls;
			}
			return AppSettings.FullImageSizeAll;
		}
	}

	/// <summary>
	/// Only public instance fields declared on Config itself are yielded, so the static instance,
	/// the constant and all properties are left out. Load and Save both walk this enumeration,
	/// which fixes the field order in the file.
	/// </summary>
	public IEnumerator GetFields()
	{
		return GetType().GetFields(BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.Instance).GetEnumerator();
	}

	/// <summary>
	/// Reads the version byte, then reads one value per field in the encoding Save used for its
	/// type and assigns it. Failures to open or read are swallowed: fields read before the failure
	/// keep their new values, the rest keep their current ones, and true is still returned. Only a
	/// version mismatch gives false.
	/// </summary>
	public bool Load(string fileName)
	{
		FileReader reader = null;
		// Load and Save pass the name through the same helper, so both use the same file.
		fileName = Common.TestSchemeExt(fileName);
		try
		{
			reader = new FileReader(fileName);
			if (reader.ReadByte() != CurrentVersion)
				return false;
			object objval;
			Type type;
			FieldInfo field;
			IEnumerator iter = GetFields();
			while (iter.MoveNext())
			{
				field = (FieldInfo)(iter.Current);
				type = field.FieldType;
				objval = null;
				// Enums are read in the width of their underlying type. An enum over any other
				// type reads nothing, which matches Save, since Save writes nothing for it either.
				if (type.IsEnum)
				{
					switch (type.GetEnumUnderlyingType().Name)
					{
						case "Int64":
							objval = Enum.ToObject(type, reader.ReadInt64());
							break;
						case "Int32":
							objval = Enum.ToObject(type, reader.ReadInt32());
							break;
						case "Int16":
							objval = Enum.ToObject(type, reader.ReadInt16());
							break;
						case "Byte":
							objval = Enum.ToObject(type, reader.ReadByte());
							break;
					}
				}
				else
				{
					// Load and Save handle the same set of type names, so a field whose type has
					// no case is neither written nor read and the stream stays aligned.
					switch (type.Name)
					{
						case "Boolean":
							objval = reader.ReadBoolean();
							break;
						case "String":
							objval = reader.ReadString();
							break;
						case "Double":
							objval = reader.ReadDouble();
							break;
						case "Single":
							objval = reader.ReadSingle();
							break;
						case "Int64":
							objval = reader.ReadInt64();
							break;
						case "Int32":
							objval = reader.ReadInt32();
							break;
						case "Int16":
							objval = reader.ReadInt16();
							break;
						case "Byte":
							objval = reader.ReadByte();
							break;
						case "DateTime":
							objval = new DateTime(reader.ReadInt64());
							break;
						case "TimeSpan":
							objval = TimeSpan.FromTicks(reader.ReadInt64());
							break;
						case "Size":
							// Arguments are evaluated left to right, so the first int read becomes
							// the width, matching the order Save writes.
							objval = new Size(reader.ReadInt32(), reader.ReadInt32());
							break;
						case "Point":
							objval = new Point(reader.ReadInt32(), reader.ReadInt32());
							break;
						case "Rectangle":
							objval = new Rectangle(reader.ReadInt32(), reader.ReadInt32(),
									reader.ReadInt32(), reader.ReadInt32());
							break;
						case "Color":
							objval = Common.GetColor(reader.ReadInt32(), reader.ReadInt32());
							break;
						case "Font":
							// Size is read as a float and style as an int, mirroring Save.
							objval = Fonts.GetFont(reader.ReadString(), reader.ReadSingle(), (FontStyle)reader.ReadInt32());
							break;
						case "Guid":
							objval = new Guid(reader.ReadBytes(16));
							break;
						case "CultureInfo":
							objval = new CultureInfo(reader.ReadInt32());
							break;
						case "InputLanguage":
							// FromCulture gives null when no input language matches the culture,
							// which leaves the field unchanged.
							objval = InputLanguage.FromCulture(new CultureInfo(reader.ReadInt32()));
							break;
					}
				}
				// Null means no case matched or no value was built, so the field keeps what it
				// held.
				if (objval != null)
					field.SetValue(this, objval);
			}
		}
		catch {}
		finally
		{
			if (reader != null)
				reader.Close();
		}
		return true;
	}

	public void Save(string fileName)
	{
		FileWriter writer = null;
		fileName = Common.TestSchemeExt(fileName);
		try
		{
			writer = new FileWriter(fileName);
			// The version byte goes first so Load can reject a file with another layout before
			// reading any field.
			writer.Write(CurrentVersion);
			object objval;
			Type type;
			FieldInfo field;
			string str;
			Size size;
			Point point;
			Rectangle rect;
			Color color;
			Font font;
			IEnumerator iter = GetFields();
			while (iter.MoveNext())
			{
				field = (FieldInfo)(iter.Current);
				objval = field.GetValue(this);
				type = field.FieldType;
				// An enum is written as its underlying integer. The casts below unbox the boxed
				// enum straight to that integer type, which the runtime allows.
				if (type.IsEnum)
					type = type.GetEnumUnderlyingType();
				switch (type.Name)
				{
					case "String":
						str = (string)objval;
						// Writing an empty string in place of null means Load gives back "" for
						// this field.
						if (str == null)
							str = "";
						writer.Write(str);
						break;
					case "Boolean":
						writer.Write((bool)objval);
						break;
					case "Double":
						writer.Write((double)objval);
						break;
					case "Single":
						writer.Write((float)objval);
						break;
					case "Int64":
						writer.Write((long)objval);
						break;
					case "Int32":
						writer.Write((int)objval);
						break;
					case "Int16":
						writer.Write((short)objval);
						break;
					case "Byte":
						writer.Write((byte)objval);
						break;
					case "DateTime":
						writer.Write(((DateTime)objval).Ticks);
						break;
					case "TimeSpan":
						writer.Write(((TimeSpan)objval).Ticks);
						break;
					case "Size":
						size = (Size)objval;
						writer.Write(size.Width);
						writer.Write(size.Height);
						break;
					case "Point":
						point = (Point)objval;
						writer.Write(point.X);
						writer.Write(point.Y);
						break;
					case "Rectangle":
						rect = (Rectangle)objval;
						writer.Write(rect.X);
						writer.Write(rect.Y);
						writer.Write(rect.Width);
						writer.Write(rect.Height);
						break;
					case "Color":
						color = (Color)objval;
						writer.Write(color.ToArgb());
						// The ARGB value alone would lose whether the color was a named one, so
						// the KnownColor number is written as well.
						writer.Write((int)(color.ToKnownColor()));
						break;
					case "Font":
						font = (Font)objval;
						if (font == null)
							font = Fonts.GetFont("Arial", 9);
						writer.Write(font.Name);
						writer.Write(font.Size);
						writer.Write((int)(font.Style));
						break;
					case "Guid":
						writer.Write(((Guid)objval).ToByteArray());
						break;
					case "CultureInfo":
						writer.Write(((CultureInfo)objval).LCID);
						break;
					case "InputLanguage":
						writer.Write(((InputLanguage)objval).Culture.LCID);
						break;
				}
			}
		}
		catch {}
		finally
		{
			// Reached whether or not writing failed. Failures are swallowed, so the caller is not
			// told, and the file may end after the last field written.
			if (writer != null)
				writer.Close();
		}
	}
}
