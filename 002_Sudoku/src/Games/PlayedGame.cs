/*
 * A game in progress or played: the GameBase grid plus a 9 by 18 proposed array, undo and redo
 * stacks and the elapsed time. Stacks are cloned both when set and when read, so callers and the
 * stored game each hold their own copy. Save appends time, proposed array and stacks after the
 * base record, and Load reads them in the same order.
 */
using System;
using System.Collections;
using System.IO;

class PlayedGame: GameBase, IComparable {
	const int N = 18;
	public static bool CanDeleteItems;
	byte[,] proposed = new byte[9, N];
	Stack undo, redo;
	TimeSpan time;
	public PlayedGame() { }
	public void SetDigits(byte[,] digits, byte[,] proposed) {
		SetDigits(digits);
		ArrayService.Copy(proposed, this.proposed);
	}
	public void SetStuf(Stack undo, Stack redo, TimeSpan time) {
		this.undo = StackService.GetClone(undo);
		this.redo = StackService.GetClone(redo);
		// Zero and MaxValue are kept as given; other times pass through TimeSpan.FromSeconds.
		this.time = time == TimeSpan.Zero || time == TimeSpan.MaxValue? time: TimeSpan.FromSeconds(time.TotalSeconds);
	}
	public void GetDigits(byte[,] digits, byte[,] proposed) { GetDigits(digits); GetProposed(proposed); }
	public void GetProposed(byte[,] proposed) {
		if (proposed != null) ArrayService.Copy(this.proposed, proposed);
	}
	public Stack GetUndo() { return StackService.GetClone(undo); }
	public Stack GetRedo() { return StackService.GetClone(redo); }
	public TimeSpan Time { get { return time; } }
	public override bool CanDelete { get { return CanDeleteItems; } }
	public override void Save(BinaryWriter writer) {
		base.Save(writer);
		SaveLoadService.SaveTimeSpan(writer, time);
		// The proposed array is written only when some byte is nonzero, behind a flag that tells
		// Load whether it follows.
		bool save = false;
		byte[] bytes = new byte[9 * N];
		ArrayService.Copy(proposed, bytes);
		for (int i = 0; i < bytes.Length; i++)
			if (bytes[i] != 0) { save = true; break; }
		writer.Write(save);
		if (save)
			writer.Write(bytes);
		StackService.SaveUInt32Stack(undo, writer);
		StackService.SaveUInt32Stack(redo, writer);
	}
	public override bool Load(BinaryReader reader, byte itemVersion) {
		bool b = false;
		if (base.Load(reader, itemVersion)) try {
			time = SaveLoadService.LoadTimeSpan(reader);
			// Items of version 1 or lower have no flag and always carry the array.
			bool save = itemVersion > 1? reader.ReadBoolean(): true;
			if (save)
				ArrayService.Copy(reader.ReadBytes(9 * N), proposed);
			// Success is set before the stacks are read, so a failure while reading them still
			// returns true.
			b = true;
			undo = StackService.LoadUInt32Stack(undo, reader);
			redo = StackService.LoadUInt32Stack(redo, reader);
		} catch { }
		return b;
	}
	public override int CompareTo(object obj) {
		var that = (GameItem) obj;
		// Orders by last date, then first date, then the GameBase ordering.
		int i = Common.Compare(DateLast, that.DateLast);
		if (i == 0) i = Common.Compare(DateFirst, that.DateFirst);
		if (i == 0) return base.CompareTo(that);
		return i;
	}
	public override int GetHashCode() { return base.GetHashCode(); }
	public override bool Equals(object item) { return Equals((PlayedGame) item); }
	public bool Equals(PlayedGame that) {
		if (ReferenceEquals(this, that)) return true;
		if (ReferenceEquals(this, null) || ReferenceEquals(that, null)) return false;
		// Equality is by Guid and Player only, not by the grid.
		return Guid == that.Guid && Player == that.Player;
	}
}
