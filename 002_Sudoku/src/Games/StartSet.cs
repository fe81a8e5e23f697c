/*
 * A puzzle's start position with its creation date, best time and play and win counts. Loading
 * goes through GameBase, which erases written digits for this type, and then rejects any record
 * that had some.
 */
using System;
using System.IO;

class StartSet: GameBase, IComparable, ICloneable {
	public static bool CanDeleteItems;
	public DateTime SetDate;
	public int Played, Winned;
	public TimeSpan BestTime;

	public StartSet() { SetDate = DateTime.Now; }
	public StartSet(byte[,] digits): this() { SetDigits(digits); }
	/// <summary>
	/// Deletable when the global flag allows it or the puzzle was never played.
	/// </summary>
	public override bool CanDelete { get { return CanDeleteItems || Played == 0; } }
	public override void Save(BinaryWriter writer) {
		base.Save(writer);
		SaveLoadService.SaveDateTime(writer, SetDate);
		SaveLoadService.SaveTimeSpan(writer, BestTime);
		writer.Write(Played);
		writer.Write(Winned);
	}
	public override bool Load(BinaryReader reader, byte itemVersion) {
		if (base.Load(reader, itemVersion)) try {
			SetDate = SaveLoadService.LoadDateTime(reader);
			BestTime = SaveLoadService.LoadTimeSpan(reader);
			Played = reader.ReadInt32();
			Winned = reader.ReadInt32();
			// Succeeds only if the stored grid held no written digits.
			return writtenCount == 0;
		} catch { }
		return false;
	}
	/// <summary>
	/// MemberwiseClone is shallow, so the clone shares the grid and byte arrays with this set.
	/// </summary>
	public object Clone() { return this.MemberwiseClone(); }
	public override int CompareTo(object obj) {
		var that = (StartSet) obj;
		int i = Common.Compare(SetDate, that.SetDate);
		if (i == 0) i = Common.Compare(DateFirst, that.DateFirst);
		if (i == 0) return base.CompareTo(that);
		return i;
	}
	public override int GetHashCode() { return base.GetHashCode(); }
	public override bool Equals(object item) { return Equals(item as StartSet); }
	public bool Equals(StartSet that) {
		if (ReferenceEquals(this, that)) return true;
		if (ReferenceEquals(this, null) || ReferenceEquals(that, null)) return false;
		// Equal when start counts agree and the grids compare equal through ArrayService.
		return (startCount == that.startCount && ArrayService.Equals(digits, that.digits, 15));
	}
}
