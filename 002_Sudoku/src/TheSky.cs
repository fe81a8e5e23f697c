/*
 * Animates a sky of stars, 25 by default, that all share the control and the base class's Random.
 * DoPaint takes the device context once, lets every star paint through it, and then releases it.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Teltaren.Sudoku
{
    class TheSky : RandomBase
    {
        private Star[] stars;

        public TheSky(Control control) : this(control, 25) { }
        public TheSky(Control control, int count) : base(control, 54)
        {
            stars = new Star[count];
            for (int i = 0; i < count; i++)
                stars[i] = new Star(control, random);
        }

        public override void Reset()
        {
            Stop();
            foreach (Star star in stars)
                star.Reset();
            Start();
        }

        public override void DoPaint(Graphics grfx)
        {
            IntPtr hDC = grfx.GetHdc();
            foreach (Star star in stars)
                star.DoPaint(hDC);
            grfx.ReleaseHdc(hDC);
        }

    }
}
