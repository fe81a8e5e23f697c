/*
 * Counts how many start digits of each value a grid holds, or, in GroupPattern, how many fall in
 * each 3 by 3 box. The nine counts live in the counts array. SetCounts packs them as nibbles into
 * the 5-byte base array after SetDigits and before Save, and Load unpacks them again, so byte
 * comparisons see the current counts.
 */
using System.IO;

class CountPattern: GamePattern {
	public static bool CanDeleteItems;

	protected internal byte[] counts = new byte[9];
	public CountPattern(): base(5) { }
	public CountPattern(byte[,] digits): this() { SetDigits(digits); }
	public override GamePattern GetPattern() { return new CountPattern(); }
	public override void GetDigits(byte[,] digits) {
		bool Zero = count == 0;
		for (int i = 0; i < 9; i++) {
			// Row 0 receives the digits 1 to 9 and row 1 their counts, which are also summed into
			// count while it is zero.
			byte b = counts[i]; if (Zero) count += b;
			digits[0, i] = (byte) (i + 1); digits[1, i] = b;
		}
	}
	/// <summary>
	/// Digit d adds one to counts[d - 1].
	/// </summary>
	protected override void SetDigit(int digit, int index) { counts[digit - 1]++; }
	protected override void StartSetDigits() { ArrayService.Clear(counts); }
	protected override void EndSetDigits() { SetCounts(); }
	protected override void CalcCount() { count = (byte) ArrayService.Sum(counts); }
	public override bool CanDelete { get { return CanDeleteItems; } }
	public void GetCounts(byte[] counts) { ArrayService.Copy(this.counts, counts); }
	void SetCounts() { for (int i = 0; i < 9; i++) SetInnerCount(i, counts[i]); }
	void GetCounts() { for (int i = 0; i < 9; i++) counts[i] = GetInnerCount(i); }
	void SetInnerCount(int index, byte count) {
		int i = index / 2; byte b = bytes[i];
		// Even indexes use the low nibble and odd ones the high nibble, so index 3 goes to the
		// high nibble of byte 1 and the other nibble is preserved.
		if (index % 2 == 0) b = (byte) ((b & 240) | count); else b = (byte) ((b & 15) | (count << 4));
		bytes[i] = b;
	}
	byte GetInnerCount(int index) {
		byte b = bytes[index / 2];
		if (index % 2 != 0) return (byte) (b >> 4);
		return (byte) (b & 15);
	}
	public override void Save(BinaryWriter writer) { SetCounts(); base.Save(writer); }
	public override bool Load(BinaryReader reader, byte itemVersion) {
		if (base.Load(reader, itemVersion)) { GetCounts(); return true; }
		return false;
	}
}
class GroupPattern: CountPattern {
	public static bool CanDeleteItems;

	public GroupPattern() { }
	public GroupPattern(byte[,] digits): this() { SetDigits(digits); }
	public void GetGroups(byte[] counts) { GetCounts(counts); }
	public override GamePattern GetPattern() { return new GroupPattern(); }
	public override void GetDigits(byte[,] digits) { ArrayService.Copy(counts, digits); }
	protected override void SetDigit(int digit , int index) {
		counts[(index / 27) * 3 + (index / 3) % 3]++;
	}
	public override bool CanDelete { get { return CanDeleteItems; } }
}
