/*
 * Base page that shows games from an ItemList in a checkable ListViewEx, optionally with a second
 * list, listPlus, sized by a splitter. FillData wraps filling in BeforeFill and AfterFill, so
 * updates are batched and the highlighted object survives a refill, while subclasses add the rows
 * in FillItems. listCurrent follows whichever list last got focus, and the checked and selected
 * queries and UpdateSelected act on it. A deletion removes the item from the ItemList and raises
 * ListChanged so sibling pages can mark themselves stale. Ctrl+F asks for a game id and highlights
 * the matching row.
 */
namespace Sudoku.Forms {
//------------------------------------- ListPage ---------------------------------
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    //------------------------ Список ------------------------
    abstract class ListPage : GamePage {
        /// <summary>
        /// Caption over listPlus; its height is added when the splitter is first sized.
        /// </summary>
        protected Caption plus;
        protected Splitter splitter;
        /// <summary>
        /// Number of listPlus rows the splitter leaves room for on first sizing; it gets two extra
        /// rows when the list holds more.
        /// </summary>
        protected int minPlusCount;
        protected bool initiated;
        protected ItemList list;
        protected ListViewEx listView, listPlus;
        /// <summary>
        /// Starts as listView and is switched by ListView_GotFocus, so it always names the list
        /// that had focus last.
        /// </summary>
        protected ListViewEx listCurrent;

