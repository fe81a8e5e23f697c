/*
 * Implements two digit-picker controls on the SetDigits grid. OneDigits is a two-cell grid that
 * shows only the current digit and its count, and ignores cell selection. AllDigits lays out the
 * digits 1–9 along one axis, with counts on the other axis. Choosing a digit makes it current, and
 * Space or Return is forwarded to gameHolder. Its context menu toggles display options, and the
 * edge setting is copied to the registered OneDigits instance.
 */
using System;
using System.Collections;
using System.Windows.Forms;

/// <summary>
/// Множество, представляющее единственную цифру
/// </summary>
class OneDigits
  : SetDigits
{
  public OneDigits()
    : base( 2, 1 )
  {
      TabStop = false;
      // Registering in oneHolder lets the AllDigits edges menu update this control as well.
      oneHolder = this;
      SetCurrent( 1 );
  }
  public void SetCurrent( int digit )
  {
    if ( CanBeCurrent( digit ) )
    {
      // Writes the digit into the current cell, then updates that digit's count cell and redraws.
      SetDigit( currentLine, currentColumn, digit );
      SetDigitCount();
      RefreshCurrent();
    }
  }
  protected override bool CanSelectCell( int line, int column )
  {
    return false; // неактивно
  }

} // class OneDigits

/// <summary>
/// Множество, отображающее все неповторяющиеся цифры из некоторого набора
/// </summary>
class AllDigits
  : SetDigits
{
  /// <summary>
  /// Writing the field directly skips the regrouping and redraw that the DigitGroups property
  /// performs.
  /// </summary>
  public static bool digitGroups;

  public static bool DigitGroups
  {
    get { return digitGroups; }
    set
    {
      digitGroups = value;
      AllDigits holder = allHolder;
      if ( holder != null )
      {
        // 3 draws the digits in groups of three; 0 draws them without groups.
        holder.lineGroup = holder.columnGroup = digitGroups ? 3 : 0;
        holder.RefreshAll();
      }
    }
  }

  protected override bool CanSelectCell( int line, int column )
  {
    // Only cells on the digit axis can be selected, and only for digits that CanBeCurrent accepts.
    // For example, horizontal cell (0,4) stands for digit 5.
    return !isVertical ? line == 0 && CanBeCurrent( column + 1 ) :
      column == 0 && CanBeCurrent( line + 1 );
  }

  public AllDigits()
    : base( 2, 9 )
  {
      allHolder = this;
      lineGroup = columnGroup = digitGroups ? 3 : 0;
      SetMenuItems();
      for ( int n = 1; n <= 9; n++ )
          SetDigit( 0, n - 1, n );
  }
  void SetMenuItems()
  {
    ContextMenuEx cm = ContextMenuEx.GetContextMenu( this );
    EventHandler selected = new EventHandler( MenuItem_Selected );
    cm.Add( "DblEdges", selected );
    cm.Add( "DblFocus", selected );
    cm.AddSeparator();
    cm.Add( "GroupAll", selected );
    cm.Add( "DblGroup", selected );
    cm.Add( "SetGroup", selected );
    cm.Popup += new EventHandler( ContextMenu_Popup );
  }
  void ContextMenu_Popup( object sender, EventArgs ea )
  {
    // Only the GroupAll item gets its check mark refreshed here.
    IEnumerator enumerator = ( (Menu)sender ).MenuItems.GetEnumerator();
    while ( enumerator.MoveNext() )
    {
      MenuItemEx mi = (MenuItemEx)enumerator.Current;
      switch ( mi.Name )
      {
        case "GroupAll":
        mi.Checked = DigitGroups;
        break;
      }
    }
  }

  void MenuItem_Selected( object sender, EventArgs ea )
  {
    switch ( ( (MenuItemEx)sender ).Name )
    {
      case "GroupAll":
        DigitGroups = !DigitGroups;
        break;
      case "DblGroup":
        ThickGroup = !thickGroup;
        break;
      case "SetGroup":
        SameGroups = !sameGroups;
        break;
      case "DblFocus":
        ThickFocus = !thickFocus;
        break;
      case "DblEdges":
        // Both sets receive the same new edge value.
        oneHolder.ThickEdges = ThickEdges = !thickEdges;
        break;
    }
  }

  public override bool ProcessKey( Keys keyData )
  {
    switch ( keyData & Keys.KeyCode )
    {
      case Keys.Space:
      case Keys.Return:     // когда фокус - на множестве, на нем же - выбор цифры
        return gameHolder.ProcessKey( keyData );
      default:
        return base.ProcessKey( keyData );
    }
  }
  public void SetCurrent( int digit )
  {
    if ( isVertical )
      SelectCell( digit - 1, 0 );
    else
      SelectCell( 0, digit - 1 );
  }

  public bool Vertical
  {
    set
    {
      if ( isVertical != value )
      {
        int digit = GetCurrent();
        // The current digit is read before reshaping, and then reselected in the new 9×2 or 2×9
        // layout.
        SetLinesColumns( value ? 9 : 2, value ? 2 : 9 );
        SetCurrent( digit );
      }
    }
  }

} // class AllDigits
