/*
 * Holds program-wide options as public static fields with built-in defaults, and lets the
 * application configuration override any of them through a key equal to the field name. The static
 * constructor reads every public static field of AppSettings once, parses the matching config
 * string by the field's type, and keeps the default when the key is absent or the text fails to
 * parse. Later calls can re-apply values the same way. Paths builds the program, shared and
 * per-user folders and list file names from these options, and its static constructor reads
 * AppSettings, so AppSettings is initialised first. SetUsersFilesPath must run before the user
 * list paths are read. CommonColors takes its colors from the form that owns a control.
 */
using System;
using System.IO;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using System.Configuration;
using System.Runtime.InteropServices;
using System.Collections;
using System.Collections.Specialized;

internal static class AppSettings
{

    /// <summary>
    /// Config key/value collection, kept after the constructor so that IsExist, SetValue(string,
    /// string) and GetValue can look keys up later.
    /// </summary>
    private static NameValueCollection appSettings;
    
    [DllImport("Kernel32.dll", EntryPoint = "GetDriveType")]
    private static extern int GetDriveType(string rootPath);
    
    /// <summary>
    /// Each field name below is also the config key that can override its default; e.g. a key
    /// "GamesCellSize" with value "40" sets GamesCellSize to 40 through int.Parse.
    /// </summary>
    public static Size FullImageSizeAll = new Size (300, 200);
    public static Size FullImageSizeBas = new Size (300, 200);
    public static Size FullImageSizePls = new Size (300, 200);
    public static Size FullImageSizeExt = new Size (300, 200);

    public static StartLayout StartLayout = StartLayout.Last;
    public static DataIn SaveInFolder = DataIn.Program;
    
    public static string UseSymbols   = "123456789";
    public static string TimerShown   = " - ";
    public static string TimerOnEnd   = " / ";
    public static string TimerIsOff   = " \" ";
    
    public static int MinPassLength;
    public static int MinNameLength   = 2;
    public static int StartCellSize   = 35;
    public static int GamesCellSize   = 38;
    public static int GameCellsPlus   = 21;
    public static int MaxPrintCSize   = 99;
    public static int MinPrintCSize   = 18;
    public static int PrintCellSize   = 38;
    public static int WaitForStart    = 20;
    public static int ShowInfoSpan    = 12;
    public static int ShowHelpSpan    = 5;
    public static int ShowStatSpan;
    public static int GenMinDynam     = 33;
    public static int GenMinMixed     = 33;
    public static int GenMaxDynam     = 333;
    public static int GenMaxMixed     = 1111;
    
    public static float CellsFontPart = 0.66f;
    public static float KeepDigitPart = 0.6f;
    public static float PrintEdgeWidth = 2.1f;
    public static float PrintGroupLine = 1.7f;
    public static float PrintLineWidth = 1.3f;
    public static float ImageEdgeWidth = 2.1f;
    public static float ImageGroupLine = 1.7f;
    public static float ImageLineWidth = 1.3f;
    
    public static bool LargeFonts    = false;
    public static bool InRemovable   = false;
    public static bool RunMultiple   = false;
    public static bool SetGameState  = false;
    public static bool ShowNewItems  = false;
    public static bool AutoDetect    = true;
    public static bool ApplyValues   = true;
    public static bool CommonItems   = true;
    public static bool ItemsInCaption = true;
    public static bool RightDigits   = true;
    public static bool BPlusDigits   = true;
    public static bool MiniButtons   = true;
    public static bool PatternPlus   = true;
    public static bool ShowPlayedCount = true;
    public static bool ShowImageSaved = true;
    public static bool PrintedGames  = true;
    public static bool PrintedCount  = true;
    public static bool PrintPreview  = true;
    public static bool CheckBoxes    = true;
    public static bool RadioButtons  = true;
    public static bool CanDeleteGroup = true;
    public static bool CanDeleteCount = true;
    public static bool CanDeleteCells = true;
    public static bool CanDeleteGames = false;
    public static bool CanDeletePlayer = false;
    public static bool CanDeletePlayed = false;
    public static bool SaveNotSolved = false;
    public static bool AutoSaveClear = false;
    public static bool AutoAddSolved = true;
    public static bool LocalFormats  = false;
    public static bool PairsCount    = false;
    public static bool SolvedGame    = false;
    public static bool KeepLockClear = false;
    
