/*
 * Provides small WinForms building blocks: a prev/next stepper showing "position : count", a
 * caption beside a text box, an owner-drawn text panel, and a player-name panel that sizes its
 * font to fit. OneFromPanel and NamedText recompute their child layout in OnSizeChanged.
 * DrawnPanel paints in stages: BeginPaint creates a StringFormat and brush for each paint,
 * PaintContent draws, and EndPaint disposes them. PlayerInfo overrides PaintContent to pick a font
 * before calling the base drawing.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// Панель, содержащая спереди и сзади кнопки перехода к предыдущему и следующему элементу
/// </summary>
class OneFromPanel : UserControl
{
  static string FormatString = "{0} : {1}";
  Label showValues = new Label();
  Button buttonPrev = new LRButton( true );
  Button buttonNext = new LRButton( false );
  int itemsCount;
  /// <summary>
  /// Zero-based, while the label shows it one-based.
  /// </summary>
  int selectedIndex;

  public OneFromPanel()
  {
    DoubleBuffered = true;
    SetupControls();
    // With itemsCount still zero here, SetInfo leaves the label text unchanged.
    SetInfo();
  }
  void SetupControls()
  {
    Button pr = buttonPrev;
    Button nx = buttonNext;
    pr.Parent = this;
    nx.Parent = this;
    showValues.Parent = this;
    pr.Text = "<";
    nx.Text = ">";
    pr.Click += new EventHandler( Prev_Click );
    nx.Click += new EventHandler( Next_Click );
    // Double clicks go to the same handlers, so if the button raises DoubleClick, the second click
    // of a fast pair also steps.
    pr.DoubleClick += new EventHandler( Prev_Click );
    nx.DoubleClick += new EventHandler( Next_Click );
    showValues.TextAlign = ContentAlignment.MiddleCenter;
  }
  public void LayoutControls()
  {
    Button pr = buttonPrev;
    Button nx = buttonNext;
    int width = ClientSize.Width;
    int height = ClientSize.Height;
    // Both buttons are squares whose side is the client height. For example, at 200×20 the label
    // is 168 wide at left 16, and the next button sits at left 180, so the label overlaps each
    // button by 4 pixels.
    showValues.Height = pr.Height = nx.Height = pr.Width = nx.Width = height;
    showValues.Width = width - height * 2 + 8;
    showValues.Left = height - 4;
    nx.Left = width - height;
  }
  public int ItemsCount
  {
    get { return itemsCount; }
    set
    {
      itemsCount = value;
      // Assigning a count always resets the selection to the first item and redraws the text.
      SelectedIndex = 0;
    }
  }
  public int SelectedIndex
  {
    get { return selectedIndex; }
    set
    {
      selectedIndex = value;
      SetInfo();
    }
  }
  void SetInfo()
  {
    // Out-of-range indices wrap around: with 5 items, index 5 becomes 0 ("1 : 5") and index -1
    // becomes 4 ("5 : 5"). With no items, neither the index nor the label is touched.
    int lastIndex = itemsCount - 1;
    if ( lastIndex >= 0 )
    {
      if ( selectedIndex < 0 )
        selectedIndex = lastIndex;
      if ( selectedIndex > lastIndex )
        selectedIndex = 0;
      showValues.Text = string.Format( FormatString, selectedIndex + 1, itemsCount );
    }
  }
  public void SetToNext()
  {
    // The property setter already wraps the index, so NextClick handlers read the wrapped value.
    SelectedIndex++;
    SetInfo();
    if ( NextClick != null )
      NextClick( this, EventArgs.Empty );
  }
  /// <summary>
  /// These are public delegate fields rather than events, so any code can replace or invoke them.
  /// </summary>
  public EventHandler PrevClick;
  public EventHandler NextClick;

  public void SetToPrev()
  {
    SelectedIndex--;
    SetInfo();
    if ( PrevClick != null )
      PrevClick( this, EventArgs.Empty );
  }

  protected override void OnSizeChanged( EventArgs ea )
  {
    base.OnSizeChanged( ea );
    LayoutControls();
  }
  void Prev_Click( object sender, EventArgs ea )
  {
    SetToPrev();
  }
  void Next_Click( object sender, EventArgs ea )
  {
    SetToNext();
  }
} // class OneFromPanel

/// <summary>
/// Панель, состоящая из имени и содержимого
/// </summary>
class NamedText
  : UserControl
{
  Label nameControl = new Label();
  TextBox textControl = new TextBox();

  public NamedText( string name )
  {
    DoubleBuffered = true;
    nameControl.Name = name;
    SetupControls();
    LayoutControls();
  }
  void SetupControls()
  {
    Label nc = nameControl;
    TextBox tc = textControl;
    nc.Parent = this;
    nc.TabStop = false;
    nc.AutoSize = false;
    // Giving the label the text box's height makes both share one vertical centre in
    // LayoutControls.
    nc.Height = tc.Height;
    nc.TextAlign = ContentAlignment.MiddleLeft;
    Local.SetLabel( nc );
    tc.Parent = this;
    tc.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
  }
  public void LayoutControls()
  {
    Label nc = nameControl;
    TextBox tc = textControl;
    // The label is sized to its text plus 4 pixels, and the text box takes the remaining width.
    // For example, with a client width of 200 and a 56-pixel label, the text box gets left 60 and
    // width 140.
    nc.Width = Common.GetStringWidth( nc ) + 4;
    nc.Top = ( ClientSize.Height - nc.Height ) / 2;
    tc.Top = nc.Top;
    tc.Left = nc.Right;
    tc.Width = ClientSize.Width - tc.Left;
  }
  public string TextValue
  {
    get { return textControl.Text; }
    set { textControl.Text = value; }
  }
  public bool Password
  {
    // '\0' turns masking off.
    set { textControl.PasswordChar = value ? '*' : '\0'; }
  }
  protected override void OnSizeChanged( EventArgs ea )
  {
    base.OnSizeChanged( ea );
    LayoutControls();
  }
  public void Focus()
  {
    // Focus goes to the inner text box, not to the panel itself.
    textControl.Focus();
  }
  public TextBox TextBox
  {
    get
    {
      return textControl;
    }
  }
} // class NamedText

/// <summary>
/// Панель, представляющая самостоятельный рисовальный элемент
/// </summary>
class DrawnPanel
  : Control
{
  protected Font font = Fonts.GetFont( "Arial", 8.5f );
  public override string Text
  {
    get { return text; }
    // Refresh repaints the control at once with the new text.
    set { text = value; Refresh(); }
  }
  public string Name { set { Local.ApplyName( this, value ); } }
  protected DrawnPanel( string name )
  {
    Name = name;
    // UserPaint together with AllPaintingInWmPaint means the background is painted only by the
    // explicit call in OnPaint.
    SetStyle( ControlStyles.UserPaint
      | ControlStyles.ResizeRedraw
      | ControlStyles.SupportsTransparentBackColor
      | ControlStyles.AllPaintingInWmPaint
      | ControlStyles.DoubleBuffer, true );
    UpdateStyles();
  }
  protected override void OnPaint( PaintEventArgs pea )
  {
    OnPaintBackground( pea );
    PaintAll( pea.Graphics );
  }
  void PaintAll( Graphics grfx )
  {
    // A null text skips drawing completely, so only the background appears.
    if ( BeginPaint( grfx ) )
    {
      PaintContent( grfx );
      EndPaint();
    }
  }
  protected virtual void PaintContent( Graphics grfx )
  {
    grfx.DrawString( text, font, brush, rectangle, format );
  }
  protected string text;
  protected Color textColor;
  public StringAlignment TextAlign = StringAlignment.Near;
  public StringAlignment LineAlign = StringAlignment.Near;
  protected StringFormat format = null;
  protected Rectangle rectangle;
  protected Brush brush = null;
  /// <summary>
  /// format, brush and rectangle are valid only between BeginPaint and EndPaint; PaintContent
  /// overrides rely on them.
  /// </summary>
  bool BeginPaint( Graphics grfx )
  {
    if ( text == null )
      return false;
    StringFormat sf = format = new StringFormat();
    sf.Alignment = TextAlign;
    sf.LineAlignment = LineAlign;
    sf.Trimming = StringTrimming.None;
    sf.FormatFlags = StringFormatFlags.NoWrap;
    Program.ApplySmoothText( grfx, true );
    rectangle = ClientRectangle;
    // When no textColor has been set, the colour comes from CommonColors.GetForFore for this
    // control.
    brush = new SolidBrush( textColor != Color.Empty ? textColor : CommonColors.GetForFore( this ) );
    return true;
  }
  void EndPaint()
  {
    brush.Dispose();
    format.Dispose();
  }
} // class DrawnPanel

/// <summary>
/// Панель, отображающая информацию об игроке с уменьшением шрифта, если его длина больше ширины
/// </summary>
class PlayerInfo
  : DrawnPanel
{
  GamePlayer player;

  public PlayerInfo()
    : base( "Player" )
  {
    LineAlign = StringAlignment.Center;
    new MoveControlService( this );
  }
  public GamePlayer Player
  {
    set
    {
      // A non-null player shows the player's name and removes the tooltip. Null restores the
      // "Player" name and tooltip but keeps the last drawn text.
      if ( ( player = value ) != null )
      {
        Name = ""; // удаляем подсказку
        base.Text = value.Name;
        LocalBase.ClearToolTip( this );
      }
      else
      {
        Name = "Player";
        Local.SetToolTip( this );
      }
    }
  }
  public override string Text
  {
    // While a player is assigned, Text assignments are ignored so the player's name stays on
    // screen.
    set
    {
      if ( player == null )
        base.Text = value;
    }
  }

  public int SizeKind;

  protected override void PaintContent( Graphics grfx )
  {
    string nameText = text;
    Font baseFont = Fonts.GetFont( "PlayerNameFont", "Comic Sans MS", 12 );
    // The scale factor is 0.8 for SizeKind 0, 0.5 for 1 and 0.3 otherwise. For example, with base
    // size 12, a base font height of 20 and a panel height of 40, kind 0 gives 0.8·12·40/20 =
    // 19.2, and a result below 12 is raised to 12.
    float fontSize = Convert.ToSingle( Math.Round( ( SizeKind == 0 ? 0.8f : SizeKind == 1 ? 0.5f : 0.3f ) * baseFont.Size * Height / baseFont.Height, 2 ) );
    if ( fontSize < baseFont.Size )
      fontSize = baseFont.Size;
    font = Fonts.GetFont( baseFont.Name, fontSize, baseFont.Style );
    // Shrinks the font in steps of 2 points while the text is wider than the panel. The loop stops
    // once the size is 9 or less, so a long name can still be wider than the panel.
    while ( font.Size > 9 && rectangle.Width < grfx.MeasureString( nameText, font, PointF.Empty, format ).ToSize().Width )
      font = Fonts.GetFont( baseFont.Name, font.Size - 2, baseFont.Style );
    base.PaintContent( grfx );
  }
} // class PlayerInfo
