using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;

/// <summary>
/// Общие свойства множеств, размещаемых вне основной матрицы
/// </summary>
abstract class OutsideDigits
  : DigitsHolder
{
  protected const int digitsLine = 0;
  protected const int digitsGroup = 1;
  protected const int digitsColumn = 2;

  /// <summary>
  /// Общие список для массивов exist[] всех наборов
  /// </summary>
  protected static ArrayList exists = new ArrayList();

  /// <summary>
  /// Показывать ли отсутствующие цифры в данном наборе
  /// </summary>
  protected bool showFilled = true;

  internal static bool PlaceCurrent = true;

  /// <summary>
  /// Массив логических признаков цифр, учитываемых в данном наборе
  /// </summary>
  protected bool[] exist = new bool[9];

  /// <summary>
  /// Вспомогательный список, в который помещаются отсутствующие цифры перед их размещением
  /// </summary>
  protected ArrayList list = new ArrayList();

  /// <summary>
  /// Конструктор
  /// </summary>
  public OutsideDigits( int lines, int columns )
    : base( lines, columns, true )
  {
    canSelect = false;
    TabStop = false;
    sameColor = Color.Coral;
    stateColors[0] = Color.DarkCyan;
    SetMenuItems();
    // Every set's exist[] joins one shared list, which CellDigits merges to find the digits a cell
    // can still take.
    exists.Add( exist ); // для расчета неиспользованных цифр
  }

  /// <summary>
  /// Устанавливает режим отображения цифр
  /// </summary>
  public static bool ShowDigits
  {
    set
    {
      IEnumerator enumerator = outsideDigits.GetEnumerator();
      while ( enumerator.MoveNext() )
      {
        OutsideDigits od = (OutsideDigits)enumerator.Current;
        if ( od.showDigits != value )
        {
          od.showDigits = value;
          od.RefreshAll();
        }
      }
    }
  }
  /// <summary>
  /// Перерисовывает все множества
  /// </summary>
  public static void RefreshAllControls()
  {
    IEnumerator enumerator = outsideDigits.GetEnumerator();
    while ( enumerator.MoveNext() )
      ( (OutsideDigits)enumerator.Current ).RefreshAll();
  }
  public static void SetForEach( string name, object value )
  {
    IEnumerator enumerator = outsideDigits.GetEnumerator();
    while ( enumerator.MoveNext() )
      Common.SetProperty( enumerator.Current, name, value );
  }
  public static Color CommonSameColor
  {
    set
    {
      IEnumerator enumerator = outsideDigits.GetEnumerator();
      while ( enumerator.MoveNext() )
        ( (OutsideDigits)enumerator.Current ).SameColor = value;
    }
  }
  public static Color CommonDigitColor
  {
    set
    {
      IEnumerator enumerator = outsideDigits.GetEnumerator();
      while ( enumerator.MoveNext() )
        ( (OutsideDigits)enumerator.Current ).DigitColor = value;
    }
  }
  static bool showCurrent;

  public static bool ShowCurrent
  {
    get { return showCurrent; }
    set
    {
      if ( showCurrent != value )
      {
        showCurrent = value;
        SetForEach( "ShowSelected", value );
      }
    }
  }

  /// <summary>
  /// ShowFilled compares against this field to decide whether to show anything, while the slot
  /// count comes from Values.MaxDigits.
  /// </summary>
  internal static int maxDigits = 5;
  public static int MaxDigits
  {
    set
    {
      if ( Values.MaxDigits != value )
      {
        Values.MaxDigits = value;
        IEnumerator enumerator = outsideDigits.GetEnumerator();
        while ( enumerator.MoveNext() )
          ( (OutsideDigits)enumerator.Current ).SetMaxDigits( value );
      }
    }
  }
  /// <summary>
  /// Only LineDigits has 9 lines, and its digit slots run across columns. The other sets keep their
  /// columns and resize their lines.
  /// </summary>
  protected void SetMaxDigits( int digits )
  {
    // строки меняются местами
    if ( lines == 9 )
      SetLinesColumns( lines, digits );
    else
      SetLinesColumns( digits, columns );
  }

  void SetMenuItems()
  {
    ContextMenuEx cm = ContextMenuEx.GetContextMenu( this );
    EventHandler selected = new EventHandler( MenuItem_Selected );
    cm.Add( "Current", selected );
    // A single-column set gets neither placement nor group items.
    bool one = columns == 1;
    if ( !one )
    {
      cm.Add( "SetPlace", selected );
      cm.AddSeparator();
      cm.Add( "SetGroup", selected );
      cm.Add( "DblGroup", selected );
      cm.AddSeparator();
    }
    cm.Add( "DblEdges", selected );
    cm.Popup += new EventHandler( ContextMenu_Popup );
  }
  void ContextMenu_Popup( object sender, EventArgs ea )
  {
    IEnumerator enumerator = ( (Menu)sender ).MenuItems.GetEnumerator();
    while ( enumerator.MoveNext() )
    {
      MenuItemEx mi = (MenuItemEx)enumerator.Current;
      switch ( mi.Name )
      {
        case "Current":
          mi.Checked = showCurrent;
          // The item can be toggled only while DigitsHolder.ShowCurrent is on.
          mi.Enabled = DigitsHolder.ShowCurrent;
          break;
        case "SetPlace": mi.Checked = PlaceCurrent; break;
      }
    }
  }
  void MenuItem_Selected( object sender, EventArgs ea )
  {
    switch ( ( (MenuItemEx)sender ).Name )
    {
      case "Current": ShowCurrent = !showCurrent; break;
      case "SetPlace": PlaceCurrent = !PlaceCurrent; break;
      case "DblGroup": SetForEach( "ThickGroup", !thickGroup ); break;
      case "SetGroup": SetForEach( "SameGroups", !sameGroups ); break;
      case "DblEdges": SetForEach( "ThickEdges", !thickEdges ); break;
    }
  }
  protected override bool CanSelectCell( int line, int column )
  {
    return HasDigit( line, column );
  }
  protected override void OnMouseUp( MouseEventArgs ea )
  {
    if ( IsToProcessMouseUp( ea ) )
    {
      int line = mouseLine;
      int column = mouseColumn;
      if ( CanSelectCell( line, column ) )
      {
        // With placement on and Common.IsNone true, a click places the digit on the board instead
        // of selecting it.
        if ( PlaceCurrent && Common.IsNone )
          PlaceInSet( GetDigit( line, column ) );
        else
          base.OnMouseUp( ea );
      }
    }
  }
  /// <summary>
  /// Попытка поместить цифру в доску
  /// </summary>
  /// <param name="digit">Помещаемая цифра</param>
  protected abstract void PlaceInSet( int digit );

  /// <summary>
  /// The refresh flag is raised only when a slot really changes, so unchanged strips are not
  /// repainted.
  /// </summary>
  void SetDigit( int line, int column, int digit, ref bool refresh )
  {
    int currentDigit = GetDigit( line, column );
    if ( digit != currentDigit )
    {
      SetDigit( line, column, digit );
      refresh = true;
    }
  }
  public virtual void FillDigitsOnly( int line, int column )
  {
    // Drawing is switched off so that only exist[] is recomputed. The previous mode is restored
    // afterwards.
    bool mode = showFilled;
    showFilled = false;
    FillDigits( line, column );
    showFilled = mode;
  }
  /// <summary>
  /// Заполнение цифрами хотя бы части набора
  /// </summary>
  public abstract void FillDigits( int line, int column );

  /// <summary>
  /// Получение из матрицы цифр, не используемых в рассматриваемом элементе
  /// </summary>
  public void FillDigits( int lineBeg, int lineEnd, int columnBeg, int columnEnd )
  {
    // Zero marks an empty board cell and is skipped. Only digits 1 to 9 set flags.
    ArrayService.Clear( exist ); // очищаем массив
    int line, column, digit;
    for ( line = lineBeg; line <= lineEnd; line++ )
      for ( column = columnBeg; column <= columnEnd; column++ )
      {
        digit = gameHolder.GetDigit( line, column );
        if ( digit != 0 )
          exist[digit - 1] = true;
      }
    int digits = lineBeg == lineEnd ? digitsLine : columnBeg == columnEnd ? digitsColumn : digitsGroup;
    if ( showFilled )
      ShowFilled( lineBeg, columnBeg, digits );
  }
  public void ShowFilled( int line, int column, int digits ) // 0: line, 1: group, 2: column
  {
    list.Clear(); // очищаем массив
    int digit;
    for ( digit = 1; digit <= 9; digit++ ) // просматриваем массив и размещаем отсутствующие цифры в list
      if ( !exist[digit - 1] )
        list.Add( digit );
    int valuesCount = list.Count;
    bool refresh = false;
    // When more digits are missing than maxDigits, every slot is cleared rather than showing a
    // partial list. With 6 missing and a limit of 5, nothing is shown.
    bool show = valuesCount <= maxDigits;
    bool onLine = digits == digitsLine;
    bool onColumn = digits == digitsColumn;
    for ( int n = 0; n < Values.MaxDigits; n++ )
    {
      // Missing digits fill the slots from slot 0 in ascending order, and the slots after them are
      // zeroed.
      digit = show && n < valuesCount ? (int)list[n] : 0;
      if ( onLine )
        SetDigit( line, n, digit, ref refresh );
      else if ( onColumn )
        SetDigit( n, column, digit, ref refresh );
      else
        SetDigit( n, 0, digit, ref refresh );
    }
    // The selection is reapplied because the digits under it may have moved.
    SetSelected( DigitsHolder.GetCurrent() );
    if ( showDigits )
      if ( refresh && Visible )
      {
        int lineBeg, lineEnd, columnBeg, columnEnd;
        if ( onLine )
        {
          lineBeg = lineEnd = line;
          columnBeg = 0;
          columnEnd = Values.MaxDigits - 1;
        }
        else if ( onColumn )
        {
          columnBeg = columnEnd = column;
          lineBeg = 0;
          lineEnd = Values.MaxDigits - 1;
        }
        else
        {
          columnBeg = 0;
          columnEnd = 0;
          lineBeg = 0;
          lineEnd = Values.MaxDigits - 1;
        }
        RefreshRegion( lineBeg, lineEnd, columnBeg, columnEnd ); // обновляем только те элементы, которые записаны
      }
  }
} // class OutsideDigits

