/*
 * Checks that LVComparer sorts date and time columns by value, from the texts ConvertService
 * writes. A never date and a no-time entry sort first, and an off timer sorts last.
 */
using System;
using System.Windows.Forms;
using Xunit;

public class ListColumnTests
{
	/// <summary>
	/// Column 0 holds the date text and column 1 holds the time text.
	/// </summary>
	static ListViewItem Item(string date, string time)
	{
		var item = new ListViewItem(date);
		item.SubItems.Add(time);
		return item;
	}

	[Fact]
	public void DatesAndTimesSortByTheirValuesWithNeverAndNoTimeInPlace()
	{
		// ItemTypes gives the type of each column, in column order.
		var comparer = new LVComparer { ItemTypes = new[] { "DateTime", "TimeSpan" } };
		var never = Item(ConvertService.ToShortDateString(DateTime.MinValue), ConvertService.ToShortTimeString(TimeSpan.Zero));
		var early = Item(ConvertService.ToShortDateString(new DateTime(2026, 2, 3)), ConvertService.ToShortTimeString(new TimeSpan(0, 9, 5)));
		// Hours are taken from TotalHours, so this time prints as 26:00:01 and not as a day count.
		var late = Item(ConvertService.ToShortDateString(new DateTime(2026, 11, 20)), ConvertService.ToShortTimeString(new TimeSpan(26, 0, 1)));
		var off = Item(ConvertService.ToShortDateString(new DateTime(2026, 11, 21)), ConvertService.ToShortTimeString(TimeSpan.MaxValue));

		comparer.Column = 0;
		Assert.True(comparer.Compare(never, early) < 0);
		Assert.True(comparer.Compare(early, late) < 0);
		// Descending order reverses the sign of the comparison.
		comparer.Ascending = false;
		Assert.True(comparer.Compare(early, late) > 0);

		comparer.Ascending = true;
		comparer.Column = 1;
		Assert.True(comparer.Compare(never, early) < 0);
		Assert.True(comparer.Compare(early, late) < 0); // 26 hours is more than 9 minutes
		Assert.True(comparer.Compare(late, off) < 0); // the timer was off: last
	}
}