        /// <summary>
        /// Raised with a list name after a deletion or an UpdateSelected that touched rows.
        /// </summary>
        public NamedEvent ListChanged;
        public abstract void FillItems();
        /// <summary>
        /// Forwards only the main list's selection changes; pages with a second list widen this
        /// themselves.
        /// </summary>
        public override event EventHandler ItemSelected {
            add { listView.SelectedIndexChanged += value; }
            remove { listView.SelectedIndexChanged -= value; }
        }
        public override event EventHandler ItemActivate {
            add { listView.ItemActivate += value; }
            remove { listView.ItemActivate -= value; }
        }
        /// <summary>
        /// Counts checked rows, not highlighted ones, in the current list.
        /// </summary>
        public override int SelectedCount {
            get { return listCurrent.CheckedItems.Count; }
        }
        public override GameBase SelectedGame {
            get { return listCurrent.SelectedObject as GameBase; }
        }
        /// <summary>
        /// An index at or beyond the checked count gives null rather than an exception.
        /// </summary>
        public override GameBase GetSelectedGame(int index) {
            if (index >= SelectedCount)
                return null;
            return listCurrent.CheckedItems[index].Tag as GameBase;
        }
        protected static void SetListView(ListViewEx listView, string name,
                Name[] columns, string[] types) {
            listView.Name = name;
            listView.ItemTypes = types;
            listView.AddColumns(columns);
        }
        protected bool canDelete = true;
        protected ListPage(ItemList list, string name,
                Name[] columns, string[] types, bool canDelete) : base(name) {
            ListViewEx listView = this.listView = new ListViewEx(true);
            listView.Dock = DockStyle.Fill;
            listView.Parent = this;
            this.list = list;
            listCurrent = listView;

            listView.GotFocus += ListView_GotFocus;
            SetListView(listView, name, columns, types);

            // The assignment stores the flag and tests it at once; only deletable pages get the
            // delete handlers.
            if (this.canDelete = canDelete) {
                listView.CanDelete = true;
                listView.ItemDeleted += List_ItemDeleted;
                listView.ItemDeleting += List_ItemDeleting;
            }
            listView.CheckBoxes = true;
            focused = listView;
        }
        public override void ApplyLanguage() {
            base.ApplyLanguage();
            listView.ApplyColumnNames();
            BaseGameForm.CorrectLevelColumn(listView);
            ListViewEx list = listPlus;
            if (list != null) {
                list.ApplyColumnNames();
                BaseGameForm.CorrectLevelColumn(list);
            }
        }
        //---------------------------------------------------
        protected void FillData(ListViewEx listView) {
            BeforeFill(listView);
            FillItems(listView);
            AfterFill(listView);
        }
        //---------------------------------------------------
        public override void FillData() {
            ListViewEx list = listPlus;
            BeforeFill(listView);
            if (list != null) {
                BeforeFill(list);
            }
            FillItems();
            if (list != null) {
                AfterFill(list);
            }
            AfterFill(listView);
            if (list != null) {
                Splitter splitter = this.splitter;
                int count = list.ItemsCount;
                int minCount = minPlusCount;
                // The splitter is sized only while MinSize still equals MinExtra, as SyncedPage's
                // constructor leaves them, and only when rows exist to measure. Example: top item
                // at 20 with height 17, minCount 3 and 5 rows gives 3+2 = 5 rows, so 20+85+2 plus
                // a 20-pixel caption sets both values to 127.
                if (splitter.MinSize == splitter.MinExtra && count > 0) {
                    Rectangle r = list.TopItem.Bounds;
                    splitter.SplitPosition = splitter.MinSize =
                        r.Top + r.Height * (count <= minCount ? minCount : minCount + 2)
                        + 2 + (plus != null ? plus.Height : 0);
                }
            }
        }
        //---------------------------------------------------
        protected static void BeforeFill(ListViewEx listView) {
            listView.Selected = listView.SelectedObject;
            listView.BeginUpdate();
            listView.ClearItems();
        }
        //---------------------------------------------------
        protected static void AfterFill(ListViewEx listView) {
            listView.SetColumnsMinWidth();
            BaseGameForm.CorrectLevelColumn(listView);
            if (listView.ItemsCount > 0 && listView.SelectedIndex < 0) {
                if (listView.Selected != null) {
                    listView.SelectedObject = listView.Selected;
                }
                if (listView.SelectedIndex < 0) {
                    listView.SelectedIndex = 0;
                }
            }
            listView.EndUpdate();
        }
        //---------------------------------------------------
        protected virtual void FillItems(ListViewEx listView) {
        }
        //---------------------------------------------------
        public void UpdateSelected() {
            if (SelectedCount > 0) {
                foreach (ListViewItem lvItem in listCurrent.CheckedItems) {
                    UpdateItem(lvItem);
                }
            }
            else if (listCurrent.SelectedItem != null) {
                UpdateItem(listCurrent.SelectedItem);
            }
            else return;
            if (ListChanged != null) {
                ListChanged(listCurrent.Name);
            }
        }
        protected virtual void UpdateItem(ListViewItem lvItem) {
        }
        //---------------------------------------------------
        protected void ListView_GotFocus(object sender, EventArgs ea) {
            listCurrent = (ListViewEx)sender;
        }
        //---------------------------------------------------
        void List_ItemDeleting(object item, CancelEventArgs ea) {
            ea.Cancel = !((IGameItem)((ListViewItem)item).Tag).CanDelete;
        }
        //---------------------------------------------------
        void List_ItemDeleted(object item, EventArgs ea) {
            if (canDelete) {
                list.Remove((IGameItem)((ListViewItem)item).Tag);
                if (ListChanged != null) {
                    ListChanged(listView.Name);
                }
            }
        }
        //---------------------------------------------------
        protected override bool ProcessDialogKey(Keys keyData) {
            // Ctrl+F takes the trailing digits of the clipboard text as the proposed id; a result
            // that is empty or not 3 to 9 characters long falls back to the last id found.
            if ((keyData & Keys.Modifiers) == Keys.Control &&
                    (keyData & Keys.KeyCode) == Keys.F) {
                int count;
                string game = Common.LastDigits(Clipboard.GetText(), '-', out count);
                if (Common.IsEmpty(game) || game.Length < 3 || game.Length > 9) {
                    game = GetGameForm.GameID;
                }
                if (InputForm.GetValue(ref game, gameForm)) {
                    string id = FindGame(game);
                    if (id != null) {
                        GetGameForm.GameID = id;
                    }
                    else {
                        gameForm.ShowInfo(Local.GetInfoString("CantFind", game));
                    }
                }
                // The key is consumed whether the input was confirmed or not.
                return true;
            }
            return base.ProcessDialogKey(keyData);
        }
        //---------------------------------------------------
        public string FindGame(string game) {
            ListViewEx listView = this.listView;
            //строка содержит всю или часть игры
            int count;
            game = Common.LastDigits(game, '-', out count);
            if (count >= 3 && count <= 9) {
                foreach (ListViewItem lvItem in listView.Items) {
                    string id = lvItem.Tag.ToString();
                    if (id.EndsWith(game)) {
                        listView.SelectedItem = lvItem;
                        return id;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Caps how far the splitter may grow: for client height 400, splitter 3, MinSize 127 and
        /// row height 17, MinExtra is 400-3-127-51 = 219, which keeps three rows' height in
        /// reserve.
        /// </summary>
        protected override void OnSizeChanged(EventArgs ea) {
            base.OnSizeChanged(ea);
            if (listPlus != null && listPlus.ItemsCount > 0) {
                splitter.MinExtra = ClientSize.Height -
                    splitter.Height - splitter.MinSize - listPlus.TopItem.Bounds.Height * 3;
            }
        }
    }
}
//---------------------------------- eof ---------------------------------
