/*
 * Lists saved start sets that pass the level filter and have nothing written yet (Written equals
 * 0). A call to ListIsChanged marks the page stale, and it refills on its next Selected.
 * PlayersPage and SyncedPage derive from it, narrow IsToAddItem and reuse its rows and columns.
 */
namespace Sudoku.Forms {
//------------------------------------- SetsPage ---------------------------------
    using System;
    using System.Windows.Forms;
    using Sudoku;
    //------------------------ Список ------------------------
    class SetsPage : ListPage {
        /// <summary>
        /// Set by ListIsChanged and cleared when the sets are filled.
        /// </summary>
        protected bool refreshSets;
        public SetsPage()
            : this(true) {
        }
        public SetsPage(bool canDelete)
            : base(Game.GamesList, "Saved", columns, types, canDelete) {
        }
        public static void SetListView(ListViewEx listView) {
            ListPage.SetListView(listView, "Saved", columns, types);
        }
        /// <summary>
        /// The list name is ignored; any change marks the sets stale.
        /// </summary>
        public void ListIsChanged(string name) {
            refreshSets = true;
        }
        public override void Selected() {
            if (refreshSets) FillData(listView);
            base.Selected();
        }
        public override void FillItems() {
            FillItems(listView);
        }
        /// <summary>
        /// Column 6 (Printed) is shown or hidden according to AppSettings.PrintedCount on every
        /// fill.
        /// </summary>
        protected override void FillItems(ListViewEx listView) {
            refreshSets = false;
            foreach (StartSet game in Game.GamesList) {
                if (IsToAddItem(game))
                    AddItem(game, listView);
            }
            listView.ShowColumn(6, AppSettings.PrintedCount);
        }
        protected virtual bool IsToAddItem(GameBase game) {
            return GetGameForm.IsToAddItem(game) && game.Written == 0;
        }
        /// <summary>
        /// Subitems follow the columns array: level, count, played, finished, best time, printed.
        /// </summary>
        static void AddItem(StartSet game, ListViewEx listView) {
            ListViewItem lvItem = new ListViewItem(ConvertService.ToShortDateString(game.SetDate));
            lvItem.Tag = game;
            listView.AddItem(lvItem);
            GameItem.SetInfo(game, lvItem);
            listView.AddSubItem(lvItem, Local.GetLevel(game.Level.ToString()));
            listView.AddSubItem(lvItem, game.StartBy);
            listView.AddSubItem(lvItem, game.Played);
            listView.AddSubItem(lvItem, game.Winned);
            listView.AddSubItem(lvItem, ConvertService.ToShortTimeString(game.BestTime));
            listView.AddSubItem(lvItem, game.Printed);
        }
        protected override void OnVisibleChanged(EventArgs ea) {
            base.OnVisibleChanged(ea);
            // The highlighted row is refreshed on showing, because its statistics may have changed
            // while the page was hidden.
            if (Visible) {
                UpdateItem(listView.SelectedItem);
                listView.ShowColumn(6, AppSettings.PrintedCount);
            }
        }
        /// <summary>
        /// Only a set marked changed is rewritten, in subitems 3 to 6; date, level and count stay.
        /// </summary>
        protected override void UpdateItem(ListViewItem lvItem) {
            if (lvItem == null)
                return;
            ListViewEx listView = this.listView;
            StartSet game = (StartSet)lvItem.Tag;
            if (game.IsChanged) {
                int i = 3;
                listView.SetSubItem(lvItem, i++, game.Played);
                listView.SetSubItem(lvItem, i++, game.Winned);
                listView.SetSubItem(lvItem, i++, ConvertService.ToShortTimeString(game.BestTime));
                listView.SetSubItem(lvItem, i, game.Printed);
            }
        }

        //---------------------------------------------------
        private static Name[] columns = new Name[] {
            "Saved", "Level", "Count",
            "Played", "Finished",
            "BestTime", "Printed" };
        private static string[] types = new string[] {
                    "DateTime", "String", "Int32",
                    "Int32", "Int32", "TimeSpan", "Int32"
            };
    }
}
//---------------------------------- eof ---------------------------------
