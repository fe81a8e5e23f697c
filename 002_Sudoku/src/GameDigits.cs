/*
 * Models a 9x9 Sudoku board with 3x3 groups, plus a read-only grid that sorts by the sum of its
 * digits. GameDigits switches between a preset mode, where the starting digits are entered, and a
 * solving mode, where written digits are added. It also keeps per-digit pencil marks in a
 * fixed-size proposal table. Every edit goes through AfterChanged, which redraws the cell, updates
 * the digit counts and the outside digit panels, stamps LastTime and pushes a packed uint onto the
 * undo stack. Undo and redo replay those records and can chain several of them into one step. A
 * context menu and ProcessKey map user input onto these operations.
 */
using System;

using System.Resources;


using System.Xml.Serialization;

using System.Drawing;
using System.Collections;

using Win = System.Windows.Forms;
using System.Drawing.Printing;

/// <summary>
/// Display-only grid with 3x3 groups that cannot be selected or tabbed to; instances order by the
/// total of their digits, so they can be sorted.
/// </summary>
internal class ShowDigits : DigitsHolder, IComparable {

    public ShowDigits(int side) : this(side, side) { }

    public ShowDigits(int lines, int columns) : base(lines, columns, false) {
        lineGroup = 3;
        columnGroup = 3;
        showOnlyDigits = true;
        CellsColor = Color.White;
        FrameColor = Color.Black;
        GroupColor = Color.Black;
        LinesColor = Color.Silver;
        TabStop = false;
        canSelect = false;
    }

    int IComparable.CompareTo(object obj) {
        return CompareTo((ShowDigits)obj);
    }

    /// <summary>
    /// Subtracting the two sums gives a negative, zero or positive result as IComparable expects;
    /// with at most 81 cells of masked values the difference cannot overflow an int.
    /// </summary>
    public int CompareTo(ShowDigits that) {
        return this.GetDigitSum() - that.GetDigitSum();
    }
        
    /// <summary>
    /// Walks every cell between the array's real bounds and adds only the DigitMask bits, so any
    /// state bits stored above the digit do not affect the sum.
    /// </summary>
    private int GetDigitSum() {
        int sum = 0;
        byte[,] source = digits;
        int upperBounds1 = source.GetUpperBound(0);
        int upperBounds2 = source.GetUpperBound(1);
        for (int line = source.GetLowerBound(0); line <= upperBounds1; line++)
            for (int column = source.GetLowerBound(1); column <= upperBounds2; column++)
                // Digit In Lower 4 Bits
                sum += source[line,column] & DigitMask;
        return sum;
    }
}

internal class GameDigits : DigitsHolder {

    /// <summary>
    /// True while the starting digits are being entered; false while the player writes a solution.
    /// It decides which cell state counts as editable and which state new digits get.
    /// </summary>
    internal bool inPreset = true;
    internal bool inPattern;

    private bool preventBad = true;
    /// <summary>
    /// Set only during CanDrawProposed, so the range search in HasDigit scans even when PreventBad
    /// is false.
    /// </summary>
    private bool forProposed;

    private bool showWritten = true;
    public bool OnlyWritten;
    /// <summary>
    /// Compared with preventBad in CanDrawProposed; when both are equal, pencil marks that clash
    /// with a placed digit are not drawn.
    /// </summary>
    private bool hideProposed = true;
    private bool swapColors;

    private Color colorBlue = Color.SteelBlue;
    private Color colorDark = Color.DarkCyan;
    private Color gradColor  = Color.Gainsboro;
    private Color userColor = Color.MediumBlue;
    public  bool  ToExisting = true;

    /// <summary>
    /// Each entry is a boxed uint built by GetItem: previous cell byte in bits 8-15, new cell byte
    /// in bits 16-23, and position plus chaining flag in bits 0-7.
    /// </summary>
    public Stack undo = new Stack();
    public Stack redo = new Stack();
    /// <summary>
    /// Stamped on every digit or proposal change; StartGame resets it to DateTime.MinValue.
    /// </summary>
    public DateTime LastTime = DateTime.MinValue;

    /// <summary>
    /// Only a board built with game set to true registers itself as gameHolder, gets the
    /// selected-digit array and gets the context menu; other boards only draw. The proposal table
    /// has one row per digit, 1 to 9 stored at index 0 to 8, with N slots per row.
    /// </summary>
    public GameDigits(bool game) : base(9, 9, game) {
        lineGroup = 3;
        columnGroup = 3;
        setCurrent = false;
        proposed = new byte[9, N];
        if (game) {
            MoveToNext = true;
            bothColor = Color.Red;
            currColor = Color.Blue;
            gameHolder = this;
            showSelected = true;
            selectedDigits = new byte[9];
            SetMenuItems();
        }
    }

