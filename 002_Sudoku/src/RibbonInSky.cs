/*
 * Black control that hosts a TheSky and a Ribbon: resizing repaints and resets both, painting
 * draws the sky first so the ribbon lies on top, and disposing releases both.
 */
using System.Drawing;
using System.Windows.Forms;

public class RibbonInSky : Control
{
    private TheSky theSky;
    private Ribbon ribbon;

    public RibbonInSky()
    {
        theSky = new TheSky(this);
        ribbon = new Ribbon(this);
        BackColor = Color.Black;
    }

    protected override void OnResize(System.EventArgs ea)
    {
        Invalidate();
        theSky.Reset();
        ribbon.Reset();
    }

    protected override void OnPaint(PaintEventArgs pea)
    {
        theSky.DoPaint(pea.Graphics);
        ribbon.DoPaint(pea.Graphics);
    }

    protected override void Dispose(bool disposing)
    {
        theSky.Dispose();
        ribbon.Dispose();
        base.Dispose(disposing);
    }
}
