/*
 * Animates a ribbon of 19 coloured line segments inside the control. Each DoPaint call advances
 * the motion and then draws, so one frame gives one step. Index 0 holds the newest segment, and
 * older segments shift toward the end of the arrays. The head's endpoints bounce off the bounds
 * read in Reset.
 */
using System.Windows.Forms;
using System.Drawing;

namespace Teltaren.Sudoku
{
    class Ribbon : RandomBase
    {
        private const int lines = 19;
        protected Point[] points1 = new Point[lines];
        protected Point[] points2 = new Point[lines];
        /// <summary>
        /// Each trail position has one colour: index 0 is the newest segment, and the oldest
        /// segment is drawn black.
        /// </summary>
        protected Color[] colors = {
            Color.FromArgb(255,0,0),Color.FromArgb(255,255,0),Color.FromArgb(0,255,0),Color.FromArgb(0,255,255),Color.FromArgb(0,0,255),Color.FromArgb(255,0,255),
            Color.FromArgb(192,0,0),Color.FromArgb(192,192,0),Color.FromArgb(0,192,0),Color.FromArgb(0,192,192),Color.FromArgb(0,0,192),Color.FromArgb(192,0,192),
            Color.FromArgb(128,0,0),Color.FromArgb(128,128,0),Color.FromArgb(0,128,0),Color.FromArgb(0,128,128),Color.FromArgb(0,0,128),Color.FromArgb(128,0,128),
            Color.Black
        };
        /// <summary>
        /// maxDX caps each velocity component, and maxDD sets how many random steps ChangeMove can
        /// add, centred on zero.
        /// </summary>
        private int maxX, maxY, maxDX = 2, maxDD = 3;
        private Pen pen = new Pen(Color.Black);
        public int MaxDX { set { maxDX = value; } }
        public int MaxDD { set { maxDD = value; } }
        private int moves = -1, maxMoves = 7;
        private Size delta1, delta2;

        public Ribbon(Control control) : base(control, 55) { }

        public override void Reset()
        {
            Stop();
            maxX = control.Width;
            maxY = control.Height;
            Point pt = new Point(maxX / 2, maxY / 2);
            for (int i = 0; i < lines; i++)
            {
                points1[i] = pt;
                points2[i] = pt;
            }
            Start();
        }

        public override void DoPaint(Graphics grfx)
        {
            NextMove();
            for (int i = lines - 1; i >= 0; i--)
            {
                pen.Color = colors[i];
                grfx.DrawLine(pen, points1[i], points2[i]);
            }
        }

        private void NextMove()
        {
            // moves starts at -1, so the first frame changes the velocity. After that, a change
            // comes every eight frames, when moves passes 7.
            if (++moves == 0 || moves > maxMoves)
                ChangeMove();

            Point p1 = points1[0] + delta1, p2 = points2[0] + delta2;
            TestMinMax(ref p1, ref delta1);
            TestMinMax(ref p2, ref delta2);
            // Drops the oldest segment and shifts the rest one place older before the new head is
            // stored.
            for (int i = lines - 1; i > 0; i--)
            {
                points1[i] = points1[i - 1];
                points2[i] = points2[i - 1];
            }
            points1[0] = p1;
            points2[0] = p2;

        }

        private void ChangeMove()
        {
            moves = 0;
            int delta = maxDD / 2;
            // With maxDD at 3, delta is 1, so each component changes by -1, 0 or +1.
            delta1 += new Size(random.Next(maxDD) - delta, random.Next(maxDD) - delta);
            delta2 += new Size(random.Next(maxDD) - delta, random.Next(maxDD) - delta);
            TestMinMax(ref delta1);
            TestMinMax(ref delta2);
        }

        private void TestMinMax(ref Point point, ref Size size)
        {
            if (point.X < 0) { point.X = -point.X; size.Width = -size.Width; }
            if (point.Y < 0) { point.Y = -point.Y; size.Height = -size.Height; }
            // Reflects an overshoot back inside and reverses that velocity component; for example,
            // with maxX at 100, an X of 103 becomes 97.
            if (point.X > maxX) { point.X = maxX - (point.X - maxX); size.Width = -size.Width; }
            if (point.Y > maxY) { point.Y = maxY - (point.Y - maxY); size.Height = -size.Height; }
        }

        private void TestMinMax(ref Size size)
        {
            // Clamps each component to the range from -maxDX to maxDX and turns zero into +maxDX,
            // so neither axis ever stalls.
            if (size.Width < -maxDX) size.Width = -maxDX;
            else if (size.Width == 0 || size.Width > maxDX)
                size.Width = maxDX;

            if (size.Height < -maxDX) size.Height = -maxDX;
            else if (size.Height == 0 || size.Height > maxDX)
                size.Height = maxDX;
        }
    }
}
