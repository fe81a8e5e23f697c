/*
 * Stores a game item as a fixed-length byte array and compares items by those bytes. BytesSet
 * keeps the array and a changed flag that Save and a successful Load clear. Its Matchs routes a
 * game board to a grid comparison and another set to byte equality. DigitSet packs the top-left
 * eight by eight block of a grid into 32 bytes as nibbles and rebuilds the last column and row
 * when the grid is read.
 */
using System;
using System.IO;

abstract class BytesSet: IGameItem {
	protected int setCount;
	protected byte[] bytes;
	protected bool isChanged;

	protected BytesSet(int count) {
		isChanged = true; bytes = new byte[setCount = count];
	}
	public abstract bool Matchs(byte[,] digits);
	public virtual bool CanDelete { get { return false; } }
	public bool IsChanged { get { return isChanged; } set { isChanged = value; } }
	public override int GetHashCode() { return base.GetHashCode(); }
	public bool Matchs(GameBase item) { return Matchs(item.Digits); }
	/// <summary>
	/// A board is compared through its digit grid and another set through byte equality; anything
	/// else ends in Equals(object), whose as-cast yields null and so false.
	/// </summary>
	public virtual bool Matchs(IGameItem item) {
		if (item is GameBase)
			return Matchs((GameBase) item);
		if (item is BytesSet)
			return Equals((BytesSet) item);
		return Equals(item);
	}
	public override bool Equals(object item) { return Equals(item as BytesSet); }
	public bool Equals(BytesSet that) {
		if (ReferenceEquals(this, that)) return true;
		if (ReferenceEquals(this, null) || ReferenceEquals(that, null)) return false;
		// Only the first setCount bytes take part, the length given to the constructor.
		return ArrayService.Equals(this.bytes, that.bytes, this.setCount);
	}
	public virtual void Save(BinaryWriter writer) { writer.Write(bytes); isChanged = false; }
	public virtual bool Load(BinaryReader reader, byte itemVersion) {
		// A read error leaves isChanged as it was and reports false.
		try { reader.Read(bytes, 0, bytes.Length); isChanged = false; return true; } catch { }
		return false;
	}
}
class DigitSet: BytesSet, IComparable {
	byte[,] digits;
	public byte[] Pairs;
	/// <summary>
	/// Starts at -1; CompareTo orders sets by this value, smallest first.
	/// </summary>
	public int PairsCount = -1;

	public DigitSet(): base(32) { }
	public DigitSet(byte[,] digits): this() { Digits = digits; }
	/// <summary>
	/// The getter caches the decoded grid in the digits field, and the setter clears that cache so
	/// the next read decodes again.
	/// </summary>
	public byte[,] Digits {
		get {
			byte[,] digits = this.digits;
			if (digits != null) return digits;
			this.digits = digits = new byte[9, 9];
			bool[,] lineIsByDigit = new bool[9, 9];
			bool[,] columnIsByDigit = new bool[9, 9];
			int line, column, digit;
			for (line = 0; line < 8; line++)
				for (column = 0; column < 8; column++) {
					int index = line * 8 + column;
					byte b = bytes[index / 2];
					if (index % 2 != 0) b >>= 4; b &= 15; digits[line, column] = b;
					lineIsByDigit[line, b - 1] = columnIsByDigit[column, b - 1] = true;
				}
			// Column 8 of each of the first eight lines gets the one digit missing from that line,
			// so a line holding 1 to 8 gets 9; that digit is also marked as used in column 8 for
			// the next pass.
			for (line = 0; line < 8; line++)
				for (digit = 0; digit < 9; digit++)
					if (!lineIsByDigit[line, digit]) {
						digits[line, 8] = (byte) (digit + 1);
						columnIsByDigit[8, digit] = true;
						break;
					}
			for (column = 0; column < 9; column++)
				for (digit = 0; digit < 9; digit++)
					if (!columnIsByDigit[column, digit])
						{ digits[8, column] = (byte) (digit + 1); break; }
			return digits;
		}
		set {
			// Only lines and columns 0 to 7 are stored, two cells per byte, with the even column
			// in the low nibble.
			for (int i = 0; i < 8; i++)
				for (int j = 0; j < 8; j += 2) bytes[i * 4 + j / 2] = (byte)
					((value[i, j] & 15) | (value[i, j + 1] << 4));
			digits = null;
		}
	}
	public void GetDigits(byte[,] digits) { ArrayService.Copy(Digits, digits); }
	public override bool Matchs(byte[,] digits) {
		return ArrayService.Equals(Digits, digits, 15, 2);
	}
	public virtual int CompareTo(object that) { return PairsCount - ((DigitSet) that).PairsCount; }
}
