/*
 * Fills a 9x9 grid by repeated logical deduction and checks grids for rule violations. ResolveGame
 * copies the grid, counts the remaining copies of each digit, then cycles through four deduction
 * methods until there is no progress, a full grid or a contradiction. Every method writes
 * placements through AddSolved and reads line, column and block contents through the GetIn scans,
 * which pass their masks and free-cell positions through shared fields. Empty cells hold 0, placed
 * cells carry bit 16, and GetDigit masks with 15 to read the digit. When deduction stalls, a
 * lazily created GameFinder looks the grid up among stored sets, and GameTester derives pairs for
 * HasCleared.
 */
namespace Sudoku
{
	internal class GameSolver
	{
		#region Fields

		/// <summary>
		/// pairs is set only when ResolveGame falls back to exactly one stored set. clear keeps the
		/// caller's grid reference for HasCleared.
		/// </summary>
		private byte[] pairs;
		private byte[,] clear;

		#endregion Fields

		#region Properties

		private GameFinder GameFinder
		{
			get { return (gameFinder == null) ? gameFinder = 
				      new GameFinder() : gameFinder; }
		}

		private GameTester GameTester
		{
			get { return (gameTester == null) ? gameTester = 
				      new GameTester() : gameTester; }
		}

		#endregion Properties

		#region Workers fields

		private GameFinder gameFinder;
		private GameTester gameTester;
		private byte totalSolved;
		private byte remainedCount;
		private bool inExists;
		private bool isSolved;
		private bool wrongSet;
		private byte[,] digits;
		/// <summary>
		/// Both arrays are indexed by digit minus one. remained counts copies of each digit still
		/// to place (9 minus its occurrences), and solved counts cells placed per digit since the
		/// current method began.
		/// </summary>
		private byte[] solved = new byte[9];
		private byte[] remained = new byte[9];
		/// <summary>
		/// Scratch grid for SolveByCurrentDigit: a copy of the grid in which every cell seen by one
		/// given digit is also marked.
		/// </summary>
		private byte[,] filled = new byte[9, 9];
		/// <summary>
		/// freeLine and freeColumn hold the last empty cell found by the latest GetInLine,
		/// GetInColumn or GetInGroup scan. inLine, inGroup and inColumn hold that scan's mask, with
		/// bit d set when digit d is present. Each scan overwrites them, so they must be read
		/// before the next one.
		/// </summary>
		private int freeLine;
		private int freeColumn;
		private int inLine;
		private int inGroup;
		private int inColumn;

		#endregion Workers fields

		#region Main methods

		public GameSolver()
		{
		}

		public bool ResolveGame(byte[,] digits, bool findExist)
		{
			pairs = null;
			// clear keeps the caller's array, while digits is a private copy that the solver
			// writes into.
			clear = findExist ? digits : null;
			this.digits = (byte[,])digits.Clone();
			byte[] remained = this.remained;
			for (int i = 0; i < 9; i++)
				remained[i] = 9;
			//count remainedCount
			foreach (byte digit in digits)
			{
				// The low four bits hold the digit, so a cell already marked solved with bit 16
				// still counts; for example, 21 (16|5) decrements remained[4].
				if (digit != 0)
					remained[(digit & 15) - 1]--;
			}
			// For example, a grid with 30 givens gives remainedCount 81 - 30 = 51.
			remainedCount = CountInArray(remained);
			isSolved = wrongSet = inExists = false;
			totalSolved = 0;
			byte solveCount;
			do
			{
				solveCount = 0;
				// Each method is repeated while it keeps placing digits, then the next one runs.
				// The outer loop repeats all four until a whole pass places nothing, the grid is
				// full, or a contradiction is found.
				for (byte method = 0; method < 4; method++)
				{
					if (remainedCount == 0)
						break;
					// solved is reset per method, so its running sum minus lastSolved gives the
					// cells placed by the latest call alone. If the sum was 7 after the previous
					// call and 10 now, thisSolved is 3.
					ArrayService.Clear(solved);
					byte lastSolved = 0;
					byte thisSolved;
					do
					{
						if (method == 0)
							SolveBySingleDigits();
						if (method == 1)
							SolveByCurrentDigit();
						if (method == 2)
							SolveByInLineColumn();
						if (method == 3)
							SolveByDigitInGroup();

						thisSolved = (byte)(CountInArray(solved) - lastSolved);
						lastSolved += thisSolved;
						totalSolved += thisSolved;
						solveCount += thisSolved;
						remainedCount -= thisSolved;
					} while (!wrongSet && 
						     thisSolved > 0 && remainedCount > 0);
				}
			} while (!wrongSet && 
				     remainedCount > 0 && solveCount > 0);

			isSolved = !wrongSet && remainedCount == 0;
			if (wrongSet)
				return false;

			// When deduction stalls without a contradiction, the original grid is looked up among
			// stored digit sets, and exactly one match also yields pairs for HasCleared. The
			// result then reports whether any stored set matched, not whether the grid was solved.
			if (!isSolved && findExist && !IsWrong)
			{
				int solvedCount = GameFinder.CountExisted(digits);
				inExists = (solvedCount != 0);
				if (inExists && solvedCount == 1)
					pairs = GameTester.GetPairs(gameFinder.FromExist(0));
				return inExists;
			}
			return isSolved;
		}