/// <summary>
/// Множество, в котором отображаются отсутствующие цифры группы
/// </summary>
class GroupDigits
  : OutsideDigits
{
  protected int block = -1;

  public GroupDigits()
    : base( Values.MaxDigits, 1 )
  {
    Name = "GroupDigits";
    canMoveHorizontal = false;
    outsideDigits.Add( this ); // этой командой добавляем множество в общий список
    ( groupDigits = this ).selectedDigits = new byte[1];
  }
  /// <summary>
  /// Для сопоставления текущей группы по eLine, eColumn
  /// </summary>
  public override void FillDigits( int line, int column )
  {
    int group = GetGroup( line, column );
    // A block of -1 means none is remembered, and the first call adopts the given one. Cells in
    // any other block are ignored until GroupIsChanged switches.
    if ( block == -1 )
      block = group;
    if ( block == group )
    {
      line = line / 3 * 3;
      column = column / 3 * 3;
      FillDigits( line, line + 2, column, column + 2 );
    }
  }
  protected override void PlaceInSet( int digit )
  {
    gameHolder.PlaceInGroup( digit );
  }
  public virtual void GroupIsChanged( int line, int column )
  {
    int group = GetGroup( line, column );
    if ( block != group )
    {
      block = group;
      FillDigits( line, column );
    }
  }
  protected int GetGroup( int line, int column )
  {
    return ( line / 3 ) * 3 + column / 3;
  }

} // class GroupDigits

