/*
 * Tests ColorsViewer's mouse handling. A subclass raises its protected mouse and click events and
 * reads its tooltip by reflection.
 */
extern alias Colors;

using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using ColorsViewer = Colors::ColorsViewer;

public class ColorsViewerTests
{
	class Viewer : ColorsViewer
	{
		public void MoveTo(int x, int y) { OnMouseMove(new MouseEventArgs(MouseButtons.None, 0, x, y, 0)); }
		public void ClickIt() { OnClick(System.EventArgs.Empty); }
		public string Tip
		{
			get
			{
				// The tooltip is a private static field, shared by every viewer, so GetValue takes
				// null for the instance.
				var tip = (ToolTip)typeof(ColorsViewer).GetField("toolTip", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
				return tip.GetToolTip(this);
			}
		}
	}

	[Fact]
	public void HoverShowsTheColourUnderTheMouseAndClickCopiesItsName()
	{
		var viewer = new Viewer();
		// The added 10 places the point well inside the cell, away from its edges.
		viewer.MoveTo(2 + 33 + 10, 2 + 10); // row 0, column 1
		string tip = viewer.Tip;
		// The tip is a word, then the R, G and B values in brackets, then a colon and a number
		// with three decimals.
		Assert.Matches(@"^\w+ \(\d+, \d+, \d+\) : \d\.\d{3}$", tip);
		// The word before the first space must be a known colour name, and its components must
		// match the numbers in the tip.
		string name = tip.Substring(0, tip.IndexOf(' '));
		Color color = Color.FromName(name);
		Assert.StartsWith(name + " (" + color.R + ", " + color.G + ", " + color.B + ")", tip);

		viewer.ClickIt();
		Assert.Equal(name, Clipboard.GetText());
	}

	[Fact]
	public void TheGapBetweenCellsHasNoColour()
	{
		var viewer = new Viewer();
		viewer.MoveTo(2 + 33 + 10, 2 + 10);
		// The first move set a tip, so an empty tip here shows that the edge clears it, not that
		// no tip was ever set.
		viewer.MoveTo(2 + 33, 2 + 10); // on the cell's inflated edge
		Assert.True(string.IsNullOrEmpty(viewer.Tip));
	}
}
