/*
 * Pairs saved sets that have been played with the plays of the highlighted set, shown in a second
 * list below a splitter. Highlighting a set refills the plays through PlaysPage.FillItems, limited
 * to that set. Any change marks the plays stale, but only changes to the "Saved" list mark the
 * sets stale. Each caption shows its list's checked count against CountPerPage, or the row total
 * when none are checked.
 */
namespace Sudoku.Forms {
//------------------------------------- SyncedPage ---------------------------------
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using Sudoku.IO;
    //------------------------ Список ------------------------
    class SyncedPage : SetsPage {
        private Caption sets;
        private StartSet currentSet;
        private bool refreshPlays;
        private int checkedSets;
        private int checkedPlays;
        /// <summary>
        /// Activating a row in either list raises the page's ItemActivate.
        /// </summary>
        public override event EventHandler ItemActivate {
            add {
                base.ItemActivate += value;
                listPlus.ItemActivate += value;
            }
            remove {
                base.ItemActivate -= value;
                listPlus.ItemActivate -= value;
            }
        }
        /// <summary>
        /// Listeners also hear when either list takes focus, so they learn when listCurrent
        /// switches and the selected game comes from the other list.
        /// </summary>
        public override event EventHandler ItemSelected {
            add {
                base.ItemSelected += value;
                listPlus.GotFocus += value;
                listView.GotFocus += value;
                listPlus.SelectedIndexChanged += value;
            }
            remove {
                base.ItemSelected -= value;
                listPlus.GotFocus -= value;
                listView.GotFocus -= value;
                listPlus.SelectedIndexChanged -= value;
            }
        }
        /// <summary>
        /// false turns off deletion on this page.
        /// </summary>
        public SyncedPage()
            : base(false) {
            Name = "Synced";
            ListViewEx listPlus = this.listPlus = new ListViewEx(true);
            ListViewEx listView = this.listView;

            Caption sets = this.sets = new Caption("Saved", false);
            sets.Parent = this;
            sets.Dock = DockStyle.Top;
            sets.Image = Images.GetBitmap("Game");

            Splitter splitter = this.splitter = new Splitter();
            splitter.Dock = DockStyle.Bottom;
            splitter.Parent = this;

            Control playsPanel = new Control();
            playsPanel.Dock = DockStyle.Bottom;
            playsPanel.Parent = this;

            // The plays list gets the Plays page's columns and types.
            PlaysPage.SetListView(listPlus);
            listPlus.Parent = playsPanel;
            listPlus.Dock = DockStyle.Fill;

            listPlus.CheckBoxes = true;
            // Focus on the plays list makes it listCurrent, so selection and checked queries
            // follow it.
            listPlus.GotFocus += ListView_GotFocus;
            listView.ItemCheck += ListView_ItemCheck;
            listPlus.ItemCheck += ListView_ItemCheck;

            listView.SelectedIndexChanged += ListView_SelectedIndexChanged;

            Caption plus = this.plus = new Caption("Plays", false);
            plus.Parent = playsPanel;
            plus.Dock = DockStyle.Top;
            plus.Image = Images.GetBitmap("Play");
            minPlusCount = 3;
            // MinSize and MinExtra start equal, which lets ListPage.FillData size the splitter on
            // the first fill that has plays.
            playsPanel.Height = splitter.MinSize = splitter.MinExtra = 77 + plus.Height;

            listView.TabIndex = 1;
            listPlus.TabIndex = 2;
        }
        //---------------------------------------------------
        public void ListIsChanged(string name) {
            refreshPlays = true;
            if (name == "Saved")
                refreshSets = true;
        }
        //---------------------------------------------------
        public override void Selected() {
            if (refreshSets)
                FillData(listView);
            else
                SetGamesCount(false);
            if (refreshPlays)
                FillData(listPlus);
            else
                SetPlayedCount(false);
            base.Selected();
        }
        //---------------------------------------------------
        public override void FillItems() {
            FillItems(listView);
            FillItems(listPlus);
        }
        //---------------------------------------------------
        protected override void FillItems(ListViewEx listView) {
            if (listView == this.listView) {
                refreshSets = false;
                base.FillItems(listView);
                SetGamesCount(true);
            }
            else {
                refreshPlays = false;
                // Without a highlighted set the plays list stays empty.
                if (currentSet != null)
                    PlaysPage.FillItems(listView, currentSet);
                SetPlayedCount(true);
            }
        }
        /// <summary>
        /// Only sets that have been played at least once are listed.
        /// </summary>
        protected override bool IsToAddItem(GameBase game) {
            return base.IsToAddItem(game) && ((StartSet)game).Played > 0;
        }
        private void SetGamesCount(bool init) {
            Caption caption = sets;
            if (init) {
                checkedSets = 0;
            }
            if (checkedSets > 0) {
                caption.MaxCount = gameForm.CountPerPage;
                caption.Count = checkedSets;
            }
            else {
                caption.MaxCount = -1;
                caption.Count = listView.ItemsCount;
            }
        }

        private void SetPlayedCount(bool init) {
            Caption caption = plus;
            if (init) {
                checkedPlays = 0;
            }
            if (checkedPlays > 0) {
                caption.MaxCount = gameForm.CountPerPage;
                caption.Count = checkedPlays;
            }
            else {
                caption.MaxCount = -1;
                caption.Count = listPlus.ItemsCount;
            }
        }

        private void ListView_SelectedIndexChanged(object sender, EventArgs ea) {
            object selected = listView.SelectedObject;
            // A row that is briefly unhighlighted in a non-empty list is ignored; an emptied sets
            // list clears currentSet and the plays.
            if (selected != null || listView.ItemsCount == 0) {
                currentSet = (StartSet)selected;
                FillData(listPlus);
            }
        }

        /// <summary>
        /// The sender tells which list's checked counter and caption to update.
        /// </summary>
        private void ListView_ItemCheck(object sender, ItemCheckEventArgs ea) {
            int count = ea.NewValue == CheckState.Checked ? 1 : -1;
            if (sender == listView) {
                checkedSets += count;
                SetGamesCount(false);

            }
            else {
                checkedPlays += count;
                SetPlayedCount(false);
            }
        }
    }
}
//---------------------------------- eof ---------------------------------
