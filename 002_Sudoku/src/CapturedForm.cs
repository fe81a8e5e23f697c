using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;

using Timer = System.Windows.Forms.Timer;

/// <summary>
/// Form that snaps its edges to the working area and to other visible forms in Program.listForms.
/// While the mouse is held, snapping waits until the button is released.
/// </summary>
class CapturedForm : BaseForm
{
	/// <summary>
	/// Indicates if capturing by other forms is on.
	/// Capturing will used if at least one form let to play for it.
	/// </summary>
	public bool CaptureIt = true;
	/// <summary>
	/// Indicates if capturing by moving and sizing is on.
	/// Capturing by sizing will be used if at least one form let to play for it.
	/// </summary>
	public bool CaptureBySize = true;
	/// <summary>
	/// Indicates if align will be captured, too.
	/// </summary>
	public bool AlignToForms = true;
	/// <summary>
	/// Indicates if any capturing is processing.
	/// </summary>
	public static bool CaptureThem = true;

	/// <summary>
	/// Indicates if this form is moving. Be careful to use it with "BackgroundImage"
	/// because captured action produces multiple uneven Move events by the form.
	/// Capture by size/move and use CapturedTop/Bottom/Right/Left to private implementation.
	/// </summary>
	protected bool Moving;
	/// <summary>
	/// Indicates if this form is sizing. Be careful to use it with "BackgroundImage"
	/// because captured action produces multiple uneven Size events by the form.
	/// Capture by size and use CapturedTop/Bottom/Right/Left to private implementation.
	/// </summary>
	protected bool Sizing;
	/// <summary>
	/// Indicates if capturing is processing.
	/// This message is used for internal querying if some form object is processed.
	/// </summary>
	protected bool Capturing;

	// Private
	// Variables to store captured bounds.
	private int deltaTop, deltaLeft, deltaRight, deltaBottom;
	// Copy of size of desired for storing information of resizing.
	private Rectangle boundsPrev;
	private CapturePart captured;
	private Timer timer = new Timer();
	protected byte align;
	protected Rectangle bounds;

	//=========================================================
	public CapturedForm()
	{
		// While the mouse is held, IsToCapture only starts this timer. Each tick checks whether
		// the button is up and then applies the pending snap.
		timer.Interval = 220;
		timer.Tick += new EventHandler(Timer_Tick);
	}

	private void Timer_Tick(object sender, EventArgs ea)
	{
		if (!Common.MousePressed && IsNormalSizeMove)
		{
			timer.Enabled = false;
			if (Moving)
			{	Moving = false;
				CaptureByMove();
				// SetBounds(true) records the bounds after the snap and runs them through
				// TestBounds.
				SetBounds(true);
			}
			if (Sizing)
			{	Sizing = false;
				CaptureByResize();
				SetBounds(true);
			}
		}
	}

	private bool IsCaptured(CapturePart capture)
	{
		return (captured & capture) != 0;
	}

	/// <summary>
	/// Indicates if top capturing is on.
	/// Use this procedure to capture the form with up lines of another ones.
	/// </summary>
	public bool CapturedTop
	{
		get { return IsCaptured(CapturePart.Top); }
	}

	/// <summary>
	/// Indicates if left capturing is on.
	/// Use this procedure to capture the form with left lines of another
	/// one.
	/// </summary>
	public bool CapturedLeft
	{
		get { return IsCaptured(CapturePart.Left); }
	}

	/// <summary>
	/// Indicates if right capturing is on.
	/// Use this procedure to capture the form with right lines of another
	/// one.
	/// </summary>
	public bool CapturedRight
	{
		get { return IsCaptured(CapturePart.Right); }
	}

	/// <summary>
	/// Indicates if bottom capturing is on.
	/// Use this procedure to capture the form with down lines of another
	/// one.
	/// </summary>
	public bool CapturedBottom
	{
		get { return IsCaptured(CapturePart.Bottom); }
	}