    /// <summary>
    /// ImageName takes two format arguments, and {1:D2} writes the second with at least two digits
    /// (7 becomes "07"); ImageDate is a date-time pattern.
    /// </summary>
    public static string ImageName   = "SI_{0}_{1:D2}";
    public static string ImageDate   = "yyyy-MM-dd";
    public static string AddCodeAs   = "_{0}";
    public static string ItemsPath   = "Inner Items";
    public static string CommonPath  = "";

    public static bool SelfDrawnMenu = true;
    public static bool FormBasedColor = true;
    public static bool GradientSelect = false;
    public static bool SystemMenuFont = false;
    public static int MenuItemHeight;
    public static int MaxGroupLight = 120;
    public static int MenuLightFrom = 120;
    public static int MenuLightPlus;
    public static int MenuDarkPlus = 30;
    public static int MenuLightGrad = 90;
    public static int MenuBlackGrad = -60;
    public static Color MenuBaseColor = SystemColors.Control;
    /// <summary>
    /// Built at type initialisation through Fonts.GetFont; a config key named MenuItemsFont
    /// replaces it through ConvertService.ParseFont.
    /// </summary>
    public static Font MenuItemsFont = Fonts.GetFont("Arial", 9f);

    public static Color FocusColor = Color.Blue;
    public static Color FrameColor = Color.Black;
    public static Color CaptionColor = Color.Black;
    public static Color InCaptionColor = Color.FromArgb(66, 66, 66);
    public static Color CellsColor = Color.White;
    public static Color GroupColor = Color.Black;
    public static Color LinesColor = Color.Silver;

    public static bool OnlyCommon = false;
    public static bool InCaptionName = true;
    public static bool InCaptionImage = true;

    public static bool NewFrameColors = true;
    public static bool NewDigitColors = true;
    public static bool NewBacksColors = true;
    public static bool NewLinesColors = true;
    
    public static Color CAllCellColor = Color.IndianRed;
    public static Color GameCellColor1 = Color.SteelBlue;
    public static Color GameCellColor2 = Color.DarkCyan;
    
    public static Color CAllDigitColor = Color.DarkSlateGray;
    public static Color COneDigitColor = Color.DarkSlateGray;
    public static Color GameDigitColor = Color.Black;
    public static Color OutsDigitColor = Color.DarkCyan;
    
    public static Color CAllCurrColor = Color.Crimson;
    public static Color GameCurrColor = Color.Blue;
    public static Color GameBothColor = Color.Red;
    public static Color GameNextColor = Color.Crimson;
    public static Color GameSameColor = Color.OrangeRed;
    public static Color OutsSameColor = Color.Coral;
    public static Color GameUsersColor = Color.MediumBlue;
    
    public static Color CAllCountColor = Color.SlateGray;
    public static Color COneCountColor = Color.SlateGray;
    public static Color CAllRemndColor = Color.LightSlateGray;
    public static Color COneRemndColor = Color.LightSlateGray;
    public static Color GameKeepColor1 = Color.DarkGreen;
    public static Color GameKeepColor2 = Color.SaddleBrown;

    public static Color GameLinesColor = Color.Silver;
    public static Color CAllLinesColor = Color.Silver;
    public static Color COneLinesColor = Color.Silver;
    public static Color HorzLinesColor = Color.Silver;
    public static Color VertLinesColor = Color.Silver;
    public static Color BlocLinesColor = Color.Silver;
    
    public static Color GameGroupColor = Color.Black;
    public static Color CAllGroupColor = Color.Black;
    public static Color COneGroupColor = Color.Black;
    public static Color HorzGroupColor = Color.Black;
    public static Color VertGroupColor = Color.Black;
    public static Color BlocGroupColor = Color.Black;
    
