/*
 * Prints Sudoku grids and renders a grid to a bitmap, using one shared static GameDigits painter
 * and one lazily created PrintDocument. Print, PrintPreview and PrintJob all end in
 * PrintDocument_PrintPage, which draws either the current game or a tiled set from listSets and
 * counts games as printed only when not previewing. SaveImage either copies to the clipboard or
 * asks for a file name, then PrintToImage paints the game with the image widths and colours and
 * saves it in a format chosen by the extension, updating the file-name counter. doPreview and
 * forImage are shared flags that each entry point sets before painting and that GetAndPrintDigits,
 * SetupWidths and SetupColoring read, so painting depends on which path ran last. The gap between
 * the printer's measurement clip and the real page area is learned on the first printed page and
 * reused by GetMaxCountForPage.
 */
using System;
using System.IO;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using System.Collections;

//=======================================================================================
internal static class PrintDigits
  {
  #region Members -----------------------------------------------------------------------
  /// <summary>
  /// Size of one painted grid, set only through PrintCellSize. Page tiling divides the printable
  /// area by it.
  /// </summary>
  static  Size      gmSize;
  static  bool      showProposed;
  static  GameDigits gameDigits;
  static  int       cellSize;

  public  static  bool        PrintDate;

  public  static  bool        AddGameID;      // = false
  public  static  bool        PrintGameID;    // = false
  public  static  bool        SaveColored;    // = false
  public  static  bool        SaveGrayed;     // = false
  public  static  bool        LikeInGame;     // = false

  public  static  bool        PrintGrayed;    // = false
  public  static  bool        PrintColored;   // = false

  public  static  bool        CellGradient;   // = false
  public  static  bool        BackGradient;   // = false

  static  PrintDocument       printDocument;
  internal static  PageSettings pageSettings;
  internal  static PrinterSettings printerSettings;
  static  PrintDialog         printDialog;
  static  PageSetupDialog     pageSetupDialog;
  internal static PreviewDialog previewDialog;

  /// <summary>
  /// Counts calls to PrintJob. From the third call on, a message is shown instead of printing.
  /// </summary>
  static  int       printCount;
  static  bool      forImage;
  /// <summary>
  /// True while the preview dialog renders pages. It skips the trial check and the printed
  /// counters, and adds a gray frame around the printable area.
  /// </summary>
  static  bool      doPreview;
  internal static GameBase      game;
  public  static  int Imaged;
  public  static  int Printed;
  public  static  bool PrintCurrent = true;
  internal static ArrayList   listSets = new ArrayList();

  static  Rectangle printingBounds;
  /// <summary>
  /// setValues stays true until GetMaxCountForPage has measured a real page for the printer named
  /// in clipName. deltaW and deltaH are the default clip-to-page differences used until then.
  /// </summary>
  static  bool      setValues = true;
  internal static int deltaW = 27;
  internal static int deltaH = 34;

  internal static string clipName;
  #endregion
  #region Save Images -------------------------------------------------------------------
  /// <summary>
  /// SaveIndex restarts at 1 when SaveDate no longer matches today; see SaveImage.
  /// </summary>
  public static DateTime SaveDate = DateTime.Today;
  public static bool UseCounter = true;
  public static int  SaveIndex = 1;
  public static string ImagesFolder;
  public static string ImageFileName;
  public static string ImageExtension;
  
  static string gamePart;
  static string formatDate;
  static string formatName;
  #endregion
  //-----------------------------------------------------------------------------------
  public static int PrintCellSize
    {
    // Stores the cell size and takes the resulting grid size from the painter, so gmSize always
    // matches cellSize.
    set { gmSize = gameDigits.SetCellSize(cellSize = value); }
    }
  //-----------------------------------------------------------------------------------
  public static bool ShowProposed
    {
    set { gameDigits.SetShowProposed(showProposed = value, false); }
    }
  //-----------------------------------------------------------------------------------
  static PrintDigits()
    {
    cellSize = AppSettings.PrintCellSize;
    doPreview = true;

    GameDigits gd = gameDigits = new GameDigits(false);
    gd.SmoothFont = true;
    gd.DigitFont = Fonts.GetFont("PrintGameFont", "Arial", 16.0f);
    gd.ProposedFont = Fonts.GetFont("PrintKeepFont", "Arial", 8.0f);
    // The painter is configured once here; widths and colours are applied again before each paint
    // by SetupWidths and SetupColoring.
    gd.SetToShow();

    CreatePrintDocument();
    }
  //-----------------------------------------------------------------------------------
  static PrintDocument CreatePrintDocument()
    {
    // The document is created once and reused. Its page and printer settings objects are published
    // in pageSettings and printerSettings.
    PrintDocument PD = printDocument;
    if(PD==null)
      {
      printDocument = PD = new PrintDocument();
      PD.DocumentName = Local.GetInfoMessage("Printing");
      PD.PrintPage += new PrintPageEventHandler(PrintDocument_PrintPage);

      pageSettings = PD.DefaultPageSettings;
      printerSettings = PD.PrinterSettings;
      Config cfg = Config.GetConfig();
      if(!Common.IsEmpty(cfg.PaperName) && printerSettings.IsValid) // Mono: the page settings throw while the printer is not there
        {
        pageSettings.Landscape = cfg.Landscape;
        // The saved paper is matched by name; if no paper size on this printer has that name, the
        // default paper stays.
        foreach(PaperSize size in printerSettings.PaperSizes)
          if(size.PaperName==cfg.PaperName)
            {
            pageSettings.PaperSize = size;
            break;
            }
        }
      }
    return PD;
    }
  //-----------------------------------------------------------------------------------
  static void CreatePrintDialog()
    {
    if(printDialog==null)
      {
      printDialog = new PrintDialog();
      printDialog.Document = printDocument;
      }
    }
  //-----------------------------------------------------------------------------------
  static void CreatePageSetupDialog()
    {
    PageSetupDialog PSD = pageSetupDialog;
    if(PSD==null)
      {
      pageSetupDialog = PSD = new PageSetupDialog();
      PSD.Document = printDocument;
      PSD.AllowMargins = false;
      // Page setup margins are in hundredths of an inch, so the minimum is one inch on each side
      // and the user cannot edit margins.
      PSD.MinMargins = new Margins(100, 100, 100, 100);
      }
    }
  //-----------------------------------------------------------------------------------
  static void CreatePreviewDialog()
    {
    // The dialog is recreated whenever Common.IsValid rejects the current one, and it is localized
    // right after creation.
    if(!Common.IsValid(previewDialog)) 
      {
      previewDialog = new PreviewDialog();
      previewDialog.previewControl.Document = printDocument;
      ApplyLanguage();
      }
    }
  //-----------------------------------------------------------------------------------
  public static void SetPreviewBounds(Rectangle bounds, Size minSize)
    {
    // Empty bounds are ignored, so no preview dialog is created just to apply a default.
    if(!bounds.IsEmpty)
      {
      CreatePreviewDialog();
      previewDialog.Bounds = bounds;
      previewDialog.MinimumSize = minSize;
      }
    }
  //-----------------------------------------------------------------------------------
  public static void ApplyLanguage()
    {
    Local.SetupLocals(previewDialog);
    }
  //-----------------------------------------------------------------------------------
  public static void PageSetup(Form form)
    {
    CreatePageSetupDialog();
    pageSetupDialog.ShowDialog(form);
    }
  //-----------------------------------------------------------------------------------
  public static void PrintPreview(Form form)
    {
    doPreview = true;
    CreatePreviewDialog();
    PreviewDialog PV = previewDialog;

    // The controller is saved before the preview runs so that real printing afterwards uses the
    // document's own controller.
    PrintController controller = printDocument.PrintController;
    bool doIt = PV.ShowDialog(form) == DialogResult.OK;
    printDocument.PrintController = controller; // Mono: the preview leaves its own controller
    // The window geometry is remembered unless it is at its minimum size or Shift is held.
    // PViewAlign decides whether only the size or the full bounds are stored.
    if(PV.Size!=PV.MinimumSize && !Common.IsShift)
      {
      Config cfg = Config.GetConfig();
      if(cfg.PViewAlign)
          cfg.PViewSize = PV.Size;
      else 
          cfg.PViewBounds = PV.Bounds;
      }

    // Real printing starts only if the preview dialog closed with OK.
    if(doIt) PrintJob();
    }
  //-----------------------------------------------------------------------------------
  public static void Print(Form form)
    {
    CreatePrintDialog();
    if(printDialog.ShowDialog(form)==DialogResult.OK)
      PrintJob();
    }
  //-----------------------------------------------------------------------------------
  public static void PrintJob()
    {
    if(++printCount>2) { Common.ShowInfo(null, "Demo version"); return; }
    try
      {
      // Clearing doPreview makes PrintPage run the trial check and count each printed game.
      doPreview = false;
      printDocument.Print();
      }
    catch(Exception exc) { Common.ShowException(exc); }
    }
  //-----------------------------------------------------------------------------------
  public static bool CanPrint
    {
    get { return printerSettings.IsValid; }
    }
  //-----------------------------------------------------------------------------------
  static void GetAndPrintDigits(GameBase gameItem, Graphics grfx)
    {
    GameDigits gd = gameDigits;

    // Null arguments draw nothing, so the caller's transform and counters stay unchanged.
    if(gameItem==null || grfx==null) return;

    gameItem.GetDigits(gd.digits);
    // Digits are always loaded. Proposed marks, counters and the game ID apply only when StartBy
    // is nonzero.
    if(gameItem.StartBy!=0)
      {
      // Proposed marks come only from a PlayedGame with showProposed on; otherwise they are
      // cleared so marks from an earlier game do not carry over into this grid.
      if(showProposed && (gameItem is PlayedGame))
        ((PlayedGame)gameItem).GetProposed(gd.proposed);
      else
        gd.ClearAllProposed(false);

      GamePlayer gp = Game.GamePlayer;
      int lv = (byte)gameItem.Level;
      if(!doPreview)
        {
        // One painted game raises three counters: this class's total, the game's own count and the
        // player's count for the game's level.
        if(forImage) { Imaged += 1; gameItem.Imaged += 1; gp.AddImaged(lv); }
        else { Printed += 1; gameItem.Printed += 1; gp.AddPrinted(lv); }
        gp.IsChanged = gameItem.IsChanged = true;
        }

      if(PrintGameID)
        {
        Font font = Fonts.GetFont("PrintCodeFont", "Times New Roman", 9.0f);
        int height = font.Height + 4;

        StringFormat strf = new StringFormat();
        strf.Alignment = StringAlignment.Far;
        // The ID is right-aligned in a band just above the grid (negative y), as wide as 9 cells,
        // because the caller has already moved the origin to the grid's top-left corner.
        Rectangle bounds = new Rectangle( 0, -height, cellSize*9, height);
        grfx.DrawString(gameItem.ToString(), font, Brushes.Black, bounds, strf);
        strf.Dispose();
        }
      }
    gd.PaintContent(grfx);
    }
  //-----------------------------------------------------------------------------------
  static void SetupWidths()
    {
    GameDigits gd = gameDigits;
    if(forImage)
      {
      // Images and print use separate edge, group and cell line widths, chosen by the forImage
      // flag.
      gd.EdgeWidth = AppSettings.ImageEdgeWidth;
      gd.GroupLine = AppSettings.ImageGroupLine;
      gd.LineWidth = AppSettings.ImageLineWidth;
      }
    else
      {
      gd.EdgeWidth = AppSettings.PrintEdgeWidth;
      gd.GroupLine = AppSettings.PrintGroupLine;
      gd.LineWidth = AppSettings.PrintLineWidth;
      }
    }
  //-----------------------------------------------------------------------------------
  static void SetupColoring(bool forceColored, bool forceGrayed)
    {
    SetupColoring(gameDigits, forceColored, forceGrayed, LikeInGame, forImage);
    }
  public static void SetupColoring(GameDigits gameDigits,
                                      bool forceColored, bool forceGrayed, 
                                                bool likeInGame, bool forImage)
    {
    if(likeInGame) { SetupColoring(gameDigits); return; }

    // Read as forceColored || (!forceGrayed && CanPrint && pageSettings.Color). Forcing colour
    // wins over forcing gray, and with neither forced the printer's colour setting decides.
    bool useColor = forceColored || !forceGrayed && CanPrint && pageSettings.Color;

    // Four palettes are chosen from two questions: colour or gray, and image or print.
    if(useColor && forImage)
      {
      gameDigits.KeepColor1 = AppSettings.ImCIKept1Color;
      gameDigits.KeepColor2 = AppSettings.ImCIKept2Color;
      gameDigits.UsersColor = AppSettings.ImCIUsersColor;
      gameDigits.DigitColor = AppSettings.ImCIDigitColor;
      gameDigits.FrameColor = AppSettings.ImCIFrameColor;
      gameDigits.GroupColor = AppSettings.ImCIGroupColor;
      gameDigits.LinesColor = AppSettings.ImCILinesColor;
      gameDigits.CellsColor = AppSettings.ImCICellsColor;
      gameDigits.GradColor1 = AppSettings.ImCIGrad1Color;
      gameDigits.GradColor2 = AppSettings.ImCIGrad2Color;
      }
    else if(useColor)
      {
      gameDigits.KeepColor1 = AppSettings.PrCIKept1Color;
      gameDigits.KeepColor2 = AppSettings.PrCIKept2Color;
      gameDigits.UsersColor = AppSettings.PrCIUsersColor;
      gameDigits.DigitColor = AppSettings.PrCIDigitColor;
      gameDigits.FrameColor = AppSettings.PrCIFrameColor;
      gameDigits.GroupColor = AppSettings.PrCIGroupColor;
      gameDigits.LinesColor = AppSettings.PrCILinesColor;
      gameDigits.CellsColor = AppSettings.PrCICellsColor;
      gameDigits.GradColor1 = AppSettings.PrCIGrad1Color;
      gameDigits.GradColor2 = AppSettings.PrCIGrad2Color;
      }
    else if(forImage)
      {
      gameDigits.KeepColor1 = AppSettings.ImBWKept1Color;
      gameDigits.KeepColor2 = AppSettings.ImBWKept2Color;
      gameDigits.UsersColor = AppSettings.ImBWUsersColor;
      gameDigits.DigitColor = AppSettings.ImBWDigitColor;
      gameDigits.FrameColor = AppSettings.ImBWFrameColor;
      gameDigits.GroupColor = AppSettings.ImBWGroupColor;
      gameDigits.LinesColor = AppSettings.ImBWLinesColor;
      gameDigits.CellsColor = AppSettings.ImBWCellsColor;
      gameDigits.GradColor1 = AppSettings.ImBWGrad1Color;
      gameDigits.GradColor2 = AppSettings.ImBWGrad2Color;
      }
    else 
      {
      gameDigits.KeepColor1 = AppSettings.PrBWKept1Color;
      gameDigits.KeepColor2 = AppSettings.PrBWKept2Color;
      gameDigits.UsersColor = AppSettings.PrBWUsersColor;
      gameDigits.DigitColor = AppSettings.PrBWDigitColor;
      gameDigits.FrameColor = AppSettings.PrBWFrameColor;
      gameDigits.GroupColor = AppSettings.PrBWGroupColor;
      gameDigits.LinesColor = AppSettings.PrBWLinesColor;
      gameDigits.CellsColor = AppSettings.PrBWCellsColor;
      gameDigits.GradColor1 = AppSettings.PrBWGrad1Color;
      gameDigits.GradColor2 = AppSettings.PrBWGrad2Color;
      }
    // The gradient switches are applied after the palette in every non-LikeInGame case.
    gameDigits.SetBackGradient(CellGradient, BackGradient);
    }
  //-----------------------------------------------------------------------------------
  public static void SetupColoring(GameDigits gameDigits)
    {
    // In LikeInGame mode the colours and gradient switches are copied from the on-screen game
    // painter, and the palette settings are ignored.
    GameDigits gd = Game.GameDigits;
    gameDigits.CopyColors(gd);
    gameDigits.SetBackGradient(gd.Gradiented, gd.BackGradient);
    }
  //-----------------------------------------------------------------------------------
  static void PrintDocument_PrintPage(object sender, PrintPageEventArgs ea)
    {
    // During real printing a failed trial check leaves the page blank; the preview is not
    // affected.
    if(!doPreview && !SudokuApp.TestTrialPeriod()) return;

    if(ea==null || ea.Graphics==null) return;

    Graphics grfx = ea.Graphics;
    bool inPoints = !doPreview && Type.GetType("Mono.Runtime")!=null; // Mono: libgdiplus places text on the printed page in points, lines in 1/100 inch
    if(inPoints) { grfx.PageUnit = GraphicsUnit.Point; grfx.ScaleTransform(0.72f, 0.72f); }

    ea.HasMorePages = false;
    printingBounds = ea.PageBounds;
    // Page bounds are in hundredths of an inch, so this keeps a 0.4 inch margin on every side.
    printingBounds.Inflate(-40, -40);

    // Measuring runs again while nothing has been measured yet or after the printer name changed.
    // The assignment sets setValues to true, which lets GetMaxCountForPage record new deltas from
    // this page.
    if(setValues || (setValues = clipName!=printerSettings.PrinterName))
      GetMaxCountForPage(cellSize);

    Size size = gmSize;
    // These are how many whole grids fit down and across the page; if either is zero, nothing is
    // drawn.
    int rows = printingBounds.Height/size.Height;
    int cols = printingBounds.Width/size.Width;
    if(rows==0 || cols==0) return;

    #region Paint Content ---------------------------------------------------------------
    forImage = false;
    SetupWidths();
    // Each page is painted with the print widths and colours, honouring the PrintColored and
    // PrintGrayed switches.
    SetupColoring(PrintColored, PrintGrayed);

    if(doPreview)
      grfx.DrawRectangle(Pens.Gainsboro, printingBounds);
    #region Paint Date ------------------------------------------------------------------
    if(PrintDate)
      {
      Font font = Fonts.GetFont("PrintDateFont", "Times New Roman", 9.0f);
      Rectangle bounds = printingBounds;
      // The date is drawn in the band just above the printable area, one font height plus 4 units
      // high.
      bounds.Offset(0, -(font.Height + 4));
      StringFormat strf = new StringFormat();
      grfx.DrawString(System.DateTime.Now.ToShortDateString(), 
                                  font, Brushes.Black, bounds, strf);
      strf.Dispose();
      }
    #endregion ---------------------------------------------------------------------------

    if(PrintCurrent)
      {
      grfx.TranslateTransform(printingBounds.X, printingBounds.Y);
      GetAndPrintDigits(game, grfx);
      }
    else
      {
      // No more games are drawn than the page can hold, even if listSets has more.
      int count = Math.Min(rows*cols, listSets.Count);
      if(count==0) return;

      // Two to four games are laid out as a 2x2 block when there is room. For example, 3 games
      // with room for 4x3 become 2x2, placed at (0,0), (0,1) and (1,0). Games that fit in one row
      // use a single row. Otherwise rows are trimmed to count/cols+1; for example, 7 games with 3
      // columns and 5 rows use 3 rows.
      if(count>1 && count<5 && rows>1 && cols>1)
        {
        if(rows>2) rows = 2;
        if(cols>2) cols = 2;
        }
      else if(count<=cols)
        {
        cols = count; rows = 1;
        }
      else if((count/cols + 1)<rows)
        {
        rows = count/cols + 1;
        }

      // The spacing stretches the grids so the first touches the top or left edge and the last
      // touches the far edge. For example, a 1000-high area with 400-high grids in 2 rows gives
      // 600.
      int deltay = rows<2? 0: (printingBounds.Height - size.Height)/(rows - 1);
      int deltax = cols<2? 0: (printingBounds.Width  - size.Width )/(cols - 1);

      int k, row, col;
      for(k=0; k<count; k++)
        {
        // Translations accumulate, so each grid starts from a reset transform and reapplies the
        // Mono scaling and the margin offset.
        grfx.ResetTransform();
        if(inPoints) grfx.ScaleTransform(0.72f, 0.72f);
        grfx.TranslateTransform(printingBounds.X, printingBounds.Y);
        // Games are placed row by row, left to right.
        row = k/cols;
        col = k%cols;
        grfx.TranslateTransform(col*deltax, row*deltay);
        GetAndPrintDigits((GameBase)listSets[k], grfx);
        }
      }
    #endregion ---------------------------------------------------------------------------
    }
  //-----------------------------------------------------------------------------------
  public static int GetMaxCountForPage(int cellSize)
    {
    // Without a usable printer, or with a non-positive cell size, the capacity is 0.
    if(!CanPrint || cellSize<=0) return 0;

    PrinterSettings PS = printerSettings;

    // Find clip of printer!
    Rectangle clip;
    try
      {
      Graphics grfx = PS.CreateMeasurementGraphics();
      clip = Rectangle.Round(grfx.VisibleClipBounds);
      grfx.Dispose();
      }
    catch(NotImplementedException) { clip = pageSettings.Bounds; } // Mono: no measurement graphics

    // The first time a page has been printed for this printer, this records how much smaller the
    // real printing area was than the measurement clip. Later capacity estimates then match what
    // PrintPage will actually fit.
    if(!printingBounds.IsEmpty && setValues)
      {
      deltaW = clip.Width - printingBounds.Width;
      deltaH = clip.Height - printingBounds.Height;
      clipName = PS.PrinterName;
      setValues = false;
      }

    clip.Width -= deltaW;
    clip.Height -= deltaH;

    // A grid is 9 cells plus 1 for the closing line. With cellSize 40 a grid is 361, so a 800x1050
    // area holds 2x2 = 4 grids.
    int size = cellSize*9 + 1;
    return (clip.Height/size)*(clip.Width/size);
    }
  //-----------------------------------------------------------------------------------
  public static bool SaveImage(bool copyImage)
    {
    bool done = false;
    // A null file name tells PrintToImage to copy the bitmap to the clipboard instead of saving
    // it.
    if(copyImage) done = PrintToImage(null);
    else
      {
      SaveFileDialog sfd = (SaveFileDialog)Local.LocalizeFileDialog(false);

      if(Common.IsEmpty(ImagesFolder))
                              ImagesFolder = Paths.GetImageFilesFolder(true);
      if(Common.IsEmpty(ImageExtension))
                              ImageExtension = "png";

      Paths.TestForFolder(ImagesFolder);

      // The daily counter restarts at 1 on the first save of a new day.
      if(SaveDate!=DateTime.Today) { SaveDate = DateTime.Today; SaveIndex = 1; }

      gamePart = null;
      string name = null;
      // A name is generated from the date and counter when the counter is on or no earlier file
      // name exists; otherwise the last file name is offered again.
      if(UseCounter || Common.IsEmpty(ImageFileName))
        {
        if(AppSettings.LocalFormats)
          {
          formatDate = Local.GetLabel("SaveDate");
          formatName = Local.GetLabel("SaveName");
          }
        else
          {
          formatDate = AppSettings.ImageDate;
          formatName = AppSettings.ImageName;
          }

        name = string.Format(formatName, 
                          SaveDate.ToString(formatDate), SaveIndex);

        // The ID suffix is kept in gamePart so PrintToImage can strip it before reading the
        // trailing counter number.
        if(AddGameID)
          name += (gamePart = string.Format(AppSettings.AddCodeAs, game));
        }
      else name = ImageFileName;

      // The extension is appended only for non-png formats when the name has none.
      if(ImageExtension!="png" && Path.GetExtension(name)=="")
        name += "." + ImageExtension;

      sfd.FileName = name;
      sfd.DefaultExt = ImageExtension;
      sfd.InitialDirectory = ImagesFolder;

      if(sfd.ShowDialog()==DialogResult.OK)
        {
        // The chosen folder and file name are remembered for the next save.
        ImagesFolder = Path.GetDirectoryName(ImageFileName = sfd.FileName);
        done = PrintToImage(ImageFileName);
        }
      }
    return done;
    }
  //-----------------------------------------------------------------------------------
  static bool PrintToImage(string fileName)
    {
    // A failed trial check stops both saving and copying.
    if(!SudokuApp.TestTrialPeriod()) return false;

    Bitmap bitmap = null;
    Graphics grfx = null;
    string ext;
    bool done = false;
    try
      {
      // The bitmap matches the painter's full size. A 24-bit format has no alpha channel, so the
      // background is cleared to white.
      bitmap = new Bitmap(gameDigits.Width, gameDigits.Height,
                                          System.Drawing.Imaging.PixelFormat.Format24bppRgb);
      grfx = Graphics.FromImage(bitmap);
      grfx.Clear(Color.White);
      doPreview = false;
      forImage = true;
      SetupWidths();
      SetupColoring(SaveColored, SaveGrayed);
      GetAndPrintDigits(game, grfx);

      #region Save or Copy -----------------------------------------------------------
      // The bitmap is handed to the clipboard and set to null so the finally block does not
      // dispose it.
      if(fileName==null) { done = Common.SetToClipboard(bitmap); bitmap = null; return done; } // Mono: the clipboard keeps the bitmap, rendered when asked

      System.Drawing.Imaging.ImageFormat format = 
                            System.Drawing.Imaging.ImageFormat.Png;

      // The extension comes from the file name, or from the last used extension when the name has
      // none.
      ext = Common.GetExtension(fileName);
      if(Common.IsEmpty(ext)) ext = ImageExtension;

      string name = Path.GetFileNameWithoutExtension(fileName);

      switch(ext)            // Set the format to save the bitmap to the file
        {
        case "png": format = System.Drawing.Imaging.ImageFormat.Png;         break;
        case "bmp": format = System.Drawing.Imaging.ImageFormat.Bmp;         break;
        case "gif": format = System.Drawing.Imaging.ImageFormat.Gif;         break;
        case "emf": format = System.Drawing.Imaging.ImageFormat.Emf;         break;
        case "wmf": format = System.Drawing.Imaging.ImageFormat.Wmf;         break;
        case "jpg": 
        case "jpeg":format = System.Drawing.Imaging.ImageFormat.Jpeg;        break;
        case "tiff":format = System.Drawing.Imaging.ImageFormat.Tiff;        break;
        default:
          // An unrecognised extension is dropped if Common.IsAnExtension accepts it, and the
          // remembered ImageExtension is appended instead.
          if(Common.IsAnExtension(ext))
            fileName = Path.Combine(Path.GetDirectoryName(fileName), name);

          fileName = fileName + "." + (ext = ImageExtension);
          break;
        }
      // The extension used now becomes the default for the next save.
      ImageExtension = ext;

      bitmap.Save(fileName, format); 
      if(gamePart!=null) name = name.Replace(gamePart, "");

      // If the saved name, without its ID suffix, ends in digits, the counter continues from that
      // number plus one (a name ending in 12 makes SaveIndex 13). Otherwise UseCounter is turned
      // off.
      int length; string last = Common.LastDigits(name, '\0', out length);
      if(UseCounter = length!=0)
        SaveIndex = int.Parse(last) + 1;
      done = true;
      #endregion ---------------------------------------------------------------------
      }
    catch(Exception exc) 
      { InfoForm.Show(null, exc.Message); return false; }
    finally               // Free objects
      {
      if(grfx!=null)   grfx.Dispose();
      if(bitmap!=null) bitmap.Dispose();
      grfx = null; bitmap = null;
      }

    return done; 
    }
  }