    private void SetMenuItems() {
        ContextMenuEx menu = ContextMenuEx.GetContextMenu(this);
        EventHandler selected = new EventHandler(MenuItem_Selected);
        menu.Add("TWritten", selected);
        menu.Add("Current", selected);
        menu.Add("SWritten", selected);
        menu.AddSeparator();
        menu.Add("DblEdges", selected);
        menu.Add("DblFocus", selected);
        menu.Add("DblGroup", selected);
        menu.AddSeparator();
        menu.Add("SwapRect", selected);
        menu.Add("SetGroup", selected);
        menu.AddSeparator();
        menu.Add("PrintGame", selected);
        menu.Add("SaveImage", selected);
        menu.Add("CopyImage", selected);
        menu.Popup += new EventHandler(ContextMenu_Popup);
    }

    /// <summary>
    /// Refreshes check marks and enabled states each time the menu opens. Items not named in the
    /// switch hit continue, which moves the while loop to the next item, so their Checked and
    /// Enabled values stay as they were.
    /// </summary>
    private void ContextMenu_Popup(object sender, EventArgs ea) {
        IEnumerator enu = ((Win.Menu)sender).MenuItems.GetEnumerator();
            while (enu.MoveNext()) {
                MenuItemEx item = (MenuItemEx)enu.Current;
                bool check = false;
                bool enabled = true;
                switch (item.Name) {
                    case "TWritten": check = OnlyWritten; break;
                    case "SWritten": check = ShowWritten; break;
                    case "Current":
                            enabled = DigitsHolder.ShowCurrent;
                            check = ShowSelected;
                        break;
                    case "SwapRect": check = swapColors; break;
                    case "SaveImage":
                    case "CopyImage":
                    case "PrintGame":
                            enabled = Game.CanPrintSave;
                        break;
                    default:
                            continue;
                }
                item.Checked = check;
                item.Enabled = enabled;
            }
    }

    /// <summary>
    /// Each toggle item flips its backing property through the setter, which repaints as needed.
    /// The three output items share one call and differ only in the two flags: PrintGame gets both
    /// false, SaveImage sets the first and CopyImage the second.
    /// </summary>
    private void MenuItem_Selected(object sender, EventArgs ea) {
        string name = ((MenuItemEx)sender).Name;
        switch (name) {
            case "TWritten"  : OnlyWritten = !OnlyWritten; break;
            case "SWritten"  : ShowWritten = !ShowWritten; break;
            case "Current"   : ShowSelected = !showSelected; break;
            case "SwapRect"  : SwapColors = !swapColors; break;
            case "DblEdges"  : ThickEdges = !thickEdges; break;
            case "DblFocus"  : ThickFocus = !thickFocus; break;
            case "DblGroup"  : ThickGroup = !thickGroup; break;
            case "SetGroup"  : SameGroups = !sameGroups; break;
            case "SaveImage" :
            case "CopyImage" :
            case "PrintGame" :
                    Game.PrintGame(name == "SaveImage", name == "CopyImage");
                break;
        }
    }

    /// <summary>
    /// A cell is editable in the current mode only if its state matches it: preset cells while
    /// inPreset is true, written cells otherwise.
    /// </summary>
    protected override bool HasDigitState(int line, int column) {
        int state = GetDigitState(line, column);
        return (inPreset && state == StatePreset) || (!inPreset && state == StateWritten);
    }

    protected override bool IsWritten(int line, int column) {
        return (ShowWritten && GetDigitState(line, column) == StateWritten);
    }

    // has empty cell
    protected override bool CanSelectCell(int line, int column) {
        // && binds tighter than ||, so a filled cell is selectable only when ToExisting is set and
        // the cell's state matches the current mode.
        return (!ShowOnly && (!HasDigit(line, column) ||
              ToExisting && HasDigitState(line, column)));
    }

    protected override bool CanMoveToCell(int line, int column) {
        // Less strict than CanSelectCell: with ToExisting set and OnlyWritten cleared, the cursor
        // can also land on filled cells of the other state.
        return (!ShowOnly && (!HasDigit(line, column) || 
              ToExisting && (HasDigitState(line, column) || !OnlyWritten)));
    }

    /// <summary>
    /// Only a filled cell whose state matches the mode can be cleared, so written digits cannot be
    /// erased while in preset mode, and preset digits cannot be erased while solving.
    /// </summary>
    public bool CanClearCell(int line, int column) {
        return (!ShowOnly && HasDigit(line, column) && (HasDigitState(line, column)));
    }

    public bool CanCell { 
        get { return CanClearCell(currentLine, currentColumn); }
    }

    public void SetToShow() {
        forGame = false;
        canSelect = false;
        TabStop = false;
    }

    public System.Drawing.Color KeepColor1 {
        set { keepColor1 = value; }
    }

    public System.Drawing.Color KeepColor2 {
        set { keepColor2 = value; }
    }

