/*
 * Draws and edits a grid of cells, each holding a digit and a state packed into one byte, and
 * links several such grids through static references so that a click, key or wheel turn in any of
 * them can act on the game grid. PaintContent layers cell backgrounds, digits, proposed digits,
 * group lines, the frame and the current-cell mark in that order, and the single-cell paint
 * methods reuse those pieces for partial updates. Input flows from OnMouseUp, IsInputChar and
 * ProcessKey into selection changes or calls on gameHolder. SetCurrent spreads the chosen digit to
 * oneHolder, allHolder, the game's highlight and every registered OutsideDigits. The static
 * holders list lets appearance switches repaint every live instance.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using AT.Windows;
using W = AT.Windows.Forms;
using D = System.Drawing;

class DigitsHolder : BaseControl
{
  #region constants
  /// <summary>
  /// Cell states after shifting down; StateWithout and StatePreset share the value 0, so a preset
  /// digit and a cell with no state read the same.
  /// </summary>
  protected const int StateWithout = 0;
  protected const int StatePreset = 0;
  protected const int StateWritten = 1;
  /// <summary>
  /// State lives in bits 4 and 5 of a cell byte: StateMask 48 (0x30) selects them, StateComp 207
  /// (0xCF) clears them, and StateShift brings them down to the range 0–3.
  /// </summary>
  protected const int StateMask = 48;
  protected const int StateComp = 207;
  protected const int StateShift = 4;
  /// <summary>
  /// DigitMask 15 keeps the low four bits, which hold the digit (0 for empty); DigitComp 240 keeps
  /// the upper four when the digit is replaced. Example: byte 0x13 holds digit 3 with state 1.
  /// </summary>
  protected const int DigitMask = 15;
  protected const int DigitComp = 240;
  /// <summary>
  /// Second dimension of proposed: each of the nine digit rows has N slots for encoded cell bytes,
  /// and zero marks an unused slot.
  /// </summary>
  protected const int N = 18;
  #endregion
  #region private fields
  private static bool showCurrent = true;
  /// <summary>
  /// Global switch ANDed into GradientBack for every instance; the CanGradient setter changes it
  /// and repaints the holders that can be gradient.
  /// </summary>
  private static bool canGradient = true;
  /// <summary>
  /// Upper lightness limit for group lines whose color PaintGroups derives from the back color; it
  /// is written through MaxGroupLuma.
  /// </summary>
  protected static int maxGroupLuma = 120;

  /// <summary>
  /// Every constructed holder is added here; RefreshAllControls walks the list and drops entries
  /// that Common.IsValid rejects.
  /// </summary>
  private static ArrayList holders = new ArrayList();
  #endregion
  #region protected fields
  // ---- size
  protected int lines, columns;
  /// <summary>
  /// Pixel size of one cell. Mouse coordinates are divided by these to find a cell, so they must be
  /// nonzero before any mouse event arrives.
  /// </summary>
  protected int cellWidth, cellHeight;
  /// <summary>
  /// Cells per group in each direction; zero turns off group lines in that direction.
  /// </summary>
  protected int lineGroup, columnGroup;

  // ---- mode
  protected bool forGame;
  protected bool showDigits = true;
  /// <summary>
  /// When set, PaintDigit draws plain numerals instead of GameSymbols.
  /// </summary>
  protected bool showOnlyDigits = false;

  // show special digits
  protected bool showProposed = true;
  /// <summary>
  /// When set, SelectCell makes the digit in the selected cell the current digit.
  /// </summary>
  protected bool setCurrent = true;
  /// <summary>
  /// Stateless holders draw every digit in fontColor with one shared brush instead of using the
  /// per-state colors.
  /// </summary>
  protected bool stateless;
  protected bool showSelected;

  // showing digits
  public byte[,] digits;
  /// <summary>
  /// One byte per cell: digit in the low four bits, state in bits 4 and 5; allocated by
  /// SetLinesColumns. Proposed rows 0–8 stand for digits 1–9, and each entry is a MakeProposed byte
  /// naming a cell, with bit 7 telling the first group from the second.
  /// </summary>
  public byte[,] proposed;

  /// <summary>
  /// Cells showing the currently selected digit, encoded by MakeByte; zero entries are unused.
  /// </summary>
  protected byte[] selectedDigits;

  // ---- current field
  protected int currentLine;
  protected int currentColumn;

  // ---- controls
  protected static AllDigits allHolder;
  /// <summary>
  /// Shared references to the other grids. The static input and selection methods call them
  /// directly, so they must be assigned before those methods run.
  /// </summary>
  protected static OneDigits oneHolder;
  protected static GameDigits gameHolder;
  protected static LineDigits lineDigits;
  protected static GroupDigits groupDigits;
  protected static ColumnDigits columnDigits;
  /// <summary>
  /// Last holder that kept focus; ReturnFocus sends focus there, or to gameHolder while this is
  /// null.
  /// </summary>
  protected static DigitsHolder lastFocus = null;

  /// <summary>
  /// OutsideDigits instances that receive SetSelected each time SetCurrent runs.
  /// </summary>
  protected static ArrayList outsideDigits = new ArrayList();
  #endregion
  #region public static fields
  
  /// <summary>
  /// Defaults copied into each instance by the constructor.
  /// </summary>
  public static Color CmnCellsColor = Color.White;
  public static Color CmnFrameColor = Color.Black;
  public static Color CmnGroupColor = Color.Black;
  public static Color CmnLinesColor = Color.Silver;

  /// <summary>
  /// The symbol for digit d is GameSymbols[d - 1]; IsInputChar maps typed characters back through
  /// the same string.
  /// </summary>
  public static string GameSymbols = "123456789";
  #endregion
  #region protected fields
  // ---- appearance
  protected bool backGradient = true;
  protected bool gradiented = true;
  protected bool showReverted = true;
  protected bool canBeGradient = true;
  protected LinearGradientMode gradientMode = LinearGradientMode.ForwardDiagonal;
  protected Color gradColor2 = Color.Gainsboro;
  protected Color gradColor1 = Color.White;

  protected Color cellsColor;
  protected Color frameColor;
  protected Color groupColor;
  protected Color linesColor;

  protected Color fontColor = Color.Black;
  /// <summary>
  /// Indexed by GetDigitState, which yields 0–3 from two bits, so these four entries cover every
  /// state; DigitColor and UsersColor expose entries 0 and 1.
  /// </summary>
  protected Color[] stateColors = new Color[]
    { Color.Black, Color.MediumBlue, Color.OrangeRed, Color.DeepPink };

  /// <summary>
  /// Digit color on the current cell when that cell is not part of the selection.
  /// </summary>
  protected Color currColor = Color.Crimson;

  /// <summary>
  /// Pen color of the two-pixel frame drawn around the current cell.
  /// </summary>
  protected Color cellColor = Color.IndianRed;

  /// <summary>
  /// Colors for cells of the selected digit: bothColor on the current cell, nextColor on written
  /// cells, sameColor elsewhere. keepColor1 and keepColor2 draw the first and second proposal
  /// groups.
  /// </summary>
  protected Color nextColor = Color.Crimson;
  protected Color bothColor = Color.Crimson;
  protected Color sameColor = Color.OrangeRed;
  protected Color keepColor1 = Color.DarkGreen;
  protected Color keepColor2 = Color.SaddleBrown;

  /// <summary>
  /// On a game holder this makes group lines take a color from CommonColors.GetForBack instead of
  /// groupColor.
  /// </summary>
  protected bool sameGroups;
  protected bool thickEdges;
  protected bool thickGroup;
  protected bool thickFocus;

  // ---- other
  protected bool canSelect = true;
  /// <summary>
  /// canSelect false makes IsCurrentLineColumn never match and lets FocusReturned hand focus away.
  /// </summary>
  protected bool canMoveVertical = true;
  protected bool canMoveHorizontal = true;
  #endregion
  #region internal fields
  internal bool ShowSelect = true;
  #endregion
  #region public fields
  /// <summary>
  /// When set, cursor moves that pass a grid edge continue in the next column or line; MoveVertical
  /// and MoveHorizontal also set it briefly for their second pass.
  /// </summary>
  public bool LockClear;
  public bool MoveToNext;
  public bool LockProposed;
  /// <summary>
  /// Picks the proposal group for new proposals and becomes bit 7 of MakeProposed bytes.
  /// </summary>
  public bool NextProposed;
  /// <summary>
  /// [Must be] game field is to show.
  /// </summary>
  internal bool toShow;
  /// <summary>
  /// PaintEdge, PaintGroups and IsEdgeThick thicken lines only while these widths stay at 1.
  /// </summary>
  public float EdgeWidth = 1f;
  public float LineWidth = 1f;
  public float GroupLine = 1f;
  #endregion
  #region protected properties
  /// <summary>
  /// Largest pointer travel in pixels between press and release that still counts as a click.
  /// </summary>
  protected int deltaX = 16;
  protected int deltaY = 16;
  /// <summary>
  /// These hold -1 until the first press.
  /// </summary>
  protected int mouseX = -1;
  protected int mouseY = -1;
  protected int mouseLine = -1;
  protected int mouseColumn = -1;
  /// <summary>
  /// Buttons held at the last press; a release counts as a click only when it matches.
  /// </summary>
  protected MouseButtons mouseButtons;
  #endregion

  #region inherited public properties
  public D.Color FrameColor
  {
    get { return frameColor; }
    set { frameColor = value; }
  }

  public Color LinesColor
  {
    get { return linesColor; }
    set { linesColor = value; }
  }

  public Color GroupColor
  {
    get { return groupColor; }
    set { groupColor = value; }
  }

  public Color CellsColor
  {
    get { return cellsColor; }
    // Also sets BackColor so the control's own background matches the cells.
    set { BackColor = cellsColor = value; }
  }

  public Color SameColor
  {
    get { return sameColor; }
    set { sameColor = value; }
  }

  public Color CellColor
  {
    get { return cellColor; }
    set { cellColor = value; }
  }

  public Color CurrColor
  {
    get { return currColor; }
    set { currColor = value; }
  }

  public Color BothColor
  {
    get { return bothColor; }
    set { bothColor = value; }
  }

  public Color NextColor
  {
    get { return nextColor; }
    set { nextColor = value; }
  }

  public bool GradientBack
  {
    // Gradient fills need the global switch, this holder's capability and its own setting all
    // true.
    get { return canGradient && canBeGradient && gradiented; }
  }

  public bool Gradiented
  {
    get { return gradiented; }
    set
    {
      gradiented = value;
      RefreshAll();
    }
  }

  public bool SameGroups
  {
    get { return sameGroups; }
    set
    {
      sameGroups = value;
      RefreshAll();
    }
  }

  public bool BackGradient
  {
    get { return backGradient; }
    set
    {
      backGradient = value;
      RefreshAll();
    }
  }

  public bool ShowReverted
  {
    get { return showReverted; }
    set
    {
      showReverted = value;
      // Only the current cell uses the reverted gradient, so only that cell is repainted.
      RefreshCurrent();
    }
  }

  public bool ThickEdges
  {
    get { return thickEdges; }
    set
    {
      thickEdges = value;
      if (forGame) RefreshAll();
    }
  }

  public bool ThickGroup
  {
    get { return thickGroup; }
    set
    {
      thickGroup = value;
      if (forGame) RefreshAll();
    }
  }

  public bool ThickFocus
  {
    get { return thickFocus; }
    set
    {
      thickFocus = value;
      if (forGame) RefreshAll();
    }
  }
  #endregion
  #region public properties
  public bool IsEdgeThick
  {
    get
    {
      // Same thickening rule as PaintEdge uses; PaintGroups relies on it to start group lines past
      // a two-pixel frame.
      if ((forGame || toShow) &&
        EdgeWidth == 1f && (thickEdges || thickFocus && Focused))
        return true;
      return false;
    }
  }

  public static bool CanGradient
  {
    get { return canGradient; }
    set
    {
      canGradient = value;
      // Repaints only visible holders whose canBeGradient is set.
      RefreshAllControls(true);
    }
  }

  public virtual D.Color GradColor1
  {
    get { return gradColor1; }
    set { gradColor1 = value; }
  }

  public virtual D.Color GradColor2
  {
    get { return gradColor2; }
    set { gradColor2 = value; }
  }
  #endregion
  #region protected properties
  protected bool CanSelect
  {
    // Selection needs a game holder showing digits while the static CanProcess switch is on;
    // CanChange also needs ShowOnly off.
    get { return forGame && showDigits && CanProcess; }
  }

  protected bool CanChange { get { return CanSelect && !ShowOnly; } }
  #endregion
  #region virtual properties
  public virtual Color UsersColor
  {
    get { return stateColors[1]; }
    set { stateColors[1] = value; }
  }

  public virtual Color DigitColor
  {
    get { return stateColors[0]; }
    set { stateColors[0] = value; }
  }
  #endregion
  #region public methods
  /// <summary>
  /// Sets both flags and then repaints once, where the two properties would each repaint.
  /// </summary>
  public void SetBackGradient(bool gradiented, bool backGradient)
  {
    this.gradiented = gradiented;
    this.backGradient = backGradient;
    RefreshAll();
  }
  #endregion
  #region public static properties
  public static int MaxGroupLuma
  {
    set { maxGroupLuma = value; }
  }
  #endregion
  #region public static methods
  /// <summary>
  /// Repaints the main holders that have SameGroups on, except exceptControl, because their group
  /// color comes from the back color. allHolder repaints only when AllDigits.DigitGroups holds, and
  /// lineDigits and columnDigits only when visible.
  /// </summary>
  public static void RefreshForGroups(Control exceptControl)
  {
    AllDigits allHolder = DigitsHolder.allHolder;
    GameDigits game = gameHolder;

    if (exceptControl != game && game.SameGroups)
      game.RefreshAll();

    if (exceptControl != allHolder && allHolder.SameGroups && AllDigits.DigitGroups)
      allHolder.RefreshAll();

    if (exceptControl != lineDigits && lineDigits.SameGroups && lineDigits.Visible)
      lineDigits.RefreshAll();

    if (exceptControl != columnDigits && columnDigits.SameGroups && columnDigits.Visible)
      columnDigits.RefreshAll();
  }
  #endregion

  #region constructors
  /// <summary>
  /// Game holders get a MoveControlService and the context menu; every instance takes the common
  /// default colors and joins holders.
  /// </summary>
  protected DigitsHolder(int lines, int columns, bool forGame)
    : base(forGame ? null : "-")
  {
    paintBackGround = false;
    // Grid size and the digits array must exist before anything reads cells.
    SetLinesColumns(lines, columns);
    ResizeRedraw = true;

    // The assignment stores forGame and tests it in the same step.
    if (this.forGame = forGame)
    {
      moveService = new MoveControlService(this);
      SetMenuItems();
    }
    CellsColor = CmnCellsColor;
    FrameColor = CmnFrameColor;
    GroupColor = CmnGroupColor;
    LinesColor = CmnLinesColor;

    holders.Add(this);
  }
  #endregion

  #region public virtual methods
  /// <summary>
  /// This base version reallocates digits, so every stored cell is lost; proposed and the cell
  /// sizes are not touched here.
  /// </summary>
  public virtual void SetLinesColumns(int lines, int columns)
  {
    this.lines = lines;
    this.columns = columns;
    digits = new byte[lines, columns];
  }
  #endregion
  #region private methods
  /// <summary>
  /// Adds the gradient toggles to this control's ContextMenuEx and hooks Popup to sync them.
  /// </summary>
  private void SetMenuItems()
  {
    ContextMenuEx menu = ContextMenuEx.GetContextMenu(this);
    EventHandler handler = new EventHandler(MenuItem_Selected);
    menu.Add("GameBack", handler);
    menu.Add("BackGrad", handler);
    // Reverted is added only when the runtime type is exactly GameDigits or AllDigits; subclasses
    // do not get it.
    Type type = GetType();
    if(type == typeof(GameDigits) || type == typeof(AllDigits))
      menu.Add("Reverted", handler);
    menu.Popup += new EventHandler(ContextMenu_Popup);
  }

  /// <summary>
  /// Before the menu shows, sets each item's check and enabled state from current settings. It also
  /// handles DblEdges, DblFocus, DblGroup and SetGroup if items with those names exist, and leaves
  /// items with any other name unchanged.
  /// </summary>
  private void ContextMenu_Popup(object sender, EventArgs ea)
  {
    foreach (MenuItemEx mi in ((Menu)sender).MenuItems)
    {
      bool check = false, enable = true;
      switch (mi.Name)
      {
      case "GameBack":
        enable = CanGradient;
        check = Gradiented;
        break;
      case "BackGrad":
        enable = GradientBack;
        check = BackGradient;
        break;
      case "Reverted":
        enable = GradientBack;
        check = ShowReverted;
        break;
      case "DblEdges":
        check = thickEdges;
        break;
      case "DblFocus":
        check = thickFocus;
        // Focus thickening changes nothing while every edge is already thick, so the item is
        // disabled then.
        enable = !thickEdges;
        break;
      case "DblGroup":
        check = thickGroup;
        break;
      case "SetGroup":
        check = sameGroups;
        break;
      default:
        continue;
      }
      mi.Checked = check;
      mi.Enabled = enable;
    }
  }

  /// <summary>
  /// Toggles through the properties rather than the fields, so each change triggers its repaint.
  /// </summary>
  private void MenuItem_Selected(object sender, EventArgs ea)
  {
    switch (((MenuItemEx)sender).Name)
    {
    case "GameBack":
      Gradiented = !gradiented;
      break;
    case "BackGrad":
      BackGradient = !backGradient;
      break;
    case "Reverted":
      ShowReverted = !showReverted;
      break;
    }
  }
  #endregion
  #region protected properties
  protected Font digitFont;
  protected Font proposedFont;

  /// <summary>
  /// Scales the base font so its height becomes AppSettings.CellsFontPart of cellHeight, rounded to
  /// two decimals. Example: size 16, height 25, cellHeight 40 and part 0.5 give 0.5*16*40/25 =
  /// 12.8. The default font then stays at 16 because it never shrinks below its own size, while a
  /// font set through the setter would use 12.8.
  /// </summary>
  public Font DigitFont
  {
    get
    {
      Font font = digitFont == null ? Fonts.GetFont("GameDigitFont", "Arial", 16) : digitFont;
      float defSize = Convert.ToSingle(Math.Round(
                      AppSettings.CellsFontPart * font.Size * cellHeight / font.Height, 2));
      return Fonts.GetFont(font.Name, digitFont == null && defSize < font.Size ? font.Size : defSize, font.Style);
    }
    set
    {
      digitFont = value;
    }
  }

  public Font ProposedFont
  {
    get
    {
      // Same scaling as DigitFont with the extra factor AppSettings.KeepDigitPart, starting from
      // an 8-point default.
      Font font = proposedFont == null ? Fonts.GetFont("GameKeepFont", "Arial", 8) : proposedFont;
      float defSize = Convert.ToSingle(Math.Round(
                      AppSettings.KeepDigitPart * AppSettings.CellsFontPart * font.Size * cellHeight / font.Height, 2));
      return Fonts.GetFont(font.Name, proposedFont == null && defSize < font.Size ? font.Size : defSize, font.Style);
    }
    set
    {
      proposedFont = value;
    }
  }

  /// <summary>
  /// Set only during PaintField so SetBackBrush knows it is filling the current cell.
  /// </summary>
  private bool isCurrentCell;

  public bool SmoothFont;
  /// <summary>
  /// ApplySmoothText passes SmoothFont || !sysSmoothing to Program.ApplySmoothText. With system
  /// smoothing off, smoothing is always requested. With it on, only holders that set SmoothFont
  /// request it.
  /// </summary>
  protected static bool sysSmoothing;
  public static bool SystemSmoothing
  {
    get { return sysSmoothing; }
    set
    {
      sysSmoothing = value;
      RefreshAllControls(false);
    }
  }

  private void ApplySmoothText(Graphics grfx)
  {
    Program.ApplySmoothText(grfx, SmoothFont || !sysSmoothing);
  }
  #endregion
  #region paint methods
  public override void PaintContent(Graphics grfx)
  {
    // Order matters: group lines and the frame go over the cell fills, and the current cell is
    // repainted last so its mark and reverted background are not covered.
    ApplySmoothText(grfx);
    // painting grid
    PaintFields(grfx);
    
    // painting digits
    PaintDigits(grfx);

    // painting proposed digits
    PaintProposed(grfx);

    // painting edge and groups lines
    PaintGroups(grfx);
    PaintEdge(grfx);

    // paint current field if exist
    if (IsCurrent())
      PaintCurrentField(grfx);
  }

  /// <summary>
  /// Without a gradient the whole client area is filled once. With one, each cell gets its own
  /// gradient through ClearField. Grid lines are drawn per cell in both cases.
  /// </summary>
  protected void PaintFields(Graphics grfx)
  {
    bool grad = GradientBack;
    Brush brush;
    if (!grad)
    {
      brush = new SolidBrush(cellsColor);

      grfx.FillRectangle(brush, ClientRectangle);
      brush.Dispose();
    }

    Pen pen = new Pen(linesColor, LineWidth);
    for (int line = 0; line < lines; line++)
    {
      for (int column = 0; column < columns; column++)
      {
        Rectangle rect = GetRectangle(line, column);
        if (grad)
          ClearField(grfx, rect);
        grfx.DrawRectangle(pen, rect);
      }
    }
    pen.Dispose();
  }

  protected void PaintDigits(Graphics grfx)
  {
    // Returns early when no cell holds a digit. Stateless holders share one brush, while the
    // others build a colored brush per digit inside PaintDigit.
    if (!showDigits || !HasDigits(true, true)) return;
    Brush blackBrush = stateless ? new SolidBrush(fontColor) : null;
    for (int line = 0; line < lines; line++)
    {
      for (int column = 0; column < columns; column++)
        if(stateless)
          PaintDigit(blackBrush, grfx, line, column);
        else
          PaintDigit(grfx, line, column);
    }
    if(blackBrush != null)
      blackBrush.Dispose();
  }

  /// <summary>
  /// A thick edge is 2 pixels wide, drawn on a rectangle inset by one pixel so it stays inside. A
  /// normal edge shrinks width and height by one so the right and bottom sides land on the last
  /// visible pixel. A focused game holder draws in the focus color.
  /// </summary>
  protected void PaintEdge(Graphics grfx)
  {
    Rectangle rect = ClientRectangle;
    float edgeWidth = EdgeWidth;
    bool focused = forGame && Focused;
    if ((forGame || toShow) && edgeWidth == 1f &&
      (thickEdges || focused && thickFocus))
    {
      edgeWidth = 2f;
      rect.Inflate(-1, -1);
    }
    else
    {
      --rect.Width; --rect.Height;
    }

    Pen pen = new Pen(focused ? CommonColors.GetFocusColor(this) : frameColor, edgeWidth);
    grfx.DrawRectangle(pen, rect);
    pen.Dispose();
  }

  /// <summary>
  /// Draws a line at each line or column index that is a multiple of the group size, checking only
  /// indexes 1 through count - 2. Example: 9 lines with lineGroup 3 give lines at y = 3*cellHeight
  /// and 6*cellHeight.
  /// </summary>
  protected void PaintGroups(Graphics grfx)
  {
    if (lineGroup > 0 || columnGroup > 0)
    {
      float groupLine = GroupLine;

      if ((forGame || toShow) && groupLine == 1 && thickGroup)
        groupLine = 2f;

      // ---- group color
      Color groupColor = this.groupColor;
      int h, l, s;
      if (forGame && sameGroups)
      {
        groupColor = CommonColors.GetForBack(this);
        Colors.ColorToHLS(groupColor, out h, out l, out s);
        // Lightness above maxGroupLuma is clamped to that limit while hue and saturation are kept.
        if (l > maxGroupLuma)
          groupColor = Colors.FromHLS(h, maxGroupLuma, s);
      }

      bool thickEdges = IsEdgeThick;
      Pen pen = new Pen(groupColor, groupLine);
      // lines grouping
      if (lineGroup > 0)
      {
        // Group lines start one pixel in, or two past a thick frame, so they do not paint over the
        // edge.
        int xBeg = thickEdges ? 2 : 1;
        int xEnd = ClientSize.Width - xBeg;
        for (int line = 1; line < lines - 1; line++)
          if (line % lineGroup == 0)
          {
            int y = line * cellHeight;
            grfx.DrawLine(pen, xBeg, y, xEnd, y);
          }
      }

      // columns grouping
      if (columnGroup > 0)
      {
        int yBeg = thickEdges ? 2 : 1;
        int yEnd = ClientSize.Height - yBeg;
        for (int column = 1; column < columns - 1; column++)
          if (column % columnGroup == 0)
          {
            int x = column * cellWidth;
            grfx.DrawLine(pen, x, yBeg, x, yEnd);
          }
      }
      pen.Dispose();
    }
  }

  /// <summary>
  /// Repaints one cell's background and border. isCurrentCell is set for the duration so
  /// SetBackBrush can reverse the gradient, then cleared so later fills are not affected.
  /// </summary>
  protected void PaintField(Graphics grfx, int line, int column)
  {
    Rectangle rect = GetRectangle(line, column);
    isCurrentCell = IsCurrent(line, column);

    ClearField(grfx, rect);
    if (isCurrentCell)
      PaintCurrentField(grfx, rect);
    else
      PaintSimpleField(grfx, rect);

    isCurrentCell = false;
  }

  protected void ClearField(Graphics grfx, Rectangle rect)
  {
    Brush brush = SetBackBrush(rect);
    grfx.FillRectangle(brush, rect);
    brush.Dispose();
  }

  protected void PaintSimpleField(Graphics grfx, Rectangle rect)
  {
    Pen pen = new Pen(linesColor, LineWidth);
    grfx.DrawRectangle(pen, rect);
    pen.Dispose();
  }

  protected void PaintCurrentField(Graphics grfx, Rectangle rect)
  {
    Pen pen = new Pen(cellColor, 2);
    // Moving the rectangle by one pixel and shrinking it by one keeps the 2-pixel pen inside the
    // cell.
    rect.X += 1; rect.Y += 1;
    --rect.Width; --rect.Height;
    grfx.DrawRectangle(pen, rect);
    pen.Dispose();
  }

  /// <summary>
  /// Redraws the whole current cell in order: background and border, then digit, then proposals,
  /// each drawn over the previous.
  /// </summary>
  protected void PaintCurrentField(Graphics grfx)
  {
    ApplySmoothText(grfx);
    int line = currentLine;
    int col = currentColumn;

    PaintField(grfx, line, col);
    PaintDigit(grfx, line, col);
    PaintProposed(grfx, line, col);
  }

  // ---- proposing digits
  protected bool ToShowProposed { get { return showDigits && showProposed && proposed != null; } }
  private enum Proposed : byte { Both, First, Second }

  /// <summary>
  /// The base version allows every proposed digit; subclasses can hide some.
  /// </summary>
  protected virtual bool CanDrawProposed(int line, int column, int digit)
  {
    return true;
  }

  protected void PaintProposed(Graphics grfx)
  {
    // Skips the per-cell loop when proposals are hidden or none are stored.
    if (!ToShowProposed || !HasProposed) return;
    ApplySmoothText(grfx);
    for (int line = 0; line < lines; line++)
      for (int column = 0; column < columns; column++)
        PaintProposed(grfx, line, column);
  }

  protected void PaintProposed(Graphics grfx, int line, int column)
  {
    // Proposals appear only in empty cells: the first group at the top left, the second at the
    // bottom right.
    if (!ToShowProposed || HasDigit(line, column)) return;
    PaintProposed(grfx, line, column, false);
    PaintProposed(grfx, line, column, true);
  }

  protected void PaintProposed(Graphics grfx, int line, int column, bool second)
  {
    // Builds a space-separated string of GameSymbols for one group's proposals in one cell.
    // Example: proposals 2 and 7 with the default symbols give "2 7".
    byte[] proposed = GetProposed(line, column, second, false);
    if (proposed == null || proposed.Length == 0) return;

    string digits = null;
    foreach (byte value in proposed)
    {
      if (digits != null) digits += " ";
      if (CanDrawProposed(line, column, value))
        digits += GameSymbols[value - 1];
    }

    PaintProposed(grfx, second ? keepColor2 : keepColor1, digits, line, column, second);
  }

  protected void PaintProposed(Graphics grfx, Color color, string digits, int line, int column, bool down)
  {
    Brush brush = new SolidBrush(color);
    StringFormat format = new StringFormat();
    // down selects far alignment on both axes, putting the text in the bottom-right corner; the
    // cell is inset by 2 pixels on each side first.
    if (down)
    {
      format.Alignment = StringAlignment.Far;
      format.LineAlignment = StringAlignment.Far;
    }
    else
    {
      format.Alignment = StringAlignment.Near;
      format.LineAlignment = StringAlignment.Near;
    }
    Rectangle rect = GetRectangle(line, column);
    rect.Inflate(-2, -2);
    grfx.DrawString(digits, ProposedFont, brush, rect, format);
    brush.Dispose();
    format.Dispose();
  }

  // ---- painting digits
  protected void PaintDigit(Graphics grfx, int line, int column)
  {
    if (!showDigits) return;
    if (HasDigit(line, column))
    {
      bool written = IsWritten(line, column);
      bool inSelected = InSelected(line, column);
      bool isCurrent = IsCurrentLineColumn(line, column) && CanSelectCell(line, column);
      // Inside the selection: current cell uses BothColor, a written cell NextColor, any other
      // SameColor. Outside it: current cell uses currColor, stateless holders fontColor, and the
      // rest stateColors by the cell's state.
      Color fontColor = inSelected ?
        isCurrent ? BothColor : written ? NextColor : SameColor :
        isCurrent ? currColor : stateless ? this.fontColor : stateColors[GetDigitState(line, column)];

      Brush brush = new SolidBrush(fontColor);
      PaintDigit(brush, grfx, line, column);
      brush.Dispose();
    }
  }

  protected void PaintDigit(Brush brush, Graphics grfx, int line, int column)
  {
    if (!showDigits) return;
    if (HasDigit(line, column))
    {
      Rectangle rect = GetRectangle(line, column);
      int digit = GetDigit(line, column);
      // Digits up to 10 are drawn as one centered character, 10 itself as X. Values 11 and above
      // get a gray diagonal cross instead of text.
      if (digit < 11)
      {
        StringFormat format = new StringFormat();
        format.Alignment = StringAlignment.Center;
        format.LineAlignment = StringAlignment.Center;
        Font font = DigitFont;
        rect.Inflate(-1, -1); rect.X += 1; rect.Y += 1;
        // --- flag shows what margin is selected
        bool lineBigger = lines > columns;
        // flag marks line or column 1 of oneHolder or allHolder, chosen by which dimension is
        // longer, where plain numerals replace GameSymbols.
        bool flag = showOnlyDigits ||
          (this == oneHolder && (lineBigger && line == 1 || !lineBigger && column == 1)) ||
          (this == allHolder && (lineBigger && column == 1 || !lineBigger && line == 1));
        // Example: digit 4 draws '4' when flag is set and GameSymbols[3] otherwise.
        char ch = digit >= 10 ? 'X' : flag ? (char)('0' + digit) : GameSymbols[digit - 1];
        grfx.DrawString(new string(ch, 1), font, brush, rect, format);
        format.Dispose();
      }
      else
      {
        grfx.DrawLine(Pens.DarkGray, rect.X, rect.Y, rect.X + rect.Width, rect.Y + rect.Height);
        grfx.DrawLine(Pens.DarkGray, rect.X, rect.Y + rect.Height, rect.X + rect.Width, rect.Y);
      }
    }
  }

  /// <summary>
  /// Subclasses mark written cells; the base treats none as written, so selected digits use
  /// SameColor here.
  /// </summary>
  protected virtual bool IsWritten(int line, int column) { return false; }

  protected void PaintDigit(int line, int column)
  {
    if (!showDigits) return;
    // Draws only while the inherited grfx is available.
    if (grfx != null)
      PaintDigit(grfx, line, column);
  }
  #endregion

  #region public methods
  /// <summary>
  /// Redraws the frame, then the current-cell mark on top of it.
  /// </summary>
  public void PaintEdge()
  {
    if (grfx != null)
    {
      PaintEdge(grfx);
      if (IsCurrent())
        PaintCurrentField(grfx);
    }
  }

  public void ClearCurrentField()
  {
    if (!IsCurrent()) return;
    if (grfx != null)
    {
      // clearCurrent makes IsCurrentLineColumn false, so the current cell is repainted as an
      // ordinary cell. Group lines and the frame are then redrawn because the cell fill can cover
      // them.
      clearCurrent = true;
      PaintCurrentField(grfx);
      PaintGroups(grfx);
      PaintEdge(grfx);
      clearCurrent = false;
    }
  }
  #endregion
  #region protected methods
  protected void PaintCurrentField()
  {
    if (grfx != null)
      PaintCurrentField(grfx);
  }

  // ---- refreshes
  protected void RefreshCurrent()
  {
    RefreshCell(currentLine, currentColumn);
  }

  protected void RefreshCell(int line, int column)
  {
    RefreshCell(line, column, true);
  }

  protected void RefreshCell(int line, int column, bool paintIt)
  {
    RefreshRectangle(GetRectangle(line, column), paintIt);
  }

  protected void RefreshRegion(int lineBeg, int lineEnd, int columnBeg, int columnEnd)
  {
    // Refreshes the bounding rectangle spanning the two corner cells.
    RefreshRectangle(Rectangle.Union(GetRectangle(lineBeg, columnBeg), GetRectangle(lineEnd, columnEnd)));
  }

  protected void RefreshProposed()
  {
    // Refreshes every cell named in proposed with force set, so hiding proposals also erases them
    // from the screen.
    if (proposed == null) return;
    for (int i = 0; i < 9; i++)
      for (int j = 0; j < N; j++)
        RefreshProposed(proposed[i, j], true);
  }

  protected void RefreshProposed(byte data, bool force)
  {
    // Zero marks an empty slot. Without force, nothing is refreshed while proposals are hidden,
    // and cells that hold a digit are skipped because proposals are never drawn there.
    if (data == 0 || (!force && !ToShowProposed)) return;
    int line = ProposedLine(data);
    int column = ProposedColumn(data);
    if (!HasDigit(line, column))
      RefreshCell(line, column);
  }

  // ---- help
  protected bool IsToProcessMouseUp(MouseEventArgs ea)
  {
    // A release that ends a drag through the move service is not a click.
    return (moveService == null || !moveService.WasMoving) &&
      IsToProcessMouseUp(ea, MouseButtons.Left);
  }

  protected bool IsToProcessMouseUp(MouseEventArgs ea, MouseButtons buttons)
  {
    // A click needs exactly the given button at press time and that button at release. The pointer
    // must have moved at most deltaX and deltaY pixels, and press and release must fall in the
    // same cell.
    if (CanSelect && mouseButtons == buttons && (ea.Button & buttons) != 0)
    {
      // only focused control will process click
      if (TabStop && !Focused)
        Focus();

      if (Math.Abs(mouseX - ea.X) <= deltaX && Math.Abs(mouseY - ea.Y) <= deltaY)
      {
        // Example: with 40-pixel cells, pressing at x = 35 and releasing at x = 45 stays within 16
        // pixels but gives columns 0 and 1, so it is rejected.
        int line = ea.Y / cellHeight;
        int column = ea.X / cellWidth;
        if (mouseLine == line && mouseColumn == column) return true;
      }
    }
    return false;
  }

  #endregion
  #region mouse handling
  protected override void OnMouseDown(MouseEventArgs ea)
  {
    base.OnMouseDown(ea);
    // Stores press position, buttons and cell so OnMouseUp and OnDoubleClick can compare against
    // them.
    mouseButtons = ea.Button;
    mouseX = ea.X;                     // position where it was pressed
    mouseY = ea.Y;
    mouseLine = mouseY / cellHeight;
    mouseColumn = mouseX / cellWidth;
  }

  protected override void OnMouseUp(MouseEventArgs ea)
  {
    // Ctrl and Shift choose the action. When the click targets another cell (or oneHolder's first
    // line, or an OutsideDigits), it acts there without moving the selection. Otherwise the cell
    // is selected first and the action applies to the game's current cell. Afterwards, unless
    // Common.IsNone holds, focus returns to the game grid.
    base.OnMouseUp(ea);               // control may be moved within base method
    if (IsToProcessMouseUp(ea))
    {
      bool isShift = Common.IsShift;
      bool isControl = Common.IsControl;
      GameDigits game = gameHolder;
      int mLine = mouseLine;
      int mColumn = mouseColumn;
      bool isGame = this == game;
      // oneHolder's first line is handled apart from its other cells and skips the CanSelectCell
      // test.
      bool isOnLine = this == oneHolder && mLine == 0;

      if (Common.IsAlt || !isOnLine && !CanSelectCell(mLine, mColumn)) return;

      // On that line a plain click acts like Ctrl.
      if (isOnLine && !isControl && !isShift)
        isControl = true;
      int digit = GetDigit(mLine, mColumn);
      if (isControl || isShift)
      {
        if (isOnLine || this is OutsideDigits || mLine != currentLine || mColumn != currentColumn)
        {
          // In the game grid: clicking a digit with Shift, or a stateless digit, makes it current,
          // while Ctrl on a stated digit clears it. On an empty cell the current digit is cleared
          // from proposals (Ctrl+Shift), written (Ctrl) or proposed (Shift).
          if (isGame)
          {
            if (digit > 0)
            {
              if (isShift || !HasDigitState(mLine, mColumn))
                SetCurrent(digit);
              else
                game.ClearDigit(mLine, mColumn);
            }
            else
            {
              digit = GetCurrent();
              if (isControl && isShift)
                game.ClearPropose(digit, mLine, mColumn);
              else if (isControl)
                game.ProcessDigit(digit, mLine, mColumn);
              else
                game.ProposeDigit(digit, mLine, mColumn);
            }
          }
          else
          {
            // In other holders the clicked digit acts on the game's current cell. An empty cell
            // gets it removed from proposals, written or proposed. A filled cell is cleared by
            // Ctrl, then rewritten with it when Shift is also down, while Shift alone makes it
            // current.
            if (!game.HasDigit())
            {
              if (isControl && isShift)
                game.ClearPropose(digit);
              else if (isControl)
                game.ProcessDigit(digit);
              else
                game.ProposeDigit(digit);
            }
            else
            {
              if (isControl)
              {
                game.ClearDigit();
                if (isShift)
                  game.ProcessDigit(digit);
              }
              else if (isShift)
                SetCurrent(digit);
            }
          }
          if (!isGame && !Common.IsNone)      // focus return
            game.Focus();

          return;
        }
      }

      // Plain click, or a modified click on the already current cell: select it, then apply the
      // modifiers to the game's current cell with the current digit.
      SelectCell(mLine, mColumn);
      if (!game.HasDigit())
      {
        if (isControl && isShift)
          game.ClearPropose();
        else if (isControl)
          game.ProcessDigit();
        else if (isShift)
          game.ProposeDigit();
      }
      else
      {
        if (isControl)
        {
          game.ClearDigit();
          if (isShift)
            game.ProcessDigit();
        }
        else if (isShift)
          SetCurrent(digit);
      }

      if (!isGame && !Common.IsNone)      // focus return
        game.Focus();
    }
  }

  protected override void OnDoubleClick(EventArgs ea)
  {
    base.OnDoubleClick(ea);
    GameDigits game = gameHolder;
    // A double click toggles the game's current cell: clear it when it holds a digit, otherwise
    // write the current digit.
    if (CanChange && Common.IsNone && CanSelectCell(mouseLine, mouseColumn))
    {
      if (game.HasDigit())
        game.ClearDigit();
      else
        game.ProcessDigit();
    }
  }

  protected override void OnMouseWheel(MouseEventArgs ea)
  {
    base.OnMouseWheel(ea);
    bool control = Common.IsControl;
    // Wheel up gives Up, or Left with Ctrl; wheel down gives Down, or Right with Ctrl. Adding
    // Shift routes the key to allHolder in ProcessKey.
    Keys keys = Math.Sign(ea.Delta) > 0 ? control ? Keys.Left : Keys.Up : control ? Keys.Right : Keys.Down;
    if (Common.IsShift) keys |= Keys.Shift;
    ProcessKey(keys);
  }
  #endregion

  #region control process
  /// <summary>
  /// Present only on game holders.
  /// </summary>
  private MoveControlService moveService;
  /// <summary>
  /// Static switches shared by all holders: ShowOnly blocks changes and lets CanBeCurrent accept
  /// any digit, and CanProcess gates all selection.
  /// </summary>
  public static bool ShowOnly;
  public static bool CanProcess = true;

  public static bool ReturnFocus()
  {
    // Calls Focus and then Select on the target; the result reports only whether Focus succeeded.
    Control target = lastFocus != null ? lastFocus : gameHolder;
    bool result = target.Focus();
    target.Select();
    return result;
  }

  protected bool FocusReturned()
  {
    // Holders that cannot select or are not tab stops pass focus back and report true when that
    // worked.
    return (!canSelect || !TabStop) && ReturnFocus();
  }

  // ---- undo/redo
  public virtual bool CanUndo { get { return false; } }
  /// <summary>
  /// Base holders support no undo and ignore typed digits; subclasses override these.
  /// </summary>
  public virtual bool CanRedo { get { return false; } }
  public virtual void FullUndo() {}
  public virtual void FullRedo() {}
  public virtual void ProcessUndo() {}
  public virtual void ProcessRedo() {}
  public virtual void ProcessDigit(int digit) {}

  // ---- keyboard handling
  protected override bool IsInputChar(char charCode)
  {
    // Plain digits and control characters are left to ProcessKey. Other characters are matched
    // against GameSymbols in upper and then lower case, and a match becomes digit index + 1. It is
    // written, or proposed in the game when Shift is down.
    if (Common.IsAlt || Common.IsControl) return false;
    if (char.IsDigit(charCode) || char.IsControl(charCode)) return false;

    int n = GameSymbols.IndexOf(char.ToUpper(charCode));
    if (n < 0)
      n = GameSymbols.IndexOf(char.ToLower(charCode));
    if (n < 0) return false;

    if (!Common.IsShift)
      ProcessDigit(n + 1);
    else
      gameHolder.ProposeDigit(n + 1);
    return true;
  }

  public virtual bool ProcessKey(Keys keyData)
  {
    if (!CanSelect || FocusReturned()) return false;
    Keys keyCode = keyData & Keys.KeyCode;
    Keys modifiers = keyData & Keys.Modifiers;
    bool ctrl = (modifiers & Keys.Control) != 0;
    bool shift = (modifiers & Keys.Shift) != 0;
    bool alt = (modifiers & Keys.Alt) != 0;
    bool noModifiers = (modifiers & Keys.Modifiers) == 0;
    // isAlpha covers the top-row digit keys, isDigit the numeric keypad.
    bool isAlpha = keyCode >= Keys.D0 && keyCode <= Keys.D9;
    bool isDigit = keyCode >= Keys.NumPad0 && keyCode <= Keys.NumPad9;
    bool isArrow = keyCode >= Keys.Left && keyCode <= Keys.Down;
    bool isPageOrHome = keyCode >= Keys.Prior && keyCode <= Keys.Home;
    // Shift+arrow outside allHolder is forwarded to allHolder as a plain arrow.
    bool processControl = shift && !alt && !ctrl && isArrow && this != allHolder;
    // Ctrl with PageUp, PageDown, End or Home jumps to the first or last selectable cell.
    bool arrowPage = ctrl && !shift && !alt && isPageOrHome;
    bool borders = arrowPage || noModifiers && (isArrow || isPageOrHome);

    // ---- nothing to process in this control
    if (!noModifiers && !isAlpha && !isDigit && !borders && !arrowPage && !processControl)
      return false;

    if (isAlpha || isDigit)
    {
      GameDigits game = gameHolder;
      bool has = game.HasDigit();
      // Key offset gives the digit: Keys.D5 or Keys.NumPad5 both give 5, and 0 is later ignored by
      // SetCurrent.
      int digit = keyCode - (isDigit ? Keys.NumPad0 : Keys.D0);
      // Alt alone, or a game cell whose digit has no state, only changes the current digit.
      if (modifiers == Keys.Alt || has && !game.HasDigitState())
      {
        SetCurrent(digit);
        return true;
      }
      if (!alt)
      {
        // No modifier writes the digit and Ctrl+Shift removes it from all proposals. On an empty
        // game cell Shift proposes it and Ctrl removes that proposal, while on a filled one either
        // modifier makes it current.
        if (!shift && !ctrl)
          ProcessDigit(digit);
        else if (shift && ctrl)
          game.ClearAllProposed(digit);
        else if (!has)
        {
          if (shift && !ctrl)
            game.ProposeDigit(digit);
          else if (!shift && ctrl)
            game.ClearPropose(digit);
        }
        else
          SetCurrent(digit);
        return true;
      }
    }
    if (processControl)
      return allHolder.ProcessKey(keyCode);

    if (borders)
    {
      // Ctrl+End and Ctrl+PageDown start past the last cell and step back; Ctrl+Home and
      // Ctrl+PageUp start before the first and step forward.
      bool end = ctrl && (keyCode == Keys.End || keyCode == Keys.Next);
      bool home = ctrl && (keyCode == Keys.Home || keyCode == Keys.Prior);
      int line = currentLine;
      int column = currentColumn;
      if (home)
      {
        if (canMoveVertical)
          MoveVertical(column, -1, +1);

        if (canMoveHorizontal)
          MoveHorizontal(line, -1, +1);
      }
      else if (end)
      {
        if (canMoveVertical)
          MoveVertical(column, lines, -1);

        if (canMoveHorizontal)
          MoveHorizontal(line, columns, -1);
      }
      else
      {
        // Home, End, PageUp and PageDown start one step outside the grid so the first step lands
        // on the edge cell, falling back to the other axis when movement along the preferred one
        // is disabled.
        int upDown = 0;
        int leftRight = 0;
        int newLine = line;
        int newColumn = column;

        switch (keyCode)
        {
        case Keys.Up:
          if (canMoveVertical)
            upDown = -1;
          break;

        case Keys.Down:
          if (canMoveVertical)
            upDown = +1;
          break;

        case Keys.Left:
          if (canMoveHorizontal)
            leftRight = -1;
          break;

        case Keys.Right:
          if (canMoveHorizontal)
            leftRight = +1;
          break;

        case Keys.Home:
          if (canMoveHorizontal)
          {
            newColumn = -1;
            leftRight = +1;
          }
          else if (canMoveVertical)
          {
            newLine = -1;
            upDown = +1;
          }
          break;

        case Keys.End:
          if (canMoveHorizontal)
          {
            newColumn = columns;
            leftRight = -1;
          }
          else if (canMoveVertical)
          {
            newLine = lines;
            upDown = -1;
          }
          break;

        case Keys.PageUp:
          if (canMoveVertical)
          {
            newLine = -1;
            upDown = +1;
          }
          else if (canMoveHorizontal)
          {
            newColumn = -1;
            leftRight = +1;
          }
          break;

        case Keys.PageDown:
          if (canMoveVertical)
          {
            newLine = lines;
            upDown = -1;
          }
          else if (canMoveHorizontal)
          {
            newColumn = columns;
            leftRight = -1;
          }
          break;
        }

        if (upDown != 0)
          MoveVertical(newColumn, newLine, upDown);
        if (leftRight != 0)
          MoveHorizontal(newLine, newColumn, leftRight);
      }
    }
    // Only navigation keys report handled here; digit keys returned earlier.
    return borders;
  }

  /// <summary>
  /// Steps delta lines from the start, wrapping at the grid edge, until CanMoveToCell accepts a
  /// cell, then selects it. The first pass stays in one column for nine steps. If it finds nothing,
  /// MoveToNext is set temporarily and a second pass moves to the adjacent column at each wrap for
  /// up to 81 steps.
  /// </summary>
  private void MoveVertical(int newColumn, int newLine, int delta)
  {
    int counter = 0;
    int line = newLine;
    int column = newColumn;
    while (true)
    {
      ++counter;
      line += delta;
      if (line < 0 || line == lines)
      {
        line = line < 0 ? lines - 1 : 0;
        if (MoveToNext)
        {
          column += delta;
          if (column < 0) column = 8;
          if (column > 8) column = 0;
        }
      }
      if (CanMoveToCell(line, column))
      {
        SelectCell(line, column);
        return;
      }

      if (MoveToNext && counter < 81) continue;
      if (MoveToNext || counter >= 9) break;
    }
    // The retry runs only when MoveToNext was off, and the field is reset afterwards.
    if (!MoveToNext)
    {
      MoveToNext = true;
      MoveVertical(newColumn, newLine, delta);
      MoveToNext = false;
    }
  }

  /// <summary>
  /// Same two-pass search as MoveVertical with lines and columns swapped.
  /// </summary>
  private void MoveHorizontal(int newLine, int newColumn, int delta)
  {
    int counter = 0;
    int line = newLine;
    int column = newColumn;
    while (true)
    {
      ++counter;
      column += delta;
      if (column < 0 || column == columns)
      {
        column = column < 0 ? columns - 1 : 0;
        if (MoveToNext)
        {
          line += delta;
          if (line < 0) line = 8;
          if (line > 8) line = 0;
        }
      }
      if (CanMoveToCell(line, column))
      {
        SelectCell(line, column);
        return;
      }

      if (MoveToNext && counter < 81) continue;
      if (MoveToNext || counter >= 9) break;
    }
    if (!MoveToNext)
    {
      MoveToNext = true;
      MoveHorizontal(newLine, newColumn, delta);
      MoveToNext = false;
    }
  }

  // ---- focusing
  protected override void OnGotFocus(EventArgs ea)
  {
    base.OnGotFocus(ea);
    // lastFocus records this holder only when it keeps focus.
    if (FocusReturned()) return;     // focus must be returned to gameHolder
    RefreshAll();
    lastFocus = this;
  }

  protected override void OnLostFocus(EventArgs ea)
  {
    base.OnLostFocus(ea);
    RefreshAll();
  }

  // ---- current field
  public virtual void SelectCell(int line, int column)
  {
    // Only gameHolder and allHolder repaint a moving current-cell mark; others just keep the
    // position.
    if (this == gameHolder || this == allHolder)
      if (line != currentLine || column != currentColumn)
      {
        ClearCurrentField();
        currentLine = line; currentColumn = column;
        PaintCurrentField();
      }
    // Selecting a cell makes its digit current when setCurrent is on; an empty cell gives 0, which
    // SetCurrent ignores.
    if (setCurrent)
    {
      int digit = GetDigit(line, column);
      if (digit != GetCurrent())
        SetCurrent(digit);
    }
  }

  // ---- selection
  public static bool CanBeCurrent(int digit)
  {
    // A digit can become current while the game shows it fewer than nine times, or while ShowOnly
    // is set or the game is finished.
    GameDigits game = gameHolder;
    return digit > 0 && (game.GetCount(digit) < 9 || ShowOnly || game.IsFinished);
  }

  public static int GetCurrent()
  {
    // The current digit is whatever sits in oneHolder's current cell.
    return oneHolder.GetDigit();
  }

  public static void ResetCurrent()
  {
    // Re-applies the current digit so highlights follow a changed ShowCurrent.
    SetCurrent(GetCurrent());
  }

  public static void SetCurrent(int digit)
  {
    // Zero is ignored. When CanBeCurrent refuses the digit, oneHolder and allHolder keep their
    // cell, but the game and every OutsideDigits still highlight it.
    if (digit == 0) return;
    if (CanBeCurrent(digit))
    {
      oneHolder.SetCurrent(digit);
      allHolder.SetCurrent(digit);
    }
    gameHolder.SetSelected(digit);
    IEnumerator oc = outsideDigits.GetEnumerator();
    while(oc.MoveNext())      // OutsideDigits have not CanBeCurrent() method
      ((OutsideDigits)oc.Current).SetSelected(digit);
  }

  protected bool IsCurrentLineColumn(int line, int column)
  {
    // Matches only while selection is allowed, shown, and not being cleared by ClearCurrentField.
    return canSelect && ShowSelect && !clearCurrent && line == currentLine && column == currentColumn;
  }
  protected bool IsCurrent(int line, int column)
  {
    return (this == allHolder || this == gameHolder) && IsCurrentLineColumn(line, column);
  }
  protected bool IsCurrent()
  {
    return IsCurrent(currentLine, currentColumn);
  }

  protected Rectangle GetRectangle(int line, int column)
  {
    int x = cellWidth * column;
    int y = cellHeight * line;
    return Rectangle.FromLTRB(x, y, x + cellWidth, y + cellHeight);
  }

  /// <summary>
  /// Base holders allow every cell; subclasses restrict selection and keyboard moves.
  /// </summary>
  protected virtual bool CanSelectCell(int line, int column) { return true; }
  protected virtual bool CanMoveToCell(int line, int column) { return CanSelectCell(line, column); }
  #endregion
  #region digit handling
  protected bool HasDigit(int line, int column)
  {
    return GetDigit(line, column) != 0;
  }

  protected void SetDigit(int line, int column, int digit)
  {
    // Writes at or beyond the grid size are ignored.
    if (line >= lines || column >= columns) return;
    // The state bits are kept and the digit ORed into the low nibble; the value is not masked, so
    // it must fit in four bits.
    digits[line, column] = (byte)(digits[line, column] & DigitComp);
    digits[line, column] |= (byte)digit;
  }

  /// <summary>
  /// Clears both digit and state, leaving the byte zero.
  /// </summary>
  protected void ClearDigit(int line, int column)
  {
    SetDigit(line, column, 0);
    SetDigitState(line, column, 0);
  }

  protected virtual bool HasDigitState(int line, int column)
  {
    return GetDigitState(line, column) != 0;
  }

  public int GetDigit(int line, int column)
  {
    // Indexes at or beyond the grid size read as empty.
    return line >= lines || column >= columns ? 0 :
      digits[line, column] & DigitMask;
  }

  public int GetDigitState(int line, int column)
  {
    // Example: byte 0x23 gives (0x23 & 0x30) >> 4 = 2.
    return line >= lines || column >= columns ? 0 :
      (digits[line, column] & StateMask) >> StateShift;
  }

  public void SetDigitState(int line, int column, int state)
  {
    if (line >= lines || column >= columns) return;
    // Example: state 2 on byte 0x13 gives (0x13 & 0xCF) | 0x20 = 0x23, with the digit 3 kept.
    digits[line, column] = (byte)(digits[line, column] & StateComp);
    digits[line, column] |= (byte)(state << StateShift & StateMask);
  }

  /// <summary>
  /// Raw byte of the current cell, digit and state together.
  /// </summary>
  protected byte CurrentCell { get { return digits[currentLine, currentColumn]; } }
  protected bool CanSelectCurrentCell { get { return CanSelectCell(currentLine, currentColumn); } }

  public void GroupIsChanged()
  {
    groupDigits.GroupIsChanged(currentLine, currentColumn);
  }

  protected int GetDigit() { return GetDigit(currentLine, currentColumn); }
  protected bool HasDigit() { return HasDigit(currentLine, currentColumn); }
  protected bool HasDigitState() { return HasDigitState(currentLine, currentColumn); }

  public int GetDigitCount()
  {
    return GetDigitCount(true, true);
  }
  public int GetDigitCount(bool withState, bool withoutState)
  {
    return GetDigitCount(withState, withoutState, 0);
  }
  public int GetDigitCount(bool withState, bool withoutState, int digit)
  {
    return ProcessDigits(withState, withoutState, false, false, digit);
  }

  public bool HasDigits(bool withState)
  {
    // Maps true to cells with state only and false to cells without state only.
    if (!withState)
      return HasDigits(false, true);

    return HasDigits(true, false);
  }

  public bool HasDigits(bool withState, bool withoutState)
  {
    return ProcessDigits(withState, withoutState, true) > 0;
  }

  public int ProcessDigits(bool withState, bool withoutState, bool oneOnly)
  {
    return ProcessDigits(withState, withoutState, oneOnly, false, 0);
  }
  /// <summary>
  /// Walks every cell, counting nonzero digits that match forDigit (0 matches any) and the state
  /// filter. Matches are cleared when clear is set, and the walk stops at the first one when
  /// oneOnly is set.
  /// </summary>
  public int ProcessDigits(bool withState, bool withoutState, bool oneOnly, bool clear, int forDigit)
  {
    int count = 0;
    for (int line = 0; line < lines; line++)
      for (int column = 0; column < columns; column++)
      {
        int digit = GetDigit(line, column);
        if (digit != 0)
        {
          if (forDigit == 0 || forDigit == digit)
          {
            bool written = HasDigitState(line, column);
            // written picks withState, otherwise withoutState; passing both true counts every
            // digit.
            if (written && withState || !written && withoutState)
            {
              ++count;
              if (clear)
                ClearDigit(line, column);
              if (oneOnly)
                return count;
            }
          }
        }
      }

    return count;
  }

  public static void ClearDigitsCounts()
  {
    allHolder.ClearDigitCounts();
    oneHolder.ClearDigitCounts();
  }

  public static void SetDigitsCounts()
  {
    allHolder.SetDigitCounts();
    oneHolder.SetDigitCount();
  }

  public void ClearCells()
  {
    // Erases every digit and state in this holder and repaints.
    ArrayService.Clear(digits);
    RefreshAll();
  }

  public static void RemoveFromRefreshList(Control control)
  {
    holders.Remove(control);
  }

  public static void RefreshAllControls(bool forGradient)
  {
    // Iterating backwards lets RemoveAt drop dead entries without skipping the next one. With
    // forGradient, only holders that can be gradient are repainted.
    for (int i = holders.Count - 1; i >= 0; i--)
    {
      DigitsHolder holder = (DigitsHolder)holders[i];
      if(!Common.IsValid(holder))
        holders.RemoveAt(i);
      else if(!forGradient || holder.canBeGradient)
        if (holder.Visible)
          holder.RefreshAll();
    }
  }

  protected byte MakeByte(int line, int column, bool flag)
  {
    // Cell index ORed with bit 7 for flag, plus one so a valid entry never equals zero, the empty
    // marker.
    return (byte)((DigitsService.CellIndex(line, column) | (flag ? 1 << 7 : 0)) + 1);
  }

  protected int GetByteLine(byte data)
  {
    return ((data - 1) & 0x7F) / 9;
  }

  protected int GetByteColumn(byte data)
  {
    return ((data - 1) & 0x7F) % 9;
  }

  /// <summary>
  /// Reads bit 7 directly; for indexes below 127 the plus one never carries into it.
  /// </summary>
  protected bool GetByteFlag(byte data)
  {
    return (data & 1 << 7) != 0;
  }

  protected byte MakeProposed(int line, int column, bool second)
  {
    return MakeByte(line, column, second);
  }

  protected int ProposedLine(byte proposed)
  {
    return GetByteLine(proposed);
  }

  protected int ProposedColumn(byte proposed)
  {
    return GetByteColumn(proposed);
  }

  /// <summary>
  /// True when the proposal's group bit equals NextProposed.
  /// </summary>
  protected bool FromCurrentGroup(byte proposed)
  {
    return NextProposed == ((proposed & 1 << 7) != 0);
  }

  protected bool MatchProposed(byte proposed, int line, int column, bool second, bool both)
  {
    // Zero is an empty slot and never matches.
    if (proposed == 0) return false;
    int value = MakeProposed(line, column, second);
    if (both)
    {
      // With both, the group bit is masked off so proposals from either group match.
      proposed &= 0x7F;
      value &= 0x7F;
    }
    return value == proposed;
  }

  protected byte[] GetProposed(int line, int column, bool second, bool both)
  {
    // Two passes: count matches, then fill an array of that size with the digits 1–9 whose rows
    // name the cell. Returns null when there are none.
    int count = 0;
    if (proposed != null)
    {
      for (int digit = 0; digit < 9; digit++)
        for (int ind = 0; ind < N; ind++)
          if (MatchProposed(proposed[digit, ind], line, column, second, both))
            ++count;
    }
    if (count == 0) return null;

    byte[] result = new byte[count];
    int index = 0;
    for (int digit = 0; digit < 9; digit++)
      for (int ind = 0; ind < N; ind++)
        if (MatchProposed(proposed[digit, ind], line, column, second, both))
          result[index++] = (byte)(digit + 1);

    return result;
  }

  protected byte MakeProposed(int line, int column)
  {
    return MakeProposed(line, column, NextProposed);
  }
  protected bool MatchProposed(byte proposed, int line, int column)
  {
    return MatchProposed(proposed, line, column, NextProposed, false);
  }

  /// <summary>
  /// Repaints proposal cells only when the value changes and refresh is set.
  /// </summary>
  public void SetShowProposed(bool value, bool refresh)
  {
    if (showProposed != value)
    {
      showProposed = value;
      if (refresh)
        RefreshProposed();
    }
  }

  // ---- properties
  public bool HasProposed
  {
    // True as soon as any slot in proposed is nonzero.
    get
    {
      if (proposed != null)
        for (int i = 0; i < 9; i++)
          for (int j = 0; j < N; j++)
            if (proposed[i, j] != 0)
              return true;
      return false;
    }
  }

  public bool ShowProposed { set { SetShowProposed(value, true); } }

  // selection
  public bool InSelected(int line, int column)
  {
    // True when selection display is on and selectedDigits names this cell.
    if (ShowSelected && selectedDigits != null)
      foreach (byte b in selectedDigits)
        if (b != 0 && GetByteLine(b) == line && GetByteColumn(b) == column)
          return true;

    return false;
  }

  /// <summary>
  /// Static switch; ShowSelected is false on every holder while it is off.
  /// </summary>
  public static bool ShowCurrent
  {
    get { return showCurrent; }
    set
    {
      if (showCurrent != value)
      {
        showCurrent = value;
        ResetCurrent();
      }
    }
  }

  public bool ShowSelected
  {
    get { return showCurrent && showSelected; }
    set
    {
      if (showSelected != value)
      {
        showSelected = value;
        RefreshSelected();
      }
    }
  }

  /// <summary>
  /// Refreshes selected cells other than the current one with paintIt false, then calls PaintAll
  /// once.
  /// </summary>
  protected void RefreshSelected()
  {
    foreach (byte b in selectedDigits)
    {
      if (b != 0)
      {
        int line = GetByteLine(b);
        int column = GetByteColumn(b);
        if (line != currentLine || column != currentColumn)
          RefreshCell(line, column, false);
      }
    }
    PaintAll();
  }

  int digitSelected;

  /// <summary>
  /// Holders without a selectedDigits array ignore selection.
  /// </summary>
  public void SetSelected(int digit)
  {
    if (selectedDigits == null) return;
    // With highlighting on and a new digit, the old cells are first repainted unhighlighted by
    // turning showSelected off for one refresh.
    if (ShowSelected && digitSelected != digit)
    {
      showSelected = false; // the former digit's cells are painted as not selected
      RefreshSelected();
      showSelected = true;
    }
    digitSelected = digit;
    // Rebuilds the list with one MakeByte entry per cell holding the digit, so selectedDigits
    // needs room for every such cell.
    ArrayService.Clear(selectedDigits);
    int ind = 0;
    for (int line = 0; line < lines; line++)
    {
      for (int column = 0; column < columns; column++)
      {
        if (GetDigit(line, column) == digit)
        {
          selectedDigits[ind] = MakeByte(line, column, false);
          if (ShowSelected)
            RefreshCell(line, column, false);
          ++ind;
        }
      }
    }
    PaintAll();
  }
  #endregion
  #region public methods
  public Size GetSize(Size size)
  {
    // The extra pixel lets the last grid line fit; the control is resized to the result.
    size.Width = cellWidth * columns + 1;
    size.Height = cellHeight * lines + 1;
    Size = size;
    return size;
  }

  /// <summary>
  /// Makes cells square and resizes the control to fit the grid.
  /// </summary>
  public Size SetCellSize(int value)
  {
    cellWidth = cellHeight = value;
    return GetSize(Size.Empty);
  }
  #endregion
  #region private methods
  /// <summary>
  /// Set only inside ClearCurrentField.
  /// </summary>
  bool clearCurrent;

  Brush SetBackBrush(Rectangle rect)
  {
    if (GradientBack)
    {
      // Gradient direction flips when backGradient is set, and flips again for the current cell
      // while showReverted is on. The caller disposes the returned brush.
      bool reverted = backGradient;
      if (showReverted && isCurrentCell)
        reverted = !reverted;
      Color color1 = reverted ? GradColor2 : GradColor1;
      Color color2 = reverted ? GradColor1 : GradColor2;
      return new LinearGradientBrush(rect, color1, color2, gradientMode);
    }
    return new SolidBrush(cellsColor);
  }
  #endregion
}
