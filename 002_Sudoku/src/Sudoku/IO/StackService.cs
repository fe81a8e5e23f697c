/*
 * Copies stacks of uint moves and writes and reads them. A saved stack is its count followed by
 * its items from top to bottom. Loading pushes the items in reverse, so the top item ends up on
 * top again.
 */
using System.Collections;
using System.IO;

namespace Sudoku.IO
{
	// The undo and redo stacks of a game hold boxed uint moves.
	internal static class StackService
	{
		public static Stack GetClone(Stack stack)
		{
			// A null stack gives a new empty stack, so callers always get a stack back.
			return stack == null ? new Stack() : (Stack)stack.Clone();
		}

		public static void SaveUInt32Stack(Stack stack, BinaryWriter writer)
		{
			if (stack == null)
			{
				// A null stack is written as an empty one, and it loads back as an empty stack.
				writer.Write(0);
				return;
			}
			writer.Write(stack.Count);
			foreach (object item in stack)
				writer.Write((uint)item);
		}

		public static Stack LoadUInt32Stack(Stack stack, BinaryReader reader)
		{
			if (stack == null)
				stack = new Stack();
			else
				stack.Clear();
			int count = reader.ReadInt32();
			uint[] items = new uint[count];
			for (int i = 0; i < count; i++)
				items[i] = reader.ReadUInt32();
			// A stack that had 7 pushed and then 9 is saved as 2, 9, 7. Loading pushes 7 and then
			// 9, so 9 is on top again.
			for (int i = count - 1; i >= 0; i--)
				stack.Push(items[i]);
			return stack;
		}
	}
}