    public static Color GameCellsColor = Color.White;
    public static Color CAllCellsColor = Color.White;
    public static Color COneCellsColor = Color.White;
    public static Color HorzCellsColor = Color.White;
    public static Color VertCellsColor = Color.White;
    public static Color BlocCellsColor = Color.White;
    public static Color CellCellsColor = Color.Linen;
    
    public static Color CAllGradColor = Color.PowderBlue;
    public static Color COneGradColor = Color.PowderBlue;
    public static Color GameGradColor = Color.Gainsboro;
    public static Color SameGradColor = Color.Gainsboro;
    public static Color CellGradColor = Color.Bisque;
    public static Color BlocGradColor = Color.PaleTurquoise;
    public static Color HorzGradColor = Color.PaleTurquoise;
    public static Color VertGradColor = Color.PaleTurquoise;
    
    public static Color PrCICellsColor = Color.White;
    public static Color PrCIGrad1Color = Color.White;
    public static Color PrCIGrad2Color = Color.Gainsboro;
    public static Color PrCIFrameColor = Color.Black;
    public static Color PrCIGroupColor = Color.Black;
    public static Color PrCILinesColor = Color.DimGray;
    public static Color PrCIUsersColor = Color.Blue;
    public static Color PrCIDigitColor = Color.Black;
    public static Color PrCIKept1Color = Color.Black;
    public static Color PrCIKept2Color = Color.Black;
    
    public static Color PrBWCellsColor = Color.White;
    public static Color PrBWGrad1Color = Color.White;
    public static Color PrBWGrad2Color = Color.Gainsboro;
    public static Color PrBWFrameColor = Color.Black;
    public static Color PrBWGroupColor = Color.Black;
    public static Color PrBWLinesColor = Color.DimGray;
    public static Color PrBWUsersColor = Color.Gray;
    public static Color PrBWDigitColor = Color.Black;
    public static Color PrBWKept1Color = Color.Black;
    public static Color PrBWKept2Color = Color.Black;

    public static Color ImCICellsColor = Color.White;
    public static Color ImCIGrad1Color = Color.White;
    public static Color ImCIGrad2Color = Color.Gainsboro;
    public static Color ImCIFrameColor = Color.Black;
    public static Color ImCIGroupColor = Color.Black;
    public static Color ImCILinesColor = Color.DarkGray;
    public static Color ImCIUsersColor = Color.Blue;
    public static Color ImCIDigitColor = Color.Black;
    public static Color ImCIKept1Color = Color.Black;
    public static Color ImCIKept2Color = Color.Black;
    
    public static Color ImBWCellsColor = Color.White;
    public static Color ImBWGrad1Color = Color.White;
    public static Color ImBWGrad2Color = Color.Gainsboro;
    public static Color ImBWFrameColor = Color.Black;
    public static Color ImBWGroupColor = Color.Black;
    public static Color ImBWLinesColor = Color.DarkGray;
    public static Color ImBWUsersColor = Color.Gray;
    public static Color ImBWDigitColor = Color.Black;
    public static Color ImBWKept1Color = Color.Black;
    public static Color ImBWKept2Color = Color.Black;

    public static Color TimerTextColor = Color.Black;
    public static Color TimerBackColor = Color.White;

    // Read app settings

    static AppSettings()
    {
        // Runs once, before the first use of any AppSettings member, so every field initialiser
        // above is already in place when the config is applied.
        appSettings = ConfigurationManager.AppSettings;

        // DeclaredOnly, Static and Public select every public static field of this class and skip
        // the private appSettings. A field with no matching key gets null, and SetValue then
        // leaves its default.
        foreach (FieldInfo f in typeof(AppSettings).GetFields(BindingFlags.DeclaredOnly | BindingFlags.Static | BindingFlags.Public))
        {
            SetValue (f, appSettings[f.Name]);
        }
        // Normalises values after loading, so a malformed UseSymbols is replaced before anything
        // reads it.
        TestForValues();
    }

