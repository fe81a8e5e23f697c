/*
 * Shows a set of child controls as a grid of equal cells inside a scrolling panel, wraps each one
 * in a ControlListItem that may carry a check box, and tracks one selected item. Add grows a
 * shared cell size to fit the largest item. LayoutControls then works out columns from the client
 * width and rows from the count, sizes an inner holder control and places each item, so it has to
 * run after items are added, and it runs again on every resize. Clicks, dialog keys and Ctrl+mouse
 * wheel drive selection, checking and deletion, and the public event fields report them. Focus
 * changes on the panel or the holder repaint the selected item's border and record the panel in
 * LastFocused.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

// Base class for displaying list of controls in panel
public class ControlList : Panel, IEnumerable
{
   // Public events

   public EventHandler ItemSelected, ItemActivate,
                       CheckedChanged, ItemDeleted;
   public CancelEventHandler ItemDeleting;

   // Inheritable members

   protected bool checkAll;
   /// <summary>
   /// withCheck decides whether new items get a check box and a CheckedChanged hookup; isCleared
   /// forces LayoutControls to reposition items after ClearList even when the grid shape is
   /// unchanged.
   /// </summary>
   protected bool withCheck, isCleared;
   /// <summary>
   /// CanDelete enables Delete key handling; CanWrapUpDown lets Up and Down move past the first or
   /// last row into the neighbouring column.
   /// </summary>
   internal bool CanDelete, CanWrapUpDown;
   /// <summary>
   /// Gap added before each cell, horizontally and vertically.
   /// </summary>
   internal Size CellSpacing = new Size(4, 4);
   internal Size CellPadding;
   /// <summary>
   /// Largest width and largest height seen among added items; it only grows, even across ClearList
   /// or deletions.
   /// </summary>
   protected Size listItemSize;

   /// <summary>
   /// Inner control that parents the items; its size sets the range AutoScroll scrolls over.
   /// </summary>
   private Control controlsHolder;
   /// <summary>
   /// Grid shape and item count from the last positioning pass, compared in LayoutControls to skip
   /// repositioning.
   /// </summary>
   private int lines, columns, controlsCount;
   /// <summary>
   /// -1 means nothing is selected.
   /// </summary>
   private int selectedIndex = -1;

   // Construction

   public ControlList(bool withChecks)   // ControlList
   {
      withCheck = withChecks;
      AutoScroll = true;
      BackColor = SystemColors.Window;
      BorderStyle = CommonStyles.PanelBorder;
      // The holder follows the panel's width, and its focus events go to the panel's own focus
      // handlers.
      Control ch = controlsHolder = new Control();
      ch.Parent = this;
      ch.Width = ClientSize.Width;

      ch.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      ch.GotFocus += new EventHandler(HolderGotFocus);
      ch.LostFocus += new EventHandler(HolderLostFocus);
   }

   // Public methods

   protected Control.ControlCollection ControlsIn
   {
      // Items live in the holder, not in the panel's Controls, so every index and count in this
      // class refers to the holder's collection.
      get { return controlsHolder.Controls; }
   }

   public IEnumerator GetEnumerator()
   {
      return ControlsIn.GetEnumerator();
   }

   /// <summary>
   /// Builds a new list on each call with the InnerTag of each checked item, in display order;
   /// CheckedCount rebuilds it too.
   /// </summary>
   public ArrayList CheckedItems
   {
      get
      {
         ArrayList al = new ArrayList();
         IEnumerator aenum = GetEnumerator();

         while (aenum.MoveNext())
         {
            // The cast expects every control in the holder to have been added through Add.
            ControlListItem c = (ControlListItem) aenum.Current;

            if (c.Checked)
            {
               al.Add(c.InnerTag);
            }
         }

         return al;
      }
   }

   public int ControlsCount
   {
      get { return ControlsIn.Count; }
   }

   public int CheckedCount
   {
      get { return CheckedItems.Count; }
   }

   public bool SelectedIsChecked
   {
      get
      {
         ControlListItem cli = SelectedListItem;
         return (cli != null && cli.Checked);
      }
   }

   /// <summary>
   /// Wraps the control in an item, adds it, and widens listItemSize independently in each
   /// dimension: items of 80x40 then 100x30 give a cell item size of 100x40.
   /// </summary>
   public ControlListItem Add(Control control, string name)
   {
      ControlListItem c = new ControlListItem(control, withCheck, name);
      ControlsIn.Add(c);
      c.focusHolder = this;
      Size cSize = c.Size; // This avoids a flickering problem

      if (listItemSize.Width < cSize.Width)
      {
         listItemSize.Width = cSize.Width;
      }

      if (listItemSize.Height < cSize.Height)
      {
         listItemSize.Height = cSize.Height;
      }

      // Clicking the wrapped control selects its item, and double-clicking raises ItemActivate.
      control.Click += new EventHandler(Control_Click);
      control.DoubleClick += new EventHandler(Control_DoubleClick);

      if (withCheck)
      {
         c.CheckedChanged += new EventHandler(CheckBox_CheckedChanged);
      }

      // The item's Tag holds the wrapped control; SelectedValue returns that control's own Tag.
      c.Tag = control;
      return c;
   }

   /// <summary>
   /// Leaves listItemSize as it is; LayoutControls must still run to resize the holder.
   /// </summary>
   public void ClearList()
   {
      isCleared = true;
      selectedIndex = -1;
      ControlsIn.Clear();
   }

   /// <summary>
   /// Each cell is spacing plus padding on both sides plus the item size. With spacing 2x4, no
   /// padding and items of 100x40, a cell is 102x44; a 330 px wide panel fits 3 columns, so 10
   /// items need 4 lines of 176 px in total.
   /// </summary>
   public void LayoutControls()  // ControlList
   {
      Control aHolder = controlsHolder;
      int count = ControlsCount;

      if (count == 0)
      {
         lines = 0;
         columns = 0;
         controlsCount = 0;
         aHolder.Size = Size.Empty;
         return;
      }

      int fullWidth = ClientSize.Width;
      Size ps = CellPadding;
      Size cs = CellSpacing;
      int cs_width = cs.Width, cs_height = cs.Height;
      Size realCell = new Size(cs.Width + ps.Width + listItemSize.Width + ps.Width,
                               cs.Height + ps.Height + listItemSize.Height + ps.Height);
      int realCellHeight = realCell.Height, realCellWidth = realCell.Width;

      int vsbWidth = SystemInformation.VerticalScrollBarWidth;
      // While a vertical scroll bar shows, the client width excludes it, so its width is added
      // back to start from the width without a bar.
      if (VScroll)
      {
         fullWidth += vsbWidth;
      }

      // Keeps at least one column even when a cell is wider than the panel.
      int autoColumns = fullWidth / realCellWidth;
      if (autoColumns == 0)
      {
         autoColumns = 1;
      }

      int autoLines = count / autoColumns;

      if (count % autoColumns > 0)
      {
         autoLines++;
      }

      // If the lines are taller than the panel, a scroll bar will show, so columns are recomputed
      // without the bar's width and the holder is made tall enough for every line plus a final
      // gap.
      if (autoLines * realCellHeight > ClientSize.Height)
      {
         // restart with VScroll taken care of
         autoColumns = (fullWidth - vsbWidth) / realCellWidth;
         if (autoColumns == 0)
         {
            autoColumns = 1;
         }

         autoLines = count / autoColumns;

         if (count % autoColumns > 0)
         {
            autoLines++;
         }

         aHolder.Size = new Size(fullWidth - vsbWidth, autoLines * realCellHeight + cs_height);
      }
      else
      {
         // When everything fits, the holder just fills the client area.
         aHolder.Size = ClientSize;
      }

      // sizing done, start layout
      if (isCleared || lines != autoLines || columns != autoColumns || controlsCount != count)
      {
         lines = autoLines;
         columns = autoColumns;
         controlsCount = count;
         aHolder.SuspendLayout();

         for (int i = 0; i < count; i++)
         {
            Control c = ControlsIn[i];
            // Items fill row by row: with 3 columns, index 7 goes to row 2, column 1.
            int row = i / columns, col = i % columns;
            c.Top  = row * realCellHeight + cs_height + ps.Height;
            c.Left = col * realCellWidth  + cs_width  + ps.Width;
         }

         aHolder.ResumeLayout();
      }

      isCleared = false;
   }

   // navigation

   public bool HasSelected
   {
      get { return selectedIndex >= 0 && selectedIndex < ControlsCount; }
   }

   public int SelectedIndex
   {
      get { return selectedIndex; }
      set
      {
         // Setting the current value again does nothing, so it does not raise ItemSelected again.
         if (value != selectedIndex)
         {
            SelectControl(value);
         }
      }
   }

   public object SelectedValue
   {
      get
      {
         ControlListItem c = GetListItem(selectedIndex);
         if (c != null)
         {
            Control x = (Control) c.Tag;
            if (x != null)
               return x.Tag;
         }

         return null;
      }
   }

   public void SetItemText(object item, string text)
   {
      ControlListItem c = FindListItem(item);

      if (c != null)
      {
         c.Text = text;
      }
   }

   /// <summary>
   /// Clears the old selection first; an index out of range leaves nothing selected and raises no
   /// event. It scrolls to the top for the first line, to the bottom for the last line, and
   /// otherwise brings the item into view.
   /// </summary>
   public void SelectControl(int index)
   {
      UnselectControl();

      if (SetSelectedState(index, true))
      {
         int line = (index > 0 ? index / columns : 0);

         if (line == 0)
         {
            AutoScrollPosition = new Point(0, 0);
         }
         else if (line == lines - 1)
         {
            AutoScrollPosition = new Point(0, controlsHolder.Height - ClientSize.Height);
         }
         else
         {
            ScrollControlIntoView(ControlsIn[index]);
         }

         ItemSelected(this, EventArgs.Empty);
      }
   }

   /// <summary>
   /// Returns false for an index out of range and leaves selectedIndex unchanged; otherwise it sets
   /// the item's state and stores the index or -1.
   /// </summary>
   private bool SetSelectedState(int index, bool state)
   {
      ControlListItem c = GetListItem(index);

      if (c == null)
      {
         return false;
      }

      c.Selected = state;
      selectedIndex = (state ? index : -1);
      return true;
   }

   public void UnselectControl()
   {
      SetSelectedState(selectedIndex, false);
   }

   /// <summary>
   /// Checks every item when fewer than half are checked, otherwise unchecks every item: 4 of 10
   /// checked gives 8 &lt; 10, so all get checked; 5 of 10 gives 10 &lt; 10, false, so all get
   /// cleared.
   /// </summary>
   public void TurnAllChecked()
   {
      Cursor.Current = Cursors.WaitCursor;
      checkAll = true;
      int count = ControlsCount;
      bool state = (CheckedCount * 2 < count);
      IEnumerator aenum = GetEnumerator();

      while (aenum.MoveNext())
      {
          ((ControlListItem) aenum.Current).Checked = state;
      }

      checkAll = false;

      if (CheckedChanged != null)
      {
          CheckedChanged(this, EventArgs.Empty);
      }

      Cursor.Current = Cursors.Arrow;
   }

   // Events

   protected override void OnSizeChanged(EventArgs ea)
   {
      base.OnSizeChanged(ea);
      LayoutControls();
   }

   private void Control_Click(object sender, EventArgs ea)
   {
      // Moves focus to the panel so later keys reach ProcessDialogKey.
      if (!ContainsFocus)
      {
         Focus();
      }

      ControlListItem c = FindListItem(sender);
      // An item is found when the clicked control is one of its direct children.
      SelectControl(c != null ? ControlsIn.IndexOf(c) : -1);
   }

   private void Control_DoubleClick(object sender, EventArgs ea)
   {
      if (ItemActivate != null)
      {
         ItemActivate(this, ea);
      }
   }

   /// <summary>
   /// Per-item notifications are swallowed while TurnAllChecked runs.
   /// </summary>
   private void CheckBox_CheckedChanged(object sender, EventArgs ea)
   {
      if (!checkAll && CheckedChanged != null)
      {
         CheckedChanged(sender, ea);
      }
   }

   // Navigation

   protected override void OnMouseWheel(MouseEventArgs ea)
   {
      // Ctrl+wheel moves the selection instead of scrolling: wheel up means Up, or Left with Shift
      // held; wheel down means Down, or Right with Shift held.
      if (Common.IsControl)
      {
         bool s = Common.IsShift;
         Keys key = Math.Sign(ea.Delta) > 0
                                     ? (s ? Keys.Left  : Keys.Up)
                                     : (s ? Keys.Right : Keys.Down);
         ProcessKey(key);
      }
      else
      {
         base.OnMouseWheel(ea);
      }
   }

   /// <summary>
   /// Returns true when the key was handled. Keys with Alt or Shift held, and any key on an empty
   /// list, fall through to false.
   /// </summary>
   public bool ProcessKey(Keys keyData)
   {
      Keys key = keyData & Keys.KeyCode;
      Keys modifier = keyData & Keys.Modifiers;
      bool isControl = ((modifier & Keys.Control) != 0);

      if (ControlsCount > 0
          && (modifier & Keys.Alt) == 0
          && (modifier & Keys.Shift) == 0)
      {
         ControlListItem c = SelectedListItem;

         // Return activates the selection whether or not Ctrl is held.
         if (key == Keys.Return && ItemActivate != null)
         {
            ItemActivate(this, EventArgs.Empty);
            return true;
         }

         if (!isControl)
         {
            if (key == Keys.Space && c != null)
            {
               c.Checked = !c.Checked;
               return true;
            }
         }
         else
         {
            if (key == Keys.A)
            {
               TurnAllChecked();
               return true;
            }
         }

         // Plain Delete arrives with Cancel already true, so it removes nothing unless an
         // ItemDeleting handler clears Cancel; Ctrl+Delete starts with Cancel false.
         if (CanDelete && key == Keys.Delete && HasSelected)
         {
            object item = SelectedValue;
            CancelEventArgs cea = new CancelEventArgs();
            cea.Cancel = !isControl;
            OnItemDeleting(item, cea);

            if (cea.Cancel)
            {
               return true;
            }

            // The same index stays selected after removal, or moves back one when the last item
            // was removed: deleting index 9 of 10 leaves 9 items and selects 8.
            int originalIndex = SelectedIndex;
            UnselectControl();
            ControlsIn.RemoveAt(originalIndex);
            OnItemDeleted(item, EventArgs.Empty);

            if (ControlsCount > 0)
            {
                if (originalIndex == ControlsCount)
                {
                    originalIndex--;
                }

                SelectedIndex = originalIndex;
                LayoutControls();
            }

            return true;
         }

         // In the Keys enumeration this range holds PageUp, PageDown, End, Home and the four
         // arrows; with Ctrl held, all of them only raise ItemSelected again, with null arguments.
         if (key >= Keys.PageUp && key <= Keys.Down)
         {
            if (isControl)
            {
               ItemSelected(this, null);
               return true;
            }

            int col = SelectedIndex, line = col / columns;
            col %= columns;
            int maxLine = lines - 1, maxCol = columns - 1;

            switch (key)
            {
               // Wrapping up from the top row goes to the last line of the previous column.
               case Keys.Up:
                  if (line > 0)
                  {
                     line--;
                  }
                  else if (CanWrapUpDown)
                  {
                     line = maxLine;
                     col--;
                  }
                  break;

               case Keys.Down:
                  if (line < maxLine)
                  {
                     line++;
                  }
                  else if (CanWrapUpDown)
                  {
                     line = 0;
                     col++;
                  }
                  break;

               // Left from column 0 moves to the end of the previous line; on the first item, line
               // -1 is clamped to 0, so the last column of the first row is selected.
               case Keys.Left:
                  if (col > 0)
                  {
                     col--;
                  }
                  else
                  {
                     col = maxCol;
                     line--;
                  }
                  break;

               case Keys.Right:
                  if (col < maxCol)
                  {
                     col++;
                  }
                  else
                  {
                     col = 0;
                     line++;
                  }
                  break;

               case Keys.Home:
                  col = 0;
                  if (isControl) line = 0;
                  break;

               case Keys.End:
                  col = maxCol;
                  if (isControl) line = maxLine;
                  break;

               case Keys.PageUp:
                  line = 0;
                  break;

               case Keys.PageDown:
                  line = maxLine;
                  break;
            }

            if (line < 0) line = 0;
            if (col < 0) col = 0;
            if (line > maxLine) line = maxLine;
            if (col > maxCol) col = maxCol;
            // Turns the clamped position back into an index and maps a cell beyond the last item
            // to the last item: with 10 items in 3 columns, Ctrl+End gives 3*3+2 = 11, which
            // becomes 9.
            col = line * columns + col;
            int count = ControlsCount;

            if (col >= count)
            {
               col = count - 1;
            }

            SelectedIndex = col;
            return true;
         }
      }

      return false;
    }

    /// <summary>
    /// ProcessKey gets dialog keys first, so arrows move the selection instead of focus.
    /// </summary>
    protected override bool ProcessDialogKey(Keys keyData)
    {
       return ProcessKey(keyData) || base.ProcessDialogKey(keyData);
    }

    protected virtual void OnItemDeleting(object item, CancelEventArgs ea)
    {
        if (ItemDeleting != null)
        {
            ItemDeleting(item, ea);
        }
    }

    protected virtual void OnItemDeleted(object item, EventArgs ea)
    {
        if (ItemDeleted != null)
        {
            ItemDeleted(item, ea);
        }
    }

   // "Inheritable managment" members

   public static Control LastFocused;

    /// <summary>
    /// ea is null when the call comes from the holder's focus handlers, so the panel's own base
    /// handler is skipped then.
    /// </summary>
    protected override void OnLostFocus(EventArgs ea)
    {
        if (ea != null)
        {
            base.OnLostFocus(ea);
        }

        InvalidateSelected();
    }

    protected override void OnGotFocus(EventArgs ea)
    {
        if (ea != null)
        {
            base.OnGotFocus(ea);
        }

        InvalidateSelected();
        LastFocused = this;
    }

    protected void HolderGotFocus(object sender, EventArgs ea)
    {
        OnGotFocus(null);
    }

    protected void HolderLostFocus(object sender, EventArgs ea)
    {
        OnLostFocus(null);
    }

    protected void InvalidateSelected()
    {
        ControlListItem c = SelectedListItem;

        if (c != null)
        {
            c.PaintBorder();
        }
    }

    protected ControlListItem SelectedListItem
    {
        get { return GetListItem(SelectedIndex); }
    }

    /// <summary>
    /// Returns null for any index out of range, including -1.
    /// </summary>
    protected ControlListItem GetListItem(int index)
    {
        if (index < 0 || index >= ControlsCount)
        {
            return null;
        }

        return (ControlListItem) ControlsIn[index];
    }

    /// <summary>
    /// Controls match an item that holds them as direct children; any other object matches by
    /// reference against InnerTag. Returns the first match, or null.
    /// </summary>
    protected ControlListItem FindListItem(object item)
    {
        IEnumerator aenum = GetEnumerator();
        Control c = item as Control;

        while (aenum.MoveNext())
        {
            ControlListItem i = (ControlListItem) aenum.Current;

            if (c != null)
            {
                if (i.Controls.IndexOf(c) >= 0)
                {
                    return i;
                }
            }
            else
            {
                if (i.InnerTag == item)
                {
                    return i;
                }
            }
        }

        return null;
    }
}