		public int Solved { get { return totalSolved; } }
		public int Remained { get { return remainedCount; } }
		/// <summary>
		/// Returns a copy, so callers cannot alter the working grid; solved cells carry bit 16.
		/// </summary>
		public byte[,] Digits { get { return (byte[,])digits.Clone(); } }
		public bool IsValid { get { return IsDigitsValid(digits); } }
		public bool IsSolved { get { return isSolved; } }
		public bool InExists { get { return inExists; } }
		public int ExistCount { get { return GameFinder.ExistCount; } }
		public bool HasCleared
		{
			get { return pairs != null && !GameTester.CanClear(clear, pairs); }
		}

		public bool IsWrong { get { return IsWrongSet(digits); } }

		#region Validation methods

		/// <summary>
		/// Reports a duplicate in any line, column or block. It also reports an empty cell whose
		/// combined masks equal 1022, that is bits 1 to 9 all set (2+4+...+512), leaving no digit
		/// that could go there.
		/// </summary>
		public bool IsWrongSet(byte[,] digits)
		{
			wrongSet = false;
			for (int line = 0; line < 9; line++)
			{
				GetInLine(line, digits);
				if (wrongSet)
					return true;
				for (int column = 0; column < 9; column++)
				{
					GetInGroup(line, column, digits);
					GetInColumn(column, digits);
					if (wrongSet)
						return true;
					if (digits[line, column] == 0 && 
						(inLine | inColumn | inGroup) == 1022)
						return wrongSet = true;
				}
			}
			return wrongSet;
		}

		/// <summary>
		/// True only for a full grid in which each line, column and block mask is 1022, so each
		/// holds every digit 1 to 9 once. The first empty cell or duplicate returns false.
		/// </summary>
		public bool IsDigitsValid(byte[,] digits)
		{
			wrongSet = false;
			for (int line = 0; line < 9; line++)
			{
				GetInLine(line, digits);
				if (wrongSet)
					return false;
				for (int column = 0; column < 9; column++)
				{
					if (digits[line, column] == 0)
						return false;
					GetInGroup(line, column, digits);
					GetInColumn(column, digits);
					if (wrongSet)
						return false;
					if (inLine != 1022 || inColumn != 1022 || inGroup != 1022)
						return false;
				}
			}
			return true;
		}

		#endregion Validation methods

		#endregion Main methods

		#region Solution methods

		/// <summary>
		/// Places a digit in each empty cell where exactly one digit is absent from its line,
		/// column and block and still has copies left; a cell with no such digit marks the grid
		/// wrong. Cells placed earlier in the pass already constrain later cells.
		/// </summary>
		private void SolveBySingleDigits()
		{
			for (int line = 0; line < 9; line++)
			{
				for (int column = 0; column < 9; column++)
				{
					if (digits[line, column] == 0)
					{
						GetInLine(line);
						GetInColumn(column);
						GetInGroup(line, column);
						if (wrongSet)
							return;
						int inAll = inLine | inGroup | inColumn;
						if (inAll == 1022)
						{
							wrongSet = true;
							return;
						}
							
						int digit = 0;
						int count = 0;
						for (int i = 1; i <= 9; i++)
						{
							if (HasRemained(inAll, i))
							{
								digit = i;
								count++;
							}
						}

						switch (count)
						{
							case 0:
								wrongSet = true;
								return;

							case 1:
								AddSolved(line, column, digit);
								break;
						}
					}
				}
			}
		}

