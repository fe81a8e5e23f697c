/*
 * Lists the current game player's played games that pass GetGameForm's level rule. The static
 * FillItems and SetListView let SyncedPage reuse the same columns and rows, limited to one start
 * set. The static player field records whose games were listed last, so Selected refills only
 * after the game player changes.
 */
namespace Sudoku.Forms {
//------------------------------------- PlaysPage ---------------------------------
    using System;
    using System.Windows.Forms;
    using Sudoku;
    using Sudoku.IO;
    //------------------------ Список ------------------------
    class PlaysPage : ListPage {
        public PlaysPage()
            : this(true) {
        }
        public PlaysPage(bool canDelete)
            : base(Game.PlayedList, "Plays", columns, types, canDelete) {
        }
        public static void SetListView(ListViewEx listView) {
            ListPage.SetListView(listView, "Plays", columns, types);
        }
        public override void FillItems() {
            FillItems(listView, null);
        }
        public override void Selected() {
            // The refill runs only when a game player exists and differs from the one listed last.
            if (Game.HasPlayer && player != Game.GamePlayer.Guid) {
                FillData(listView);
            }
            base.Selected();
        }
        //---------------------------------------------------
        public static void FillItems(ListViewEx listView, StartSet gameSet) {
            player = Game.GamePlayer.Guid;
            foreach (PlayedGame game in Game.PlayedList) {
                if (game.Player != player || !GetGameForm.IsToAddItem(game))
                    continue;
                if (gameSet != null && !gameSet.Matchs(game))
                    continue;
                ListViewItem lvItem = new ListViewItem(ConvertService.ToShortDateString(game.DateLast));
                lvItem.Tag = game;
                listView.AddItem(lvItem);
                GameItem.SetInfo(game, lvItem);
                listView.AddSubItem(lvItem, Local.GetLevel(game.Level.ToString()));
                listView.AddSubItem(lvItem, game.StartBy);
                listView.AddSubItem(lvItem, game.Written);
                // The Total column is StartBy plus Written.
                listView.AddSubItem(lvItem, game.StartBy + game.Written);
                listView.AddSubItem(lvItem, ConvertService.ToShortTimeString(game.Time));
                listView.AddSubItem(lvItem, game.Printed);
            }
        }
        /// <summary>
        /// For a changed game only Time (subitem 5) and Printed (subitem 6) are rewritten; the
        /// other columns are left as they are.
        /// </summary>
        protected override void UpdateItem(ListViewItem lvItem) {
            if (lvItem == null)
                return;
            PlayedGame game = (PlayedGame)lvItem.Tag;
            ListViewEx listView = this.listView;
            if (game.IsChanged) {
                int i = 5;
                listView.SetSubItem(lvItem, i++, ConvertService.ToShortTimeString(game.Time));
                listView.SetSubItem(lvItem, i++, game.Printed);
            }
        }

        //---------------------------------------------------
        private static Name[] columns = new Name[] {
            "Saved", "Level", "Count",
            "Written", "Total",
            "Time", "Printed"
        };
        private static string[] types = new string[] {
                    "DateTime", "String", "Int32",
                    "Int32", "Int32", "TimeSpan", "Int32"
            };
        /// <summary>
        /// Shared by every instance and by SyncedPage's calls to FillItems.
        /// </summary>
        private static Guid player = Guid.Empty;
    }
}
//---------------------------------- eof ---------------------------------
