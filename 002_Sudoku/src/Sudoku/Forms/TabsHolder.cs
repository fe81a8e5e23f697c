/*
 * Base tab control that passes each operation on to every GamePage it holds: subscribing to item
 * events, filling and initializing. Every tab page must be a GamePage, since each loop casts to
 * it. Switching tabs calls the new page's Selected.
 */
namespace Sudoku.Forms {
//------------------------------------- TabsHolder ---------------------------------
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    //---------------------------- TabsHolder ----------------------------
    abstract class TabsHolder : TabControl {
        /// <summary>
        /// Subscribes to the pages present at the time; pages added later are not attached.
        /// </summary>
        public event EventHandler ItemSelected {
            add {
                foreach (GamePage page in TabPages)
                    page.ItemSelected += value;
            }
            remove {
                foreach (GamePage page in TabPages)
                    page.ItemSelected -= value;
            }
        }
        public event EventHandler ItemActivate {
            add {
                foreach (GamePage page in TabPages)
                    page.ItemActivate += value;
            }
            remove {
                foreach (GamePage page in TabPages)
                    page.ItemActivate -= value;
            }
        }
        public void FillData() {
            foreach (GamePage page in TabPages) {
                page.FillData();
            }
        }
        public void InitControls() {
            foreach (GamePage page in TabPages) {
                page.InitControls();
            }
        }
        /// <summary>
        /// Each page's Name is parsed as a FillPage member and ANDed with the mask, so only pages
        /// whose flag is set refill. A page name that is not a FillPage member makes Enum.Parse
        /// throw.
        /// </summary>
        public void FillData(FillPage fillPage) {
            foreach (GamePage page in TabPages) {
                if (((FillPage)Enum.Parse(typeof(FillPage), page.Name) &
                        fillPage) != 0) {
                    page.FillData();
                }
            }
        }
        public int ItemHeight {
            get { return ItemSize.Height; }
        }
        public TabsHolder() {
            HotTrack = true;
            // Tab height is the font height plus 9 pixels.
            ItemSize = new Size(0, FontHeight + 9);
            CreateHandle(); // Mono: a page whose handle comes before its TabControl's stays outside the form
        }
        /// <summary>
        /// Lets the newly shown page refill stale lists and restore its focus.
        /// </summary>
        protected override void OnSelectedIndexChanged(EventArgs ea) {
            base.OnSelectedIndexChanged(ea);
            ((GamePage)SelectedTab).Selected();
        }
    }
}
//---------------------------------- eof ---------------------------------