	//	Private
	// Test if the first edge of first moved or sized Form
	// line is in distance of first form lines one unit (<16).
	// If it is, the result will be true.
	private void TestToCapture(int relDelta,
		ref int curDelta, CapturePart capture)
	{
		int delta = Math.Abs(relDelta);

		if (delta < 16)
		{
			// An edge within 16 pixels is captured. When several candidates match the same edge,
			// the smallest distance wins. Example: a top at 105 against a bottom at 100 gives
			// delta 5, and the form is later moved up by 5 to 100.
			if (!IsCaptured(capture) || delta < Math.Abs(curDelta))
			{
				curDelta = relDelta;
				captured |= capture;
			}
		}
	}

	/// <summary>
	/// Each edge is compared with both parallel edges of the other rectangle, so the form can line
	/// up with that edge or sit flush against it.
	/// </summary>
	public void TestToCapture(ref Rectangle rectWhat,
		ref Rectangle rectWith)
	{
		TestToCapture(rectWhat.Top-rectWith.Top, ref deltaTop, CapturePart.Top);
		TestToCapture(rectWhat.Top-rectWith.Bottom, ref deltaTop, CapturePart.Top);
		TestToCapture(rectWhat.Left-rectWith.Left, ref deltaLeft, CapturePart.Left);
		TestToCapture(rectWhat.Left-rectWith.Right, ref deltaLeft, CapturePart.Left);
		TestToCapture(rectWhat.Right-rectWith.Left, ref deltaRight, CapturePart.Right);
		TestToCapture(rectWhat.Right-rectWith.Right, ref deltaRight, CapturePart.Right);
		TestToCapture(rectWhat.Bottom-rectWith.Top, ref deltaBottom, CapturePart.Bottom);
		TestToCapture(rectWhat.Bottom-rectWith.Bottom, ref deltaBottom, CapturePart.Bottom);
	}

	private bool IsToCapture
	{
		get
		{
			ArrayList list = Program.listForms;

			if (!CaptureThem || !CaptureIt || list == null)
				return false;

			// Deltas and flags are reset on every query, so no result carries over from an earlier
			// move.
			deltaTop = deltaLeft = deltaRight = deltaBottom = 0;
			captured = CapturePart.None;

			Rectangle bounds = Common.InBounds(this, Bounds, true);

			// Check every valid of visible form
			foreach (Form other in list)
				if (Common.IsValid(other) && other.Visible)
				{
					bool isThis = other == this;
					if (isThis || AlignToForms)
					{
						// No snapping during a drag: start the timer and report nothing captured.
						if (Common.MousePressed)
						{
							if (!timer.Enabled)
								timer.Enabled = true;
							return false;
						}

						Rectangle boundsOther = Rectangle.Empty;

						if (isThis)
						{
							// The form's own entry stands for the screen, so its bounds are tested
							// against the working area.
							boundsOther = SystemInformation.WorkingArea;
							TestToCapture(ref bounds, ref boundsOther);
						} else
						{
							boundsOther = Common.InBounds(other, other.Bounds, true);
							TestToCapture(ref bounds, ref boundsOther);
						}
					}
				}

			return captured != CapturePart.None;
		}
	}

	/// <summary>
	/// Captures the right and bottom edges of the form while it is resized.
	/// </summary>
	public void CaptureByResize()
	{
		if (CaptureBySize && !Capturing && IsToCapture)
		{
			// Changing Width or Height raises OnResize, which calls back here. Capturing stops
			// that nested call from snapping again.
			Capturing = true;

			if (CapturedRight && deltaRight != 0)
				Width -= deltaRight;
			if (CapturedBottom && deltaBottom != 0)
				Height -= deltaBottom;
			
			Capturing = false;
		}

		// Updated even when nothing snapped, so CaptureByMove can tell a plain move from a resize
		// by the top or left edge.
		boundsPrev = Bounds;
	}

