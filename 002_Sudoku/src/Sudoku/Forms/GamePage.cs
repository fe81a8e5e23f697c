/*
 * Abstract base for every tab page in the game lists: it sets shared padding and colours, takes
 * its tab header text from Local by page name, and on activation puts focus back on a control
 * inside itself. Subclasses supply the item events, the selection accessors and FillData.
 * InitControls must run once the page sits in a form, because it finds its BaseGameForm through
 * FindForm.
 */
namespace Sudoku.Forms {
//------------------------------------- GamePage ---------------------------------
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    //---------------------------- GamePage ----------------------------
    abstract class GamePage : TabPage {
        protected BaseGameForm gameForm;
        protected Control focused;
        public abstract event EventHandler ItemSelected;
        public abstract event EventHandler ItemActivate;
        public abstract void FillData();
        public abstract GameBase SelectedGame { get; }
        public abstract int SelectedCount { get; }
        public abstract GameBase GetSelectedGame(int index);
        /// <summary>
        /// With visual styles the page turns white and gets a 2-pixel margin on the right and
        /// bottom as well as the top.
        /// </summary>
        protected GamePage(string name) {
            Name = name;
            DockPadding.Top = 2;
            if (Application.RenderWithVisualStyles) {
                BackColor = Color.White;
                DockPadding.Right = 2;
                DockPadding.Bottom = 2;
            }
            ForeColor = SystemColors.WindowText;
            CreateHandle(); // Mono: before the lists' handles (AfterFill measures them), so they stay in the page
        }
        /// <summary>
        /// Walks up the parent chain, so it is true only for controls nested inside this page and
        /// false for the page itself or for null.
        /// </summary>
        protected bool ThisPage(Control control) {
            if (control != null) {
                while ((control = control.Parent) != null) {
                    if (control == this) {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// A list view focused last anywhere in the application wins if it lies on this page, then
        /// the last focused ControlList, and otherwise the control stored in focused.
        /// </summary>
        public virtual void Selected() {
            Control control = focused, last = ListViewEx.LastFocused;
            if (ThisPage(last))	{
                control = last;
            } else if (ThisPage(last = ControlList.LastFocused)) {
                control = last;
            }
            if (control != null) {
                control.Select();
            }
            control.Focus();
        }
        public virtual void InitControls() {
            if (gameForm == null)
                gameForm = (BaseGameForm)FindForm();
        }
        public virtual void ApplyLanguage() {
            Text = Local.GetTabHeader(Name);
        }
    }
}
//---------------------------------- eof ---------------------------------