		/// <summary>
		/// For each digit with copies left, filled marks every cell that digit occupies or sees. A
		/// block, line or column that lacks the digit and has only one unmarked cell must take it
		/// there. filled is rebuilt after each placement, and that digit's loops stop once no
		/// copies remain.
		/// </summary>
		private void SolveByCurrentDigit()
		{
			//fill remained digits
			for (int digit = 1; digit <= 9; digit++)
			{
				if (FillRemained(digit))
				{
					//try fill in group with current digit
					for (int block = 0; block < 9; block++)
					{
						int count = GetInGroup(block);
						if (wrongSet)
							return;
						// Order matters here. HasDigit reads inGroup from the scan of digits
						// before GetInGroup on filled overwrites it and sets freeLine and
						// freeColumn to the single free cell.
						if (count < 9 && !HasDigit(inGroup, digit) && 
							GetInGroup(block, filled) == 8 && !wrongSet)
						{
							AddSolved(freeLine, freeColumn, digit);
							if (!FillRemained(digit))
								break;
						}
					}

					//try fill in lines with current digit
					for (int line = 0; line < 9; line++)
					{
						int count = GetInLine(line);
						if (wrongSet)
							return;
						if (count < 9 && !HasDigit(inLine, digit) && 
							GetInLine(line, filled) == 8 && !wrongSet)
						{
							AddSolved(line, freeColumn, digit);
							if (!FillRemained(digit))
								break;
						}
					}

					//try fill in columns with current digit
					for (int column = 0; column < 9; column++)
					{
						int count = GetInColumn(column);
						if (wrongSet)
							return;
						if (count < 9 && !HasDigit(inColumn, digit) && 
							GetInColumn(column, filled) == 8 && !wrongSet)
						{
							AddSolved(freeLine, column, digit);
							if (!FillRemained(digit))
								break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Finds hidden singles by line, then by column, only in units with 4 to 8 cells filled.
		/// For each missing digit, a cell is taken at once if it is the unit's only gap, or the
		/// only gap of its column or block and that unit lacks the digit. Otherwise the digit is
		/// placed only when exactly one empty cell has it in neither its column nor its block.
		/// </summary>
		private void SolveByInLineColumn()
		{
			int count;
			int lineInColumn = 0;
			int columnInLine = 0;
			for (int line = 0; line < 9; line++)
			{
				count = GetInLine(line);
				if (count >= 4 && count < 9)
				{
					if (wrongSet)
						return;
					for (int digit = 1; digit <= 9 && count < 9; digit++)
					{
						if (HasRemained(inLine, digit))
						{
							int found = 0;
							bool isFounded = false;
							for (int column = 0; column < 9; column++)
							{
								if (digits[line, column] == 0)
								{
									if (count == 8)
									{
										columnInLine = column;
										isFounded = true;
										break;
									}
									int cInColumn = GetInColumn(column);
									if (wrongSet)
										return;
									if (cInColumn == 8 && 
										!HasDigit(inColumn, digit))
									{
										columnInLine = column;
										isFounded = true;
										break;
									}
									int cInGroup = 
										GetInGroup(line, column);
									if (wrongSet)
										return;
									if (cInGroup == 8 && 
										!HasDigit(inGroup, digit))
									{
										columnInLine = column;
										isFounded = true;
										break;
									}
									if (!HasDigit(inColumn | 
										inGroup, digit))
									{
										columnInLine = column;
										found++;
									}
								}
							}
							if (isFounded || found == 1)
							{
								AddSolved(line, columnInLine, digit);
								// Updating inLine and count directly lets later digits in this
								// line see the placement without a rescan; once count reaches 9,
								// the digit loop ends.
								inLine |= 1 << digit;
								count++;
							}
						}
					}
				}
			}

			// Mirrors the line pass, with the roles of line and column swapped.
			for (int column = 0; column < 9; column++)
			{
				count = GetInColumn(column);
				if (count >= 4 && count < 9)
				{
					if (wrongSet)
						return;
					for (int digit = 1; digit <= 9 && count < 9; digit++)
					{
						if (HasRemained(inColumn, digit))
						{
							int found = 0;
							bool isFounded = false;
							for (int line = 0; line < 9; line++)
							{
								if (digits[line, column] == 0)
								{
									if (count == 8)
									{
										lineInColumn = line;
										isFounded = true;
										break;
									}
									int cInLine = GetInLine(line);
									if (wrongSet)
										return;
									if (cInLine == 8 && 
										!HasDigit(inLine, digit))
									{
										lineInColumn = line;
										isFounded = true;
										break;
									}
									int cInGroup = 
										GetInGroup(line, column);
									if (wrongSet)
										return;
									if (cInGroup == 8 && 
										!HasDigit(inGroup, digit))
									{
										lineInColumn = line;
										isFounded = true;
										break;
									}
									if (!HasDigit(inLine | inGroup, digit))
									{
										lineInColumn = line;
										found++;
									}
								}
							}
							if (isFounded || found == 1)
							{
								AddSolved(lineInColumn, column, digit);
								inColumn |= 1 << digit;
								count++;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Applies the same rule inside each block. A cell is taken when it is the block's last
		/// gap, or the last gap of a line or column that lacks the digit, or the only empty cell in
		/// the block whose line and column both lack the digit.
		/// </summary>
		private void SolveByDigitInGroup()
		{
			int count;
			int inGroupLine = 0;
			int inGroupColumn = 0;
			for (int block = 0; block < 9; block++)
			{
				count = GetInGroup(block);
				if (count >= 4 && count < 9)
				{
					if (wrongSet)
						return;
					for (int digit = 1; 
						digit <= 9 && count < 9; digit++)
					{
						if (HasRemained(inGroup, digit))
						{
							int found = 0;
							bool isFounded = false;
							int startLine = (block / 3) * 3;
							int startColumn = (block % 3) * 3;
							for (int line = startLine;
								line < startLine + 3 && !isFounded; line++)
							{
								for (int column = startColumn;
									column < startColumn + 3 && !isFounded; column++)
								{
									if (digits[line, column] == 0)
									{
										if (count == 8)
										{
											inGroupLine = line;
											inGroupColumn = column;
											isFounded = true;
											// The break leaves the column loop, and the !isFounded
											// conditions end the line loop, so the chosen cell is
											// not overwritten.
											break;
										}
										int cInLine = 
											GetInLine(line);
										if (wrongSet)
											return;
										if (cInLine == 8 && 
											!HasDigit(inLine, digit))
										{
											inGroupLine = line;
											inGroupColumn = column;
											isFounded = true;
											break;
										}
										int cInColumn = 
											GetInColumn(column);
										if (wrongSet)
											return;
										if (cInColumn == 8 && 
											!HasDigit(inColumn, digit))
										{
											inGroupLine = line;
											inGroupColumn = column;
											isFounded = true;
											break;
										}
										if (!HasDigit(inLine | inColumn, digit))
										{
											inGroupLine = line;
											inGroupColumn = column;
											found++;
										}
									}
								}
							}
							if (isFounded || found == 1)
							{
								AddSolved(inGroupLine, inGroupColumn, digit);
								inGroup |= 1 << digit;
								count++;
							}
						}
					}
				}
			}
		}

		#endregion Solution methods

		#region Auxiliary methods

		/// <summary>
		/// Sums the entries; for the arrays here the total stays within 81, so a byte holds it.
		/// </summary>
		private byte CountInArray(byte[] array)
		{
			byte count = 0;
			foreach (byte i in array)
				count += i;
			return count;
		}

		private bool HasRemained(int digit)
		{
			return remained[digit - 1] != 0;
		}

		/// <summary>
		/// True when the digit still has copies to place and its bit is clear in the mask.
		/// </summary>
		private bool HasRemained(int bits, int digit)
		{
			return HasRemained(digit) && !HasDigit(bits, digit);
		}

		/// <summary>
		/// Solved cells are stored as digit | 16, so GetDigit still reads the digit. Placing onto
		/// an occupied cell marks the grid wrong instead.
		/// </summary>
		private void AddSolved(int line, int column, int digit)
		{
			if (wrongSet)
				return;
			byte[,] digits = this.digits;
			if (digits[line, column] == 0)
			{
				digits[line, column] = (byte)(digit | 16);
				digit--;
				--remained[digit];
				++solved[digit];
			}
			else
				wrongSet = true;
		}

		/// <summary>
		/// Returns false once every copy of the digit is placed; otherwise it rebuilds filled for
		/// that digit.
		/// </summary>
		private bool FillRemained(int digit)
		{
			if (!HasRemained(digit))
				return false;
			FillForDigit(digit);
			return true;
		}

		private void FillForDigit(int digit)
		{
			byte[,] digits = this.digits;
			ArrayService.Copy(digits, filled);
			for (int line = 0; line < 9; line++)
				for (int column = 0; column < 9; column++)
					if (GetDigit(line, column, digits) == digit)
						MarkFilled(line, column, digit);
		}

		/// <summary>
		/// Marks with digit + 128 every empty cell in the same column, line and block as a placed
		/// copy. Masking with 15 still yields the digit, so these cells count as occupied in later
		/// scans.
		/// </summary>
		private void MarkFilled(
			int inLine, int inColumn, int digit)
		{
			byte key = (byte)(digit + 128);
			byte[,] filled = this.filled;
			for (int i = 0; i < 9; i++)
				if (filled[i, inColumn] == 0)
					filled[i, inColumn] = key;
			for (int i = 0; i < 9; i++)
				if (filled[inLine, i] == 0)
					filled[inLine, i] = key;
			int block = GetGroup(inLine, inColumn);
			int column = (block % 3) * 3;
			int line = (block / 3) * 3;
			for (int i = line; i < line + 3; i++)
				for (int j = column; j < column + 3; j++)
					if (filled[i, j] == 0)
						filled[i, j] = key;
		}

		private int GetInLine(int line)
		{
			return GetInLine(line, digits);
		}

		private int GetInGroup(int block)
		{
			return GetInGroup(block, digits);
		}

		private int GetInColumn(int column)
		{
			return GetInColumn(column, digits);
		}

		private int GetInGroup(int line, int column)
		{
			return GetInGroup(GetGroup(line, column));
		}

		private int GetInGroup(int line, int column, byte[,] digits)
		{
			return GetInGroup(GetGroup(line, column), digits);
		}

		private static int GetGroup(int line, int column)
		{
			return ((line / 3) * 3) + (column / 3);
		}

		/// <summary>
		/// Counts the non-empty cells and sets bit d of inLine for digit d; a line holding 3 and 5
		/// gives 8 + 32 = 40. A repeated digit sets wrongSet and stops the scan, except on filled,
		/// where repeated marks are expected.
		/// </summary>
		private int GetInLine(int line, byte[,] digits)
		{
			int count = 0;
			inLine = 0;
			for (int i = 0; i < 9; i++)
			{
				int digit = GetDigit(line, i, digits);
				if (digit != 0)
				{
					if (digits != filled && HasDigit(inLine, digit))
					{
						wrongSet = true;
						break;
					}
					count++;
					inLine |= 1 << digit;
				}
				else
					freeColumn = i;
			}
			return count;
		}

		private int GetInColumn(int column, byte[,] digits)
		{
			int count = 0;
			inColumn = 0;
			for (int i = 0; i < 9; i++)
			{
				int digit = GetDigit(i, column, digits);
				if (digit != 0)
				{
					if (digits != filled && HasDigit(inColumn, digit))
					{
						wrongSet = true;
						break;
					}
					count++;
					inColumn |= 1 << digit;
				}
				else
					freeLine = i;
			}
			return count;
		}

		private int GetInGroup(int block, byte[,] digits)
		{
			int count = 0;
			inGroup = 0;
			int startLine = (block / 3) * 3;
			int startColumn = (block % 3) * 3;
			
			// The !wrongSet test ends the outer loop after the inner break on a duplicate.
			for (int line = startLine; !wrongSet && line < startLine + 3; line++)
			{
				for (int column = startColumn; column < startColumn + 3; column++)
				{
					int digit = GetDigit(line, column, digits);
					if (digit != 0)
					{
						if (digits != filled && HasDigit(inGroup, digit))
						{
							wrongSet = true;
							break;
						}
						count++;
						inGroup |= 1 << digit;
					}
					else
					{
						freeLine = line;
						freeColumn = column;
					}
				}
			}
			
			return count;
		}

		private bool HasDigit(int bits, int digit)
		{
			return (bits & (1 << digit)) != 0;
		}

		private int GetDigit(int line, int column, byte[,] array)
		{
			return array[line, column] & 15;
		}

		#endregion Auxiliary methods
	}
}
