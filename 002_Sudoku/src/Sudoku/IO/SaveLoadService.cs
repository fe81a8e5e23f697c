/*
 * Save and Load methods come in pairs: each Save writes a value to a BinaryWriter and its Load
 * reads it back in the same layout. A reader must call the Loads in the same order as the Saves
 * were made.
 */
using System;
using System.IO;

namespace Sudoku.IO
{
	// Values of the item lists, in the encodings of Config: ticks as Int64, a Guid as 16 bytes.
	internal static class SaveLoadService
	{
		public static void SaveGuid(BinaryWriter writer, Guid guid)
		{
			writer.Write(guid.ToByteArray());
		}

		public static Guid LoadGuid(BinaryReader reader)
		{
			// At the end of the stream, ReadBytes returns fewer than 16 bytes and the Guid
			// constructor throws.
			return new Guid(reader.ReadBytes(16));
		}

		public static void SaveDateTime(BinaryWriter writer, DateTime date)
		{
			writer.Write(date.Ticks);
		}

		public static DateTime LoadDateTime(BinaryReader reader)
		{
			// Only the ticks are stored, so the DateTime.Kind of the saved date is not kept.
			return new DateTime(reader.ReadInt64());
		}

		public static void SaveTimeSpan(BinaryWriter writer, TimeSpan time)
		{
			writer.Write(time.Ticks);
		}

		public static TimeSpan LoadTimeSpan(BinaryReader reader)
		{
			return TimeSpan.FromTicks(reader.ReadInt64());
		}

		public static void SaveInt32AsUInt16(BinaryWriter writer, int value)
		{
			// The value is clamped before the cast, so 70000 writes 65535 and -5 writes 0 instead
			// of wrapping around.
			writer.Write((ushort)Math.Max(0, Math.Min(value, ushort.MaxValue)));
		}
	}
}
