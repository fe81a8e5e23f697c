/*
 * Shows named colors as a clickable grid of swatches in a fixed dialog and copies a swatch's name
 * or RGB value to the clipboard. Main first looks for an open window with the same caption and
 * brings it forward, so only one copy of the dialog runs. ColorsViewer collects the static Color
 * properties by reflection, rearranges them through a fixed table into static storage, paints
 * them, and tracks the cell under the mouse so that clicks and tooltips use the same index.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Reflection;


/*************************************************
 * Class  MainForm implementation 
 *************************************************/
internal class MainForm : Form
{
    [DllImport("User32.dll", EntryPoint = "FindWindow")]
    private static extern IntPtr FindWindow(string className, string caption);

    [DllImport("User32.dll", EntryPoint = "SetForegroundWindow")]
    private static extern void SetForegroundWindow(IntPtr hWnd); 

    [DllImport("User32.dll", EntryPoint = "IsIconic")]
    private static extern bool IsIconic(IntPtr hWnd);

    [DllImport("User32.dll", EntryPoint = "ShowWindow")]
    private static extern void ShowWindow(IntPtr hWnd, int cmdShow);

    [STAThread]
    public static void Main(string[] args)
    {
        // The caption must match the Text set in the MainForm constructor, or the running window
        // is not found and a second one opens.
        IntPtr hWnd = FindWindow(null, "Colors. Click color to copy it's name");
        if (hWnd != IntPtr.Zero)
        {
            SetForegroundWindow(hWnd);
            // Only a minimized window is restored; SetForegroundWindow alone leaves it minimized.
            if (IsIconic(hWnd))
                ShowWindow(hWnd, Const.SW_RESTORE);
        }
        else
        {
            Application.EnableVisualStyles();
            Application.Run(new MainForm());
        }
    }

    public MainForm()
    {
        Text = "Colors. Click color to copy it's name";
        Icon = new Icon(GetType(), "Project.ico");
        StartPosition = FormStartPosition.CenterScreen;
        FormBorderStyle = FormBorderStyle.FixedDialog;

        ColorsViewer cv = new ColorsViewer();
        // The form adopts the viewer's size, 664 by 235, so the grid fills the client area
        // exactly.
        ClientSize = cv.Size;
        MaximizeBox = false;
        cv.Parent = this;
    }
}

/*************************************************
 * Colors viewer implementation
 *************************************************/
internal class ColorsViewer : Control
{
    /// <summary>
    /// The fields are static, so every viewer shares one color table, tooltip and hovered index;
    /// each new instance rebuilds the table.
    /// </summary>
    private static Color[] colors = new Color[140];
    private static ToolTip toolTip = new ToolTip();

    /// <summary>
    /// Set by OnMouseMove and read by OnClick; -1 means no cell is under the pointer.
    /// </summary>
    private static int currentItem = -1;

    public ColorsViewer()
    {
        // fill array with colors
        int pos = 0;
        toolTip.ShowAlways = true;
        BackColor = Color.Black;
        Color[] rawColors = new Color[140];
        PropertyInfo[] props = typeof(Color).GetProperties(BindingFlags.Public | BindingFlags.Static);
        foreach (PropertyInfo info in props) 
        {
            // Static properties are read with a null target; Transparent is skipped, and the rest
            // fill rawColors in reflection order.
            Color col = (Color)info.GetValue(null, null);
// exclude transparent color
            if (col != Color.Transparent)      rawColors[pos++] = col;
        }
        byte[] order = { 7, 40, 50, 24,122, 68, 46, 80,116, 28, 25, 35, 90,112, 31, 23, 97, 51,130, 95,
                       27, 11,108, 98, 44, 22, 21, 19, 42, 29, 49,119,125, 56, 89,121, 99, 26, 85,128,
                       34, 37,113,118,139, 71, 13, 82, 38,100,129, 48, 77, 41,  9, 83, 55, 12, 61, 33,
                       39, 10, 79, 15,107, 14, 81, 36, 30, 45,132,135, 52, 88,123,124,105, 16, 94,138,
                      133, 72,115, 54, 64, 93, 58, 76, 20, 86,101,114,  6,102, 87,  2, 73,134,117,  8,
                        5,127, 63, 84,110, 32,  1, 66, 67,111, 17, 69, 70,106, 62,103,104, 74,109, 92,
                       78, 18,  3, 65, 59,131,120, 96, 75, 53,  0, 47, 60,126, 43, 57, 91,  4,137, 136 };
            
        for (int r = 0; r < 20; r++)
        {
            for (int c = 0; c < 7; c++)
            {
                // Each order entry chooses the raw color for one cell, read seven per row of the
                // table. Storing at c * 20 + r transposes it, so OnPaint's row i / 20 is c and its
                // column i % 20 is r.
                colors[c * 20 + r] = rawColors[order[r * 7 + c]];
            }
        }
        
        // 2 + 20 * 33 + 2 = 664 wide and 2 + 7 * 33 + 2 = 235 high.
        ClientSize = new Size(664, 235);

        SetStyle(ControlStyles.DoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint, true);
    }

