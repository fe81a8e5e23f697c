/*
 * Base for timer-driven painting on a control: on each tick, while the control is visible, the
 * subclass's DoPaint draws onto a fresh Graphics of the control. The timer runs only after Start;
 * Stop pauses it and Dispose releases it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

internal abstract class RandomBase : IDisposable
{
    protected Timer timer;
    protected Random random;
    protected Control control;

    protected static Random common = new Random();

    public abstract void Reset();
    public abstract void DoPaint(Graphics grfx);
    
    public RandomBase(Control control, int milliseconds)
    {
        this.control = control;
        timer = new Timer();
        timer.Interval = milliseconds;
        timer.Tick += new EventHandler(Timer_Tick);
        // The seed is the current millisecond times a factor from 1 to 7 drawn from the shared
        // generator, so instances made in the same millisecond can still differ.
        random = new Random(DateTime.Now.Millisecond * common.Next(1, 8));
    }

    private void Timer_Tick(object sender, EventArgs ea)
    {
        if (Common.IsVisible(control))
        {
            Graphics grfx = control.CreateGraphics();
            DoPaint(grfx);
            grfx.Dispose();
        }
    }

    public void Stop()
    {
        timer.Stop();
    }

    public void Start()
    {
        timer.Start();
    }

    /* implement IDisposable */
    public void Dispose()
    {
        timer.Dispose();
    }
}