    public static void TestForValues()
    {
        // Removes spaces, commas, dots and hyphens, so "1, 2, 3, 4, 5, 6, 7, 8, 9" becomes
        // "123456789". Any result that is not exactly nine characters, e.g. "ABC" or "1234567890",
        // falls back to the default digits. Only the length is tested.
        UseSymbols = UseSymbols.Replace(" ", "").Replace(",", "").Replace(".", "").Replace("-", "");
        if (UseSymbols.Length != 9) UseSymbols = "123456789";
    }

    public static FieldInfo GetFieldInfo(string name)
    {
        return Common.GetFieldInfo(typeof(AppSettings), name);
    }
    
    /// <summary>
    /// Compares the short CLR type name, so FieldTypeIs("GamesCellSize", "Int32") is true while
    /// "int" would give false. A null FieldInfo gives false.
    /// </summary>
    public static bool FieldTypeIs(string fieldName, string typeName) 
    {
        FieldInfo fieldInfo = GetFieldInfo(fieldName);
        return fieldInfo  !=  null  &&  fieldInfo.FieldType.Name == typeName;
    }
    
    /// <summary>
    /// Applies the given value only when the config itself has a key of that name. The value
    /// applied is the argument, not the config text, and a null FieldInfo is ignored by the other
    /// overload.
    /// </summary>
    public static void SetValue(string name, string value)
    {
        if (IsExist(name))
            SetValue(GetFieldInfo(name), value);
    }
    
    public static void SetValue(FieldInfo fieldInfo, string item)
    {
        // A missing config key arrives here as null, which is how fields without config entries
        // keep their defaults.
        if (fieldInfo == null ||  item == null) return;
        try
        {
            object obj = null;
            Type fieldType = fieldInfo.FieldType;

            // Enums are parsed by member name, ignoring case, e.g. "program" for DataIn.Program.
            // Enum.Parse also accepts numeric text.
            if (fieldType.IsEnum) 
            {
                obj = Enum.Parse(fieldType, item, true);
            }
            else
            switch (fieldType.Name)
            {
            // Dispatch is on the short type name. A field type not listed here leaves obj null,
            // and the field stays unchanged.
            case "String":  obj = item; break;
            // int.Parse uses the current culture. Non-numeric or out-of-range text throws and is
            // swallowed by the catch below, so e.g. "3x" keeps the old value.
            case "Int32":   obj = int.Parse (item); break;
            case "Size":    obj = ConvertService.ParseSize    (item); break;
            case "Font":    obj = ConvertService.ParseFont    (item); break;
            case "Color":   obj = ConvertService.ParseColor   (item); break;
            case "Single":  obj = ConvertService.ParseSingle  (item); break;
            case "Boolean": obj = ConvertService.ParseBoolean (item); break;
            }
            // The field is static, so the target object is null.
            if (obj != null)
                fieldInfo.SetValue(null, obj);
        }
        catch
        {
        }
    }
    
    /// <summary>
    /// When the config has the key nameGet, passes the value Common.GetField returns for that
    /// AppSettings field to Common.SetProperty for property nameSet of obj. Without the key, obj is
    /// left untouched, so only configured settings override it.
    /// </summary>
    public static void SetProperty(string nameGet, string nameSet, object obj)
    {
        if (IsExist(nameGet))
        {
            Common.SetProperty(obj, nameSet, Common.GetField (typeof(AppSettings), nameGet));
        }
    }

    public static bool IsExist(string name)
    {
        // Checks the config key, not the field. ConfigurationManager.AppSettings returns null for
        // a missing key, while a key with an empty value counts as existing.
        return appSettings[name] != null;
    }
    
    public static void GetValue (string name, ref Font item)
    {
        try
        {
            // The caller's font stays unchanged when the key is missing or ParseFont throws.
            if (IsExist(name))
                item = ConvertService.ParseFont(appSettings[name]);
        }
        catch
        {
        }
    }

} // AppSettings

