/*
 * Tab control of the game-list dialog with four pages: saved sets, plays, synced sets with their
 * plays, and players. It routes each page's ListChanged to the pages that show the same data, and
 * those refill on their next Selected.
 */
namespace Sudoku.Forms {
//------------------------------------- ListsHolder ---------------------------------
    using System.Windows.Forms;
    //---------------------------- ListsHolder ----------------------------
    class ListsHolder : TabsHolder {
        private SetsPage setsPage = new SetsPage();
        private PlaysPage playsPage = new PlaysPage();
        private SyncedPage syncedPage = new SyncedPage();
        private PlayersPage playersPage = new PlayersPage();
        public ListsHolder() {
            setsPage.Parent = this;
            playsPage.Parent = this;
            syncedPage.Parent = this;
            playersPage.Parent = this;
            setsPage.ListChanged += List_ListChanged;
            playsPage.ListChanged += List_ListChanged;
            playersPage.ListChanged += Players_ListChanged;

            SelectedIndex = 0;
        }
        /// <summary>
        /// A change to the saved sets or the plays makes the synced and players pages stale.
        /// </summary>
        void List_ListChanged(string name) {
            syncedPage.ListIsChanged(name);
            playersPage.ListIsChanged(name);
        }
        /// <summary>
        /// A change on the players page makes the sets and synced pages stale.
        /// </summary>
        void Players_ListChanged(string name) {
            setsPage.ListIsChanged(name);
            syncedPage.ListIsChanged(name);
        }
        /// <summary>
        /// Assumes the selected tab is a ListPage; afterwards the current player's totals are
        /// refreshed.
        /// </summary>
        public void UpdateItems() {
            ((ListPage)SelectedTab).UpdateSelected();
            playersPage.UpdatePlayer();
        }
    }
}
//---------------------------------- eof ---------------------------------
