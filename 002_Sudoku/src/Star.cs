/*
 * Drives one twinkling pixel through a cycle: it waits, brightens step by step, holds, flashes
 * white once, fades to black, and then waits again. Reset picks a colour mask, a position and
 * random durations. Each DoPaint call advances one step and writes the pixel to the device context
 * that the caller passes in.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;

namespace Teltaren.Sudoku
{
    class Star
    {
        private enum StarState { Waiting, Growing, Stoping, Falling }
        [DllImport("gdi32.dll")]public static extern void SetPixelV(IntPtr hDC, int x, int y, int clr);
        private Random random;
        private Control control;
        private Point place;
        private DateTime dtime;
        private StarState state;
        private int stops, waits, grows, falls, maxUp, maxDn, cntUp, cntDn;
        private int red,blue,green;

        public Star(Control control,Random random)
        {
            this.control = control;
            this.random = random;
        }

        public void Reset()
        {
            Random rnd = random;
            // Each channel is 0 or 1, and the loop rejects the all-zero mask, so one of seven hues
            // is used.
            do
            {
                red = rnd.Next(2);
                blue = rnd.Next(2);
                green = rnd.Next(2);
            } while (red + blue + green == 0);
            int x = control.Width, dx = x / 20;
            int y = control.Height, dy = y / 20;
            // Keeps the star one twentieth of the control's size away from each edge.
            place = new Point(rnd.Next(dx, x - dx), rnd.Next(dy, y - dy));

            waits = rnd.Next(220, 5000);
            stops = rnd.Next(220, 5000);
            grows = rnd.Next(220, 5000);
            falls = rnd.Next(220, 5000);
            // Each duration is between 220 and 4999 ms, so maxUp and maxDn range from 4 to 92
            // steps and the later divisions never divide by zero.
            maxUp = grows / 54;
            maxDn = falls / 54;

            state = StarState.Waiting;
            dtime = Common.GetInTime(waits);
        }

        public void DoPaint(IntPtr hDC)
        {
            bool c = false;
            int t = 0;
            if (state == StarState.Waiting)
            {
                if (DateTime.Now < dtime) return;
                cntUp = 0; cntDn = maxDn;
                // There is no return here, so the same call falls into the Growing branch and
                // paints the first step.
                state = StarState.Growing;
            }
            if (state == StarState.Stoping)
            {
                if (DateTime.Now < dtime) return;
                c = true;
                state = StarState.Falling;
            }
            else if (state == StarState.Growing)
            {
                // With maxUp at 4, the brightness runs 63, 127, 191 and 255.
                t = ++cntUp * 255 / maxUp;
                if (cntUp == maxUp)
                {
                    state = StarState.Stoping;
                    dtime = Common.GetInTime(stops);
                }
            }
            else if (state == StarState.Falling)
            {
                t = --cntDn * 255 / maxDn;
                if (cntDn == 0)
                {
                    state = StarState.Waiting;
                    dtime = Common.GetInTime(waits);
                }
            }
            Color clr = c ? Color.White : Color.FromArgb(red * t, green * t, blue * t);
            SetPixelV(hDC, place.X, place.Y, ColorTranslator.ToWin32(clr));
        }
    }
}
