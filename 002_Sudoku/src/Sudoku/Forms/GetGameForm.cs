/*
 * Dialog form that hosts the game lists in a ListsHolder, supplies the level filter the list pages
 * apply, and keeps the last game id found by the Ctrl+F search.
 */
namespace Sudoku.Forms {
//------------------------------------- GetGameForm ---------------------------------
	using System.Windows.Forms;
    class GetGameForm : BaseGameForm {
		public GetGameForm()
            : base("GetGame", new ListsHolder(), true) {
        }
        public static bool IsToAddItem(GameBase game) {
            return AnyLevel || game.Level == ForLevel;
        }
        protected override void IsPrinted() {
            ((ListsHolder)tabsHolder).UpdateItems();
        }

		/// <summary>
		/// Default text for the next Ctrl+F search and the place where a successful search stores
		/// the full id.
		/// </summary>
		public static string GameID = "";
	}
}
//------------------------------------- eof ---------------------------------