    public bool ShowWritten { 
        get { return showWritten; } 
        // Index 1 of stateColors is the written-digit color. When written digits are not
        // highlighted, it takes the normal DigitColor so they look like preset ones.
        set {
            if (showWritten != value) {
                showWritten = value;
                stateColors[1] = (showWritten) ? userColor : DigitColor;
                RefreshAll();
            }
        }
    }

    public override Color UsersColor {
        // Writes userColor and stateColors[1] together, so ShowWritten can later switch back to
        // this color.
        set { stateColors[1] = userColor = value; }
    }

    public Color CellColor1 {
        get { return colorBlue; }
        set {
            colorBlue = value;
            SetSelectColor();
        }
    }

    public Color CellColor2 {
        get { return colorDark; }
        set {
            colorDark = value;
            SetSelectColor();
        }
    }

    public bool SwapColors {
        get { return swapColors; }
        set {
            swapColors = value;
            SetSelectColor();
        }
    }

    /// <summary>
    /// Preset mode uses colorBlue for the selected cell and solving mode uses colorDark; SwapColors
    /// reverses the pair. The current field is repainted straight away.
    /// </summary>
    private void SetSelectColor() {
        if (inPreset)
            cellColor = (swapColors) ? colorDark : colorBlue;
        else
            cellColor = (swapColors) ? colorBlue : colorDark;
        PaintCurrentField();
    }

    public bool InPreset { 
        set {
            ((CellDigits)groupDigits).CanShowCell = inPreset = value;
            SetSelectColor();
        }
    }

    public bool InPattern {
        get { return inPattern; }
        set {
            if (inPattern != value) {
                inPattern = value;
                RefreshAll();
            }
        }
    }

   public bool PreventBad {
        // Conflict checks are always on in preset mode and always off in pattern mode. Otherwise
        // the user flag decides. Changing the flag resets hideProposed to true.
        get { return !inPattern && (preventBad || inPreset); }
        set {
            if (preventBad != value) {
                preventBad = value;
                hideProposed = true;
                RefreshAll();
            }
        }
    }

    public bool HideProposed { 
        set {
            if (hideProposed != value) {
                hideProposed = value;
                RefreshProposed();
            }
        }
    }

    public Color SameGradColor {
        set { gradColor = value; }
    }

    public override Color GradColor2 {
        // Boards that are not games, or that block conflicts, keep gradColor2; a game board that
        // allows conflicts uses the color set through SameGradColor.
        get { return (!forGame || PreventBad) ? gradColor2 : gradColor; }
        set { gradColor2 = value; }
    }

    public void CopyColors(GameDigits source) {
        keepColor1 = source.keepColor1;
        keepColor2 = source.keepColor2;
        frameColor = source.frameColor;
        groupColor = source.groupColor;
        linesColor = source.linesColor;
        cellsColor = source.cellsColor;
        gradColor1 = source.gradColor1;
        gradColor2 = source.gradColor2;
        DigitColor = source.DigitColor;
        UsersColor = source.UsersColor;
    }

    public bool SetSelectedAsCurrent {
        set { setCurrent = value; }
    }

    /// <summary>
    /// If the current cell holds a digit that cannot be edited in this mode, scans row by row for
    /// the first empty or editable cell. If none exists, the selection stays where it is.
    /// </summary>
    public void SelectFreeCell() {
        ShowSelect = true;
        if (HasDigit() && !HasDigitState()) {
            for (int line = 0; line < lines; line++)
                for (int column = 0; column < columns; column++)
                    if (!HasDigit(line, column) || HasDigitState(line, column)) {
                        SelectCell(line, column);
                        return;
                    }
        }
    }

    /// <summary>
    /// After the base selection, GroupIsChanged is called so that group-dependent displays follow
    /// the newly selected cell.
    /// </summary>
    public override void SelectCell(int line, int column) {
        base.SelectCell(line, column);
        GroupIsChanged();
    }

    public void ClearDigit() {
        ClearDigit(currentLine, currentColumn);
    }

    /// <summary>
    /// With LockProposed set, an empty editable cell loses its pencil marks rather than a digit.
    /// Otherwise the digit is cleared only if the mode allows it, and the change is recorded with
    /// new digit 0 and undo kind 0.
    /// </summary>
    public void ClearDigit(int line, int column) {
        if (LockProposed && CanProposeDigit(line, column))
            ClearPropose(line, column); 
        else if (CanClearCell(line, column)) {
            byte prev = digits[line, column];
            base.ClearDigit(line, column);
            AfterChanged(prev, line, column, 0, 0);
        }
    }

