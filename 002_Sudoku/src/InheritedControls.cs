/*
 * Custom WinForms controls for a puzzle window. Caption paints a gradient header with an optional
 * image, name, count and check box, and keeps every live instance in a static list so RefreshAll
 * can repaint the visible ones. InfoLabel shows a status message that a timer clears after a set
 * number of seconds. TimerButtons joins a TimerControl, an EditControl toolbar and one state
 * button whose name and enabled state follow its flags. TimerControl adds up play time from a
 * one-second timer that runs only while started, and keeps a second always-running timer for an
 * alternate clock. ImageToolBar lays out square image buttons and reports clicks by button name.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using Timer = System.Windows.Forms.Timer;

class Caption : DrawnPanel
{
  /// <summary>
  /// Holds every Caption constructed and not yet disposed; RefreshAll walks it.
  /// </summary>
  static ArrayList list = new ArrayList();
  public Image Image;
  int count;
  CheckBox check;

  /// <summary>
  /// Invalidates only from a quarter of the width onward, where the count is drawn; for width 200
  /// that starts at x = 50.
  /// </summary>
  public int Count
  {
    set
    {
      count = value;
      Rectangle rect = ClientRectangle;
      rect.X = rect.Width / 4;
      Invalidate(rect);
    }
  }

  /// <summary>
  /// -1 means no maximum, so the count is never drawn in red.
  /// </summary>
  int maxCount = -1;
  public int MaxCount
  {
    set
    {
      maxCount = value;
    }
  }

  /// <summary>
  /// Checked, CheckedChanged and CheckName work on the check box, so they can only be used on
  /// captions built with withCheck true; otherwise check stays null.
  /// </summary>
  public bool Checked
  {
    get
    {
      return check.Checked;
    }
    set
    {
      check.Checked = value;
    }
  }

  public event EventHandler CheckedChanged
  {
    add
    {
      check.CheckedChanged += value;
    }
    remove
    {
      check.CheckedChanged -= value;
    }
  }

  public string CheckName
  {
    set
    {
      check.Name = value;
    }
  }

  /// <summary>
  /// Refreshes synchronously each registered caption that Common.IsVisible reports as visible.
  /// </summary>
  public static void RefreshAll()
  {
    IEnumerator enmr = list.GetEnumerator();

    while (enmr.MoveNext())
    {
      Control control = (Control)enmr.Current;

      if (Common.IsVisible(control))
        control.Refresh();
    }
  }

  public Caption(string name, bool withCheck) : base(name)
  {
    count = 0;

    TextAlign = StringAlignment.Near;
    LineAlign = StringAlignment.Center;

    TabStop = false;

    // The strip is one bold 8-point Arial line plus 4 pixels high, and the check box is a square
    // of that size, so it fills the height.
    int h = Fonts.GetFont("Arial", 8F, FontStyle.Bold).Height + 4;

    if (withCheck)
    {
      CheckBox box = check = new CheckBox();

      box.Parent = this;
      box.TabStop = false;
      box.FlatStyle = FlatStyle.Flat;
      box.BackColor = Color.Transparent;
      box.Width = box.Height = h;
      // Placed against the right edge of the client width at construction time; the right anchor
      // keeps it there on resize.
      box.Left = ClientSize.Width - box.Width;
      box.CheckAlign = ContentAlignment.MiddleCenter;
      box.Anchor = AnchorStyles.Top | AnchorStyles.Right;
    }

    Height = h;

    // Dispose removes the caption again, so the static list holds only undisposed captions.
    list.Add(this);
  }

  protected override void Dispose(bool disposing)
  {
    list.Remove(this);
    base.Dispose(disposing);
  }

  /// <summary>
  /// Fills a horizontal gradient from lc on the left to rc on the right. Without visual styles this
  /// runs from ControlDark to Control. With them it runs from the caption colour to white, and an
  /// unset, black or transparent caption colour is swapped for a shade of the back colour.
  /// </summary>
  protected override void OnPaintBackground(PaintEventArgs pea)
  {
    Rectangle rect = ClientRectangle;

    // A gradient brush cannot be built on an empty rectangle, so painting stops here.
    if (rect.IsEmpty)
      return;

    Color lc = SystemColors.ControlDark;
    Color rc = SystemColors.Control;

    if (Application.RenderWithVisualStyles)
    {
      lc = AppSettings.CaptionColor;
      rc = Color.White;

      if (lc.IsEmpty || lc == Color.Black || lc == Color.Transparent)
        lc = Colors.GetRelColor(CommonColors.GetForBack(this),
          (Colors.IsDarkColor(lc)) ? 10 : -10);
    }

    int h;
    int l;
    int s;

    // The lightness l picks the text colour: 160 or below gives white text. When only the image is
    // shown, the left colour is replaced by the same hue and saturation at lightness 202.
    Colors.ColorToHLS(lc, out h, out l, out s);

    if (Image != null && AppSettings.InCaptionImage && !AppSettings.InCaptionName)
      lc = Colors.FromHLS(h, 202, s);
    else
      textColor = (l <= 160) ? Color.White : AppSettings.InCaptionColor;

    Brush brush = new LinearGradientBrush(rect, lc, rc,
      LinearGradientMode.Horizontal);

    pea.Graphics.FillRectangle(brush, rect);

    brush.Dispose();
  }

  /// <summary>
  /// The name is drawn by base.PaintContent before the alignment is switched to Far for the count,
  /// so each gets its own alignment.
  /// </summary>
  protected override void PaintContent(Graphics grfx)
  {
    Image image = Image;

    rectangle.Offset(2, 0);

    if (image != null && AppSettings.InCaptionImage)
    {
      grfx.DrawImageUnscaled(image, 2, (rectangle.Height - image.Height) / 2);

      // Moves the text start past the image. For a 16-pixel image, X becomes 19 (20 with large
      // fonts) and the same amount comes off the width.
      rectangle.Width -= rectangle.X = image.Width + (Program.LargeFonts ? 4 : 3);
    }

    if (AppSettings.InCaptionName)
    {
      font = Fonts.GetFont("Arial", 8F, FontStyle.Bold);
      base.PaintContent(grfx);
    }

    // The count is drawn only when positive. The width is trimmed by the check box so the number
    // doesn't sit under it. It is red when a maximum is set and exceeded; with MaxCount 9, a count
    // of 10 is red.
    int n = count;

    if (n > 0)
    {
      format.Alignment = StringAlignment.Far;
      rectangle.Width -= (check != null) ? check.Width : 2;

      grfx.DrawString(n.ToString(), Fonts.GetFont("Arial", 8F),
        (maxCount >= 0 && n > maxCount) ? Brushes.Red : Brushes.Black,
        rectangle, format);
    }
  }
}

class InfoLabel : DrawnPanel
{
  static InfoLabel()
  {
    // Set once in the static constructor; SetSize never lets the height fall below it.
    MinHeight = Control.DefaultFont.Height + 2;
  }

  Timer timer;
  /// <summary>
  /// The normal width from SetSize, which ShowInfo returns to after a wide message.
  /// </summary>
  int setWidth;

  public int MaxWidth; // allowed width for showing longer info
  public int InfoTime; // seconds for showing info

  public string Last; // keep last non-empty string

  public static int MinHeight;

  /// <summary>
  /// The timer is created without an interval; ShowInfo sets one before each start.
  /// </summary>
  public InfoLabel() : base(null)
  {
    (timer = new Timer()).Tick += new EventHandler(Timer_Tick);
  }

  public void ClearInfo()
  {
    ShowInfo("", 0);
  }

  public void ShowInfo(string info)
  {
    ShowInfo(info, InfoTime);
  }

  /// <summary>
  /// Stops any pending clear first, so the timeout of an older message cannot erase this one. Empty
  /// text only clears the label: width and Last stay as they were. A message wider than setWidth
  /// gets MaxWidth, when MaxWidth is set. With secs 5 the interval is 5000 ms, and Timer_Tick
  /// clears the label and stops the timer, so each message is cleared once.
  /// </summary>
  public void ShowInfo(string info, int secs)
  {
    Timer t = timer;

    t.Stop();

    Text = info;

    if (!Common.IsEmpty(info))
    {
      Width = (MaxWidth != 0 && Common.GetStringWidth(info, this) > setWidth) ?
        MaxWidth : setWidth;

      if (secs > 0)
      {
        t.Interval = secs * 1000;
        t.Start();
      }

      Last = info;
    }
  }

  /// <summary>
  /// Returns the size actually applied, after the height is clamped; the width is remembered as
  /// setWidth.
  /// </summary>
  public Size SetSize(Size size)
  {
    if (size.Height < MinHeight)
      size.Height = MinHeight;

    setWidth = size.Width;

    Size = size;

    return size;
  }

  void Timer_Tick(object obj, EventArgs ea)
  {
    ClearInfo();
  }

  /// <summary>
  /// When Common.IsNone holds, a click toggles the label: an empty label shows Last again with the
  /// InfoTime timeout, and a shown message is cleared.
  /// </summary>
  protected override void OnClick(EventArgs ea)
  {
    if (!Common.IsNone)
      base.OnClick(ea);
    else
      ShowInfo(Common.IsEmpty(text) ? Last : "");
  }
}

class TimerButtons : ButtonSet
{
  /// <summary>
  /// Always the negation of canStart, as set through CanStart. While true, the button shows Waits
  /// and is disabled.
  /// </summary>
  bool waitsFor;
  bool canStart;
  bool isPaused;
  bool isOver; // for TimerButtons;
  bool finish; // for AState;

  /// <summary>
  /// Makes the next Start call do nothing and is reset by it, so it blocks exactly one start.
  /// </summary>
  public bool BreakStart;

  public bool CanStart
  {
    set
    {
      canStart = value;

      waitsFor = !value;

      SetStates();
    }
  }

  internal EditControl edits = new EditControl();
  internal TimerControl timer = new TimerControl();

  /// <summary>
  /// Button reads Controls[2], so the timer and edits are parented first and take the first two
  /// slots before AddControls adds the button.
  /// </summary>
  public TimerButtons() : base(null)
  {
    gap = 0;
    maximumHeight = Program.GetScaledSize(40);

    timer.Parent = this;
    edits.Parent = this;

    AddControls("Waits");

    Button.Click += new EventHandler(Button_Click);

    // A new set starts in the waiting state with a zero, paused clock.
    Clear(false);
  }

  /// <summary>
  /// Setting CanStart runs SetStates. Assigning Time then pauses the timer control and zeroes its
  /// play time.
  /// </summary>
  public void Clear(bool canStart)
  {
    isOver = finish = isPaused = false;

    CanStart = canStart;

    timer.Time = TimeSpan.Zero;
  }

  /// <summary>
  /// Picks the button's name by priority: waiting, finished, startable, paused, running. Only Waits
  /// and Finish disable it, so finish with canStart true still shows a disabled Finish. The button
  /// is renamed only on change. The paused and finished flags are then pushed into the timer
  /// control, which repaints.
  /// </summary>
  public void SetStates()
  {
    bool e = true;
    string oldName;
    string newName = oldName = Button.Name;

    if (waitsFor)
    {
      e = false;
      newName = "Waits";
    }
    else if (IsFinished)
    {
      e = false;
      newName = "Finish";
    }
    else if (canStart)
      newName = "Start";
    else if (isPaused)
      newName = "Resume";
    else
      newName = "Pause";

    if (newName != oldName)
      ChangeName(oldName, newName);

    timer.IsPaused = isPaused;
    timer.IsFinished = IsFinished;

    SetEnabled(newName, e);
  }

  /// <summary>
  /// Dispatches on the same flags that named the button. It is disabled while showing Waits or
  /// Finish, so clicks do not arrive then.
  /// </summary>
  void Button_Click(object sender, EventArgs ea)
  {
    if (canStart)
      Start();
    else if (isPaused)
      Resume();
    else
      Pause();
  }

  public bool IsFinished
  { // for timer only
    get
    {
      return finish || isOver;
    }
  }

  /// <summary>
  /// Pauses the clock once; repeated calls are ignored.
  /// </summary>
  public void Finish()
  {
    if (!finish)
    {
      timer.Pause();

      finish = true;

      SetStates();
    }
  }

  public void Pause()
  {
    // Started means the play timer is enabled, so a clock that was never started cannot be paused.
    if (!isPaused && timer.Started)
    {
      timer.Pause();

      isPaused = true;

      SetStates();
    }
  }

  public void Resume()
  {
    if (isPaused)
    {
      timer.Start();

      isPaused = false;

      SetStates();
    }
  }

  public void Start()
  {
    if (!BreakStart)
    {
      timer.Start();

      canStart = false;
      isPaused = false;

      SetStates();
    }

    BreakStart = false;
  }

  public DateTime Play // current playing time (all values including pause)
  {
    get
    {
      return timer.Play;
    }
  }

  public TimeSpan Time
  {
    get
    {
      return timer.Time;
    }
    set
    {
      timer.Time = value;
    }
  }

  public TimerMode TimerMode
  {
    get
    {
      return timer.TimerMode;
    }
    set
    {
      timer.TimerMode = value;
    }
  }

  public bool ShowSeconds
  {
    get
    {
      return timer.ShowSeconds;
    }
    set
    {
      timer.ShowSeconds = value;
    }
  }

  // for AState and Game:
  public int ButtonsWidth
  {
    get
    {
      return edits.ButtonsWidth;
    }
  }

  public Button Button
  {
    get
    {
      return (Button)Controls[2];
    }
  }

  public bool ShowEdits
  {
    set
    {
      edits.Visible = value;
    }
  }

  public void EnableEdit(string name, bool enable)
  {
    edits.SetEnabled(name, enable);
  }

  public void SetPushed(string name, bool pushed)
  {
    edits.SetPushed(name, pushed);
  }
}

/// <summary>
/// Shows either game time or an alternate clock in a box with a seconds check box, and offers a
/// context menu of display modes and a stopwatch.
/// </summary>
class TimerControl : BaseControl
{
  Timer timerPlay;
  Timer timerShow;

  bool isPaused;
  bool showTInfo;
  bool isFinished;
  
  /// <summary>
  /// Masked-display texts: a text T becomes "T:T", or "T:T:T" when seconds are shown.
  /// </summary>
  public static string NShowText;
  public static string OnEndText;
  public static string IsOffText;

  TimerMode timerMode;
  TimerPlus timerPlus;
  /// <summary>
  /// DateTime.MinValue means no previous tick, so the next tick only records a reference time
  /// instead of adding to the total.
  /// </summary>
  DateTime prevPlaying;
  DateTime prevShowing;
  TimeSpan timePlaying; // current run time
  TimeSpan timeShowing; // since launch time
  DateTime lastPlaying; // stop time

  CheckBox checkBox;

  /// <summary>
  /// Becomes true only when TrAny is chosen from the menu and stays true afterwards. It enables the
  /// stopwatch menu items and mouse commands.
  /// </summary>
  bool useTimer;
  bool isStopped;
  
  public Control SetFocus;
  
  public TimerMode TimerMode
  {
    get
    {
      return timerMode;
    }
    set
    {
      timerMode = value;

      RefreshAll();
    }
  }

  public bool IsPaused
  {
    set
    {
      isPaused = value;

      RefreshAll();
    }
  }

  public bool IsFinished
  {
    set
    {
      // Finishing clears the paused flag, so the display follows the finished state.
      if (isFinished = value)
        isPaused = false;

      RefreshAll();
    }
  }

  public bool ShowSeconds
  {
    get
    {
      return showSeconds;
    }
    set
    {
      // Also sets the check box, which repaints through CheckedChanged when the value changes.
      checkBox.Checked = showSeconds = value;
    }
  }
  
  public bool ShowTimerPlus = true;
  public bool AutoPauseGame = true;
  
  /// <summary>
  /// TrApp shows the time elapsed since this moment.
  /// </summary>
  DateTime timeStart = DateTime.Now;
  bool showSeconds = true;
  /// <summary>
  /// Caches the last drawn string. PaintContent resets it, so every full paint draws the text
  /// again.
  /// </summary>
  string shownText = "";

  public TimerControl()
  {
    TabStop = false;
    Name = "Timer";

    CheckBox cb = checkBox = new CheckBox();

    cb.Parent = this;
    cb.Name = "Seconds";
    cb.Checked = showSeconds;
    cb.Cursor = Cursors.Hand;
    cb.FlatStyle = FlatStyle.Flat;
    cb.CheckAlign = ContentAlignment.MiddleCenter;
    cb.CheckedChanged += new EventHandler(CheckBox_CheckedChanged);
    cb.GotFocus += new EventHandler(CheckBox_FocusChanged);
    cb.LostFocus += new EventHandler(CheckBox_FocusChanged);
    cb.Width = cb.Height = Program.GetScaledSize(17);

    BackColor = Color.White;
    ForeColor = Color.Black;

    // Items are told apart by name in ContextMenu_Popup and MenuItem_Selected: display-mode
    // radios, two toggles, alternate-clock radios, and stopwatch commands.
    ContextMenuEx cm = ContextMenuEx.GetContextMenu(this);

    {
      EventHandler onSelect = new EventHandler(MenuItem_Selected);

      cm.AddRadio("TimerYes", onSelect);
      cm.AddRadio("TimerSet", onSelect);
      cm.AddRadio("TimerEnd", onSelect);
      cm.AddRadio("TimerOff", onSelect);

      cm.AddSeparator();
      cm.Add("TimerAdd", onSelect);
      cm.Add("SetPause", onSelect);
      cm.AddSeparator();

      cm.AddRadio("TimerCur", onSelect);
      cm.AddRadio("TimerApp", onSelect);
      cm.AddRadio("TimerCmp", onSelect);
      cm.AddRadio("TimerAny", onSelect);

      cm.AddSeparator();
      cm.Add("TimerRsm", onSelect);
      cm.Add("TimerRst", onSelect);
      cm.Add("TimerStp", onSelect);
    }

    cm.Popup += new EventHandler(ContextMenu_Popup);

    Timer tsh = timerShow = new Timer();
    Timer tpl = timerPlay = new Timer();

    tpl.Interval = 1000;
    tpl.Tick += new EventHandler(TimerPlay_Tick);

    tsh.Interval = 1000;
    tsh.Tick += new EventHandler(TimerShow_Tick);

    prevPlaying = prevShowing = lastPlaying = DateTime.MinValue;
    timePlaying = timeShowing = TimeSpan.Zero;

    // Only the show timer runs from construction; the play timer waits for Start.
    tsh.Start();

    SetToolTip();
  }

  protected override void Dispose(bool disposing)
  {
    if (disposing)
    {
      timerPlay.Stop();
      timerShow.Stop();
    }
    base.Dispose(disposing);
  }

  /// <summary>
  /// Dispose(true) only stops the timers; they are disposed here.
  /// </summary>
  ~TimerControl()
  {
    Timer tpl = timerPlay;
    Timer tsh = timerShow;

    tpl.Stop();
    tpl.Dispose();

    tsh.Stop();
    tsh.Dispose();
  }

  /// <summary>
  /// Updates check and enable marks from the current state each time the menu opens; items with
  /// other names are skipped by continue.
  /// </summary>
  void ContextMenu_Popup(object sender, EventArgs ea)
  {
    IEnumerator enmr = ((Menu)sender).MenuItems.GetEnumerator();

    while (enmr.MoveNext())
    {
      MenuItemEx item = (MenuItemEx)enmr.Current;

      bool check = false;
      bool enable = true;

      TimerMode tm = timerMode;
      TimerPlus tp = timerPlus;

      switch (item.Name)
      {
        case "TimerRst": enable = useTimer; break;
        case "TimerRsm": enable = useTimer && isStopped; break;
        case "TimerStp": enable = useTimer && !isStopped; break;

        case "TimerYes": check = (tm == TimerMode.YShow); break;
        case "TimerSet": check = (tm == TimerMode.NShow); break;
        case "TimerEnd": check = (tm == TimerMode.OnEnd); break;
        case "TimerOff": check = (tm == TimerMode.IsOff); break;

        case "TimerCur": check = (tp == TimerPlus.TrCur); break;
        case "TimerApp": check = (tp == TimerPlus.TrApp); break;
        case "TimerCmp": check = (tp == TimerPlus.TrCmp); break;
        case "TimerAny": check = (tp == TimerPlus.TrAny); break;

        case "TimerAdd": check = ShowTimerPlus; break;
        case "SetPause": check = AutoPauseGame; break;

        default: continue;
      }

      item.Checked = check;
      item.Enabled = enable;
    }
  }

  /// <summary>
  /// Choosing TrAny also turns on the stopwatch. Unknown names return without a repaint.
  /// </summary>
  void MenuItem_Selected(object sender, EventArgs ea)
  {
    switch (((MenuItemEx)sender).Name)
    {
      case "TimerYes": timerMode = TimerMode.YShow; break;
      case "TimerSet": timerMode = TimerMode.NShow; break;
      case "TimerEnd": timerMode = TimerMode.OnEnd; break;
      case "TimerOff": timerMode = TimerMode.IsOff; break;

      case "TimerCur": timerPlus = TimerPlus.TrCur; break;
      case "TimerApp": timerPlus = TimerPlus.TrApp; break;
      case "TimerCmp": timerPlus = TimerPlus.TrCmp; break;
      case "TimerAny": timerPlus = TimerPlus.TrAny; useTimer = true; break;

      case "TimerAdd": ShowTimerPlus = !ShowTimerPlus; break;
      case "SetPause": AutoPauseGame = !AutoPauseGame; break;

      case "TimerRsm": ResumeTimer(); break;
      case "TimerRst": ResetTimer(); break;
      case "TimerStp": StopTimer(); break;

      default: return;
    }

    RefreshAll();
  }

  void StopTimer()
  {
    // Takes the same lock as TimerShow_Tick around the stopwatch fields.
    lock (timerShow)
    {
      isStopped = true;
    }
  }

  void ResumeTimer()
  {
    lock (timerShow)
    {
      isStopped = false;

      // Starting the next interval now keeps the stopped span out of timeShowing.
      prevShowing = DateTime.Now;
    }
  }

  void ResetTimer()
  {
    lock (timerShow)
    {
      isStopped = false;

      timeShowing = TimeSpan.Zero;
      // With MinValue, the next tick only records its time, so the stopwatch restarts from zero.
      prevShowing = DateTime.MinValue;
    }
  }

  bool isLeftMouse;
  
  protected override void OnMouseDown(MouseEventArgs ea)
  {
    base.OnMouseDown(ea);
    
    // A click counts only when the left button both goes down and comes up on this control.
    isLeftMouse = (ea.Button == MouseButtons.Left);
  }

  protected override void OnMouseUp(MouseEventArgs ea)
  {
    base.OnMouseUp(ea);

    // Alt+Ctrl toggles AutoPauseGame and Alt alone toggles ShowTimerPlus. With the stopwatch
    // active and no game time shown, Ctrl resets it; then a stopped watch resumes, or Shift stops
    // it. So Ctrl+Shift resets and leaves it stopped. Otherwise Ctrl switches between showing and
    // hiding game time.
    if (isLeftMouse && ea.Button == MouseButtons.Left)
    {
      bool ctl = Common.IsControl;
      bool shi = Common.IsShift;

      if (Common.IsAlt)
      {
        if (ctl)
          AutoPauseGame = !AutoPauseGame;
        else
          ShowTimerPlus = !ShowTimerPlus;
      }
      else if (useTimer && !GameTimer)
      {
        if (ctl) ResetTimer();

        if (isStopped)
          ResumeTimer();
        else if (shi)
          StopTimer();
      }
      else if (ctl)
        SwitchTimerMode();
      
      RefreshAll();
      
      isLeftMouse = false;
    }
  }

  void CheckBox_CheckedChanged(object sender, EventArgs ea)
  {
    RefreshAll();
    
    if (SetFocus != null)
      SetFocus.Focus();
  }
  
  void CheckBox_FocusChanged(object sender, EventArgs ea)
  {
    RefreshAll();
  }

  protected override void OnSizeChanged(EventArgs ea)
  {
    base.OnSizeChanged(ea);

    CheckBox box = checkBox;

    // Keeps the check box against the right edge with a 2-pixel margin, vertically centred.
    box.Left = ClientRectangle.Width - box.Width - 2;
    box.Top = (ClientRectangle.Height - box.Height) / 2;
  }

  /// <summary>
  /// timePlaying holds TimeSpan.MaxValue when timing is off; the play tick then adds nothing.
  /// </summary>
  bool IsOffTime
  {
    get
    {
      return timePlaying == TimeSpan.MaxValue;
    }
  }

  /// <summary>
  /// False only when the alternate clock is allowed and the game clock is not running, paused or
  /// finished, that is, before the game starts.
  /// </summary>
  bool GameTimer
  {
    get
    {
      return !ShowTimerPlus || isFinished || isPaused || Started;
    }
  }

  public override void PaintContent(Graphics grfx)
  {
    shownText = "";

    Program.ApplySmoothText(grfx, true);

    PaintTime(grfx);
    PaintEdge(grfx);
  }

  /// <summary>
  /// Game time shows timePlaying in YShow; the other modes give masked text, and OnEnd shows the
  /// time once finished. Before the start, or when a masked text is due and ShowTimerPlus is on,
  /// the alternate clock takes over: the TrAny stopwatch, time of day, time since launch, or
  /// Environment.TickCount.
  /// </summary>
  void PaintTime(Graphics grfx)
  {
    TimeSpan time = TimeSpan.Zero;
    
    showSeconds = checkBox.Checked;

    string toShow = null;
    string misShow = null;

    if (GameTimer)
    {
      showTInfo = false;

      TimerMode tMode = timerMode;

      if (IsOffTime)
        tMode = TimerMode.IsOff;
      else if (isFinished && tMode == TimerMode.OnEnd)
        tMode = TimerMode.YShow;

      switch (tMode)
      {
        case TimerMode.YShow: time = timePlaying; break;
        case TimerMode.NShow: misShow = NShowText; break;
        case TimerMode.OnEnd: misShow = OnEndText; break;
        case TimerMode.IsOff: misShow = IsOffText; break;
      }
    }

    if (!GameTimer || (ShowTimerPlus && misShow != null))
    {
      switch (timerPlus)
      {
        case TimerPlus.TrAny: time = timeShowing; break;
        case TimerPlus.TrCur: time = DateTime.Now.TimeOfDay; break;
        case TimerPlus.TrApp: time = DateTime.Now - timeStart; break;
        case TimerPlus.TrCmp: time = TimeSpan.FromMilliseconds(Environment.TickCount); break;
      }

      misShow = null;
      showTInfo = true;
    }

    if (misShow != null)
    {
      toShow = misShow + ":" + misShow;

      if (showSeconds)
        toShow += ":" + misShow;
    }
    else
    {
      // Seconds are zeroed when hidden, and the trailing ":00" is cut off: "01:23:00" becomes
      // "01:23", and "1.02:03:00" becomes "1.02:03".
      time = new TimeSpan(time.Days, time.Hours, time.Minutes, (showSeconds ? time.Seconds : 0));
      toShow = time.ToString();

      if (!showSeconds)
      {
        int len = toShow.Length;

        if (len > 5)
          toShow = toShow.Substring(0, len - 3);
      }
    }

    if (toShow != shownText)
    {
      StringFormat format = new StringFormat();

      Rectangle rect = ClientRectangle;

      format.Alignment = StringAlignment.Center;
      format.LineAlignment = StringAlignment.Center;

      Font font = Fonts.GetFont("TimerBaseFont", "Arial", 10F);
      
      // Scales the font so its line height is about 68% of the control height. A 10-point font 16
      // pixels high in a box 24 high gives 10 * 0.68 * 24 / 16 = 10.2 points.
      font = Fonts.GetFont(font.Name, Convert.ToSingle(Math.Round(0.68f *
        font.Size * rect.Height / font.Height, 2)), font.Style);

      // Paints inside the 1-pixel border from PaintEdge, and the text area leaves out the check
      // box on the right.
      rect.Inflate(-1, -1);

      Brush brush = new SolidBrush(BackColor);

      grfx.FillRectangle(brush, rect);

      brush.Dispose();

      rect.Width -= checkBox.Width;
      rect.X += 2;

      brush = new SolidBrush(ForeColor);

      grfx.DrawString(toShow, font, brush, rect, format);
      
      brush.Dispose();
      format.Dispose();

      shownText = toShow;

      SetToolTip();
    }
  }

  protected void PaintEdge(Graphics grfx)
  {
    Color focus = CommonColors.GetFocusColor(this);

    Pen pen = new Pen(ContainsFocus ? focus : Color.Black);

    grfx.DrawRectangle(pen, 0, 0, Width - 1, Height - 1);

    pen.Dispose();
  }

  /// <summary>
  /// Adds real elapsed time to the stopwatch while it is active. It repaints each second only when
  /// the alternate or masked display may be showing; running game time in YShow is repainted by
  /// TimerPlay_Tick.
  /// </summary>
  void TimerShow_Tick(object obj, EventArgs ea)
  {
    lock (timerShow)
    {
      if (useTimer && !isStopped)
      {
        DateTime now = DateTime.Now;

        if (prevShowing != DateTime.MinValue)
          timeShowing += now - prevShowing;

        prevShowing = now;
      }
    }

    if (ShowTimerPlus && (IsOffTime || (timerMode != TimerMode.YShow) || !Started))
      RefreshAll();
  }

  /// <summary>
  /// Adds the real time between ticks rather than a fixed second, so late ticks lose nothing. After
  /// construction or Pause, the first tick only records a reference time.
  /// </summary>
  void TimerPlay_Tick(object obj, EventArgs ea)
  {
    if (!IsOffTime)
    {
      DateTime curTime = DateTime.Now;

      if (prevPlaying != DateTime.MinValue)
        timePlaying += curTime - prevPlaying;

      prevPlaying = curTime;

      if (timerMode == TimerMode.YShow)
        RefreshAll();
    }
  }

  public void Start()
  {
    timerPlay.Start();

    isPaused = false;
  }

  public bool Started
  {
    get
    {
      return timerPlay.Enabled;
    }
  }

  public DateTime Play // all time from now on, including pauses (for statistics too)
  {
    get
    {
      // While paused, this stays at the moment Pause was called.
      return isPaused ? lastPlaying : DateTime.Now;
    }
  }

  public void Pause()
  {
    timerPlay.Stop();

    isPaused = true;

    prevPlaying = DateTime.MinValue;
    lastPlaying = DateTime.Now;
  }

  public TimeSpan Time
  {
    get
    {
      // Reports MaxValue in IsOff mode, so assigning the value back keeps timing off.
      return (timerMode == TimerMode.IsOff) ? TimeSpan.MaxValue : timePlaying;
    }
    set
    {
      // Pausing first clears prevPlaying, so time before the assignment is not added to the new
      // value.
      Pause();

      timePlaying = value;

      RefreshAll();
    }
  }

  public override Color BackColor
  {
    set
    {
      base.BackColor = checkBox.BackColor = value;
    }
  }

  public override Color ForeColor
  {
    set
    {
      base.ForeColor = checkBox.ForeColor = value;
    }
  }

  public void ApplyLanguage()
  {
    SetToolTip();
  }

  /// <summary>
  /// Shows the alternate clock's menu name when that clock is displayed; otherwise it shows the
  /// "Timer" tip, a period, and the mode name. The tooltip is set only when it changes.
  /// </summary>
  public void SetToolTip()
  {
    string pref = null;
    string tt = null;

    if (showTInfo)
    {
      switch (timerPlus)
      {
        case TimerPlus.TrCur: tt = "TimerCur"; break;
        case TimerPlus.TrApp: tt = "TimerApp"; break;
        case TimerPlus.TrCmp: tt = "TimerCmp"; break;
        case TimerPlus.TrAny: tt = "TimerAny"; break;
      }
    }
    else
    {
      pref = Local.GetToolTip("Timer") + ". ";

      switch (timerMode)
      {
        case TimerMode.YShow: tt = "TimerYes"; break;
        case TimerMode.NShow: tt = "TimerSet"; break;
        case TimerMode.OnEnd: tt = "TimerEnd"; break;
        case TimerMode.IsOff: tt = "TimerOff"; break;
      }
    }

    string curTip = LocalBase.GetCurrentTip(this);
    string newTip = pref + Local.GetMenuItem(tt);

    if (curTip != newTip)
      LocalBase.SetToolTip(this, newTip);
  }

  /// <summary>
  /// Any mode other than YShow switches to YShow. Nothing is repainted here; OnMouseUp calls
  /// RefreshAll afterwards.
  /// </summary>
  public void SwitchTimerMode()
  {
    timerMode = (this.timerMode == TimerMode.YShow) ?
      TimerMode.NShow : TimerMode.YShow;
  }
}

/// <summary>
/// Hosts a Lock, Cell, Undo and Redo toolbar. Lock toggles, and clicks go by name to
/// ControlSet.Click when it has a handler.
/// </summary>
class EditControl : Panel
{
  ImageToolBar toolBar;

  public int ButtonsWidth
  {
    get
    {
      // Four square buttons, each as wide as the toolbar is high.
      return 4 * toolBar.ButtonWidth;
    }
  }

  public EditControl()
  {
    ImageToolBar bar = toolBar = new ImageToolBar();

    bar.Parent = this;

    TabStop = false;

    bar.SetupButtons(null, "Lock", "Cell", "Undo", "Redo");

    bar.Dock = DockStyle.Fill;

    bar.SetAsToggleButton("Lock");
    bar.Click += new NamedEvent(Button_Click);
  }

  void Button_Click(string name)
  {
    if (ControlSet.Click != null)
      ControlSet.Click(name);
  }

  public void SetEnabled(string name, bool enabled)
  {
    toolBar.SetEnabled(name, enabled);
  }

  public void SetPushed(string name, bool pushed)
  {
    toolBar.SetPushed(name, pushed);
  }
}

class ImageToolBar : Panel
{
  public NamedEvent Click;
  bool isInitiated;
  bool inSizeChanged;

  public ImageToolBar()
  {
    BackColor = Color.Transparent;
  }

  /// <summary>
  /// Places the buttons as squares as wide as the bar is high, 2 pixels apart. If they don't fit,
  /// they shrink and are centred vertically. With 4 buttons, height 30 and width 100: 120 + 6 &gt;
  /// 100, so w = (100 - 6) / 4 = 23 and the top offset is (30 - 23) / 2 = 3. It waits for
  /// SetupButtons and does not run again while it is already laying out.
  /// </summary>
  protected override void OnSizeChanged(EventArgs ea)
  {
    base.OnSizeChanged(ea);

    int gap = 0;
    int left = 0;
    int w = ButtonWidth;

    if (isInitiated && !inSizeChanged && w != 100)
    {
      inSizeChanged = true;

      ControlCollection controls = Controls;

      int nc = controls.Count;
      int nw = 2 * (nc - 1);
      int bw = ClientSize.Width;

      if (w * nc + nw > bw)
      {
        w = (bw - nw) / nc;
        gap = (ButtonWidth - w) / 2;
        
        if (gap == 0)
          gap = 1;
      }

      IEnumerator enmr = controls.GetEnumerator();

      while (enmr.MoveNext())
      {
        Control control = (Control)enmr.Current;

        control.Top = gap;
        control.Left = left;
        control.Size = new Size(w, w);

        left += w + 2;
      }

      inSizeChanged = false;
    }
  }

  public int ButtonWidth
  {
    get
    {
      return ClientSize.Height;
    }
  }

  /// <summary>
  /// With images null, each button uses its position as its image index.
  /// </summary>
  public void SetupButtons(int[] images, params string[] names)
  {
    for (int i = 0; i < names.Length; i++)
    {
      ImageButton button = new RaisedButton();

      button.ImageIndex = (images != null) ? images[i] : i;
      button.Name = names[i];
      button.Click += new EventHandler(Button_Click);

      Controls.Add(button);
    }

    isInitiated = true;
  }

  /// <summary>
  /// Linear search by name that returns null when nothing matches, so the Set methods need an
  /// existing name.
  /// </summary>
  public ImageButton FindButton(string name)
  {
    IEnumerator enmr = Controls.GetEnumerator();

    while (enmr.MoveNext())
    {
      ImageButton b = (ImageButton)enmr.Current;

      if (b.Name == name)
        return b;
    }

    return null;
  }

  public void SetEnabled(string name, bool enabled)
  {
    FindButton(name).Enabled = enabled;
  }

  public void SetPushed(string name, bool pushed)
  {
    FindButton(name).Pushed = pushed;
  }

  public void SetAsToggleButton(string name)
  {
    FindButton(name).Toggle = true;
  }

  /// <summary>
  /// Forwards the button's name; Click must be assigned before any button is clicked.
  /// </summary>
  void Button_Click(object sender, EventArgs ea)
  {
    Click(((ImageButton)sender).Name);
  }
}
