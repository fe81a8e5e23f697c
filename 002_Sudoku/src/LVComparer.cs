using System;
using System.Collections;
using System.Windows.Forms;

///<summary>Defines a column generic class for a ListView.</summary>
class LVComparer: IComparer {
	public LVComparer() {}

	public int Compare(object obj1, object obj2) {
		// Arguments that are not ListViewItem become null, so the pair compares as equal.
		return Compare(obj1 as ListViewItem, obj2 as ListViewItem);
	}

	/// <summary>
	/// A negative column means compare item Tags first, then fall back to the first column's text.
	/// </summary>
	private int column = -1;
	public int Column { get { return column; } set { column = value; } }

	private bool ascending = true;
	public bool Ascending { get { return ascending; } set { ascending = value; } }

	private string[] itemTypes = null;
	public string[] ItemTypes { set { itemTypes = value; } }

	///<summary>Compares two item for the Sort function.</summary>
	public int Compare(ListViewItem lvi_1, ListViewItem lvi_2) {
		int res = 0;

		// Executes only if both items have received.
		if(lvi_1 != null && lvi_2 != null) {
			// Finds the minimal count of item texts.
			int count = Math.Min(lvi_1.SubItems.Count, lvi_2.SubItems.Count);
			if(count == 0) return 0;

			// Gets the index of the column.
			int index = column;

			// Compares objects if the index is invalid.
			if(index < 0) {
				// Item tag objects are reqired.
				object obj1 = lvi_1.Tag, obj2 = lvi_2.Tag;

				// Returns result if the objects are comparable.
				IComparable com = obj1 as IComparable;
				// Tags decide only when both are non-null and of the same type; otherwise the
				// first column's text decides.
				if(com != null && obj2 != null && obj1.GetType() == obj2.GetType()) return com.CompareTo(obj2);
			}

			// Finds the index of the item texts using the column, or set 0 if an invalid index.
			if(index < 0 || index >= count) index = 0;

			// Finds the type of the texts.
			string type = itemTypes == null ? "String" : index < itemTypes.Length ? itemTypes[index] : null;
			// A column beyond the given types list sorts as equal; an unknown type name also
			// leaves res at 0.
			if(type == null) return 0;

			// Gets text of items.
			string str1 = lvi_1.SubItems[index].Text;
			string str2 = lvi_2.SubItems[index].Text;
			// Identical texts return before any parsing.
			if(str1 == str2) return 0;

			// Compares items.
			switch(type) {
			case "String":
				res = String.Compare(str1, str2);
				break;
			case "Int32":
				res = Int32.Parse(str1) - Int32.Parse(str2);
				break;
			case "DateTime":
				res = DateTime.Compare(ConvertService.ParseDateTime(str1), ConvertService.ParseDateTime(str2));
				break;
			case "TimeSpan":
				res = TimeSpan.Compare(ConvertService.ParseTimeSpan(str1), ConvertService.ParseTimeSpan(str2));
				break;
			}

			// Changes sign if descending sort.
			if(!ascending) res = -res;
		}
		return res;
	}
}