    /// <summary>
    /// Common tail of every digit change. undoKind -1 (used by undo and redo) skips recording, 0
    /// starts a new undo step and 1 chains to the previous record. Nothing is recorded when the
    /// stored byte is unchanged, and any recorded change empties the redo stack.
    /// </summary>
    private void AfterChanged(byte prev, int line, int column, 
                              int digit, int undoKind) {
        int current = DigitsHolder.GetCurrent();
        // The highlighted digit set is rebuilt only when the highlighted digit is the removed or
        // the added one; prev is masked because the stored byte also carries state bits.
        if (current == (prev & DigitMask) || current == digit)
            SetSelected(current);
        RefreshCell(line, column);
        SetDigitsCounts();
        IEnumerator enu = DigitsHolder.outsideDigits.GetEnumerator();
        while (enu.MoveNext()) {
            OutsideDigits outside = (OutsideDigits)enu.Current;
            // The group panel shows the group of the cursor, so it is filled from the current
            // cell; line and column panels are filled from the changed cell.
            if (outside is GroupDigits)
                outside.FillDigits(currentLine, currentColumn);
            else
                outside.FillDigits(line, column);
        }
        LastTime = DateTime.Now;
        if (undoKind >= 0) {
            byte cell = digits[line, column];
            if (prev != cell) {
                SetUndo(prev, cell, line, column, undoKind != 0);
                ClearRedo();
            }
        }
    }

    protected override void OnMouseUp(Win.MouseEventArgs ea) {
        base.OnMouseUp(ea);
        // Clicking a cell that cannot be selected, such as a digit of the other state, makes that
        // cell's digit the current digit instead.
        if (IsToProcessMouseUp(ea)) {
            int line   = mouseLine;
            int column = mouseColumn;
            if (!CanSelectCell(line, column))
                DigitsHolder.SetCurrent(GetDigit(line, column)); 
        }
    }

    public override bool ProcessKey(Win.Keys keyData) {
        // Boards that cannot be changed get only the base key handling. Any combination with Alt
        // also skips the handlers below.
        if (!CanChange)
            return base.ProcessKey(keyData);

        if ((keyData & (Win.Keys.Alt)) == 0) {
            bool control = ((keyData & (Win.Keys.Control)) != 0);
            bool shift   = ((keyData & (Win.Keys.Shift))   != 0);
            Win.Keys key = keyData & Win.Keys.KeyCode;

            int current = DigitsHolder.GetCurrent();
            int currentDigit = GetDigit();

            // Delete or Back with no modifier clears the digit. Shift clears the cell's pencil
            // marks. Shift+Ctrl clears every digit's marks in the current group. Ctrl clears only
            // the current digit's marks in that group.
            if (key == Win.Keys.Delete || key == Win.Keys.Back) {
                if (!shift && !control)
                    ClearDigit();
                if (shift && !control)
                    ClearPropose();
                if (shift && control)
                    ClearAllProposed(true);
                if (!shift && control)
                    ClearAllProposed(current);
                return true;
            }

            if (key == Win.Keys.Space) {
                if (currentDigit == 0) {
                    // On an empty cell with conflict checks on, a single possible digit replaces
                    // the current digit. Example: if eight digits already appear in the cell's
                    // line, column and group, OneDigitAll returns the ninth, and Space writes it
                    // without the user choosing it.
                    if (PreventBad) {
                        int one = ((CellDigits)groupDigits).ShowCell ? OneDigitAll(currentLine, 
                                 currentColumn) : OneDigitOne(currentLine, currentColumn);
                        if (one != 0)
                            current = one;
                    }

                    // Order matters: with LockClear, Shift alone clears marks instead of
                    // proposing. Ctrl without Shift on an empty cell does nothing.
                    if (shift && control && LockClear)
                        ClearAllProposed(true);
                    else if (shift && (control || LockClear))
                        ClearPropose();
                    else if (shift && !control)
                        ProposeDigit(current);
                    else if (!shift && !control)
                        ProcessDigit(current);

                } else if ((shift && !control) || !HasDigitState())
                    DigitsHolder.SetCurrent(currentDigit);
                else {
                    // An editable filled cell is cleared first; with Ctrl the current digit is
                    // then written in its place.
                    ClearDigit();
                    if (control)
                        ProcessDigit(current);
                    else if (shift)
                        ProposeDigit(current);
                }
           
                return true;
            }         

            // Shift+Enter turns pencil marks of the current group into written digits: Ctrl takes
            // all digits, otherwise only the current one.
            if (shift && key == Win.Keys.Return) {
                if (control)
                    AcceptAllProposed();
                else
                    AcceptProposed(current);
                return true;
            }
        }
        return base.ProcessKey(keyData);
    }

// Propose

    public void ProposeDigit(int digit) {
        ProposeDigit(digit, currentLine, currentColumn);
    }

    /// <summary>
    /// Stores the encoded cell position in the slot and redraws that cell; slot value 0 means free.
    /// </summary>
    protected void SetProposed(int digit, int index, int line, int column) {
        SetProposed(digit, index, MakeProposed(line, column));
                    RefreshCell(line, column); }

