/*
 * Tests the game's button and check sets and the panel of several games. It covers click reporting
 * through the static ControlSet.Click, renaming, hiding disabled buttons, layout sizes and
 * wrapping of the selected index.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Xunit;

public class ControlsTests
{
	/// <summary>
	/// The control gets a shown parent form, because Visible reads false for controls whose parent
	/// is not shown. The caller disposes the form.
	/// </summary>
	static Form Shown(Control control)
	{
		var form = new Form();
		control.Parent = form;
		form.Show();
		return form;
	}

	[Fact]
	public void AClickOnAButtonOrACheckRaisesClickWithItsName()
	{
		var buttons = new GamesButtons();
		var checks = new DnCheckSet();
		var form = Shown(buttons);
		checks.Parent = form;
		var names = new List<string>();
		// ControlSet.Click is static and shared. It is saved here and restored in finally, so the
		// earlier listener comes back even if an assert fails.
		NamedEvent others = ControlSet.Click; // only this test listens
		ControlSet.Click = name => names.Add(name);
		try
		{
			((Button)buttons.GetControl("New")).PerformClick();
			var prevent = (LabelCheck)checks.Controls["Prevent"];
			bool was = prevent.Checked;
			prevent.PerformClick();
			// Each click adds its name once, in the order of the clicks.
			Assert.Equal(new[] { "New", "Prevent" }, names);
			Assert.NotEqual(was, prevent.Checked);

			bool check = !prevent.Checked;
			// Setting the check from code changes it but raises no Click, so the count stays at 2.
			checks.SetChecked("Prevent", check);
			Assert.Equal(check, prevent.Checked);
			Assert.Equal(2, names.Count);
		}
		finally
		{
			ControlSet.Click = others;
			form.Dispose();
		}
	}

	// The New dialog's panel of several games: the previous and next buttons go round, also with one game
	[Fact]
	public void ThePanelOfSeveralGamesGoesRound()
	{
		// With 3 items, going back from 0 wraps to 2 and going forward from 2 wraps to 0. With 1
		// item, going forward stays at 0.
		var panel = new OneFromPanel { ItemsCount = 3 };
		panel.SetToPrev();
		Assert.Equal(2, panel.SelectedIndex);
		panel.SetToNext();
		Assert.Equal(0, panel.SelectedIndex);
		panel.ItemsCount = 1;
		panel.SetToNext();
		Assert.Equal(0, panel.SelectedIndex);
	}

	[Fact]
	public void ARenamedButtonIsFoundByItsNewNameAndLabel()
	{
		var buttons = new GamesButtons();
		// The renamed button takes the label for its new name from Local.
		buttons.ChangeName("Games", "Accept");
		Control accept = buttons.GetControl("Accept");
		Assert.NotNull(accept);
		Assert.Equal(Local.GetLabel("Accept"), accept.Text);
		Assert.Null(buttons.GetControl("Games"));
		buttons.ChangeName("Games", "New"); // no button of that name: nothing changes
		Assert.Same(accept, buttons.GetControl("Accept"));
	}

	[Fact]
	public void HiddenButtonsAreTheDisabledOnesAndTheSetLaysThemOut()
	{
		var buttons = new GamesButtons();
		var form = Shown(buttons);
		// Six buttons 20 high, with five gaps of 2, fill exactly the 130 given, so the size comes
		// back unchanged.
		Assert.Equal(new System.Drawing.Size(80, 6 * 20 + 5 * 2), buttons.SetSize(new System.Drawing.Size(80, 130)));
		Assert.Equal(20, buttons.ButtonHeight);
		buttons.SetEnabled("Save", false);
		Assert.True(buttons.GetControl("Save").Visible);
		// HideButtons hides only the disabled buttons, and enabling a button shows it again.
		buttons.HideButtons = true;
		Assert.False(buttons.GetControl("Save").Visible);
		Assert.True(buttons.GetControl("Exit").Visible);
		buttons.SetEnabled("Save", true);
		Assert.True(buttons.GetControl("Save").Visible);
		form.Dispose();
	}

	[Fact]
	public void ChecksAreSquaresInOneColumn()
	{
		var checks = new UpCheckSet();
		Assert.Equal(new[] { "Digits", "Count", "Remained" }, new List<string>(ToArray(checks.Names)));
		var size = checks.SetSize(new System.Drawing.Size(30, 62));
		// Three square checks 20 high with gaps of 1 fill the 62. The width shrinks from 30 to 20,
		// and the third check sits at y = 42.
		Assert.Equal(new System.Drawing.Size(20, 62), size);
		Assert.Equal(new System.Drawing.Rectangle(0, 42, 20, 20), checks.Controls["Remained"].Bounds);
	}

	static string[] ToArray(System.Collections.Specialized.StringCollection names)
	{
		var array = new string[names.Count];
		names.CopyTo(array, 0);
		return array;
	}
}
