/*
 * Provides the base for digit-picker grids: one row or column holds the digits 1–9, and the other
 * holds a per-digit count taken from gameHolder.GetCount. In remained mode the count cell shows 9
 * minus the count instead. Counts are shown only when both static flags canCount and showCount are
 * set. TestShowDigitsCount compares this against isShown and calls SetDigitsCounts or
 * ClearDigitsCounts when the effective state changes. Count cells are drawn with state colour 1
 * for plain counts or 2 for remaining counts.
 */
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// Управляющее устройство для числовых множеств
/// </summary>
abstract class SetDigits
  : DigitsHolder
{
  const int StateCount = 1;
  const int StateRemained = StateCount + 1;

  protected SetDigits( int lines, int columns )
    : base( lines, columns, true )
  {
    canMoveVertical = false;
    stateColors[StateCount] = Color.SlateGray;
    stateColors[0] = Color.DarkSlateGray;
    stateColors[StateRemained] = Color.LightSlateGray;
  }
  public Color RemainedColor
  {
    set
    {
      stateColors[StateRemained] = value;
    }
  }

  /// <summary>
  /// Возвращает координаты цифры в множестве
  /// </summary>
  public void GetLineColumn( out int line, out int column, int digit, bool current )
  {
    if ( isVertical )
    {
      column = current ? 0 : 1;
      line = lines > 1 ? digit - 1 : 0;
    }
    else
    {
      line = current ? 0 : 1;
      column = columns > 1 ? digit - 1 : 0;
    }
  }
  int GetCountToShow( int count, bool clear )
  {
    // Returns 0 when clearing or when counts are hidden. In remained mode a count of 4 is shown as
    // 5.
    if ( clear || !ShowDigitsCount )
      return 0;
    if ( !remained )
      return count;
    return 9 - count;
  }
  /// <summary>
  /// При наличии возможности - устанавливает количество цифры в множестве и рисует его
  /// </summary>
  public void SetDigitCount( int digit, int count, bool refresh )
  {
    if ( !ShowDigitsCount )
      return;
    count = GetCountToShow( count, false );
    // определяем координаты цифры внутри множества
    int state = remained ? StateRemained : StateCount;
    int line, column;
    GetLineColumn( out line, out column, digit, false );
    // The cell is rewritten and redrawn only when its value or its state changed.
    if ( count != GetDigit( line, column ) || GetDigitState( line, column ) != state )
    {
      SetDigit( line, column, count );
      SetDigitState( line, column, state );
      if ( refresh )
        RefreshCell( line, column );
    }
  }
  /// <summary>
  /// При наличии возможности - запускает обновление количества цифры в множестве
  /// </summary>
  public void SetDigitCount( int digit, bool refresh )
  {
    if ( !ShowDigitsCount )
      return;
    SetDigitCount( digit, gameHolder.GetCount( digit ), refresh );
  }
  public void SetDigitCount()
  {
    SetDigitCount( GetDigit(), true );
  }
  /// <summary>
  /// Updates every non-empty digit cell without redrawing each one, then redraws once at the end.
  /// </summary>
  public void SetDigitCounts()
  {
    if ( isVertical )
      for ( int line = 0; line < lines; line++ )
      {
        int digit = GetDigit( line, 0 );
        if ( digit > 0 )
          SetDigitCount( digit, false );
      }
    else
      for ( int column = 0; column < columns; column++ )
      {
        int digit = GetDigit( 0, column );
        if ( digit > 0 )
          SetDigitCount( digit, false );
      }
    RefreshAll();
  }
  public void SetDigitsCount( int count, bool clear )
  {
    // Puts the same value in every count cell: 0 when clearing, and otherwise the shown form of
    // count. A count of 0 therefore appears as 9 in remained mode.
    if ( isVertical )
      for ( int line = 1; line <= lines; line++ )
        SetDigit( line - 1, 1, GetCountToShow( count, clear ) );
    else
      for ( int column = 1; column <= columns; column++ )
        SetDigit( 1, column - 1, GetCountToShow( count, clear ) );
    RefreshAll();
  }
  public void ClearDigitCounts()
  {
    SetDigitsCount( 0, true );
  }
  public void SetInitialCounts()
  {
    SetDigitsCount( 0, false );
  }
  public override void SetLinesColumns( int lines, int columns )
  {
    base.SetLinesColumns( lines, columns );
    // Orientation follows the shape: two columns means vertical, and movement is allowed only
    // along the digit axis.
    canMoveVertical = isVertical = columns == 2;
    canMoveHorizontal = !canMoveVertical;
    // Reshaping refills the digits 1–9 along the new axis and then recomputes all counts.
    for ( int digit = 1; digit <= 9; digit++ )
      if ( isVertical )
        SetDigit( digit - 1, 0, digit );
      else
        SetDigit( 0, digit - 1, digit );
    SetDigitCounts();
  }
  public override void ProcessDigit( int digit )
  {
    SetCurrent( digit );
  }
  protected static bool showCount = true;
  internal bool isVertical;

  public static bool CanCount
  {
    get { return canCount; }
    set
    {
      if ( canCount != value )
      {
        canCount = value;
        TestShowDigitsCount( false );
      }
    }
  }
  public static bool ShowCount
  {
    set
    {
      if ( showCount != value )
      {
        showCount = value;
        TestShowDigitsCount( false );
      }
    }
  }
  protected static bool ShowDigitsCount
  {
    // Counts are visible only when both flags are set.
    get { return canCount && showCount; }
  }
  static void TestShowDigitsCount( bool ifShow )
  {
    bool show = ShowDigitsCount;
    // Acts when the effective visibility changes. It also acts when ifShow is set and counts are
    // visible, which lets a Remained change recompute counts already on screen.
    if ( show != isShown || ifShow && show )
    {
      // The assignment records the new state in isShown before the branch is chosen.
      if ( isShown = show )
        SetDigitsCounts();
      else
        ClearDigitsCounts();
    }
  }
  static bool isShown;
  static bool canCount;
  public static bool Remained // по умолчанию - показывать цифры, а не неиспользованные
  {
    set
    {
      if ( remained != value )
      {
        remained = value;
        TestShowDigitsCount( true );
      }
    }
  }
  protected static bool remained;

} // class SetDigits