	/// <summary>
	/// Captures the form to the edges of other forms and the screen while it is moved.
	/// </summary>
	public void CaptureByMove()
	{
		if (!Capturing && IsToCapture)
		{
			Capturing = true;
			Rectangle now = Bounds;
				// Be careful! Use now values not yet assigned.
			bool sizingX = now.Width != boundsPrev.Width;
			bool sizingY = now.Height != boundsPrev.Height;

			// When both top and bottom are within reach, the smaller distance wins, and ties go to
			// the top. Left against right is handled the same way.
			if (CapturedTop && (sizingY || !CapturedBottom ||
				Math.Abs(deltaTop) <= Math.Abs(deltaBottom)))
			{	if (deltaTop != 0)
				{
					Top -= deltaTop;
					if (sizingY)
						Height += deltaTop;
				}
			} else
			{	if (CapturedBottom)
					if (!CapturedTop ||
						Math.Abs(deltaBottom) <= Math.Abs(deltaTop))
						if (deltaBottom != 0)
							Top -= deltaBottom;
			}
			if (CapturedLeft && (sizingX || !CapturedRight ||
				Math.Abs(deltaLeft) <= Math.Abs(deltaRight)))
			{	if (deltaLeft != 0)
				{
					Left -= deltaLeft;
					if (sizingX)
						Width += deltaLeft;
				}
			} else
			{	if (CapturedRight)
					if (!CapturedLeft ||
						Math.Abs(deltaRight) <= Math.Abs(deltaLeft))
						if (deltaRight != 0)
							Left -= deltaRight;
			}
			Capturing = false;
		}

		boundsPrev = Bounds;
	}

	protected bool IsNormalSizeMove
	{
		get { return Common.IsValid(this) && WindowState == FormWindowState.Normal; }
	}

	//=========================================================
	internal void TestBounds()
	{
		Bounds = Common.TestBounds(this, bounds, align);
	}
	protected void SetBounds(bool testBounds)
	{
		if (!Bounds.IsEmpty)
		{
			byte aligned = 0;
			Rectangle bounds = Bounds;
			Rectangle work = SystemInformation.WorkingArea;

			// Bounds are stored relative to the nearer screen edge. If the form is closer to the
			// right, X holds the gap to the right edge and align bit 1 is set. Example: working
			// area 0..1920 and form 1500..1800 give X = 120.
			int maxX = work.Right - bounds.Right;
			if (bounds.Left - work.Left > maxX)
			{
				bounds.X = maxX;
				aligned |= 1;
			}

			// Same rule for the bottom edge, flagged with align bit 2.
			int maxY = work.Bottom - bounds.Bottom;
			if (bounds.Top - work.Top > maxY)
			{
				bounds.Y = maxY;
				aligned |= 2;
			}

			this.bounds = bounds;
			align = aligned;
			if (testBounds)
				TestBounds();
		}
	}

	//=========================================================
	protected override void OnLoad(EventArgs ea)
	{
		base.OnLoad(ea);
		// Seeds boundsPrev before the first Move or Resize, so the first size comparison sees the
		// real size.
		boundsPrev = Bounds;
		Program.AddFormToList(this);
	}
	protected override void OnClosed(EventArgs ea)
	{
		Program.RemoveFromList(this);
		base.OnClosed(ea);
	}

	protected override void OnResize(EventArgs ea)
	{
		base.OnResize(ea);
		if (IsNormalSizeMove)
		{
			Sizing = true;
			CaptureByResize();
			SetBounds(false);
		}
	}

	protected override void OnMove(EventArgs ea)
	{
		base.OnMove(ea);
		if (IsNormalSizeMove)
		{
			Moving = true;
			CaptureByMove();
			SetBounds(false);
		}
	}

	protected override bool ProcessDialogKey(Keys keyData)
	{
		bool old = CaptureIt;
		// Snapping is off while the base class handles the key, so any move or resize it causes is
		// not snapped.
		CaptureIt = false;
		bool processed = base.ProcessDialogKey(keyData);
		CaptureIt = old;
		return processed;
	}
}
