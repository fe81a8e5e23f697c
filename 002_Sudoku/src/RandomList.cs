using System;
using System.Collections;

/// <summary>
/// Yields the items of the list in random order, each index at most once per pass. The object is
/// its own enumerator, so only one pass can run at a time.
/// </summary>
public class RandomList : IEnumerable, IEnumerator
{
	IList list;
	int length;
	BitArray bits;
	Random random;
	int index;

	public RandomList(IList list) : this(list, list.Count)
	{
	}

	public RandomList(IList list, int length)
	{
		bits = new BitArray(length);
		this.list = list;
		this.length = length;
		random = new Random(DateTime.Now.Millisecond);
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		Reset();
		return this;
	}

	public object Current
	{
		get { return GetNext(); }
	}

	public bool MoveNext()
	{
		// Returns true exactly length times after a Reset, once for each call to Current.
		return index++ < length;
	}

	public void Reset()
	{
		bits.SetAll(false);
		index = 0;
	}

	public int Length
	{
		set
		{
			if (length != value)
			{	bits.Length = length = value;
				Reset();
			}
		}
	}

	/// <summary>
	/// With no list, the index itself is the item.
	/// </summary>
	public object this[int index]
	{
		get
		{	if (list != null)
			{
				if (index >= length)
					return null;
				return list[index];
			} else
				return index;
		}
	}

	public object GetNext()
	{
		int index;
		int counter, round;
		// Tries random indexes up to length/2 + 1 times, then takes the first unvisited index in
		// order. Returns null once every index is visited.
		for (counter = 0, round = length/2; ; counter++)
		{	// If description:
			// A) take random item from the range
			// B) test till Xth if not yet returned return it
			// C) if all visited make loop to first item
			// Breaking by instruction
			index = random.Next(length);
			if (IsNotYet(index))
				return this[index];

			// Description
			// B) test till Xth if not yet returned return it.
			// If counter equals half length we will break loop.
			if (counter >= round)
			{	for (index = 0; index < length; index++)
					// C) if all visited make loop to first item
					if (IsNotYet(index))
						return this[index];
				return null;
			}
		}
	}

	private bool IsNotYet(int item)
	{
		// If item not yet visited, return false and set as visited.
		if (bits[item])
			return false;
		// The assignment yields true, so an unvisited index is marked and reported in one step.
		return bits[item] = true;
	}
}
