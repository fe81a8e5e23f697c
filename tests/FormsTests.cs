/*
 * Tests the form classes. It checks how BrushedForm paints a small or a big texture, that
 * EscapeForm hides until Program.IsClosing lets it close, and that PlayerForm selects a player and
 * reports typed values.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Xunit;

public class FormsTests
{
	class Brushed : BrushedForm
	{
		/// <summary>
		/// Paints the background into a bitmap by calling the protected override directly.
		/// </summary>
		public Bitmap PaintBack()
		{
			var bitmap = new Bitmap(ClientSize.Width, ClientSize.Height);
			using (var grfx = Graphics.FromImage(bitmap))
				OnPaintBackground(new PaintEventArgs(grfx, ClientRectangle));
			return bitmap;
		}
	}

	// Left half red, right half blue
	static Bitmap Texture(int side)
	{
		var bitmap = new Bitmap(side, side);
		for (int x = 0; x < side; x++)
			for (int y = 0; y < side; y++)
				bitmap.SetPixel(x, y, x < side / 2 ? Color.Red : Color.Blue);
		return bitmap;
	}

	[Fact]
	public void ASmallTextureIsTiledAndABigOneStretched()
	{
		// FullImageSize is static, so it applies to every form. At 20 by 20, the 4-pixel texture
		// is tiled and the 40-pixel texture is stretched.
		BrushedForm.FullImageSize = new Size(20, 20);
		var form = new Brushed { ClientSize = new Size(100, 60) };

		form.SetTexture(Texture(4));
		Assert.True(form.IsTextured);
		Bitmap back = form.PaintBack();
		// Tiles 4 pixels wide are red at columns 0 and 1 and blue at 2 and 3. So x = 29 (29 mod 4
		// = 1) is red and x = 30 (30 mod 4 = 2) is blue.
		Assert.Equal(Color.Red.ToArgb(), back.GetPixel(29, 30).ToArgb());
		Assert.Equal(Color.Blue.ToArgb(), back.GetPixel(30, 30).ToArgb());

		form.SetTexture(Texture(40));
		back = form.PaintBack();
		// Stretched over a width of 100, the red half covers x below 50, so x = 30 is red and x =
		// 70 is blue.
		Assert.Equal(Color.Red.ToArgb(), back.GetPixel(30, 30).ToArgb());
		Assert.Equal(Color.Blue.ToArgb(), back.GetPixel(70, 30).ToArgb());

		form.Textured = false;
		Assert.False(form.IsTextured);
		Assert.NotEqual(Color.Blue.ToArgb(), form.PaintBack().GetPixel(70, 30).ToArgb());
		form.Dispose();
	}

	class Escape : EscapeForm
	{
		public bool Press(Keys keys) { return ProcessDialogKey(keys); }
	}

	[Fact]
	public void EscapeClosesADialogThatCanBeShownAgain()
	{
		// IsClosing is static; it is set to false first so that closes only hide the form.
		Program.IsClosing = false;
		var form = new Escape();
		int hidden = 0;
		form.VisibleChanged += delegate { if (!form.Visible) hidden++; };
		form.Show();
		Assert.True(form.Press(Keys.Escape));
		Assert.False(form.Visible);
		Assert.False(form.IsDisposed);
		Assert.Equal(1, hidden);
		form.Show();
		Assert.True(form.Visible);
		// Close called from code also comes with CloseReason.UserClosing, so the form only hides.
		form.Close();
		Assert.False(form.IsDisposed);
		// With IsClosing set, the close is not cancelled, and the shown, non-modal form is
		// disposed.
		Program.IsClosing = true;
		form.Close();
		Program.IsClosing = false;
		Assert.True(form.IsDisposed);
	}

	[Fact]
	public void PlayerFormSelectsAPlayerAndReportsWhatIsTyped()
	{
		var ann = new GamePlayer("Ann", "a1");
		var bob = new GamePlayer("Bob", "b2");
		var form = new Sudoku.Forms.PlayerForm(new PlayerList { ann, bob });
		Assert.Equal("Sudoku. Players", form.Text);
		form.FillList();
		form.SetSelected(bob.Guid);
		Assert.Same(bob, form.GamePlayer);
		Assert.Equal("Bob", form.UserName);
		// Password reads empty for the selected player, although Bob was created with one.
		Assert.Equal("", form.Password);
		Assert.False(form.NewPlayer);

		// The first two NamedText controls are the name and the password, in the form's control
		// order.
		var texts = form.Controls.OfType<NamedText>().ToArray();
		texts[0].TextValue = "Carl";
		texts[1].TextValue = "c3";
		((CheckBox)form.Controls["NewPlayer"]).Checked = true;
		object asked = null;
		// The handler gets the form as sender and refuses the OK by returning false.
		form.ButtonClick += sender => { asked = sender; return false; };
		form.Show();
		((Button)form.Controls["OK"]).PerformClick();
		Assert.Same(form, asked);
		Assert.True(form.Visible); // refused: it stays
		Assert.Equal("Carl", form.UserName);
		Assert.Equal("c3", form.Password);
		Assert.True(form.NewPlayer);
		form.Dispose();
	}
}
