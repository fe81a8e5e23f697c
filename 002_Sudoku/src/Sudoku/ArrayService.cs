using System;
using System.Collections;

namespace Sudoku
{
	// Operations on the game's byte and bool arrays; arrays of any rank are taken in row-major order.
	internal static class ArrayService
	{
		public static void Clear(Array array)
		{
			if (array != null)
				Array.Clear(array, 0, array.Length);
		}

		public static void Copy(Array source, Array target)
		{
			if (source == null || target == null)
				return;
			// Only the shorter length is copied, and the rest of the target is left as it was.
			int count = Math.Min(source.Length, target.Length);
			if (source.Rank == 1 && target.Rank == 1)
			{
				Array.Copy(source, target, count);
				return;
			}
			IEnumerator items = source.GetEnumerator();
			int[] index = new int[target.Rank];
			for (int i = 0; i < count && items.MoveNext(); i++)
			{
				// Turns the flat position into target indexes, last rank fastest. In a 9×9 target,
				// position 20 gives [2, 2].
				int rest = i;
				for (int rank = target.Rank - 1; rank >= 0; rank--)
				{
					int length = target.GetLength(rank);
					index[rank] = rest % length;
					rest /= length;
				}
				target.SetValue(items.Current, index);
			}
		}

		public static bool Equals(byte[] first, byte[] second, int count)
		{
			if (first == null || second == null)
				return first == second;
			// A count past the end of either array gives false.
			if (first.Length < count || second.Length < count)
				return false;
			for (int i = 0; i < count; i++)
				if (first[i] != second[i])
					return false;
			return true;
		}

		// Cells with a bit outside the mask (the player's digits) count as empty; each digit of the second stands in the first.
		public static bool Equals(byte[,] first, byte[,] second, int mask)
		{
			// Both arrays must be at least 9 by 9.
			for (int line = 0; line < 9; line++)
				for (int column = 0; column < 9; column++)
				{
					int a = first[line, column], b = second[line, column];
					if ((a & ~mask) != 0) a = 0;
					if ((b & ~mask) != 0) b = 0;
					if (b != 0 && a != b)
						return false;
				}
			return true;
		}

		// Mode 2: the second array is a pattern, each of its digits stands in the first one.
		public static bool Equals(byte[,] first, byte[,] second, int mask, int mode)
		{
			if (mode != 2)
				return Equals(first, second, mask);
			for (int line = 0; line < 9; line++)
				for (int column = 0; column < 9; column++)
				{
					// Here both values are masked, not blanked, so only the masked bits have to
					// match.
					int b = second[line, column] & mask;
					if (b != 0 && (first[line, column] & mask) != b)
						return false;
				}
			return true;
		}

		public static int Sum(byte[] array)
		{
			int sum = 0;
			foreach (byte b in array)
				sum += b;
			return sum;
		}

		public static int FindIgnoreCase(string[] array, string value)
		{
			for (int i = 0; i < array.Length; i++)
				if (string.Compare(array[i], value, StringComparison.OrdinalIgnoreCase) == 0)
					return i;
			return -1;
		}

		// Sorts the keys, the items follow them.
		public static void Sort(ArrayList keys, ArrayList items)
		{
			object[] keyArray = keys.ToArray();
			object[] itemArray = items.ToArray();
			// The items are moved along with their keys. Equal keys may come out in any order.
			Array.Sort(keyArray, itemArray);
			keys.Clear();
			keys.AddRange(keyArray);
			items.Clear();
			items.AddRange(itemArray);
		}
	}
}