class CellDigits
  : GroupDigits
{

  bool showCell;
  bool canShowCell;
  Color gradColorCell = Color.Bisque;
  Color gradColorBloc = Color.PaleTurquoise;
  Color cellsColorCell = Color.Linen;
  Color cellsColorBloc = Color.White;
  MenuItem menuCell;
  bool[] total = new bool[9];

  public Color CellCellsColor
  {
    get { return cellsColorCell; }
    set
    {
      cellsColorCell = value;
      if ( ShowCell )
      { // меняем только если выбрана ячейка
        cellsColor = value;
        RefreshAll();
      }
    }
  }
  public Color BlocCellsColor
  {
    get { return cellsColorBloc; }
    set
    {
      cellsColorBloc = value;
      if ( !ShowCell )
      { // меняем только если выбран блок
        cellsColor = value;
        RefreshAll();
      }
    }
  }
  public Color CellGradColor
  {
    get { return gradColorCell; }
    set
    {
      gradColorCell = value;
      if ( ShowCell )
      { // меняем только если выбрана ячейка
        GradColor2 = value;
        RefreshAll();
      }
    }
  }
  public Color BlocGradColor
  {
    get { return gradColorBloc; }
    set
    {
      gradColorBloc = value;
      if ( !ShowCell )
      { // меняем только если выбран блок
        GradColor2 = value;
        RefreshAll();
      }
    }
  }

  void SetMenuItem()
  {
    if ( canShowCell && menuCell == null )
    {
      ContextMenuEx cm = ContextMenuEx.GetContextMenu( this );
      menuCell = cm.Add( "ShowCell", new EventHandler( MenuItem_Selected ) );
      cm.Popup += new EventHandler( ContextMenu_Popup );
    }
    else if ( menuCell != null )
      menuCell.Enabled = canShowCell;
  }
  void ContextMenu_Popup( object sender, EventArgs ea )
  {
    IEnumerator enumerator = ( (Menu)sender ).MenuItems.GetEnumerator();
    while ( enumerator.MoveNext() )
    {
      MenuItemEx mi = (MenuItemEx)enumerator.Current;
      if ( mi.Name == "ShowCell" )
        mi.Checked = showCell;
    }
  }
  void MenuItem_Selected( object sender, EventArgs ea )
  {
    if ( ( (MenuItemEx)sender ).Name == "ShowCell" )
      ShowCell = !showCell;
  }
  public bool CanShowCell
  {
    get { return canShowCell; }
    set
    {
      if ( !value )
        ShowCell = value;
      canShowCell = value;
      SetMenuItem();
    }
  }
  public bool ShowCell
  {
    get
    {
      return canShowCell && showCell;
    }
    set
    {
      // If cell mode has been disallowed while still on, it is forced off and refreshed even
      // though the value looks unchanged.
      bool mode = !canShowCell && showCell;
      if ( mode )
        value = false;
      if ( mode || canShowCell && showCell != value )
      {
        showCell = value;
        // In cell mode this set draws the merged result from FillDigits instead of its own block
        // scan.
        showFilled = !value;
        Name = showCell ? "CellDigits" : "GroupDigits"; // для справки при вызове Common_ShowHelp
        // A transparent cell colour falls back to the block colour.
        cellsColor = showCell && cellsColorCell != Color.Transparent ? cellsColorCell : cellsColorBloc;
        GradColor2 = showCell && gradColorCell != Color.Transparent ? gradColorCell : gradColorBloc;
        // Setting block to -1 makes GroupIsChanged refill even when the block is the same.
        block = -1; // для принудительного обновления
        gameHolder.GroupIsChanged();
      }
    }
  }
  protected override void OnMouseUp( MouseEventArgs ea )
  {
    // A click on the bottom line whose slot above is empty toggles between cell and block display.
    if ( canShowCell && IsToProcessMouseUp( ea ) && mouseLine == lines - 1 ) // ниже при выборе ячейки нет цифры
      if ( !CanSelectCell( mouseLine - 1, mouseColumn ) )
      { // переключение на показ цифр ячейки
        ShowCell = !showCell;
        return;
      }
    base.OnMouseUp( ea );
  }

  public override void GroupIsChanged( int line, int column )
  {
    // In cell mode the shown digits depend on the exact cell, so every move inside the same block
    // must refill.
    if ( ShowCell )
      block = -1; // для принудительного обновления
    base.GroupIsChanged( line, column );
  }
  public override void FillDigitsOnly( int line, int column )
  {
    // Skips the cell-mode branch so that this set contributes only its block's digits to the
    // shared list. showFilled is already false in cell mode, so nothing is drawn here.
    base.FillDigits( line, column );
  }
  public override void FillDigits( int line, int column )
  {
    if ( !ShowCell )
    {
      base.FillDigits( line, column ); // обычный алгоритм - блок
      return;
    }
    // Each set, this one included, recomputes its exist[] for the same cell without drawing.
    IEnumerator enumerator = outsideDigits.GetEnumerator();
    while ( enumerator.MoveNext() ) // к строкам, столбцу, если он выбран
      ( (OutsideDigits)enumerator.Current ).FillDigitsOnly( line, column ); // учет занятых цифр
    ArrayService.Clear( total ); // очищаем массив
    IEnumerator e2 = OutsideDigits.exists.GetEnumerator();
    while ( e2.MoveNext() )
    {
      bool[] exist = (bool[])e2.Current;
      for ( int n = 1; n <= 9; n++ )
        if ( exist[n - 1] )
          total[n - 1] = true;
    }
    // The union of the row, column and block flags becomes this set's own, so ShowFilled lists the
    // digits the cell can still take.
    total.CopyTo( this.exist, 0 ); // перенос признаков занятых цифр
    ShowFilled( 0, 0, digitsGroup );
  }
} // class CellDigits