/// <summary>
/// Shared control style defaults; as public static fields they can be reassigned at run time.
/// </summary>
static class CommonStyles
{
    public static FlatStyle CheckStyle  = FlatStyle.Flat;
    public static FlatStyle ButtonStyle = FlatStyle.Popup;
    public static BorderStyle PanelBorder = BorderStyle.Fixed3D;
}

/// <summary>
/// Each getter reads one color from the BaseForm that hosts the control, so controls follow their
/// own form's palette.
/// </summary>
static class CommonColors
{
    public static Color GetForBack(Control control) { return GetBaseForm(control).ControlBack; }
    public static Color GetForFore(Control control) { return GetBaseForm(control).ControlFore; }
    public static Color GetForLine(Control control) { return GetBaseForm(control).ControlLine; }
    public static Color GetForDark(Control control) { return GetBaseForm(control).ControlDark; }
    public static Color GetForLiDa(Control control) { return GetBaseForm(control).ControlLiDa; }
    public static Color GetForGray(Control control) { return GetBaseForm(control).ControlGray; }
    public static Color GetForLiLi(Control control) { return GetBaseForm(control).ControlLiLi; }
    public static Color GetForXXLi(Control control) { return GetBaseForm(control).ControlXXLi; }
    public static Color GetForHotT(Control control) { return GetBaseForm(control).HotTextColor; }
    public static Color GetForHotL(Control control) { return GetBaseForm(control).HotLineColor; }
    public static Color GetForWhite(Control control){ return GetBaseForm(control).ControlWhite; }
    public static Color GetForBlack(Control control){ return GetBaseForm(control).ControlBlack; }
    
    /// <summary>
    /// With SetFocusFrame off in the user config, every control gets the fixed
    /// AppSettings.FocusColor; with it on, it gets the hosting form's hot line color.
    /// </summary>
    public static Color GetFocusColor (Control control) 
    {
        if (!Config.GetConfig().SetFocusFrame) 
            return AppSettings.FocusColor;
            
        return GetForHotL(control);
    }

    /// <summary>
    /// FindForm gives null for a control not placed on a form, and the cast gives null for a form
    /// that is not a BaseForm; both cases fall back to the main form. If that is not a BaseForm
    /// either, null is returned, and the GetFor methods above would throw on it.
    /// </summary>
    public static BaseForm GetBaseForm(Control control)
    {
        BaseForm form = control.FindForm() as BaseForm;
        if (form == null) form = Program.MainForm as BaseForm;
        return form;
    }
    
} // CommonColors

/// <summary>
/// Computes folder and file paths once in the static constructor. The per-user list paths stay null
/// until SetUsersFilesPath runs.
/// </summary>
static class Paths
{
    /// <summary>
    /// Set by the constructor to true when the preferences file does not exist yet.
    /// </summary>
    public static bool FirstTime = false;
    public static string PreferencesPath;
    public static string ApplicationPath;
    public static string UserAppDataPath;
    public static string PrivateDataPath;
    /// <summary>
    /// Folder for the played, player, user and plus lists. It is chosen in the constructor when the
    /// shared folder is usable, otherwise in SetUsersFilesPath.
    /// </summary>
    public static string UsersFilesPath;
    public static string InnerFilesPath;
    public static string UsrGamesList, UsrDigitList, UsrCellsList, UsrGroupList, UsrCountList;
    public static string PlsGamesList, PlsDigitList, PlsCellsList, PlsGroupList, PlsCountList;
    public static string SysGamesList, SysDigitList, SysCellsList, SysGroupList, SysCountList;
    public static string PlayedList, PlayerList; 
    
