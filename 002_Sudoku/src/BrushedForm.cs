/*
 * Paints a form's background and keeps a static list of every constructed form, so that a new
 * FullImageSize can rebuild and repaint all of them. A form joins the list in its constructor and
 * leaves it in Dispose. SetTexture disposes the old image, stores the new one, resets child
 * transparency through InitBackground and invalidates. OnPaintBackground uses the texture first,
 * then the gradient, then the plain back colour, and afterwards draws a 3D edge when drawEdges is
 * set.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

/// <summary>
/// A form with a painted background: a texture (stretched when it is as big as FullImageSize,
/// else tiled), a gradient of its colours, or its plain colour.
/// </summary>
class BrushedForm : CapturedForm
{
	/// <summary>
	/// Dispose removes each form from this list, so ApplyBackgrounds only reaches forms that have
	/// not been disposed.
	/// </summary>
	private static ArrayList brushedForms = new ArrayList();
	/// <summary>
	/// A texture at least this wide and this high is stretched over the client area, and a smaller
	/// one is tiled. With 300 by 200, a 320 by 240 image is stretched and a 320 by 150 image is
	/// tiled.
	/// </summary>
	private static Size fullImageSize = new Size(300, 200);

	/// <summary>
	/// These are global switches for every form. The gradient also needs the per-form canGradient
	/// below.
	/// </summary>
	public static bool CanGradient = true;
	/// <summary>
	/// When true, the gradient runs from the light colour at the top left to the dark colour at the
	/// bottom right; when false it runs the other way.
	/// </summary>
	public static bool BackGradient = true;

	protected bool canGradient = true;
	protected bool drawEdges = true;

	/// <summary>
	/// This flag only allows a texture; IsTextured also needs an image to be loaded.
	/// </summary>
	private bool textured = true;
	private Image texture;
	/// <summary>
	/// Caches the texture's average colour; Color.Empty means it has not been computed yet.
	/// </summary>
	private Color textureColor;

	public BrushedForm()
	{
		// ResizeRedraw repaints the whole client area on every resize, because a stretched texture
		// or a gradient depends on the full size.
		SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer | ControlStyles.ResizeRedraw, true);
		brushedForms.Add(this);
	}

	public static Size FullImageSize
	{
		set
		{
			fullImageSize = value;
			ApplyBackgrounds();
		}
	}

	/// <summary>Every live form rebuilds its background.</summary>
	public static void ApplyBackgrounds()
	{
		foreach (BrushedForm form in brushedForms)
		{
			form.InitBackground();
			// Invalidate(true) also repaints the children, which may be transparent over this
			// background.
			form.Invalidate(true);
		}
	}

	public bool Textured
	{
		set
		{
			textured = value;
		}
	}

	public bool IsTextured
	{
		get { return textured && texture != null; }
	}

	public void SetTexture(string path)
	{
		Image image = null;
		try
		{
			// A missing file, or one that Image.FromFile fails on, leaves image null, so the form
			// falls back to the gradient or the plain colour.
			if (path != null && System.IO.File.Exists(path))
				image = Image.FromFile(path);
		}
		catch
		{
		}
		SetTexture(image);
	}

	public void SetTexture(Image image)
	{
		// Disposing here also clears the cached colour, so SetBackColor averages the new image
		// rather than the old one.
		LetTexture();
		texture = image;
		InitBackground();
		Invalidate(true);
	}

	/// <summary>Releases the texture and its file.</summary>
	public void LetTexture()
	{
		if (texture != null)
			texture.Dispose();
		texture = null;
		textureColor = Color.Empty;
	}

	/// <summary>Children with the form's colour show the texture or the gradient through.</summary>
	public void InitBackground()
	{
		// Children are made transparent only when there is a texture or a gradient to show through
		// them.
		Common.SetTransparent(this, ControlBack, IsTextured || CanGradient && canGradient);
	}

	/// <summary>The base colour: the texture's average colour, or the system back.</summary>
	public void SetBackColor(bool fromImage)
	{
		Color color = Color.Empty;
		// The texture's colour is used when the caller asks for it, when texturing is on, or when
		// SystemLeader is false; otherwise the system back colour is used.
		if (texture != null && (fromImage || textured || !SystemLeader))
		{
			// The average is computed once per texture, on a Bitmap copy that is disposed at once.
			if (textureColor.IsEmpty)
				using (Bitmap copy = new Bitmap(texture))
					textureColor = ImageSevices.GetAverageColor(copy);
			color = textureColor;
		}
		BackColor = color.IsEmpty ? SystemBack : color;
		InitBackground();
		Invalidate(true);
	}

	protected override void OnPaintBackground(PaintEventArgs pea)
	{
		Graphics grfx = pea.Graphics;
		Rectangle rect = ClientRectangle;
		// An empty client area gets no fill and no edge.
		if (rect.Width <= 0 || rect.Height <= 0)
			return;
		if (IsTextured)
		{
			Size size = texture.Size;
			if (size.Width >= fullImageSize.Width && size.Height >= fullImageSize.Height)
				grfx.DrawImage(texture, rect);
			else
			{
				TextureBrush brush = new TextureBrush(texture, WrapMode.Tile);
				grfx.FillRectangle(brush, rect);
				brush.Dispose();
			}
		}
		else if (CanGradient && canGradient)
		{
			Color light = ControlLiLi, dark = ControlDark;
			LinearGradientBrush brush = BackGradient
				? new LinearGradientBrush(rect, light, dark, LinearGradientMode.ForwardDiagonal)
				: new LinearGradientBrush(rect, dark, light, LinearGradientMode.ForwardDiagonal);
			grfx.FillRectangle(brush, rect);
			brush.Dispose();
		}
		else
		{
			SolidBrush brush = new SolidBrush(BackColor);
			grfx.FillRectangle(brush, rect);
			brush.Dispose();
		}
		if (drawEdges)
			ImageSevices.DrawBorder3D(grfx, rect, ControlBack, false);
	}

	protected override void Dispose(bool disposing)
	{
		brushedForms.Remove(this);
		base.Dispose(disposing);
	}
}
