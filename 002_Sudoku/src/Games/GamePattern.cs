/*
 * Turns the start digits of a grid into a compact byte pattern. SetDigits clears the bytes and
 * calls StartSetDigits. It passes each start digit in row-major order to SetDigit and then calls
 * EndSetDigits; subclasses override these hooks to decide what is recorded.
 */
using System;

abstract class GamePattern: BytesSet, IComparable {
	protected byte count;

	protected GamePattern(int count): base(count) { }
	public abstract GamePattern GetPattern();
	public GamePattern GetPattern(byte[,] digits) { GamePattern item = GetPattern(); item.SetDigits(digits); return item; }
	public virtual void GetDigits(byte[,] digits) { }
	public virtual void SetDigits(byte[,] digits) {
		count = 0; int index = 0;
		StartSetDigits(); ArrayService.Clear(bytes);
		foreach (byte b in digits) {
			byte b1 = (byte) (b & 15);
			// Empty cells and written digits, those with a nonzero high nibble, are skipped.
			if (b1 != 0 && (b & 240) == 0) { SetDigit(b1, index); count++; }
			index++;
		}
		EndSetDigits();
	}
	protected virtual void SetDigit(int digit, int index) { }
	protected virtual void StartSetDigits() { }
	protected virtual void EndSetDigits() { }
	protected virtual void CalcCount() { }

	/// <summary>
	/// A zero count is taken as not yet known and recomputed by CalcCount.
	/// </summary>
	public byte Count { get { if (count == 0) CalcCount(); return count; } }
	public GameLevel Level { get { return GameBase.CountLevel(Count); } }
	public virtual int CompareTo(object that) { return ((GamePattern) that).Count - Count; }
	/// <summary>
	/// Builds a pattern of the same kind from the grid and compares the two by their bytes.
	/// </summary>
	public override bool Matchs(byte[,] digits) { return base.Matchs(GetPattern(digits)); }
	/// <summary>
	/// Bounds are inclusive; reading Count first fills count before the second test reads the
	/// field.
	/// </summary>
	public bool Matchs(int minCount, int maxCount) { return Count >= minCount && count <= maxCount; }
}