    static Paths()
    {
        // The built-in Sys lists live in the Inner Files subfolder of the executable's folder.
        string appPath = ApplicationPath = Application.StartupPath;
        InnerFilesPath = Path.Combine(appPath, "Inner Files");
        // Drops the last folder level of Application.UserAppDataPath and keeps its parent.
        UserAppDataPath  = Path.GetDirectoryName (Application.UserAppDataPath);
        // Personal is the user's documents folder; GetFolderFor puts user backs, images and sounds
        // under this subfolder.
        PrivateDataPath  = Path.Combine (Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Sudoku Game");
        
        // Items in one folder
        if (AppSettings.CommonItems)
        {
            try
            {
                // CommonPath from the config takes priority. When it is empty, the default is the
                // parent of the common application data path plus Inner Files.
                string temp = AppSettings.CommonPath;
                string common = Path.Combine (Path.GetDirectoryName(Application.CommonAppDataPath), "Inner Files");
                
                if (Common.IsEmpty(temp))
                    temp = common;
                    
                // Creating the folder may throw UnauthorizedAccessException or IOException; the
                // catches below handle both by turning CommonItems off.
                TestForFolder (temp);
                
                // IsGranted checks code access permission to write, not the folder's file-system
                // rights. When it is denied, CommonItems is switched off and UsersFilesPath is set
                // to the default shared folder. SetUsersFilesPath later replaces that with the
                // per-user folder, because the flag is false.
                if (!System.Security.SecurityManager.IsGranted(
                    new System.Security.Permissions.FileIOPermission(
                    System.Security.Permissions.FileIOPermissionAccess.Write, temp)))
                {
                    AppSettings.CommonItems = false;
                    TestForFolder (UsersFilesPath = common);
                }
                else
                    UsersFilesPath = temp;
            }
            // The shared folder cannot be made or written: the items stay in the user's own folder (SetUsersFilesPath)
            catch (UnauthorizedAccessException)
            {
                AppSettings.CommonItems = false;
            }
            catch (IOException)
            {
                AppSettings.CommonItems = false;
            }
        }
        
        // Makes sure the per-user folder exists before the preferences file and per-user lists are
        // placed there.
        TestForFolder (UserAppDataPath);
        
        SysGamesList = GetInnerFile("Games.sud");      
        SysDigitList = GetInnerFile("Digits.sud");      
        SysCellsList = GetInnerFile("PCells.sud");      
        SysGroupList = GetInnerFile("PGroups.sud");      
        SysCountList = GetInnerFile("PCounts.sud"); 
 
        // The file name carries Program.FontsSuffix, e.g. a suffix "X" gives "SudokuX.cfg", so
        // each suffix keeps a separate preferences file.
        PreferencesPath = Path.Combine(UserAppDataPath, "Sudoku") + Program.FontsSuffix + ".cfg";
        
        // Checked only here; creating the file later does not change FirstTime.
        FirstTime = !File.Exists (PreferencesPath);
    }
    
    /// <summary>
    /// Passing false, or having CommonItems already off, switches to UserAppDataPath\Inner Files
    /// and clears the flag. Otherwise the shared folder chosen by the constructor is kept. In both
    /// cases the folder is created and all twelve user-side list paths are rebuilt from it.
    /// </summary>
    public static void SetUsersFilesPath (bool common)
    {
        if (!AppSettings.CommonItems  ||  !common)
        {
            AppSettings.CommonItems = false;
            UsersFilesPath = Path.Combine (UserAppDataPath, "Inner Files");
        }
        
        TestForFolder (UsersFilesPath);

        PlayedList = GetUsersFile("Played.sud");      
        PlayerList = GetUsersFile("Players.sud"); 
    
        UsrGamesList = GetUsersFile("UserGames.sud");      
        UsrDigitList = GetUsersFile("UserDigits.sud");      
        UsrCellsList = GetUsersFile("UserPCells.sud");      
        UsrGroupList = GetUsersFile("UserPGroups.sud");      
        UsrCountList = GetUsersFile("UserPCounts.sud"); 
        
        PlsGamesList = GetUsersFile("PlusGames.sud");      
        PlsDigitList = GetUsersFile("PlusDigits.sud");      
        PlsCellsList = GetUsersFile("PlusPCells.sud");      
        PlsGroupList = GetUsersFile("PlusPGroups.sud");      
        PlsCountList = GetUsersFile("PlusPCounts.sud");      
    }

    private static string GetUsersFile (string fileName)
    {
        return Path.Combine (UsersFilesPath, fileName);
    }
    
    private static string GetInnerFile (string fileName)
    {
        return Path.Combine (InnerFilesPath, fileName);
    }
    
    /// <summary>
    /// A rooted folder comes back unchanged. For a relative one, each leading "..\" or ".." moves
    /// path up one level, and each ".\" or "." is dropped before joining; e.g. "C:\Sudoku\Bin" with
    /// "..\Images" gives "C:\Sudoku\Images". The two-dot forms are tested before the single dot, so
    /// that ".." climbs a level instead of being stripped as two dots.
    /// </summary>
    public static string Combine(string path, string folder)
    {
        if (!Path.IsPathRooted(folder))
        {
        for (;;)
        {
            if (folder.StartsWith("..\\")) 
            {
                folder = folder.Substring(3);
                path = Path.GetDirectoryName(path);
                continue;
            }
            
            if (folder.StartsWith("..")) 
            {
                folder = folder.Substring(2);
                path = Path.GetDirectoryName(path);
                continue;
            }
            
            if (folder.StartsWith(".\\")) 
            {
                folder = folder.Substring(2);
                continue;
            }
            
            if (folder.StartsWith(".")) 
            {
                folder = folder.Substring(1);
                continue;
            }
            
            break;
        }
            folder = Path.Combine(path, folder);
        }
        return folder;
    }
    
    public static string GetBrushFilesFolder (bool user)
    {
        return GetFolderFor ("Backs", user);
    }

    public static string GetImageFilesFolder (bool user)
    {
        return GetFolderFor ("Images", user);
    }

    public static string GetSoundFilesFolder (bool user)
    {
        return GetFolderFor ("Sounds", user);
    }

    /// <summary>
    /// User folders sit under PrivateDataPath and program folders under ApplicationPath. The folder
    /// is created when it is missing.
    /// </summary>
    public static string GetFolderFor (string subFolder, bool user)
    {  
        return TestForFolder (Combine (user? PrivateDataPath: ApplicationPath, subFolder)) ;
    }
    
    public static string[] GetFilePaths (string subFolder, string searchPattern, bool user)
    {  
        string folder = GetFolderFor (subFolder, user);
        
        // A single pattern goes straight to Directory.GetFiles. A list such as "*.wav;*.mp3" is
        // searched one pattern at a time and the results are appended in pattern order, so a file
        // matching two patterns appears twice.
        if (Common.IsEmpty(searchPattern) || searchPattern.IndexOf(';') < 0)
        {
            return Directory.GetFiles(folder, searchPattern);
        }
        
        ArrayList array = new ArrayList();

        foreach (string pattern in searchPattern.Split(';'))
        {
            array.AddRange(Directory.GetFiles(folder, pattern));
        }

        return (string[])array.ToArray(typeof(string));
    }

    /// <summary>
    /// Keeps the input order, so names[i] belongs to filePaths[i]; e.g. "C:\Backs\Wood.jpg" gives
    /// "Wood".
    /// </summary>
    public static string[] GetFileNames (string[] filePaths)
    {  
        int max = filePaths.Length;
        string[] names = new string [max];
        
        for(int i = 0; i < max; i++)
            names[i] = Path.GetFileNameWithoutExtension(filePaths[i]);
            
        return names;
    }

    /// <summary>
    /// Returns its argument so that calls can be nested, as in GetFolderFor. An empty folder is
    /// returned without any directory work.
    /// </summary>
    public static string TestForFolder(string folder)
    {
        if (!Common.IsEmpty(folder)  &&  !Directory.Exists (folder)) 
            Directory.CreateDirectory(folder);
            
        return folder;
    }

} // Paths
