using System;
using System.Drawing;
using System.Windows.Forms;

namespace AT.Windows.Forms
{
	/// <summary>
	/// A self-painted control of the game: PaintContent paints it, its tooltip is keyed by its name
	/// (the type's name when none is given, "-" for none) and can be switched off from its menu.
	/// </summary>
	class BaseControl : Control
	{
		protected bool paintBackGround = true;
		protected Graphics grfx;
		private bool hasToolTip;

		public BaseControl() : this(null)
		{
		}

		public BaseControl(string name)
		{
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint |
				ControlStyles.DoubleBuffer | ControlStyles.SupportsTransparentBackColor, true);
			hasToolTip = name != "-";
			Name = name == null ? GetType().Name : hasToolTip ? name : "";
			if (hasToolTip && !Common.IsEmpty(Local.GetToolTip(Name)))
			{
				ContextMenuEx menu = ContextMenuEx.GetContextMenu(this);
				menu.Add("ToolTip", new EventHandler(ToolTip_Click));
				menu.Popup += new EventHandler(Menu_Popup);
			}
		}

		public static bool HasToolTip(Control control)
		{
			BaseControl baseControl = control as BaseControl;
			return baseControl == null || baseControl.hasToolTip;
		}

		public static void ClearToolTip(Control control)
		{
			BaseControl baseControl = control as BaseControl;
			if (baseControl != null)
				baseControl.hasToolTip = false;
			LocalBase.ClearToolTip(control);
		}

		private void Menu_Popup(object sender, EventArgs ea)
		{
			foreach (MenuItemEx item in ((Menu)sender).MenuItems)
				if (item.Name == "ToolTip")
					item.Checked = hasToolTip;
		}

		private void ToolTip_Click(object sender, EventArgs ea)
		{
			if (hasToolTip)
				ClearToolTip(this);
			else
			{
				hasToolTip = true;
				Local.SetToolTip(this);
			}
		}

		public virtual void PaintContent(Graphics grfx)
		{
		}

		protected override void OnPaintBackground(PaintEventArgs pea)
		{
			if (paintBackGround)
				base.OnPaintBackground(pea);
		}

		protected override void OnPaint(PaintEventArgs pea)
		{
			PaintContent(pea.Graphics);
			base.OnPaint(pea);
		}

		/// <summary>Repaints the whole control now.</summary>
		public void RefreshAll()
		{
			Refresh();
		}

		protected void RefreshRectangle(Rectangle rect)
		{
			RefreshRectangle(rect, true);
		}

		protected void RefreshRectangle(Rectangle rect, bool paintIt)
		{
			Invalidate(rect);
			if (paintIt)
				Update();
		}

		/// <summary>Paints what is invalidated and not painted yet.</summary>
		protected void PaintAll()
		{
			Update();
		}

		// grfx paints on the control's window outside OnPaint, while the window exists.
		protected override void OnHandleCreated(EventArgs ea)
		{
			base.OnHandleCreated(ea);
			SetGraphics();
		}

		protected override void OnHandleDestroyed(EventArgs ea)
		{
			ReleaseGraphics();
			base.OnHandleDestroyed(ea);
		}

		protected override void OnSizeChanged(EventArgs ea)
		{
			base.OnSizeChanged(ea);
			if (IsHandleCreated)
				SetGraphics();
		}

		private void SetGraphics()
		{
			ReleaseGraphics();
			grfx = CreateGraphics();
		}

		private void ReleaseGraphics()
		{
			if (grfx != null)
				grfx.Dispose();
			grfx = null;
		}
	}
}
