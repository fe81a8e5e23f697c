/*
 * Lets the user drag a control to move the whole form that holds it. A left press, only while the
 * form is in the Normal window state, records the cursor's screen position and the form's
 * location. Each later move with the button held sets the form to its recorded location plus the
 * cursor's offset from the press. The form stays put until that offset leaves the system drag
 * size. WasMoving lets click handlers tell a drag from a plain click.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace AT.Windows
{
	/// <summary>
	/// Dragging the control with the left mouse button moves its form.
	/// </summary>
	class MoveControlService
	{
		private Control control;
		private Point pressed;
		private Point formPlace;
		private bool isPressed;
		private bool wasMoving;

		public MoveControlService(Control control)
		{
			this.control = control;
			control.MouseDown += new MouseEventHandler(Control_MouseDown);
			control.MouseMove += new MouseEventHandler(Control_MouseMove);
			control.MouseUp += new MouseEventHandler(Control_MouseUp);
		}

		/// <summary>The last press of the mouse moved the form.</summary>
		public bool WasMoving
		{
			get { return wasMoving; }
		}

		private void Control_MouseDown(object sender, MouseEventArgs ea)
		{
			Form form = control.FindForm();
			wasMoving = false;
			if (ea.Button == MouseButtons.Left && form != null && form.WindowState == FormWindowState.Normal)
			{
				isPressed = true;
				// Screen coordinates are needed here: the control moves with its form, so a
				// position relative to the control would shift under the cursor.
				pressed = Control.MousePosition;
				formPlace = form.Location;
			}
		}

		private void Control_MouseMove(object sender, MouseEventArgs ea)
		{
			// A MouseUp that never reaches the control, such as a release outside it, is caught
			// here because the left button is no longer down.
			if (!isPressed || (Control.MouseButtons & MouseButtons.Left) == 0)
			{
				isPressed = false;
				return;
			}
			Point now = Control.MousePosition;
			int dx = now.X - pressed.X, dy = now.Y - pressed.Y;
			Size drag = SystemInformation.DragSize;
			// With a drag size of 4 by 4, an offset of (2, 3) is ignored and (5, 0) starts the
			// move; after that, every offset moves the form, even small ones.
			if (!wasMoving && Math.Abs(dx) < drag.Width && Math.Abs(dy) < drag.Height)
				return;
			wasMoving = true;
			control.FindForm().Location = new Point(formPlace.X + dx, formPlace.Y + dy);
		}

		private void Control_MouseUp(object sender, MouseEventArgs ea)
		{
			isPressed = false;
		}
	}
}
