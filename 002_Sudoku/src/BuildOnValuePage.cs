/*
 * Builds a new-game page that combines several optional criteria: a range of given-digit counts
 * (one exact value or a from–to span) and three pattern lists for groups, digits and cells, each
 * switched on by its own checkbox. The constructor creates, docks and sizes the controls, then
 * listens for list-change notices from NewGameForm. InitControls copies the criterion flags from
 * the owning form. BeforeFill clamps the up-downs to the current level's limits and empties the
 * lists, and FillItems then fills each list through IsToAddItem. Choosing a pattern or changing
 * the range asks gameFinder for match and ready counts, which GetInfoFor formats as summary text.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;

internal class BuildOnValuePage : NewGamePage
{
  /// <summary>
  /// Criterion switches; their Checked states are the UseCounts, UseDigits, UseGroups and UsePCells
  /// properties and are written back to newGameForm whenever they change.
  /// </summary>
  readonly Label labelChecks = new Label();
  readonly CheckBox checkCounts = new CheckBox();
  readonly CheckBox checkDigits = new CheckBox();
  readonly CheckBox checkGroups = new CheckBox();
  readonly CheckBox checkPCells = new CheckBox();

  readonly Label labelCounts = new Label();
  readonly CheckBox checkPrecise = new CheckBox();
  readonly Button buttonFilter = new Button();
  readonly Label labelPrecise = new Label();
  /// <summary>
  /// Exact-count up-down, shown in place of the from/to pair while checkPrecise is checked.
  /// </summary>
  readonly NumericUpDown udQtyPrecise = new NumericUpDown();
  readonly Label labelItems = new Label();
  readonly Label labelFrom = new Label();
  readonly NumericUpDown udQtyFrom = new NumericUpDown();
  readonly Label labelTo = new Label();
  readonly NumericUpDown udQtyTo = new NumericUpDown();
  readonly Panel contrCounts = new Panel();
  readonly Panel contrChecks = new Panel();
  readonly Panel contrsLists = new Panel();
  /// <summary>
  /// Strip under the counts panel, shown and hidden together with it.
  /// </summary>
  readonly Delimiter delimiter = new Delimiter(4, DockStyle.Top);

  readonly GroupsList ctrlsGroups = new GroupsList(false);
  readonly DigitsList ctrlsDigits = new DigitsList(false);
  readonly PCellsList ctrlsPCells = new PCellsList(false);
  /// <summary>
  /// Spacer controls made by AddControlToBottom in creation order: index 0 sits beside the digits
  /// list and index 1 beside the cells list, and SetListsDockStyle depends on that order.
  /// </summary>
  readonly ArrayList separators = new ArrayList();

  /// <summary>
  /// Match and ready counts for the selected pattern; the qty pair below holds the same counts for
  /// the current count range.
  /// </summary>
  int matchCount = 0;
  int readyCount = 0;
  int qtyMatchCount = 0;
  int qtyReadyCount = 0;
  GamePattern gamePattern = null;
  /// <summary>
  /// Pixel sizes, changed in CreateControls for large fonts and visual styles before any control is
  /// sized.
  /// </summary>
  int sizeRibbon = 3;
  int gapControl = 2;
  int updnWidth = 40;
  int titleWidth = 90;
  int sizeChecks = 33;
  int sizeCounts = 35;
  int sizeDigits = 53;
  int sizeGroups = 69;
  int sizePCells = 120;
  /// <summary>
  /// Set by Lists_ListChanged and consumed and cleared by Selected, so a list is rebuilt at most
  /// once per page activation.
  /// </summary>
  bool refreshGroups = false;
  bool refreshCounts = false;
  bool refreshPCells = false;
  /// <summary>
  /// List whose selection last set gamePattern; UnSelectPattern clears the selection only when the
  /// list being hidden is this one.
  /// </summary>
  PatternList lastSelected = null;
  /// <summary>
  /// List currently docked Fill, kept so docking is changed only when the Fill target changes.
  /// </summary>
  Control fillControl = null;
  /// <summary>
  /// True only while Filter_Click runs FillData, so IsToAddItem applies the fromValue..toValue
  /// range only in that fill.
  /// </summary>
  bool fillByFilter = false;
  int toValue;
  int fromValue;

  /// <summary>
  /// CreateControls must run before LayoutControls, because the layout reads the docked width of
  /// the checks panel and the sizes chosen in CreateControls.
  /// </summary>
  public BuildOnValuePage() : base("Common")
  {
    CreateControls();
    LayoutControls();
    NewGameForm.ListChanged += Lists_ListChanged;

    udQtyTo.ValueChanged += NumericUpDown_ValueChanged;
    udQtyFrom.ValueChanged += NumericUpDown_ValueChanged;
    udQtyPrecise.ValueChanged += NumericUpDown_ValueChanged;
  }

  /// <summary>
  /// Forwards every subscriber to all five checkboxes and all three up-downs, so any change to a
  /// criterion notifies it; the remove list mirrors the add list.
  /// </summary>
  public override event EventHandler ItemsChanged
  {
    add
    {
      checkCounts.CheckedChanged += value;
      checkDigits.CheckedChanged += value;
      checkGroups.CheckedChanged += value;
      checkPCells.CheckedChanged += value;
      checkPrecise.CheckedChanged += value;
      udQtyPrecise.ValueChanged += value;
      udQtyFrom.ValueChanged += value;
      udQtyTo.ValueChanged += value;
    }
    remove
    {
      checkCounts.CheckedChanged -= value;
      checkDigits.CheckedChanged -= value;
      checkGroups.CheckedChanged -= value;
      checkPCells.CheckedChanged -= value;
      checkPrecise.CheckedChanged -= value;
      udQtyPrecise.ValueChanged -= value;
      udQtyFrom.ValueChanged -= value;
      udQtyTo.ValueChanged -= value;
    }
  }

  /// <summary>
  /// Focus events are forwarded as well, so moving focus into a list counts as selecting its
  /// current item.
  /// </summary>
  public override event EventHandler ItemSelected
  {
    add
    {
      ctrlsGroups.ItemSelected += value;
      ctrlsDigits.ItemSelected += value;
      ctrlsPCells.ItemSelected += value;
      ctrlsGroups.GotFocus += value;
      ctrlsDigits.GotFocus += value;
      ctrlsPCells.GotFocus += value;
    }
    remove
    {
      ctrlsGroups.ItemSelected -= value;
      ctrlsDigits.ItemSelected -= value;
      ctrlsPCells.ItemSelected -= value;
      ctrlsGroups.GotFocus -= value;
      ctrlsDigits.GotFocus -= value;
      ctrlsPCells.GotFocus -= value;
    }
  }

  public override event EventHandler ItemActivate
  {
    add
    {
      ctrlsDigits.ItemActivate += value;
      ctrlsGroups.ItemActivate += value;
      ctrlsPCells.ItemActivate += value;
    }
    remove
    {
      ctrlsGroups.ItemActivate -= value;
      ctrlsDigits.ItemActivate -= value;
      ctrlsPCells.ItemActivate -= value;
    }
  }

  /// <summary>
  /// Local aliases only shorten names; every control is still one of the readonly fields.
  /// </summary>
  private void CreateControls()
  {
    Label labChecks = labelChecks;
    CheckBox checkCount = checkCounts;
    CheckBox checkDigit = checkDigits;
    CheckBox checkGroup = checkGroups;
    CheckBox checkPCell = checkPCells;
    Label labCounts = labelCounts;
    CheckBox checkPrec = checkPrecise;
    Button filterBtn = buttonFilter;
    Label labPrecise = this.labelPrecise;
    NumericUpDown qtyPrecise = udQtyPrecise;
    Label labelItems = this.labelItems;
    Label labelFrom = this.labelFrom;
    NumericUpDown qtyFrom = udQtyFrom;
    Label labelTo = this.labelTo;
    NumericUpDown qtyTo = udQtyTo;
    Panel panelCounts = contrCounts;
    Panel panelChecks = contrChecks;
    Panel panelLists = contrsLists;

    // The lists panel is parented first and fills the page; the top panels added afterwards take
    // their space from the same page.
    panelLists.Parent = this;
    panelLists.Dock = DockStyle.Fill;

    // Large fonts widen the up-downs and title column and make every row and list taller.
    if (Program.LargeFonts)
    {
      updnWidth = 50;
      titleWidth = 110;
      sizeChecks = 35;
      sizeCounts = 40;
      sizeDigits = 57;
      sizeGroups = 75;
      sizePCells = 138;
    }
    // With visual styles the spacers grow by 2 pixels and each list shrinks by 2.
    if (Application.RenderWithVisualStyles)
    {
      sizeRibbon += 2;
      sizeGroups -= 2;
      sizeDigits -= 2;
      sizePCells -= 2;
    }

    // Groups fills the lists panel at first; digits and cells dock to the bottom, and each gets a
    // spacer, so separators[0] belongs to digits and separators[1] to cells.
    ctrlsGroups.Parent = panelLists;
    ctrlsGroups.Dock = DockStyle.Fill;
    AddControlToBottom(panelLists, ctrlsDigits).Height = sizeDigits;
    AddControlToBottom(panelLists, ctrlsPCells).Height = sizePCells;

    // Counts panel, delimiter and checks panel all dock to the top of the page; only the lists use
    // spacers.
    AddControlToTop(this, panelCounts).Height = sizeCounts;
    delimiter.Parent = this;
    AddControlToTop(this, panelChecks).Height = sizeChecks;

    labChecks.Parent = panelChecks;
    labChecks.Name = "LChecks";
    checkCount.Parent = panelChecks;
    checkCount.Name = "CCounts";
    checkGroup.Parent = panelChecks;
    checkGroup.Name = "CGroups";
    checkDigit.Parent = panelChecks;
    checkDigit.Name = "CDigits";
    checkPCell.Parent = panelChecks;
    checkPCell.Name = "CPCells";
    checkDigit.TextAlign = ContentAlignment.MiddleRight;
    checkGroup.TextAlign = ContentAlignment.MiddleRight;
    checkPCell.TextAlign = ContentAlignment.MiddleRight;
    checkDigit.CheckAlign = ContentAlignment.MiddleRight;
    checkGroup.CheckAlign = ContentAlignment.MiddleRight;
    checkPCell.CheckAlign = ContentAlignment.MiddleRight;

    labChecks.Height = checkCount.Height;
    // Centres the checkbox row vertically; for example sizeChecks 33 and a checkbox height of 24
    // give a top of (33-24)/2 = 4, with integer division.
    checkCount.Top = checkDigit.Top = labChecks.Top = checkGroup.Top = checkPCell.Top
      = (sizeChecks - checkCount.Height) / 2;

    labCounts.Parent = panelCounts;
    labCounts.Name = "LCounts";
    checkPrec.Parent = panelCounts;
    checkPrec.Name = "CPrecise";
    labPrecise.Parent = panelCounts;
    labPrecise.Name = "LQty";
    qtyPrecise.Parent = panelCounts;
    // Names the up-down's child control at index 1 rather than the up-down itself.
    qtyPrecise.Controls[1].Name = "Qty";
    labelItems.Parent = panelCounts;
    labelFrom.Parent = panelCounts;
    labelFrom.Name = "LFrom";
    qtyFrom.Parent = panelCounts;
    qtyFrom.Controls[1].Name = "QFrom";
    labelTo.Parent = panelCounts;
    labelTo.Name = "LTo";
    qtyTo.Parent = panelCounts;
    qtyTo.Controls[1].Name = "QTo";
    filterBtn.Parent = panelCounts;
    filterBtn.Name = "QFilter";
    filterBtn.FlatStyle = CommonStyles.ButtonStyle;

    labChecks.Left = labCounts.Left = 4;
    labCounts.Width = labChecks.Width = titleWidth;

    labelTo.TextAlign = ContentAlignment.MiddleRight;
    labelFrom.TextAlign = ContentAlignment.MiddleRight;
    labPrecise.TextAlign = ContentAlignment.MiddleRight;
    labelItems.TextAlign = ContentAlignment.MiddleLeft;
    labCounts.TextAlign = ContentAlignment.MiddleLeft;
    labChecks.TextAlign = ContentAlignment.MiddleLeft;
    qtyTo.TextAlign = HorizontalAlignment.Center;
    qtyFrom.TextAlign = HorizontalAlignment.Center;
    qtyPrecise.TextAlign = HorizontalAlignment.Center;

    qtyPrecise.Width = qtyFrom.Width = qtyTo.Width = updnWidth;
    // Every control in the counts row takes the up-down's height, and the next statement centres
    // the row the same way as the checkbox row.
    filterBtn.Height = labCounts.Height = checkPrec.Height = labPrecise.Height
      = labelItems.Height = labelTo.Height = labelFrom.Height = qtyPrecise.Height;
    qtyTo.Top = qtyFrom.Top = qtyPrecise.Top = checkPrec.Top = labCounts.Top = labelItems.Top
      = labelTo.Top = labelFrom.Top = labPrecise.Top = filterBtn.Top
      = (sizeCounts - qtyPrecise.Height) / 2;

    checkCount.CheckedChanged += Counts_CheckedChanged;
    checkGroup.CheckedChanged += Groups_CheckedChanged;
    checkDigit.CheckedChanged += Digits_CheckedChanged;
    checkPCell.CheckedChanged += PCells_CheckedChanged;
    checkPrec.CheckedChanged += Precise_CheckedChanged;
    filterBtn.Click += Filter_Click;

    // The page's own handler is attached here in construction, and it keeps gamePattern and the
    // match counts current for selection and focus in all three lists.
    EventHandler handler = PatternList_ItemSelected;
    ctrlsGroups.ItemSelected += handler;
    ctrlsDigits.ItemSelected += handler;
    ctrlsPCells.ItemSelected += handler;
    ctrlsGroups.GotFocus += handler;
    ctrlsDigits.GotFocus += handler;
    ctrlsPCells.GotFocus += handler;

    // Starts focus on the groups list; InitControls later moves it to the first checked list.
    focused = ctrlsGroups;

    panelChecks.TabIndex = 1;
    panelCounts.TabIndex = 2;
    panelLists.TabIndex = 3;
    ctrlsGroups.TabIndex = 4;
    ctrlsDigits.TabIndex = 5;
    ctrlsPCells.TabIndex = 6;
  }

  /// <summary>
  /// Divides the checks panel, after the title column, into four equal columns; for example a width
  /// of 500 with titleWidth 90 and gapControl 2 gives (500-90-8-4)/4 = 99.
  /// </summary>
  private void LayoutControls()
  {
    CheckBox checkCount = checkCounts;
    CheckBox checkDigit = checkDigits;
    CheckBox checkGroup = checkGroups;
    Label labelPrecise = this.labelPrecise;
    int width = (contrChecks.Width - titleWidth - gapControl * 4 - 4) / 4;

    // Each label beside an up-down takes what its column leaves; with a column of 99 that is
    // 99-40-2 = 57.
    labelFrom.Width = labelTo.Width = labelPrecise.Width = width - updnWidth - gapControl;
    checkCount.Width = checkDigit.Width = checkGroup.Width = checkPCells.Width = width;

    checkCount.Left = 4 + titleWidth + gapControl;
    // Groups is drawn 4 pixels left of the even spacing and digits 4 right, and every other column
    // is placed from these checkboxes.
    checkGroup.Left = checkCount.Right + gapControl - 4;
    checkDigit.Left = checkGroup.Right + gapControl + 4;
    checkPCells.Left = checkDigit.Right + gapControl;

    checkPrecise.Left = checkCount.Left;
    checkPrecise.Width = width;
    labelPrecise.Left = checkGroup.Left;
    udQtyPrecise.Left = labelPrecise.Right + gapControl;

    labelFrom.Left = checkGroup.Left;
    udQtyFrom.Left = labelFrom.Right + gapControl;
    labelItems.Left = checkDigit.Left + 4;
    // labelItems replaces labelTo and udQtyTo in exact-count mode, so it spans both their widths.
    labelItems.Width = labelTo.Width + udQtyTo.Width;
    labelTo.Left = checkDigit.Left;
    udQtyTo.Left = labelTo.Right + gapControl;
    buttonFilter.Left = checkPCells.Left + 8;
    buttonFilter.Width = width - 8;
  }

  /// <summary>
  /// When delimiter is true, a spacer of height sizeRibbon that cannot take focus is docked the
  /// same way before the control and kept in separators for SetListsDockStyle.
  /// </summary>
  private Control AddControl(Control parent, Control control, DockStyle dock, bool delimiter)
  {
    if (delimiter)
    {
      Control spaceCtrl = new Control();
      spaceCtrl.Parent = parent;
      spaceCtrl.Dock = dock;
      spaceCtrl.TabStop = false;
      spaceCtrl.Height = sizeRibbon;
      separators.Add(spaceCtrl);
    }
    control.Parent = parent;
    control.Dock = dock;
    return control;
  }

  private Control AddControlToBottom(Control parent, Control control)
  {
    return AddControl(parent, control, DockStyle.Bottom, true);
  }

  private Control AddControlToTop(Control parent, Control control)
  {
    return AddControl(parent, control, DockStyle.Top, false);
  }

  /// <summary>
  /// Picks the Fill list by priority groups, then digits, then cells, and docks the others to the
  /// bottom. A spacer shows only between two checked lists: with groups off and digits and cells
  /// on, digits fills, separators[0] is hidden and separators[1] shows. With no list checked the
  /// docking stays as it was and the filter button hides.
  /// </summary>
  private void SetListsDockStyle()
  {
    Control fillCtrl = UseGroups ? ctrlsGroups : (UseDigits ? ctrlsDigits : (UsePCells ? ctrlsPCells : null));
    ((Control)separators[0]).Visible = UseGroups && (UseDigits || UsePCells);
    ((Control)separators[1]).Visible = UseDigits && UsePCells;

    // Docking is touched only when the chosen Fill list differs from the previous one.
    if (fillCtrl != null && fillCtrl != fillControl)
    {
      if (ctrlsDigits != fillCtrl)
        ctrlsDigits.Dock = DockStyle.Bottom;
      if (ctrlsPCells != fillCtrl)
        ctrlsPCells.Dock = DockStyle.Bottom;

      fillCtrl.Dock = DockStyle.Fill;
      fillControl = fillCtrl;
    }
    buttonFilter.Visible = UseDigits || UseGroups || UsePCells;
  }

  private void SetCountsControlsVisibility()
  {
    delimiter.Visible = contrCounts.Visible = UseCounts;
  }

  /// <summary>
  /// In exact mode only the single up-down and the match label show; in range mode only the from/to
  /// pair. Either way the counts are taken again.
  /// </summary>
  private void SetQtyControlsVisibility()
  {
    bool usePrecise = UsePrecise;

    labelItems.Visible = labelPrecise.Visible = udQtyPrecise.Visible = usePrecise;
    labelFrom.Visible = udQtyFrom.Visible = labelTo.Visible = udQtyTo.Visible = !usePrecise;

    SetItemsQuantity();
  }

  /// <summary>
  /// In exact mode MinCount and MaxCount are both PreciseValue, so gameFinder counts games of
  /// exactly that size.
  /// </summary>
  private void SetItemsQuantity()
  {
    gameFinder.CountMatched(MinCount, MaxCount);
    qtyMatchCount = gameFinder.MatchCount;
    qtyReadyCount = gameFinder.ReadyCount;
    SetItemsText();
  }

  private void SetItemsText()
  {
    labelItems.Text = GetMatchString(qtyReadyCount, qtyMatchCount);
  }

  /// <summary>
  /// Produces for example "25-30 (…)" in range mode or "27 (…)" in exact mode, followed by the
  /// counts from the last range query.
  /// </summary>
  private string GetCountInfo()
  {
    string info = UsePrecise ? PreciseValue.ToString() : FromValue + "-" + ToValue;
    return info + " (" + GetExistInfo(qtyReadyCount, qtyMatchCount) + ")";
  }

  /// <summary>
  /// Returns ".[n]", where n is the selected pattern's Count, or an empty string when the list has
  /// no selection.
  /// </summary>
  private string GetCountInfoFor(PatternList ctrlsList)
  {
    return (!ctrlsList.HasSelected) ? "" : ".[" + GetGamePattern(ctrlsList).Count + "]";
  }

  /// <summary>
  /// Builds the summary from the first letter of each checked criterion's checkbox text. Without
  /// counts the letters run together, for example two letters for counts plus groups. With counts
  /// each part gets its details and a space before it, and with nothing checked the result is null.
  /// </summary>
  private string GetInfoForAllPage(bool withCounts)
  {
    string info = null;
    if (UseCounts)
    {
      info += checkCounts.Text[0];
      if (withCounts)
        info += "." + GetCountInfo();
    }

    if (UseGroups) {
      if (withCounts && info != null)
        info += ' ';
      info += checkGroups.Text[0];
      if (withCounts)
        info += GetCountInfoFor(ctrlsGroups);
    }
    if (UseDigits) {
      if (withCounts && info != null)
        info += ' ';
      info += checkDigits.Text[0];
      if (withCounts)
        info += GetCountInfoFor(ctrlsDigits);
    }
    if (UsePCells) {
      if (withCounts && info != null)
        info += ' ';
      info += checkPCells.Text[0];
      if (withCounts)
        info += GetCountInfoFor(ctrlsPCells);
    }

    return info;
  }

  /// <summary>
  /// SelectedPage with the counts criterion gives the letters, then the counts letter and range
  /// info once; without it each list's selection size is shown. Any other InfoItem returns null.
  /// </summary>
  public override string GetInfoFor(InfoItem infoItem)
  {
    string info = null;
    switch (infoItem)
    {
      case InfoItem.SelectedItem:
        info = gamePattern != null
          ? Local.GetInfoString("Count", gamePattern.Count) + ". " + GetMatchString(readyCount, matchCount)
          : "";
        break;
      case InfoItem.SelectedPage:
        if (UseCounts)
          info = GetInfoForAllPage(false) + ". " + checkCounts.Text[0] + ".: " + GetCountInfo();
        else
          info = GetInfoForAllPage(true);
        break;
      case InfoItem.AllPagesInfo:
        info = GetInfoForAllPage(false);
        break;
    }
    return info;
  }

  public override void ApplyLanguage()
  {
    base.ApplyLanguage();
    SetItemsText();
  }

  /// <summary>
  /// Criterion flags come from the owning form; visibility and docking are then rebuilt from them,
  /// and focus falls to the first checked list, or the cells list when none is checked.
  /// </summary>
  public override void InitControls()
  {
    base.InitControls();
    NewGameForm newGame = newGameForm;

    UsePrecise = newGame.UsePrecise;
    UseCounts = newGame.UseCounts;
    UseDigits = newGame.UseDigits;
    UseGroups = newGame.UseGroups;
    UsePCells = newGame.UsePCells;

    SetCountsControlsVisibility();
    SetQtyControlsVisibility();
    SetListsDockStyle();

    ctrlsGroups.Visible = UseGroups;
    ctrlsDigits.Visible = UseDigits;
    ctrlsPCells.Visible = UsePCells;

    focused = UseGroups ? ctrlsGroups : (UseDigits ? ctrlsDigits : ctrlsPCells);
  }

  /// <summary>
  /// Clears the previous selection and counts before the lists are refilled.
  /// </summary>
  protected override void BeforeFill()
  {
    base.BeforeFill();

    gamePattern = null;
    matchCount = 0;
    qtyMatchCount = 0;
    readyCount = 0;
    qtyReadyCount = 0;

    GameLevel level = BaseGameForm.ForLevel;
    int minCount = GameBase.GetLevelCount(level, 0);
    int maxCount = GameBase.GetLevelCount(level, 1);

    // Values are read before the bounds change, because the up-downs clamp their Value to new
    // bounds. With limits 22..36, From 10 becomes 22, To 40 becomes 36, and an exact value of 10
    // is reset to the midpoint (22+36)/2 = 29.
    int toCount = ToValue;
    int fromCount = FromValue;
    int precCount = PreciseValue;

    udQtyPrecise.Minimum = udQtyFrom.Minimum = udQtyTo.Minimum = minCount;
    udQtyPrecise.Maximum = udQtyFrom.Maximum = udQtyTo.Maximum = maxCount;

    if (toCount < minCount || toCount > maxCount)
      ToValue = maxCount;
    if (fromCount < minCount || fromCount > maxCount)
      FromValue = minCount;
    if (precCount < minCount || precCount > maxCount)
      PreciseValue = (minCount + maxCount) / 2;

    ctrlsGroups.ClearList();
    ctrlsDigits.ClearList();
    ctrlsPCells.ClearList();
  }

  /// <summary>
  /// Outside a filter fill only the base test applies; during one, a pattern's Count must also lie
  /// in the inclusive range fromValue..toValue.
  /// </summary>
  protected override bool IsToAddItem(GamePattern pattern)
  {
    return base.IsToAddItem(pattern) &&
      (!fillByFilter || (pattern.Count >= fromValue && pattern.Count <= toValue));
  }

  /// <summary>
  /// Only lists whose criterion is checked are laid out after a fill.
  /// </summary>
  protected override void AfterFill()
  {
    if (UseGroups)
      ctrlsGroups.LayoutControls();
    if (UseDigits)
      ctrlsDigits.LayoutControls();
    if (UsePCells)
      ctrlsPCells.LayoutControls();
  }

  protected override void FillItems()
  {
    FillItems(listGroups, ctrlsGroups);
    FillItems(listDigits, ctrlsDigits);
    FillItems(listPCells, ctrlsPCells);
  }

  /// <summary>
  /// Adds each pattern from the source list that passes IsToAddItem, in the source list's order.
  /// </summary>
  private void FillItems(ItemList listItems, PatternList listPattern)
  {
    IEnumerator ie = listItems.GetEnumerator();
    while (ie.MoveNext())
    {
      GamePattern pattern = (GamePattern)ie.Current;
      if (IsToAddItem(pattern))
        listPattern.AddGamePattern(pattern);
    }
  }

  /// <summary>
  /// Rebuilds one list from its source; layout runs only when the list is visible.
  /// </summary>
  private void RefreshItems(ItemList listItems, PatternList listPattern)
  {
    listPattern.ClearList();
    FillItems(listItems, listPattern);
    if (listPattern.Visible)
      listPattern.LayoutControls();
  }

  /// <summary>
  /// Rebuilds the lists flagged by ListChanged, where the "PCount" notice maps to the digits list,
  /// then makes sure each list has a selected index before the flags are cleared.
  /// </summary>
  public override void Selected()
  {
    if (refreshGroups)
      RefreshItems(listGroups, ctrlsGroups);
    if (refreshCounts)
      RefreshItems(listDigits, ctrlsDigits);
    if (refreshPCells)
      RefreshItems(listPCells, ctrlsPCells);
    if (ctrlsGroups.SelectedIndex < 0)
      ctrlsGroups.SelectedIndex = 0;
    if (ctrlsDigits.SelectedIndex < 0)
      ctrlsDigits.SelectedIndex = 0;
    if (ctrlsPCells.SelectedIndex < 0)
      ctrlsPCells.SelectedIndex = 0;

    refreshGroups = false;
    refreshCounts = false;
    refreshPCells = false;

    base.Selected();
  }

  protected override void OnSizeChanged(EventArgs ea)
  {
    base.OnSizeChanged(ea);
    LayoutControls();
  }

  /// <summary>
  /// Each checkbox handler writes its state back to newGameForm before updating the page.
  /// </summary>
  private void Counts_CheckedChanged(object sender, EventArgs ea)
  {
    newGameForm.UseCounts = UseCounts;
    SetCountsControlsVisibility();
  }

  private void Precise_CheckedChanged(object sender, EventArgs ea)
  {
    newGameForm.UsePrecise = UsePrecise;
    SetQtyControlsVisibility();
  }

  /// <summary>
  /// When a list is unchecked it is hidden first, so UnSelectPattern sees it as hidden and can drop
  /// its selection.
  /// </summary>
  private void Digits_CheckedChanged(object sender, EventArgs ea)
  {
    ctrlsDigits.Visible = newGameForm.UseDigits = UseDigits;
    UnSelectPattern(ctrlsDigits);
    SetListsDockStyle();
  }

  private void Groups_CheckedChanged(object sender, EventArgs ea)
  {
    ctrlsGroups.Visible = newGameForm.UseGroups = UseGroups;
    UnSelectPattern(ctrlsGroups);
    SetListsDockStyle();
  }

  private void PCells_CheckedChanged(object sender, EventArgs ea)
  {
    ctrlsPCells.Visible = newGameForm.UsePCells = UsePCells;
    UnSelectPattern(ctrlsPCells);
    SetListsDockStyle();
  }

  /// <summary>
  /// Only marks lists as stale; the rebuild waits until the page is next activated through
  /// Selected.
  /// </summary>
  private void Lists_ListChanged(string name)
  {
    switch (name)
    {
      case "PGroup":
        refreshGroups = true;
        break;
      case "PCount":
        refreshCounts = true;
        break;
      case "PCells":
        refreshPCells = true;
        break;
    }
  }

  private void NumericUpDown_ValueChanged(object sender, EventArgs ea)
  {
    SetItemsQuantity();
  }

  /// <summary>
  /// Also runs on list focus. A hidden list yields a null pattern, and then the previous counts are
  /// left as they were.
  /// </summary>
  private void PatternList_ItemSelected(object sender, EventArgs ea)
  {
    gamePattern = GetGamePattern(lastSelected = (PatternList)sender);
    if (gamePattern != null)
    {
      GameFinder gf = gameFinder;

      gf.CountMatched(gamePattern);
      matchCount = gf.MatchCount;
      readyCount = gf.ReadyCount;
    }
  }

  /// <summary>
  /// Snapshots the range, with both ends equal in exact mode. When Common.IsControl is true, the
  /// range is set on NewGameForm for a fill of the whole form and reset afterwards; otherwise only
  /// this page is refilled, with fillByFilter set just for that call.
  /// </summary>
  private void Filter_Click(object sender, EventArgs ea)
  {
    if (UsePrecise)
    {
      toValue = fromValue = PreciseValue;
    }
    else
    {
      toValue = ToValue;
      fromValue = FromValue;
    }
    if (Common.IsControl)
    {
      NewGameForm.SetFilter(fromValue, toValue);
      newGameForm.FillData();
      NewGameForm.ResetFilter();
    }
    else
    {
      fillByFilter = true;
      FillData();
      fillByFilter = false;
    }
  }

  /// <summary>
  /// A hidden list returns null even if it still has a selection, so the typed pattern properties
  /// below are null whenever their criterion is off.
  /// </summary>
  private GamePattern GetGamePattern(PatternList ctrlsList)
  {
    return ctrlsList.Visible ? (GamePattern)ctrlsList.SelectedValue : null;
  }

  /// <summary>
  /// Acts only when the list is hidden and was the source of gamePattern: it clears the selection
  /// and calls the list's ItemSelected with the list as sender.
  /// </summary>
  private void UnSelectPattern(PatternList ctrlsList)
  {
    if (!ctrlsList.Visible && lastSelected == ctrlsList)
    {
      gamePattern = null;
      lastSelected = null;
      ctrlsList.UnselectControl();
      ctrlsList.ItemSelected(ctrlsList, EventArgs.Empty);
    }
  }

  /// <summary>
  /// Up-down values are decimal and are truncated to int here; the setters assign directly to
  /// Value.
  /// </summary>
  public int ToValue
  {
    get { return (int)udQtyTo.Value;  }
    set { udQtyTo.Value = value; }
  }

  public int FromValue
  {
    get { return (int)udQtyFrom.Value; }
    set { udQtyFrom.Value = value; }
  }

  public int PreciseValue
  {
    get { return (int)udQtyPrecise.Value; }
    set { udQtyPrecise.Value = value; }
  }

  public bool UseCounts
  {
    get { return checkCounts.Checked; }
    set { checkCounts.Checked = value; }
  }

  public bool UseGroups
  {
    get { return checkGroups.Checked; }
    set { checkGroups.Checked = value; }
  }

  public bool UseDigits
  {
    get { return checkDigits.Checked; }
    set { checkDigits.Checked = value; }
  }

  public bool UsePCells
  {
    get { return checkPCells.Checked; }
    set { checkPCells.Checked = value; }
  }

  public bool UsePrecise
  {
    get { return checkPrecise.Checked; }
    set { checkPrecise.Checked = value; }
  }

  /// <summary>
  /// Exact mode collapses the range to the single PreciseValue.
  /// </summary>
  public int MaxCount
  {
    get { return UsePrecise ? PreciseValue : ToValue; }
  }

  public int MinCount
  {
    get { return UsePrecise ? PreciseValue : FromValue; }
  }

  public GamePattern GamePattern
  {
    get { return gamePattern; }
  }

  /// <summary>
  /// Each cast assumes its list holds only that pattern type.
  /// </summary>
  public GroupPattern GroupPattern
  {
    get { return (GroupPattern)GetGamePattern(ctrlsGroups); }
  }

  public CountPattern CountPattern
  {
    get { return (CountPattern)GetGamePattern(ctrlsDigits); }
  }

  public CellsPattern CellsPattern
  {
    get { return (CellsPattern)GetGamePattern(ctrlsPCells); }
  }
}
