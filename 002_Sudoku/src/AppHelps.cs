/*
 * Builds a resizable help/about tool window with three stacked parts: a top panel with an optional
 * image, an optional hosted control and an info label; a read-only multiline text box; and a
 * bottom strip with two link labels, a Close button and a small arrow button that opens a context
 * menu. HelpAbout finds its children by their index in Controls (0 about panel, 1 text box, 2
 * button strip), so the order in which the constructor parents them must stay fixed. ApplyLanguage
 * fills in localized captions and format templates, falling back to built-in templates when the
 * localized text is empty. Each of the three containers redoes its layout whenever it is resized.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

//=======================================================================================
internal class HelpAbout : EscapeForm
  {
  //-----------------------------------------------------------------------------------
  public HelpAbout() : base()
    {
    Name = "HelpAbout";

    SetNonSystemColoring(false);

    // These two are created first but parented after aboutGroup, so Controls ends up as about
    // panel, text box, button strip, which are the indices LayoutControls, ApplyLanguage and
    // OnVisibleChanged use.
    TextBox helpText = new TextBox();
    HelpButtons helpButtons = new HelpButtons();

    AboutGroup aboutGroup = new AboutGroup(Images.GetBitmap("Project"), new RibbonInSky());
    aboutGroup.Parent = this;
    aboutGroup.Anchor = AnchorStyles.Top|AnchorStyles.Left|AnchorStyles.Right;

    helpText.Name = "HelpText";
    helpText.Parent = this;
    helpText.Anchor = AnchorStyles.Top|AnchorStyles.Bottom|AnchorStyles.Left|AnchorStyles.Right;
    helpText.WordWrap = true;
    helpText.Multiline = true;
    helpText.ReadOnly = true;
    helpText.BackColor = SystemColors.Window;
    helpText.ScrollBars = ScrollBars.Vertical;
    helpText.Font = Fonts.GetFont("Arial", 9.0f);

    helpButtons.Parent = this;
    helpButtons.Anchor = AnchorStyles.Bottom|AnchorStyles.Left|AnchorStyles.Right;

    // The strip's Close button also becomes the form's CancelButton, so Escape and a click both
    // close the form through Cancel_Click.
    Button button = helpButtons.button;
    button.Name = "Close";
    button.Click += new EventHandler(Cancel_Click);
    CancelButton = button;

    // This first layout uses the default client size; changing ClientSize below raises OnResize,
    // which lays the controls out again for the final size.
    LayoutControls();
    Local.SetupLocals(this);

    // The minimum and maximum limits are offsets from the outer Size at this point, so the
    // smallest allowed window is 111 px narrower and 222 px shorter than the initial one.
    ClientSize = Program.LargeFonts? new Size(494, 570): new Size(393, 520);
    MinimumSize = Size - new Size(111, 222);
    MaximumSize = Size + new Size(222, 333);
    FormBorderStyle = FormBorderStyle.SizableToolWindow;
    }
  //-----------------------------------------------------------------------------------
  void LayoutControls()
    {
    // delta is the margin on all four sides and hgap the gap between the text box and the button
    // strip. With a 393x520 client, all three parts are 355 wide, the info panel spans y 19..121,
    // and the text box fills from 121 down to 6 px above the strip.
    int delta = 19;
    int hgap = 6;
    
    Size size = ClientSize;
    int width = size.Width;
    int height = size.Height;

    Control.ControlCollection cs = Controls;
    // Indices follow the parenting order in the constructor, not the order of these variable
    // names.
    Control ctButtons = cs[2];
    Control ctInfo = cs[0];
    Control ctText = cs[1];

    ctInfo.Top = delta;
    ctInfo.Left = ctText.Left = ctButtons.Left = delta;
    ctInfo.Height = 102;
    ctInfo.Width = ctText.Width = ctButtons.Width = width - delta*2;

    // The strip's own height is kept; only its top moves, so it stays pinned 19 px above the
    // bottom edge.
    ctButtons.Top = height - delta - ctButtons.Height;

    ctText.Top = ctInfo.Bottom;
    ctText.Height = ctButtons.Top - hgap - ctText.Top;
    }
  //-----------------------------------------------------------------------------------
  public void ApplyLanguage()
    {
    Control.ControlCollection cs = Controls;
    TextBox helpText = (TextBox)cs[1];
    AboutGroup aboutGroup = (AboutGroup)cs[0];
    HelpButtons helpButtons = (HelpButtons)cs[2];

    Text = " " + Local.GetLabel("Sudoku") + ". " + Local.GetLabel("HelpCaption") + " ";
    // The strip is laid out again before its texts are set, because its link positions depend on
    // the link widths.
    helpButtons.LayoutControls();
    helpButtons.ApplyLanguage();

    string inf = Local.GetInfoText();
    string hlp = Local.GetHelpText();

    // Each template takes three placeholders. The info template gets the product version first,
    // and the help template gets the core library version (from the assembly of System.Object)
    // last.
    if(Common.IsEmpty(inf)) inf =
            "Sudoku Game v. {0}\nCopyright © {1}\nEstonia. Tallinn. {2}";
    if(Common.IsEmpty(hlp)) hlp =
            "Author: {0}.\nTallinn. Estonia. {1}\n.NET Framework version: {2}";

    aboutGroup.InfoText = string.Format(inf, 
        Application.ProductVersion, "Sergey Alrotor", "07.2017");
    // The text is split on '\n' and assigned to Lines because a bare '\n' does not start a new
    // line in a Windows TextBox.
    helpText.Lines = string.Format(hlp, 
        "Sergey Alrotor", "07.2017", typeof(object).Assembly.GetName().Version).Split('\n');
    // A zero-length selection at position 0 leaves the caret at the top and avoids showing the
    // whole text highlighted.
    helpText.Select(0, 0);
    }
  //-----------------------------------------------------------------------------------
  void Cancel_Click(object sender, EventArgs ea) { Close(); }
  //-----------------------------------------------------------------------------------
  protected override void OnVisibleChanged(EventArgs ea)
    {
    base.OnVisibleChanged(ea);
    // Focus goes to the text box each time the form appears, so the keyboard can scroll the help
    // text right away.
    if(Visible)
      Controls[1].Select();
    }
  //-----------------------------------------------------------------------------------
  protected override void OnResize(EventArgs ea)
    {
    base.OnResize(ea);
    LayoutControls();
    }
  }
//=======================================================================================
internal class AboutGroup : Panel
  {
  /// <summary>
  /// Each picture field stays null when the matching constructor argument is null, and
  /// LayoutControls skips null ones.
  /// </summary>
  PictureBox pictureL;
  Panel      pictureR;
  //-----------------------------------------------------------------------------------
  public string InfoText
    {
    // The setter passes the text to LayoutControls, which stores it in the label and resizes the
    // group to fit its line count.
    set { LayoutControls(value); }
    }
  //-----------------------------------------------------------------------------------
  public override string Text 
    {
    // Controls[0] is the group box, so this sets the frame caption with a space of padding on each
    // side.
    set { Controls[0].Text = " " + value + " "; }
    }
  //-----------------------------------------------------------------------------------
  public AboutGroup(Bitmap image, Control controlMovie) : base()
    {
    // The font is set on the panel so the group box and label inherit it; it is one point smaller
    // when large fonts are in use.
    Font = Fonts.GetFont("Comic Sans MS", Program.LargeFonts? 9: 10);

    GroupBox group = new GroupBox();
    group.Parent = this;
    group.Name = "HelpTitle";
    group.Dock = DockStyle.Top;
    group.FlatStyle = FlatStyle.Standard;

    Label label = new Label();
    label.Name = "HelpInfo";
    label.Parent = group;
    label.TextAlign = ContentAlignment.MiddleCenter;

    if(image!=null)
      {
      pictureL = new PictureBox();
      pictureL.Parent = group;
      pictureL.Width = image.Width;
      pictureL.Height = image.Height;
      pictureL.Image = image;
      pictureL.SizeMode = PictureBoxSizeMode.CenterImage;
      }

    if(controlMovie!=null)
      {
      pictureR = new Panel();
      pictureR.Parent = group;
      pictureR.BorderStyle = BorderStyle.Fixed3D;
      // The supplied control is moved into a 3D-bordered panel and fills it, so LayoutControls
      // only has to position that panel.
      controlMovie.Parent = pictureR;
      controlMovie.Dock = DockStyle.Fill;
      }

    // Passing null keeps the label's current text and only recomputes the geometry.
    LayoutControls(null);
    }
  //-----------------------------------------------------------------------------------
  protected override void OnResize(EventArgs ea)
    {
    base.OnResize(ea);
    LayoutControls(null);
    }
  //-----------------------------------------------------------------------------------
  void LayoutControls(string text)
    {
    Control group = Controls[0];
    Control label = group.Controls[0];
    if(text!=null) 
      label.Text = text;

    // The height allows two extra lines of padding beyond the text's lines, or 5 lines when there
    // is no text. For example, a 3-line text gives 5 lines, so the group is 65 px plus its frame
    // overhead.
    int lines = label.Text==null? 5: label.Text.Split('\n').Length + 2;
    // delta is the frame overhead of the group box (caption and borders), so the content area
    // itself ends up 13 px per line.
    int delta = group.Height - group.DisplayRectangle.Height;

    group.Height = 13*lines + delta;

    int clientWidth = group.ClientSize.Width - 4;
    int clientHeight = group.ClientSize.Height;

    // Content starts below the caption, which takes about half the font height, plus a 4 px gap;
    // the same 4 px is also taken off the bottom.
    int top = FontHeight/2 + 4;
    clientHeight -= top + 4;

    if(pictureL!=null)
      {
      pictureL.Top =  top + (clientHeight - pictureL.Height)/2;
      pictureL.Left = 16;
      }

    if(pictureR!=null)
      {
      pictureR.Top = top;
      pictureR.Height = clientHeight;
      // The hosted panel is a square with the full content height as its side, aligned flush with
      // the right edge, which is 4 px inside the frame.
      pictureR.Width = clientHeight;
      pictureR.Left = clientWidth - pictureR.Width;
      }

    label.Top = top + 4;
    label.Height = clientHeight - 8;
    // The label fills whatever horizontal space the left picture and the right panel leave.
    label.Left = pictureL!=null? pictureL.Right: 0;
    label.Width = pictureR!=null? pictureR.Left - label.Left: clientWidth - label.Left;
    }
  }
//=======================================================================================
internal class LocalLink : LinkLabel
  {
  /// <summary>
  /// Each assignment makes the entire text a single link, replacing any earlier link ranges.
  /// </summary>
  public override string Text 
    {
    set 
      {
      base.Text = value;
      Links.Clear();
      Links.Add(0, value.Length);
      }
    }

  public LocalLink(string name) : base()
    {
    Name = name;
    Font = Fonts.GetFont("Comic Sans MS", 9.0f);
    AutoSize = true;
    LinkBehavior = LinkBehavior.HoverUnderline;
    }

  protected override void OnLinkClicked(LinkLabelLinkClickedEventArgs ea)
    {
    base.OnLinkClicked(ea);

    // The control's name picks the action: "HelpMail" opens mail, and any other name opens site
    // page 0.
    if(Name=="HelpMail")
      Program.MailIn(null);
    else
      Program.ForInSite(0);
    }
  }
//=======================================================================================
internal class HelpButtons : Panel
  {
  LocalLink labelM = new LocalLink("HelpMail");
  LocalLink labelS = new LocalLink("HelpSite");
  internal Button button = new Button();
  Button btnRegister = new Button();
  //---------------------------------------------
  ContextMenuEx mnuRegister = new ContextMenuEx();
  MenuItemEx mniRegister;
  //-----------------------------------------------------------------------------------
  public HelpButtons() : base()
    {
    // The strip is 12 px taller than a button, and the buttons and links sit at its bottom,
    // leaving a 12 px gap above them.
    int buttonHeight = button.Height;
    Height = buttonHeight + 12;

    int width = ClientSize.Width;
    int height = ClientSize.Height;
    int top = height - buttonHeight;

    button.Parent = this;
    button.Name = "Close";
    button.Top = top;
    button.Width = 100;       // Nice width
    // The Close button starts 100 px wide at the right edge and is anchored right, so it tracks
    // the edge when the form later widens the strip.
    button.Left = width - button.Width;
    button.Anchor = AnchorStyles.Top|AnchorStyles.Right;
    button.FlatStyle = CommonStyles.ButtonStyle;

    btnRegister.Parent = this;
    btnRegister.FlatStyle = CommonStyles.ButtonStyle;
    btnRegister.Name = "Goodwill";
    btnRegister.Text = ">";
    btnRegister.Top = top;
    btnRegister.Width = btnRegister.Height;
    btnRegister.Left = width - btnRegister.Width;
    btnRegister.Anchor = AnchorStyles.Top|AnchorStyles.Right;
    btnRegister.Click += new EventHandler(Register_Click);
    // The Close button's Left stays at width-100 while its width shrinks by the arrow's width, so
    // it now ends exactly where the arrow button begins.
    button.Width -= btnRegister.Width;

    EventHandler ev = new EventHandler(MenuRegister_Click);
    // The menu item opens site page 1 and gets its localized text in ApplyLanguage.
    mniRegister = mnuRegister.Add("Goodwill", ev);

    labelS.Parent = this;
    labelS.Top = top;
    labelS.Height = buttonHeight;
    labelS.TextAlign = ContentAlignment.MiddleCenter;

    labelM.Parent = this;
    labelM.Top = top;
    labelM.Height = buttonHeight;
    labelM.TextAlign = ContentAlignment.MiddleLeft;

    LayoutControls();
    }
  //-----------------------------------------------------------------------------------
  public void LayoutControls()
    {
    // The space left over after both buttons and both auto-sized links is split into three equal
    // gaps: before the site link, between the links, and before the buttons. For example, a 355 px
    // width with 100 px of buttons and 60 and 80 px links gives gaps of 38, so the links sit at 38
    // and 136.
    int hgap = (ClientSize.Width - button.Width - btnRegister.Width 
                                          - labelS.Width - labelM.Width)/3; 
    labelS.Left = hgap;
    labelM.Left = labelS.Right + hgap;
    }
  //-----------------------------------------------------------------------------------
  protected override void OnSizeChanged(EventArgs ea)
    {
    base.OnSizeChanged(ea);
    LayoutControls();
    }
  //-----------------------------------------------------------------------------------
  public void ApplyLanguage() 
    {
    // The arrow keeps its fixed ">" glyph here; only the menu item text is localized.
    btnRegister.Text = ">";
    mniRegister.Text = Local.GetMenuItem("Goodwill");
    }
  //-----------------------------------------------------------------------------------
  void MenuRegister_Click(object obj, EventArgs ea)  { Program.ForInSite(1); }
  //-----------------------------------------------------------------------------------
  void Register_Click(object obj, EventArgs ea)     
    {
    // The menu opens at the arrow button's top-right corner, in the strip's coordinates.
    mnuRegister.Show(this, new Point(btnRegister.Right, btnRegister.Top));
    }
  }
