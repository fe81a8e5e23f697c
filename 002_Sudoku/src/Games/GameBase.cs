/*
 * Holds a 9 by 9 Sudoku grid plus display options and persistence for one game. Each cell keeps
 * its digit in the low nibble; a nonzero high nibble marks a digit written during play, a zero one
 * a start digit. CountValues tallies both kinds after SetDigits or Load. The Bytes property is a
 * lazily built flat copy of the grid that SetDigits discards and Save writes. Static tables map a
 * count of start digits to a GameLevel and back.
 */
using System;
using System.IO;

abstract class GameBase: GameItem, IComparable {
	/// <summary>
	/// Minimum start-digit counts of levels 0 to 3; CountLevel picks the first entry the count
	/// reaches.
	/// </summary>
	private static int[] levels = new int[] {50, 41, 32, 24};

	protected byte[] bytes;
	protected int startCount, writtenCount;
	public Guid Player;
	public int Imaged, Printed;
	public bool DefineState, IsLoaded;
	public bool IsFound, IsExist, IsClear, IsMulti;
	protected byte[,] digits = new byte[9, 9];
	protected bool showCount = true, preventBad = true, showRemained = true,
		showOutsides = true, showProposed = true, hideProposed = true, placeCurrent = true;

	protected GameBase() { }
	/// <summary>
	/// Dropping the cached Bytes copy makes the next read rebuild it from the new grid.
	/// </summary>
	public void SetDigits(byte[,] digits) { ArrayService.Copy(digits, this.digits); bytes = null; CountValues(); }
	public void GetDigits(byte[,] digits) { if (digits != null) ArrayService.Copy(this.digits, digits); }
	public void SetState(bool showOutsides, bool showCount, bool showRemained, bool preventBad,
		bool showProposed, bool hideProposed, bool placeCurrent
	) {
		this.showCount = showCount; this.preventBad = preventBad; this.showRemained = showRemained;
		this.showOutsides = showOutsides; this.showProposed = showProposed;
		this.hideProposed = hideProposed; this.placeCurrent = placeCurrent;
	}
	public void GetState(ref bool showOutsides, ref bool showCount, ref bool showRemained, ref bool preventBad,
		ref bool showProposed, ref bool hideProposed, ref bool placeCurrent
	) {
		showCount = this.showCount; preventBad = this.preventBad; showRemained = this.showRemained;
		showOutsides = this.showOutsides; showProposed = this.showProposed;
		hideProposed = this.hideProposed; placeCurrent = this.placeCurrent;
	}
	public byte[,] Digits { get { return digits; } }
	public int StartBy { get { return startCount; } }
	public int Written { get { return writtenCount; } }
	/// <summary>
	/// Finished once start and written digits together fill all 81 cells.
	/// </summary>
	public bool IsFinished { get { return writtenCount + startCount == 81; } }
	public GameLevel Level { get { return CountLevel(startCount); } }
	public byte[] Bytes {
		get {
			if (bytes == null) {
				bytes = new byte[81]; ArrayService.Copy(digits, bytes);
			}
			return bytes;
		}
		set {
			// The setter copies into the grid but does not recount; Load calls CountValues right
			// after.
			ArrayService.Copy(bytes = value, digits);
		}
	}
	public override void Save(BinaryWriter writer) {
		base.Save(writer);
		int flags = 0;
		if (showCount) flags |= 1;
		if (preventBad) flags |= 2;
		if (showRemained) flags |= 4;
		if (showOutsides) flags |= 8;
		if (showProposed) flags |= 16;
		if (placeCurrent) flags |= 32;
		if (hideProposed) flags |= 64;

		if (IsFound) flags |= 1024;
		else if (IsExist) flags |= 2048;
		else if (IsClear) flags |= 4096;
		else if (IsMulti) flags |= 8192;

		if (DefineState) flags |= 32768;
		// Bit 15 makes the short negative; ReadInt16 sign-extends it, so the test against 32768 in
		// Load still finds it.
		writer.Write((short) flags);
		SaveLoadService.SaveGuid(writer, Player);
		SaveLoadService.SaveInt32AsUInt16(writer, Imaged);
		SaveLoadService.SaveInt32AsUInt16(writer, Printed);
		writer.Write(Bytes);
		// A constant trailing byte that Load reads and discards.
		writer.Write((byte) 5);
	}
	public override bool Load(BinaryReader reader, byte itemVersion) {
			if (base.Load(reader, itemVersion)) try {
				int i = reader.ReadInt16();
				showCount = ((i & 1) != 0);
				preventBad = ((i & 2) != 0);
				showRemained = ((i & 4) != 0);
				showOutsides = ((i & 8) != 0);
				showProposed = ((i & 16) != 0);
				placeCurrent = ((i & 32) != 0);
				hideProposed = ((i & 64) != 0);
				IsFound = ((i & 1024) != 0);
				IsExist = ((i & 2048) != 0);
				IsClear = ((i & 4096) != 0);
				IsMulti = ((i & 8192) != 0);
				DefineState = ((i & 32768) != 0);
				Player = SaveLoadService.LoadGuid(reader);

				// Version 0 items stored these counts as Int32; later versions use UInt16, as Save
				// writes them.
				if (itemVersion == 0) {
					Imaged = reader.ReadInt32();
					Printed = reader.ReadInt32();
				} else {
					Imaged = reader.ReadUInt16();
					Printed = reader.ReadUInt16();
				}
				Bytes = reader.ReadBytes(81);
				reader.ReadByte();
				CountValues();
				return true;
			} catch { }
			return false;
		}
	void CountValues() {
		startCount = 0; writtenCount = 0;
		// For a StartSet, written digits are counted and then erased from the grid, leaving only
		// start digits.
		bool isStartSet = this.GetType() == typeof(StartSet);
		for (int line = 0; line < 9; line++)
			for (int column = 0; column < 9; column++) {
				byte b = digits[line, column];
				if (b != 0) {
					if ((b & 240) == 0) startCount++;
					else {
						writtenCount++;
						if (isStartSet) digits[line, column] = 0;
					}
				}
			}
	}
	public static int GetLevelCount(GameLevel level, int kind) {
		// Kind 0 gives the lowest count of a level and kind 1 the highest, one below the next
		// level's minimum: for level value 2, kind 0 yields levels[2] = 32 and kind 1 yields
		// levels[1] - 1 = 40. The excluded cases fall back to 17 for kind 0 and 54 otherwise.
		if (level != GameLevel.Count && (level != GameLevel.Simple || kind != 1) && (level != GameLevel.Master || kind != 0))
			return levels[(byte) level - kind] - kind;
		return kind == 0 ? 17 : 54;
	}
	public static GameLevel CountLevel(int digitCount) {
		// For example, 35 start digits miss 50 and 41 and reach 32, giving level 2; fewer than 24
		// give Master.
		for (int i = 0; i < levels.Length; i++) if (digitCount >= levels[i]) return (GameLevel) i;
		return GameLevel.Master;
	}
	public override bool Matchs(IGameItem item) { return Matchs(item as GameBase); }
	public bool Matchs(GameBase that) {
		var digits = this.digits; var thatDigits = that.digits;
		// Items of the same runtime type use a different ArrayService comparison than items of
		// mixed types.
		if (this.GetType() == that.GetType())
			return ArrayService.Equals(digits, thatDigits, 15, 2);
		return ArrayService.Equals(digits, thatDigits, 15);
	}
	public virtual int CompareTo(object that) {
		// More start digits sort first, and ties fall back to the text from ToString.
		int i = ((GameBase) that).StartBy - StartBy;
		if (i == 0) return string.Compare(ToString(), that.ToString());
		return i;
	}
	public override string ToString() {
		byte[] bytes = Bytes; int sum = 0, length = bytes.Length;
		// Each cell adds its position times its digit for a start cell, or times 3 for an empty or
		// written cell, giving a checksum of the start layout.
		for (int i = 0; i < length; i++) { int j = bytes[i]; sum += (i + 1) * (j == 0 || (j & 240) != 0? 3: j); }
		string s = sum.ToString(); length = s.Length;
		// For example, 30 start digits and a sum of 12345 give "30-012345"; longer sums keep their
		// last six digits.
		return startCount.ToString() + '-' + (length > 6? s.Substring(length - 6): s.PadLeft(6, '0'));
	}
}
