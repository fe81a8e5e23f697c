/*
 * Extends the details-view ListView with column sorting through an LVComparer, columns sized to
 * their contents, Delete-key removal with cancellable events, and Ctrl+wheel stepping of the
 * single selection. AddColumns stores the header objects and must come before ApplyColumnNames,
 * which re-reads their ToString text and then measures every column. SetColumnsMinWidth fills
 * minWidths, which ShowColumn needs to show a hidden column again. A width of zero is how a column
 * is hidden. The selection helpers scroll the chosen item into view through EnsureVisible.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

internal class ListViewEx : ListView
{
    protected bool canSort, canDelete;
    protected IList columns;
    protected LVComparer lvComparer = new LVComparer();
    protected int[] minWidths;
    public EventHandler ItemDeleted;
    public CancelEventHandler ItemDeleting;
    public object Selected = null;
    /// <summary>
    /// Static and shared by all instances: it holds whichever ListViewEx last got focus.
    /// </summary>
    public static Control LastFocused = null;

    public ListViewEx(bool canSort)
    {
        View = View.Details;
        LabelWrap = false;
        MultiSelect = false;
        HideSelection = false;
        FullRowSelect = true;
        DoubleBuffered = true;
        ShowItemToolTips = true;

        // The assignment inside the condition stores the flag, and the comparer is attached only
        // when sorting is allowed.
        if (this.canSort = canSort)
        {
            ListViewItemSorter = lvComparer;
        }
    }

    public void AddColumns(IList columns)
    {
        this.columns = columns;

        for (int i = 0, n = columns.Count; i < n; i++)
        {
            // Every column starts 60 pixels wide; only the first is left-aligned.
            Columns.Add(columns[i].ToString(), 60, (i==0) ? HorizontalAlignment.Left : HorizontalAlignment.Right);
        }
    }

    public void ApplyColumnNames()
    {
        for (int i = 0, n = columns.Count; i < n; i++)
        {
            Columns[i].Text = columns[i].ToString();
        }
        SetColumnsMinWidth();
    }

    public ListViewItem AddItem(object item)
    {
        return AddItem(new ListViewItem(item.ToString()));
    }
    
    public ListViewItem AddItem(ListViewItem item)
    {
        return Items.Add(item);
    }

    public void AddSubItem(ListViewItem lvItem, object subItem)
    {
        lvItem.SubItems.Add((subItem != null) ? subItem.ToString() : "");
    }

    public void SetSubItem(ListViewItem lvItem, int index, object item)
    {
        // Pads with empty sub-items so the index exists; index 3 on an item with only its main
        // text adds three empty ones.
        while (index >= lvItem.SubItems.Count)
        {
            lvItem.SubItems.Add("");
        }
        lvItem.SubItems[index].Text = (item != null) ? item.ToString() : "";
    }

    public void SetColumnsMinWidth()
    {
        int n = Columns.Count;
        minWidths = new int[n];

        using (Graphics grfx = this.CreateGraphics())
        {
            for (int i = 0; i < n; i++)
            {
                minWidths[i] = GetColumnMinWidth(grfx, i, true);
            }
        }
    }

    private int GetColumnMinWidth(Graphics grfx, int column, bool setWidth)
    {
        if (column < 0 || column >= Columns.Count)
        {
            return 0;
        }

        // Collects the header text plus every non-empty cell of the column, then sizes the column
        // to the widest of them.
        ArrayList arr = new ArrayList(ItemsCount + 1);
        ColumnHeader colHeader = Columns[column];
        Font font = this.Font;
        bool any = false;
        arr.Add(colHeader.Text);

        foreach (ListViewItem lvItem in Items)
        {
            if (column < lvItem.SubItems.Count)
            {
                string str = lvItem.SubItems[column].Text;
                if (!Common.IsEmpty(str))
                {
                    any = true;
                    arr.Add(str);
                }
            }
        }
        // The font height is added as padding. A column other than the first with no text in any
        // cell gets width 0, which hides it. Example: widest text 80 and font height 13 give 93.
        // That becomes 91 after the 2-pixel trim, or 109 for a first column with check boxes.
        int width = (column == 0 || any) ? (Common.GetMaxWidth(arr, grfx, font) + font.Height) : 0;
        if (column == 0 && CheckBoxes)
        {
            width += 16;
        }
        else if (width > 0)
        {
            width -= 2;
        }
        if (setWidth)
        {
            colHeader.Width = width;
        }
        return width;
    }

    protected override void OnColumnClick(ColumnClickEventArgs ea)
    {
        base.OnColumnClick(ea);

        if (canSort)
        {
            int column = ea.Column;
            // Shift-click on the first column sets the comparer column to -1. Clicking the sorted
            // column again flips the order, and a new column starts ascending.
            if (column == 0 && Common.IsShift)
            {
                lvComparer.Column = -1;
            }
            else
            {
                lvComparer.Ascending = (lvComparer.Column == column) ? !lvComparer.Ascending : true;
                lvComparer.Column = column;
            }
            Sort();
            EnsureVisible();
        }
    }

    public void ClearItems()
    {
        SelectedItems.Clear();
        Items.Clear();
    }

    public int ItemsCount
    {
        get
        {
            return Items.Count;
        }
    }

    public int SelectedIndex
    {
        get
        {
            return (SelectedIndices.Count > 0) ? SelectedIndices[0] : -1;
        }
        set
        {
            // Out-of-range values and the index already selected are ignored.
            if (value >=0 && value < ItemsCount && value != SelectedIndex)
            {
                SelectedItem = Items[value];
            }
        }
    }

    public ListViewItem SelectedItem
    {
        get
        {
            return (SelectedItems.Count > 0) ? SelectedItems[0] : null;
        }
        set
        {
            // A null value is ignored, so this setter never clears the selection.
            if (value != null)
            {
                value.Selected = true;
                value.Focused = true;
                EnsureVisible();
            }
        }
    }

    public object SelectedObject
    {
        get
        {
            return (SelectedItem != null) ? SelectedItem.Tag : null;
        }
        set
        {
            // Matches Tag by reference; when nothing matches, the selection stays as it was.
            foreach (ListViewItem lvItem in Items)
            {
                if (lvItem.Tag == value)
                {
                    SelectedItem = lvItem;
                    return;
                }
            }
        }
    }

    private bool IsItemVisible()
    {
        ListViewItem lvItem = SelectedItem;
        if (lvItem != null)
        {
            // Visible means the selected row starts at or below the top row and ends within the
            // client area.
            if (lvItem.Bounds.Top >= TopItem.Bounds.Top)
            {
                return lvItem.Bounds.Bottom <= ClientSize.Height;
            }
        }
        return false;
    }

    public void EnsureVisible()
    {
        int index = SelectedIndex;
        if (index >= 0)
        {
            // Index 0 sets TopItem so the list scrolls fully to the top; other items scroll only
            // when not already fully visible.
            if (index == 0)
            {
                TopItem = SelectedItem;
            }
            else if (!IsItemVisible())
            {
                EnsureVisible(index);
            }
        }
    }

    public void ShowColumn(int column, bool show)
    {
        ColumnHeader header = Columns[column];
        bool state = (header.Width != 0);

        // Acts only when the state changes; showing restores the width measured by
        // SetColumnsMinWidth.
        if ((state && !show) || (!state && show))
        {
            header.Width = (show) ? minWidths[column] : 0;
        }
    }

    protected override bool IsInputKey(Keys keyData)
    {
        Keys k = keyData & Keys.KeyCode;

        // Delete is handled here, so the key is consumed when an item is removed; ItemDeleting
        // handlers may cancel the removal.
        if (canDelete && (k == Keys.Delete))
        {
            ListViewItem lvItem = SelectedItem;
            if (lvItem != null)
            {
                CancelEventArgs ea = new CancelEventArgs();
                OnItemDeleting(lvItem, ea);
                if (ea.Cancel)
                {
                    return false;
                }
                int index = lvItem.Index;
                Items.Remove(lvItem);
                OnItemDeleted(lvItem, EventArgs.Empty);
                // The item now at the same index is selected next, or the previous one when the
                // last was removed: deleting index 4 of 5 leaves 4 items and selects index 3.
                if (ItemsCount > 0)
                {
                    if (index == ItemsCount)
                    {
                        index--;
                    }
                    BeginInvoke((MethodInvoker)delegate { SelectedIndex = index; }); // Mono asks IsInputKey twice a key: the next item is not deleted too
                }
                return true;
            }
        }

        return base.IsInputKey(keyData);
    }

    protected override void OnMouseWheel(MouseEventArgs ea)
    {
        int n = ItemsCount - 1;

        // Needs at least two items and Ctrl without Shift. The first turn only scrolls a hidden
        // selection into view. Later turns move one row per event, up for a positive delta,
        // clamped to the list.
        if (n > 0 && Focused && Common.IsControl && !Common.IsShift)
        {
            if (IsItemVisible() == false)
            {
                EnsureVisible();
            }
            else
            {
                int sel = SelectedIndex - Math.Sign(ea.Delta);
                if (sel < 0)
                {
                    sel = 0;
                }
                if (sel > n)
                {
                    sel = n;
                }
                SelectedIndex = sel;
            }
        }
        // Base handling still runs, so the list may scroll as well.
        base.OnMouseWheel(ea);
    }

    protected virtual void OnItemDeleting(ListViewItem item, CancelEventArgs ea)
    {
        if (ItemDeleting != null)
        {
            ItemDeleting(item, ea);
        }
    }

    protected virtual void OnItemDeleted(ListViewItem item, EventArgs ea)
    {
        if (ItemDeleted != null)
        {
            ItemDeleted(item, ea);
        }
    }

    protected override void OnGotFocus(EventArgs ea)
    {
        base.OnGotFocus(ea);
        LastFocused = this;
    }

    public bool CanDelete
    {
        get
        {
            return canDelete;
        }
        set
        {
            canDelete = value;
        }
    }

    public bool CanSort
    {
        set
        {
            // Setting this to false detaches the comparer, which stops automatic sorting.
            ListViewItemSorter = (canSort = value) ? lvComparer : null;
        }
    }

    public string[] ItemTypes
    {
        set
        {
            lvComparer.ItemTypes = value;
        }
    }
}
