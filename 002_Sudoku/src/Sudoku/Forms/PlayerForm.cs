/*
 * Dialog for picking a player from a PlayerList, entering a password, or asking for a new player.
 * The constructor lays out the list, two text fields, a check box and OK/Cancel from top to
 * bottom, spaced by the font height. FillList must be called to show the players; SetSelected or
 * GamePlayer can then preselect one. Selecting a player fills its name, clears the password and
 * focuses it. OK, Enter or a double-click in the list asks ButtonClick and closes only when it
 * returns true, while Cancel always closes.
 */
namespace Sudoku.Forms {
//------------------------------------- PlayerForm ---------------------------------
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    //------------------------ Players: choose one, with its password, or set up a new one ------------------------
    class PlayerForm : EscapeForm {
        private PlayerList players;
        private ListBox listBox = new ListBox();
        private NamedText nameText = new NamedText("Name");
        private NamedText passText = new NamedText("Pass");
        private CheckBox newPlayer = new CheckBox();
        /// <summary>
        /// The handler gets this form to read UserName, Password, NewPlayer and GamePlayer. If no
        /// handler is set, OK never closes the form.
        /// </summary>
        public AcceptAction ButtonClick;
        public bool IsChanged;

        public PlayerForm(PlayerList players)
            : base("Players") {
            this.players = players;
            // The margin scales with the font, so spacing follows the font size.
            int margin = FontHeight;
            int width = Program.GetScaledSize(280);
            int top = margin;
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            ShowInTaskbar = false;
            MinimizeBox = MaximizeBox = false;

            listBox.Parent = this;
            // DisplayMember shows each GamePlayer by its Name property.
            listBox.DisplayMember = "Name";
            // Without integral height, the list keeps exactly eight font lines instead of snapping
            // to whole items.
            listBox.IntegralHeight = false;
            listBox.Bounds = new Rectangle(margin, top, width, FontHeight * 8);
            listBox.SelectedIndexChanged += ListBox_SelectedIndexChanged;
            listBox.DoubleClick += OK_Click;
            top = listBox.Bottom + margin / 2;

            foreach (NamedText text in new NamedText[] { nameText, passText }) {
                text.Parent = this;
                text.Bounds = new Rectangle(margin, top, width, text.TextBox.Height + 4);
                top = text.Bottom + margin / 2;
            }
            passText.Password = true;

            newPlayer.Parent = this;
            newPlayer.Name = "NewPlayer";
            newPlayer.FlatStyle = CommonStyles.CheckStyle;
            newPlayer.Bounds = new Rectangle(margin, top, width / 2, passText.Height);

            Button cancel = new Button(), ok = new Button();
            cancel.Parent = ok.Parent = this;
            cancel.Name = "Cancel";
            ok.Name = "OK";
            cancel.FlatStyle = ok.FlatStyle = CommonStyles.ButtonStyle;
            // Cancel is right-aligned with the list's right edge, and OK sits to its left, half a
            // margin away.
            cancel.Location = new Point(margin + width - cancel.Width, newPlayer.Bottom + margin / 2);
            ok.Location = new Point(cancel.Left - margin / 2 - ok.Width, cancel.Top);
            ok.Click += OK_Click;
            cancel.Click += Cancel_Click;
            // Enter clicks OK and Escape clicks Cancel.
            AcceptButton = ok;
            CancelButton = cancel;

            // The client area ends one margin below the buttons and one margin right of the list.
            ClientSize = new Size(width + margin * 2, cancel.Bottom + margin);
            Local.SetupLocals(this);
        }

        public void FillList() {
            // Updates are suspended so the list repaints once, not once per added player.
            listBox.BeginUpdate();
            listBox.Items.Clear();
            foreach (GamePlayer player in players) {
                listBox.Items.Add(player);
            }
            listBox.EndUpdate();
        }

        public GamePlayer GamePlayer {
            get { return listBox.SelectedItem as GamePlayer; }
            set {
                listBox.SelectedItem = value;
                if (value != null) {
                    // The name is set here as well, because the selection handler does not run
                    // when the item was already selected.
                    nameText.TextValue = value.Name;
                }
            }
        }

        public void SetSelected(Guid guid) {
            // Matching is by Guid, so a player object from another list still finds its entry;
            // when nothing matches, the selection is left as it was.
            foreach (GamePlayer player in listBox.Items) {
                if (player.Guid == guid) {
                    GamePlayer = player;
                    return;
                }
            }
        }

        public string UserName { get { return nameText.TextValue; } }
        public string Password { get { return passText.TextValue; } }
        public bool NewPlayer { get { return newPlayer.Checked; } }

        private void ListBox_SelectedIndexChanged(object sender, EventArgs ea) {
            GamePlayer player = GamePlayer;
            if (player != null) {
                nameText.TextValue = player.Name;
                // Clearing the password keeps text typed for one player from being sent for
                // another.
                passText.TextValue = "";
                newPlayer.Checked = false;
                passText.Focus();
            }
        }

        private void OK_Click(object sender, EventArgs ea) {
            if (ButtonClick != null && ButtonClick(this)) {
                Close();
            }
        }

        private void Cancel_Click(object sender, EventArgs ea) {
            Close();
        }
    }
}
//------------------------------------- eof ---------------------------------