/// <summary>
/// Множество, в котором отображаются отсутствующие цифры столбца
/// </summary>
class ColumnDigits
  : OutsideDigits
{
  public ColumnDigits()
    : base( Values.MaxDigits, 9 )
  {
    // The nine columns are drawn in groups of three, matching the board blocks.
    columnGroup = 3; // все столбцы группами по 3
    columnDigits = this;
    outsideDigits.Add( this ); // этой командой добавляем множество в общий список
    // One selection slot for each board column.
    selectedDigits = new byte[9];
  }
  protected override void PlaceInSet( int digit )
  {
    gameHolder.PlaceInColumn( mouseColumn, digit );
  }
  /// <summary>
  /// Для сопоставления текущего столбца по eLine, eColumn
  /// </summary>
  public override void FillDigits( int line, int column )
  {
    FillDigits( 0, 8, column, column ); // по столбцу - 9 отдельных цифр
  }
} // class ColumnDigits

/// <summary>
/// Множество, в котором отображаются отсутствующие цифры строки
/// </summary>
class LineDigits
  : OutsideDigits
{
  public LineDigits()
    : base( 9, Values.MaxDigits )
  {
    lineGroup = 3; // все строки группами по 3
    lineDigits = this;
    outsideDigits.Add( this ); // этой командой добавляем множество в общий список
    // One selection slot for each board line.
    selectedDigits = new byte[9];
  }
  protected override void PlaceInSet( int digit )
  {
    gameHolder.PlaceInLine( mouseLine, digit );
  }
  /// <summary>
  /// Для сопоставления текущей строки по eLine, eColumn
  /// </summary>
  public override void FillDigits( int line, int column )
  {
    // Scans columns 0 to 8 of the given line.
    FillDigits( line, line, 0, 8 ); // по строке - 9 отдельных цифр
  }
} // class LineDigits
