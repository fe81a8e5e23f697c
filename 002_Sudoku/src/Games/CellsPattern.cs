/*
 * Records which cells of a 9 by 9 grid hold start digits, as one bit per cell in 11 bytes.
 * GamePattern.SetDigits calls SetDigit for each start digit, which sets the bit, and HasDigit
 * reads it back. The other members rebuild a marker grid, mask a grid by the bits, or compare
 * per-box cell counts with a GroupPattern.
 */
using System;

class CellsPattern: GamePattern {
	public static bool CanDeleteItems;
	public static byte ZeroByte = 10;
	public int IsSetForMixedCount;
	public int IsSetForDigitCount;
	public bool HasNotForMustBeSolvedInMixed;
	public bool HasNotForNewGeneratedInMixed;
	public bool HasNotForMustBeSolvedInDigit;
	public bool HasNotForNewGeneratedInDigit;

	public CellsPattern(): base(11) { }
	public CellsPattern(byte[,] digits): this() { SetDigits(digits); }
	public override GamePattern GetPattern() { return new CellsPattern(); }
	public override void GetDigits(byte[,] digits) {
		ArrayService.Clear(digits);
		// While count is still zero, the loop below counts the marked cells as a side effect.
		bool Zero = count == 0;
		for (int line = 0; line < 9; line++)
			for (int column = 0; column < 9; column++)
				if (HasDigit(line, column)) {
					if (Zero) count++;
					digits[line, column] = ZeroByte;
				}
	}
	protected override void SetDigit(int digit, int index) { bytes[index / 8] |= (byte) (1 << index % 8); }
	/// <summary>
	/// Adds to count without resetting it; Count calls this only while count is zero.
	/// </summary>
	protected override void CalcCount() {
		for (int i = 0; i < 9; i++)
			for (int j = 0; j < 9; j++) {
				if (HasDigit(i, j)) count++;
			}
	}
	public bool HasDigit(int line, int column) {
		int i = DigitsService.CellIndex(line, column); return ((bytes[i / 8] & (1 << i % 8)) != 0);
	}
	public void MaskDigits(byte[,] source, byte[,] target) { MaskDigits(source, target, false); }
	public void MaskDigits(byte[,] source, byte[,] target, bool negative) {
		ArrayService.Copy(source, target);
		for (int line = 0; line < 9; line++)
			for (int column = 0; column < 9; column++) {
				bool b = HasDigit(line, column);
				// Without negative a cell is kept only where the pattern has a bit, with negative
				// only where it has none; every other target cell becomes 0.
				if (!b && !negative || b && negative) target[line, column] = 0;
			}
	}
	public bool Matchs(GamePattern pattern) {
		if (ReferenceEquals(this, pattern)) return true;
		if (pattern == null || this.Count != pattern.Count) return false;
		if (pattern is GroupPattern) {
			GroupPattern grp = (GroupPattern) pattern;
			for (int i = 0; i < 9; i++) {
				byte n = 0, n2 = grp.counts[i];
				int iLine = (i / 3) * 3, jColumn = (i % 3) * 3;
				for (int line = iLine; line < iLine + 3; line++)
					for (int column = jColumn; column < jColumn + 3; column++)
						if (HasDigit(line, column)) n++;
				if (n != n2) return false;
			}
			return true;
		}
		// Patterns of any other kind never match.
		return false;
	}
	public override bool CanDelete { get { return CanDeleteItems; } }
}