    protected void SetProposed(int digit, int index, byte data) {
        proposed[digit, index] = data;
        LastTime = DateTime.Now;
    }

    /// <summary>
    /// Marks are allowed only while solving, on a changeable board and on empty cells.
    /// </summary>
    private bool CanProposeDigit(int line, int column) {
        return (!inPreset && CanChange && !HasDigit(line, column));
    }

    /// <summary>
    /// Marks work as a toggle. An existing mark for this digit and cell is removed. Otherwise the
    /// first free slot is used. When all N slots are full, the row shifts left, dropping slot 0,
    /// the oldest mark, and the new mark goes into the last slot.
    /// </summary>
    public void ProposeDigit(int digit, int line, int column) {
        if (!CanProposeDigit(line, column) || (PreventBad && HasDigit(line, column, digit))) {
            SoundService.PlaySound("Kept");
            return;
        }
        LastTime = DateTime.Now;
        int k, count = N;
        digit--;
        byte[,] _proposed = proposed;
        for (k = 0; k < count; k++)
            if (MatchProposed(_proposed[digit, k], line, column)) {
                ClearPropose(digit + 1, line, column);
                return;
            }
        for (k = 0; k < count; k++)
            if (_proposed[digit, k] == 0) {
                SetProposed(digit, k, line, column);
                return;
            }
        byte oldest = _proposed[digit, 0];
        for (k = 0, count--; k < count; k++)
            _proposed[digit, k] = _proposed[digit, k + 1];
        SetProposed(digit, count, line, column);
        // The dropped entry is passed to RefreshProposed, since it may belong to a cell other than
        // the one just marked.
        RefreshProposed(oldest, true);
    }

    /// <summary>
    /// True if any mark of this digit in the current group could be accepted now; digit is 1-based,
    /// the table row is digit-1.
    /// </summary>
    protected bool CanAcceptProposed(int digit) {
        for (int k = 0; k < N; k++) {
            byte data = proposed[digit-1, k];
            if (data != 0) {
                int line = ProposedLine(data);
                int column = ProposedColumn(data);
                if (FromCurrentGroup(data) && CanAcceptProposed(line, column, digit))
                    return true;
            }
        }
        return false;
    }

    protected override bool CanDrawProposed(int line, int column, int digit) {
        forProposed = true;
        // Temporarily forces the range scan on. With the defaults, preventBad and hideProposed are
        // both true, so a mark is drawn only where its digit is not already in the cell's line,
        // column or group.
        bool res = preventBad != hideProposed || !HasDigit(line, column, digit);
        forProposed = false;
        return res;
    }

    protected bool CanAcceptProposed(int line, int column, int digit) {
        return (!HasDigit(line, column) && (!PreventBad || !HasDigit(line, column, digit)));
    }

    public bool CanAcceptDigits {
        get {
            for (int digit = 1; digit <= 9; digit++)
                if (CanAcceptProposed(digit))
                    return true;
            return false;
        }
    }

    public int AcceptProposed(int digit) {
        return AcceptProposed(digit, false);
    }

    /// <summary>
    /// Every accepted mark is written as a written digit with prev 0, which is safe because only
    /// empty cells are accepted. After the first one undoWithPrev becomes true, so the whole batch,
    /// and a batch from AcceptAllProposed, undoes as a single step.
    /// </summary>
    public int AcceptProposed(int digit, bool undoWithPrev) {
        int cnt = 0;
        for (int k = 0; k < N; k++) {
            byte data = proposed[digit-1, k];
            if (data != 0 && FromCurrentGroup(data)) { 
                int line = ProposedLine(data);
                int column = ProposedColumn(data);
                if (CanAcceptProposed(line, column, digit)) {
                    cnt++;
                    SetDigit(line, column, digit);
                    SetDigitState(line, column, StateWritten);
                    AfterChanged(0, line, column, digit, undoWithPrev ? 1 : 0);
                    undoWithPrev = true;
                }
            }
        }
        if (cnt > 0)
            PaintAll();
        return cnt;
    }

    public int AcceptAllProposed() {
        int cnt = 0, k;
        // Starts false so that the first accepted digit opens a new undo step; every later digit's
        // batch chains onto it.
        bool undoWithPrev = false;
        for (int digit = 1; digit <= 9; digit++) {
            k = AcceptProposed(digit, undoWithPrev);
            if (k > 0 ) {
                cnt += k;
                undoWithPrev = true;
            }
        }
        return cnt;
    }

    public void ClearPropose() {
        for (int digit = 1; digit <= 9; digit++)
            ClearPropose(digit);
    }

    public void ClearPropose(int digit) {
        ClearPropose(digit, currentLine, currentColumn);
    }

    public void ClearPropose(int line, int column) {
        for (int digit = 1; digit <= 9; digit++)
            ClearPropose(digit, line, column);
    }

