/*
 * A radio button drawn as a single letter, usually inside a circle, that flips its own Checked
 * state on click because AutoCheck is off. Static flags choose owner drawing, round or square
 * style, and a filled background; with UserPaint off, the base RadioButton handles the mouse and
 * painting. PaintAll picks border, fill and text colors from the hover, checked and enabled
 * states, then draws the shape and centers the letter.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

class LabelCheck: RadioButton
{
	public static bool UserPaint = true;
	public static bool RoundCheck = true;
	public static bool BackLetter = true;

	private string letter;
	private bool mouseOver;

	public LabelCheck()
	{
        SetStyle(ControlStyles.UserPaint |
                 ControlStyles.ResizeRedraw |
                 ControlStyles.SupportsTransparentBackColor |
                 ControlStyles.AllPaintingInWmPaint, true);

		TabStop = false;
		AutoCheck = false;
		Cursor = Cursors.Hand;
		ForeColor = Color.Black;
		CheckAlign = ContentAlignment.MiddleCenter;
	}
	public override string Text
	{
		set { Letter = value; }
	}
	public string Letter
	{
		set
		{
			// Only the first character is kept, and null or empty values pass through unchanged.
			letter = string.IsNullOrEmpty(value) ? value : value.Substring(0,1);
			Invalidate();
		}
	}
	protected override void OnMouseEnter(EventArgs ea)
	{
        if (UserPaint)
        {
			mouseOver = true;
			Invalidate();
        }
        else
			base.OnMouseEnter(ea);
	}
	protected override void OnMouseLeave(EventArgs ea)
	{
        if (UserPaint)
        {
			mouseOver = false;
			Invalidate();
        }
        else
			base.OnMouseLeave(ea);
	}
	protected override void OnClick(EventArgs ea)
	{
		if (Type.GetType("Mono.Runtime") == null) // Mono's RadioButton switches it itself
			Checked = !Checked;
		base.OnClick(ea);
	}
    protected override void OnPaint(PaintEventArgs pea)
    {
		if (UserPaint)
		{
			OnPaintBackground(pea);
			PaintAll(pea.Graphics);
        }
        else
			base.OnPaint(pea);
	}
	protected void PaintAll(Graphics grfx)
	{
		Rectangle rect = ClientRectangle;
		// The shape is a square starting at (1,1) with an even side, so a 21-pixel-wide control
		// gives 19, rounded down to 18.
		int wrect = rect.Width - 2;
		if (wrect % 2 != 0)
			wrect--;
		rect = new Rectangle(1, 1, wrect, wrect);

		bool over = mouseOver;
		bool checkd = Checked;
		bool enabled = Enabled;
		bool round = RoundCheck;
		// btlt selects the filled-circle style with black text.
		bool btlt = enabled && round && BackLetter;

		Color bkcl = Color.Empty, edcl = Color.Empty, txcl;
		int bklig = 0, edlig = 0;
		
		txcl = btlt ? Color.Black : CommonColors.GetForFore(this);
		
		Font fnt = Fonts.GetFont("Letter-Checks", "Courier New", 9);
		
		if (!enabled)
		{
			edlig = 50;
			bklig = 50;
		}
		else
		{
			if (btlt)
			{
				edcl = CommonColors.GetForLiDa(this);
				bkcl = over ? CommonColors.GetForXXLi(this) : !checkd ? CommonColors.GetForLiLi(this) : Color.White;
			}
			else
			{
				// These are lightness offsets for the plain style: hover gets the strongest color,
				// then checked, and unchecked is faded most.
				bklig = over ? 10 : checkd ? 0 : 25;
				edlig = over ? 0 : checkd ? 30 : 40;
			}
			if (over)
			{
				edcl = CommonColors.GetForHotL(this);
				if (!round)
					fnt = Fonts.GetFont(fnt.Name, fnt.Size+2);
			}
            else
				if (checkd && !round)
					edcl = txcl;
		}

		bool isDark = Colors.IsDarkColor(txcl);
		// The sign of each offset flips with how dark the text color is; bklig is applied to the
		// text, since the plain style has no fill.
		if (edlig != 0)
			edcl = Colors.GetRelColor(txcl, isDark ? edlig : -edlig);
		if (bklig != 0)
			txcl = Colors.GetRelColor(txcl, isDark ? bklig : -bklig);
		
		Pen	penBord = new Pen(edcl);
		Brush brush;

		if (round)
		{
			if (btlt)
			{
				brush = new SolidBrush(bkcl);
				grfx.FillEllipse(brush, rect);
				brush.Dispose();
			}
			grfx.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
			grfx.DrawEllipse(penBord, rect);
			// The letter's box moves one pixel right, and also down unless LargeFonts is set, to
			// center the glyph in the circle.
			if (Program.LargeFonts)
				rect.Offset(1, 0);
			else
				rect.Offset(1, 1);
		}
		else
		{
			if (checkd)
			{
				// A checked square-style item gets a small mark in the lower-right corner, inset
				// by a fifth of the side.
				wrect /= 5;
				grfx.DrawRectangle(penBord, rect.Right-wrect, rect.Bottom-wrect, 1, 1);
			}
		}
		penBord.Dispose();

		StringFormat	sf = new StringFormat();
		sf.Alignment = StringAlignment.Center;
		sf.LineAlignment = StringAlignment.Center;

		brush = new SolidBrush(txcl);

		Program.ApplySmoothText(grfx, true);

		grfx.DrawString(letter, fnt, brush, rect, sf);

		brush.Dispose();
		sf.Dispose();
	}
}
