/*
 * Base for borderless forms that draw their own frame and title: a two-pixel beveled edge, a
 * spaced-out embossed title, and round minimize and close buttons that call Game. The form can be
 * dragged through MoveControlService. topSize, the height of the title font, is computed once and
 * shared by all instances.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Text;

class PaintedForm: BrushedForm
{
	public const int	allSize = 2;
	public static int	topSize;

	private Rectangle	rectText = Rectangle.Empty;


	static PaintedForm()
	{
		topSize = Fonts.GetFont("GameTitleFont", "Comic Sans MS", 12).Height;
	}
	protected PaintedForm()
	{
		ShowIcon = false;
		drawEdges = false;
		FormBorderStyle = FormBorderStyle.None;
		// The buttons are placed while the form still has its default client size.
		SetButton("Minimize", "Minim", false);
		SetButton("Close", "Close", true);
		new MoveControlService(this);
	}
	private void SetButton(string name, string image, bool right)
	{
		RoundButton	roun = new RoundButton();
		roun.TabStop = false;
		roun.Parent = this;
		roun.Name = name;
		if (right)
		{
			// This is a 15-pixel button placed 3 pixels plus the 2-pixel edge from the right; the
			// right anchor keeps it there after resizing.
			roun.Bounds = new Rectangle(ClientSize.Width-3-15-allSize, 5, 15, 15);
			roun.Anchor = AnchorStyles.Top | AnchorStyles.Right;
		}
		else
			roun.Bounds = new Rectangle(5, 5, 15, 15);
		roun.SetImages(Images.GetBitmap(image + "_1"), Images.GetBitmap(image + "_2"));
		roun.Click += Button_Click;
	}
    private void Button_Click(object sender, EventArgs ea)
    {
		// Any button not named Close minimizes the game.
		if (((Control)sender).Name == "Close")
			Game.Exit();
		else
			Game.Minimize();
	}
	public override string	Text
	{
		set
		{
			base.Text = value;
			// Only the title strip from the last paint is invalidated; before the first paint,
			// rectText is empty.
			Invalidate(rectText, false);
		}
	}

    protected override void OnPaint(PaintEventArgs pea)
    {
		Graphics	grfx = pea.Graphics;
		Pen	pen;

		int	hcl = ClientSize.Height-1;
		int	wcl = ClientSize.Width-1;
		// The outer ring is gray at the top and left and darkest at the right and bottom, and the
		// inner ring repeats this lighter, which gives a raised bevel.
		pen = new Pen(ControlGray);
		grfx.DrawLine(pen, 0, 0, wcl, 0);
		grfx.DrawLine(pen, 0, 0, 0, hcl);
		pen.Dispose();
		pen = new Pen(ControlDaDa);
		grfx.DrawLine(pen, wcl, 0, wcl, hcl);
		grfx.DrawLine(pen, 0, hcl, wcl, hcl);
		pen.Dispose();
		wcl--;
		hcl--;
		pen = new Pen(ControlLiLi);
		grfx.DrawLine(pen, 1, 1, wcl, 1);
		grfx.DrawLine(pen, 1, 1, 1, hcl);
		pen.Dispose();
		pen = new Pen(ControlDark);
		grfx.DrawLine(pen, wcl, 1, wcl, hcl);
		grfx.DrawLine(pen, 1, hcl, wcl, hcl);
		pen.Dispose();

		string	word = Text;
		StringBuilder build = new StringBuilder(word.Length*2);
		// Every letter gets a trailing space, so Sudoku becomes "S u d o k u " and the title looks
		// spaced out.
		foreach (char letter in word)
		{
			build.Append(letter);
			build.Append(' ');
		}
		word = build.ToString();

		Brush	dark = new SolidBrush(ControlDark);
		Brush	lite = new SolidBrush(ControlLiLi);
		Brush	back = new SolidBrush(ControlBack);

		StringFormat	sf = new StringFormat();
		sf.Alignment = StringAlignment.Center;

		rectText = ClientRectangle;

		Font titleFont = Fonts.GetFont("GameTitleFont", "Comic Sans MS", 12);

		rectText.Inflate(-2, -2);
		rectText.Height = topSize;
		// The title is drawn three times: a dark pass at the origin, a light pass at +2,+2, then
		// the background color at +1,+1 between them.
		grfx.DrawString(word, titleFont, dark, rectText, sf);
		rectText.Offset(2, 2);
		grfx.DrawString(word, titleFont, lite, rectText, sf);
		rectText.Offset(-1, -1);
		grfx.DrawString(word, titleFont, back, rectText, sf);
		// rectText ends at +1,+1 and one pixel taller, and this is the area the Text setter
		// invalidates.
		rectText.Height += 1;

		dark.Dispose();
		lite.Dispose();
		back.Dispose();
		sf.Dispose();
	}
}