    /// <summary>
    /// Removes only the first matching slot. ProposeDigit never stores the same digit and cell
    /// twice, so one slot is enough.
    /// </summary>
    public void ClearPropose(int digit, int line, int column) {
        byte[,] _proposed = proposed;
        digit--;
        for(int k = 0; k < N; k++)
            if (MatchProposed(_proposed[digit, k], line, column)) {
                SetProposed(digit, k, 0); 
                RefreshCell(line, column); 
                return;
            }
    }

    /// <summary>
    /// Clears this digit's marks only within the current group and refreshes each affected cell
    /// from the entry's own position.
    /// </summary>
    public void ClearAllProposed(int digit) {
        byte[,] _proposed = proposed;
        digit--;
        for(int k = 0; k < N; k++) { 
            byte data = _proposed[digit, k];
            if (data != 0 && FromCurrentGroup(data)) {
                SetProposed(digit, k, 0);
                RefreshProposed(data, false); 
            }
        }
    }

    /// <summary>
    /// With refresh false the whole table is zeroed at once and no cell is redrawn; ClearGame
    /// relies on the later ClearCells for the display.
    /// </summary>
    public void ClearAllProposed(bool refresh) {
        if (refresh)
            for (int digit = 1; digit <= 9; digit++)
                ClearAllProposed(digit);
        else {
            ArrayService.Clear(proposed);
            LastTime = DateTime.Now;
        }
    }
// Propose

    public bool IsFinished {
        get { return GetDigitCount() == lines * columns; }
    }

    public bool HasWritten {
        get {return !inPreset && HasDigits(true); }
    }

    public bool CanStart { 
        get {
            int count = GetDigitCount();
            // A 9x9 board can start only with between 17 and 54 filled cells, since 81 - 27 = 54.
            return count >= 17 && count <= lines * columns - 27;
        }
    }

    public int GetCount(int digit) {
        return GetDigitCount(true, true, digit);
    } 

    public bool LineHasDigit(int line, int digit) {
        return HasDigit(line, line, 0, columns - 1, digit);
    }

    public bool ColumnHasDigit(int column, int digit) {
        return HasDigit(0, lines - 1, column, column, digit);
    }

    public bool GroupHasDigit(int line, int column, int digit) {
        line = line / lineGroup * lineGroup;
        column = column / columnGroup * columnGroup;
        return HasDigit(line, line + 2, column, column + 2, digit);
    }

    public int OneDigitAll(int line, int column) {
        // count of not contained
        int startValue = 0, lastValue = startValue, common = startValue;
        // Counts digits missing from all three units of the cell, and returns one only when
        // exactly one is missing; zero or several give 0.
        for (int digit = 1; digit <= 9; digit++)
            if (!HasDigit(line, column, digit)) {
                common++;
                lastValue = digit;
            }
        return (common != 1) ? 0 : lastValue;
    }

    public int OneDigitOne(int line, int column) {
        // count of not contained in line, group and column
        int startValue = 0;
        int lastLineValue = startValue, countLine = startValue,
            lastGroupValue = startValue, countGroup = startValue,
            lastColumnValue = startValue, countColumn = startValue;
            // Each private helper also reports true when the cell itself is filled and checks the
            // group together with the line or column. The group result is returned first, then the
            // line, then the column; 0 if none has exactly one candidate.
            for (int digit = 1; digit <= 9; digit++) {
                if (!LineHasDigit(line, column, digit)) {
                    countLine++;
                    lastLineValue = digit;
                }
                if (!GroupHasDigit(line, column, digit)) {
                    countGroup++;
                    lastGroupValue = digit;
                }
                if (!ColumnHasDigit(line, column, digit)) {
                    countColumn++;
                    lastColumnValue = digit;
                }
            }
        return (countGroup == 1) ? lastGroupValue :
                ((countLine == 1) ? lastLineValue :
                    ((countColumn == 1) ? lastColumnValue : 0));
    }

    public bool HasDigit(int digit) {
        return HasDigit(currentLine, currentColumn, digit);
    }

    public bool HasDigit(int line, int column, int digit) {
        return LineHasDigit(line, digit) || ColumnHasDigit(column, digit) ||
               GroupHasDigit(line, column, digit);
    }

    private bool LineHasDigit(int line, int column, int digit) {
        return HasDigit(line, column) || LineHasDigit(line, digit) ||
               GroupHasDigit(line, column, digit);
    }

    private bool ColumnHasDigit(int line, int column, int digit) {
        return HasDigit(line, column) || ColumnHasDigit(column, digit) ||
               GroupHasDigit(line, column, digit);
    }