    /*
     * OnPaint - drawing handler
     */
    protected override void OnPaint(PaintEventArgs pea)
    {
        // Draw colors
        Graphics g = pea.Graphics;
        Pen pen = new Pen(Color.White);
        StringFormat wsf = new StringFormat();
        wsf.Alignment = StringAlignment.Near;
        wsf.LineAlignment = StringAlignment.Near;
        StringFormat bsf = new StringFormat();
        bsf.Alignment = StringAlignment.Far;
        bsf.LineAlignment = StringAlignment.Far;
        for (int i = 0; i < 140; i++)
        {
            int r = i / 20;
            int c = i % 20;
            // A cell is a 33-pixel step. Inflating by -2 gives a 29-pixel swatch starting at 4 + c
            // * 33, and the text box sits 2 pixels further in, shifted by 1.
            Rectangle cb = new Rectangle(2 + c * 33, 2 + r * 33, 33, 33);
            cb.Inflate(-2, -2);
            Rectangle st = cb;
            st.Inflate(-2, -2);
            st.Offset(1, 1);
            Brush brush = new SolidBrush(colors[i]);
            g.FillRectangle(brush, cb);
            g.DrawRectangle(pen, cb);
            brush.Dispose();
            // A white T at the top left and a black T at the bottom right mean one of them
            // contrasts with any fill.
            g.DrawString("T", Font, Brushes.White, st, wsf);
            g.DrawString("T", Font, Brushes.Black, st, bsf);
        }
        wsf.Dispose();
        bsf.Dispose();
        pen.Dispose();
    }

    protected override void OnClick(EventArgs ea)
    {
        if (currentItem >= 0 && currentItem < 140)
        {
            Color color = colors[currentItem];
            // With any modifier key held, "R, G, B" is copied instead of the name; true keeps the
            // data on the clipboard after the program exits.
            Clipboard.SetDataObject((Control.ModifierKeys != Keys.None) ? GetRGB(color) : color.Name, true);
        }
    }

    protected override void OnMouseMove(MouseEventArgs ea)
    {
        int x = ea.X;
        int y = ea.Y;
        int index = -1;
// find cell below mouse
        int r = (y - 2) / 33;
        int c = (x - 2) / 33;
        if (r >= 0 && r < 7 && c >= 0 && c < 20)
        {
            Rectangle bounds = new Rectangle(2 + c * 33, 2 + r * 33, 33, 33);
            bounds.Inflate(-2, -2);
            index = bounds.Contains(x, y) ? r * 20 + c : -1;
        }
        if (index >= 0 && index < 140)
        {
            // The tooltip is rebuilt only on entering a new cell, for example "Name (R, G, B) :
            // 0.500".
            if (currentItem != index)
            {
                Color color = colors[currentItem = index];
                toolTip.SetToolTip(this, String.Format("{0} ({1}) : {2:F3}", color.Name, GetRGB(color), color.GetBrightness()));
            }
        }
        else
        {
            currentItem = -1;
            toolTip.SetToolTip(this, null);
        }
    }

    private static String GetRGB(Color color)
    {
        return color.R + ", " + color.G + ", " + color.B;
    }
}

/*************************************************
 * Pseudoconstant definition  
 *************************************************/
internal sealed class Const
{
    /// <summary>
    /// Passed to ShowWindow to restore a minimized window.
    /// </summary>
    public const int SW_RESTORE = 9;       // Show window and restore placement
}
