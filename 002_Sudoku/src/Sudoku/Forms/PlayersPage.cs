/*
 * Players page: a list of players with their totals, then a caption and splitter, then the saved
 * sets filtered by the highlighted player. The caption's check switches between sets that player
 * has played and sets they have not, and either a new player or the check refills the sets list.
 * checkedSets follows ItemCheck and ItemDeleted, so the caption can show checked rows against the
 * form's CountPerPage, or the row total when none are checked.
 */
namespace Sudoku.Forms {
//------------------------------------- PlayersPage ---------------------------------
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    //------------------------ Список ------------------------
    class PlayersPage : SetsPage {
        private Caption sets;
        private GamePlayer currentPlayer;
        private ListViewItem gamePlayerItem;
        private int checkedSets;
        public PlayersPage() {
            Name = "Players";
            // Creating listPlus makes ListPage.FillData begin and end updates on the player list
            // too.
            ListViewEx list = listPlus = new ListViewEx(true);

            Caption sets = this.sets = new Caption("Saved", true);
            ListViewEx listView = this.listView;

            sets.Parent = this;
            sets.Dock = DockStyle.Top;
            sets.Height += 1;

            sets.CheckName = "Played";
            sets.Checked = false;
            sets.CheckedChanged += CheckBox_CheckedChanged;
            sets.Image = Images.GetBitmap("Game");

            Splitter splitter = this.splitter = new Splitter();
            splitter.Parent = this;
            splitter.Dock = DockStyle.Top;

            // Uses this class's player columns, not the set columns inherited from SetsPage.
            ListPage.SetListView(list, "Players", columns, types);
            list.Parent = this;
            list.Dock = DockStyle.Top;
            list.SelectedIndexChanged += ListPlus_SelectedIndexChanged;
            listView.ItemCheck += ListView_ItemCheck;
            listView.ItemDeleted += ListView_ItemDeleted;
            minPlusCount = 2;

            list.TabIndex = 1;
            listView.TabIndex = 2;
        }

        /// <summary>
        /// The sender is the deleted row; a checked row lowers the count it was part of.
        /// </summary>
        private void ListView_ItemDeleted(object sender, EventArgs ea) {
            if (((ListViewItem)sender).Checked)
                checkedSets--;
            SetCaptionCount(false);
        }

        /// <summary>
        /// The sets are refilled only when the highlighted player really changes; the refill clears
        /// the checks, so the count starts again.
        /// </summary>
        private void ListPlus_SelectedIndexChanged(object sender, EventArgs ea) {
            if (listPlus.SelectedItem != null) {
                GamePlayer player = (GamePlayer)listPlus.SelectedObject;
                if (currentPlayer != player) {
                    currentPlayer = player;
                    FillData(listView);
                    SetCaptionCount(true);
                }
            }
        }

        private void CheckBox_CheckedChanged(object sender, EventArgs ea) {
            FillData(listView);
            SetCaptionCount(true);
        }

        //---------------------------------------------------
        protected override bool IsToAddItem(GameBase game) {
            if (!base.IsToAddItem(game) || currentPlayer == null) {
                return false;
            }
            return sets.Checked ==
                GameFinder.IsPlayed((StartSet)game, currentPlayer);
        }

        /// <summary>
        /// Ctrl+G flips the caption's check the same way clicking it would.
        /// </summary>
        protected override bool ProcessDialogKey(Keys keyData) {
            if ((keyData & Keys.Modifiers) == Keys.Control &&
                    (keyData & Keys.KeyCode) == Keys.G) {
                Caption caption = sets;
                caption.Checked = !caption.Checked;
                return true;
            }
            return base.ProcessDialogKey(keyData);
        }

        //---------------------------------------------------
        public override void FillItems() {
            ListViewEx players = listPlus;
            if (players.ItemsCount == 0) {
                currentPlayer = null;
                foreach (GamePlayer player in Game.PlayerList) {
                    ListViewItem lvItem = new ListViewItem(player.Name);
                    lvItem.Tag = player;
                    players.AddItem(lvItem);
                    GameItem.SetInfo(player, lvItem);
                    players.AddSubItem(lvItem, ConvertService.ToShortDateString(player.DateSet));
                    players.AddSubItem(lvItem, ConvertService.ToShortDateString(player.DateLast));
                    players.AddSubItem(lvItem, player.TotalPlayed);
                    players.AddSubItem(lvItem, player.TotalWinned);
                    players.AddSubItem(lvItem, player.TotalPrinted);
                }
                // The row of the game's own player is kept so UpdatePlayer can refresh its totals;
                // it is null if that player is not in the list.
                players.SelectedObject = Game.GamePlayer;
                gamePlayerItem = players.SelectedItem;
            }
            else {
                base.FillItems();
            }
            SetCaptionCount(true);
        }

        protected override void OnVisibleChanged(EventArgs ea) {
            base.OnVisibleChanged(ea);
            // On showing, the game player's totals are refreshed and column 5 (Printed) follows
            // the PrintedGames setting.
            if (Visible) {
                UpdatePlayer();
                listPlus.ShowColumn(5, AppSettings.PrintedGames);
            }
        }

        /// <summary>
        /// Touches only the game player's row, and only if the player is marked changed; subitems 3
        /// to 5 are Played, Finished and Printed.
        /// </summary>
        public void UpdatePlayer() {
            if (gamePlayerItem == null)
                return;
            ListViewEx players = listPlus;
            GamePlayer player = (GamePlayer)gamePlayerItem.Tag;
            if (player.IsChanged) {
                int i = 3;
                players.SetSubItem(gamePlayerItem, i++, player.TotalPlayed);
                players.SetSubItem(gamePlayerItem, i++, player.TotalWinned);
                players.SetSubItem(gamePlayerItem, i, player.TotalPrinted);
            }
        }
        public override void Selected() {
            base.Selected();
            SetCaptionCount(false);
        }
        /// <summary>
        /// Example: 4 checked and CountPerPage 6 shows 4 of 6; with none checked, MaxCount is -1
        /// and Count is the row total. init zeroes the checked count after a refill.
        /// </summary>
        private void SetCaptionCount(bool init) {
            if (init) {
                checkedSets = 0;
            }
            Caption caption = sets;
            if (checkedSets > 0) {
                caption.MaxCount = gameForm.CountPerPage;
                caption.Count = checkedSets;
            }
            else {
                caption.MaxCount = -1;
                caption.Count = listView.ItemsCount;
            }
        }

        private void ListView_ItemCheck(object sender, ItemCheckEventArgs ea) {
            checkedSets += ea.NewValue == CheckState.Checked ? 1 : -1;
            SetCaptionCount(false);
        }

        //---------------------------------------------------
        private static Name[]
            columns = new Name[] { "Name", "Created", "Last", "Played", "Finished", "Printed" };
        /// <summary>
        /// One type per entry in columns, in the same order.
        /// </summary>
        private static string[] types = new string[] {
                    "String", "DateTime", "DateTime",
                    "Int32", "Int32", "Int32" };
    }
}
//---------------------------------- eof ---------------------------------