    private bool HasDigit(int lineBeg, int lineEnd, int columnBeg, int columnEnd, int digit) {
        // With conflict checks off, and outside CanDrawProposed, every range reports no match.
        // Callers then accept duplicates and find no single candidates.
        if (PreventBad || forProposed) 
            for (int line = lineBeg; line <= lineEnd; line++)
                for (int column = columnBeg; column <= columnEnd; column++)
                    if (GetDigit(line, column) == digit)
                        return true;
        return false;
    }   // forProposed is used for hiding 

    /// <summary>
    /// freeCount counts all empty cells in the range, while the list keeps only those where digit
    /// causes no conflict. Point stores the line in X and the column in Y. If the cursor is not on
    /// a candidate, it moves to the first one. When the range has just one empty cell the digit is
    /// written there; otherwise it only becomes the current digit.
    /// </summary>
    public void PlaceInSet(int lineBeg, int lineEnd, int columnBeg, int columnEnd, int digit) {
        int freeCount = 0;
        ArrayList freePointList = new ArrayList();
        for (int line = lineBeg; line <= lineEnd; line++)
            for (int column = columnBeg; column <= columnEnd; column++)
                if (!HasDigit(line, column)) {
                    freeCount++;
                    if (!HasDigit(line, column, digit))
                        freePointList.Add(new Point(line, column));
                }
        if (freePointList.Count > 0) {
            if (!freePointList.Contains(new Point(currentLine, currentColumn))) {
                Point point = (Point)freePointList[0];
                SelectCell(point.X, point.Y);
            }
            if (freeCount == 1)
                ProcessDigit(digit);
            else
                DigitsHolder.SetCurrent(digit);
        }
    }

    public void PlaceInLine(int line, int digit) {
        PlaceInSet(line, line, 0, columns - 1, digit);
    }

    public void PlaceInColumn(int column, int digit) {
        PlaceInSet(0, lines - 1, column, column, digit);
    }

    public void PlaceInGroup(int digit) {
        int line   = currentLine   / lineGroup   * lineGroup;
        int column = currentColumn / columnGroup * columnGroup;
        PlaceInSet(line, line + lineGroup - 1, column, column + columnGroup - 1, digit);
    }

    public override void ProcessDigit(int digit) {
        ProcessDigit(digit, currentLine, currentColumn);
    }

    public void ProcessDigit(int digit, int line, int column) {
        // If the cell already holds this digit, it is cleared as a toggle. A new digit is refused
        // with a sound when the board already has lineGroup*columnGroup (nine) copies or a unit
        // conflicts. Its state comes from the mode.
        if (CanChange && CanSelectCell(line, column)) {
            if (LockProposed && CanProposeDigit(line, column))
                ProposeDigit(digit, line, column);
            else if (GetDigit(line, column) == digit)
                ClearDigit(line, column);
            else if ((GetCount(digit) < lineGroup * columnGroup) && 
                     !HasDigit(line, column, digit)) {
                byte prev = digits[line, column];
                SetDigit(line, column, digit);
                SetDigitState(line, column, inPreset ? StatePreset : StateWritten);
                if (setCurrent)
                    DigitsHolder.SetCurrent(digit);
                AfterChanged(prev, line, column, digit, 0);
            } else
                SoundService.PlaySound("Digit");
        }
    }

    public void ProposeDigit() {
        ProposeDigit(DigitsHolder.GetCurrent());
    }

    public void ProcessDigit() {
        ProcessDigit(DigitsHolder.GetCurrent());
    }

    public int UndoCount { 
        get { return undo.Count; } 
    }
    public int RedoCount { 
        get { return redo.Count; } 
    }

    public bool HasUndo { 
        get { return UndoCount > 0; } 
    }
    public bool HasRedo { 
        get { return RedoCount > 0; } 
    }

    public override bool CanUndo { 
        get { return showDigits && HasUndo; }
    }
    public override bool CanRedo { 
        get { return showDigits && HasRedo; } 
    }

    /// <summary>
    /// Both loops stop early if showDigits is false, because CanUndo and CanRedo require it.
    /// </summary>
    public override void FullUndo() {
        while (CanUndo)
            ProcessUndo();
    }

    public override void FullRedo() {
        while (CanRedo)
            ProcessRedo();
    }

    /// <summary>
    /// Pops records until it restores one that is not chained, so an accepted batch is undone at
    /// once. The previous byte is written directly to the array, and AfterChanged with -1 only
    /// refreshes.
    /// </summary>
    public override void ProcessUndo() {
        if (CanUndo) {
            bool withPrev;
            do {
                uint item = (uint)undo.Pop();
                int line, column;
                byte prev, digit;
                SetItem(item, out prev, out digit, out line, out column, out withPrev);
                digits[line, column] = prev;
                SetRedo(item);
                AfterChanged(prev, line, column, digit & DigitMask, -1);
            }while(withPrev && CanUndo);
        }
    }

    /// <summary>
    /// Replays the first record, then peeks at the next one and continues only while it is chained
    /// to the one just replayed. This mirrors the order in which undo moved them across.
    /// </summary>
    public override void ProcessRedo() {
        if (CanRedo) {
            bool withPrev;
            do {
                uint item = (uint)redo.Pop();
                int line, column;
                byte prev, digit;
                SetItem(item, out prev, out digit, out line, out column, out withPrev);
                digits[line, column] = digit;
                undo.Push(item);
                AfterChanged(prev, line, column, digit & DigitMask, -1);
                if (!CanRedo)
                    break;
                item = (uint)redo.Peek();
                SetItem(item, out prev, out digit, out line, out column, out withPrev);
            }while(withPrev);
        }
    }

    public void SetUndo(byte prev, byte cell, int line, int column, bool withPrev) {
        undo.Push(GetItem(prev, cell, line, column, withPrev));
    }

    public void ClearUndoRedo() {
        undo.Clear(); 
        ClearRedo();
    }

    public void ClearRedo() {
        redo.Clear();
    }

    private void SetRedo(uint item) {
        redo.Push(item);
    }

    /// <summary>
    /// Example: prev 0 and new byte c give (c &lt;&lt; 16) | position byte. The position byte from
    /// MakeByte must fit in bits 0-7, or it would overlap prev.
    /// </summary>
    private uint GetItem(byte prev, byte cell, int line, int column, bool withPrev) {
        return (((uint)prev) << 8) |
               (((uint)cell) << 16) |
               MakeByte(line, column, withPrev);
    }

    private void SetItem(uint item, out byte prev, out byte cell, 
                         out int line, out int column, out bool withPrev) {
        prev   = (byte)((item & 0xff00) >> 8);
        cell = (byte)((item & 0xff0000) >> 16);
        byte data = (byte)(item & 0xff); 
        line   = GetByteLine(data);
        column = GetByteColumn(data);
        withPrev = GetByteFlag(data);
    }

    public int GetWrittenCount() {
        return GetDigitCount(true, false);
    }

    public int GetStartbyCount() {
        return GetDigitCount(false, true);
    }

    public bool ShowGame {
        set {
            if (showDigits != value) {
                showDigits = value;
                RefreshAll();
            }
        }
    }

    /// <summary>
    /// Undo history is kept when written digits already exist, so a resumed solution can still be
    /// undone.
    /// </summary>
    public void StartGame() {
        if (!HasWritten)
            ClearUndoRedo();
        SelectFreeCell();
        ResumeGame();
        LastTime = DateTime.MinValue;
    }

    public void ResumeGame() {
        CanProcess = true;
        ShowGame = true;
        Focus();
    }

    /// <summary>
    /// With showDigits false, CanUndo and CanRedo also become false until ResumeGame.
    /// </summary>
    public void PauseGame() {
        CanProcess = false;
        ShowGame = false;
    }

    public bool CanClearGame { 
        get { return HasDigits(!inPreset) || HasProposed; }
    }

    public bool CanEmptyGame {
        get { return HasUndo || HasRedo || HasDigits(true, true); }
    }

    /// <summary>
    /// Proposals are wiped without redraw, then the board, every outside panel and both count
    /// holders are reset. Only a full clear drops history and moves the cursor to the top-left
    /// cell.
    /// </summary>
    public void ClearGame(bool fullClear) {
        ClearAllProposed(false);
        ClearCells();
        IEnumerator enu = DigitsHolder.outsideDigits.GetEnumerator();
        while (enu.MoveNext())
            ((OutsideDigits)enu.Current).ClearCells();
        DigitsHolder.allHolder.SetInitialCounts();
        DigitsHolder.oneHolder.SetInitialCounts();
        if (fullClear) {
            ClearUndoRedo();
            SelectCell(0, 0);
        }
    }

    public void ClearGame() {
        if (inPreset)
            ClearGame(false);
        else {
            ClearAllProposed(false);
            ProcessDigits(true, false, false, true, 0);
            RefreshGame();
        }
        // Moves every undo record onto redo, newest first, so the oldest ends on top and redo
        // replays the moves in their original order.
        while (CanUndo)
            SetRedo((uint)undo.Pop());
    }

    public void RefreshGame() {
        ResetCurrent();
        SetDigitsCounts();
        RefreshOutsides();
    }

    public void RefreshOutsides() {
        IEnumerator enu = DigitsHolder.outsideDigits.GetEnumerator();
        while (enu.MoveNext()) {
            OutsideDigits outside = (OutsideDigits)enu.Current;
            if (outside.Visible) {
                if (outside is LineDigits) {
                    for (int line = 0; line < lines; line++)
                        outside.FillDigits(line, 0);
                } else if (outside is ColumnDigits) {
                    for (int column = 0; column < columns; column++)
                        outside.FillDigits(0, column);
                } else if (outside is GroupDigits)
                    outside.FillDigits(currentLine, currentColumn);
            }
        }
    }
    
}
