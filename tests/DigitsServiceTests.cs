/*
 * Checks each of the seven flags of RotateReflectDigits against where every cell of a known
 * solution must move. It also checks that the input grid stays unchanged and that a rotated
 * solution is still valid.
 */
using Xunit;

public class DigitsServiceTests
{
	[Fact]
	public void ReflectionsAndRotationsMoveEachCellAndKeepTheInput()
	{
		byte[,] digits = Grids.Parse(Grids.Solution);
		string before = Grids.Text(digits);
		byte[,] vertical = DigitsService.RotateReflectDigits(digits, 0x01);
		byte[,] horizontal = DigitsService.RotateReflectDigits(digits, 0x02);
		byte[,] diagonal = DigitsService.RotateReflectDigits(digits, 0x04);
		byte[,] antiDiagonal = DigitsService.RotateReflectDigits(digits, 0x08);
		byte[,] clockwise = DigitsService.RotateReflectDigits(digits, 0x10);
		byte[,] counter = DigitsService.RotateReflectDigits(digits, 0x20);
		byte[,] central = DigitsService.RotateReflectDigits(digits, 0x40);
		for (int line = 0; line < 9; line++)
			for (int column = 0; column < 9; column++)
			{
				byte digit = digits[line, column];
				// Each assert names where the digit from [line, column] must land. For example,
				// clockwise moves the top-left [0,0] to the top-right [0,8], and central moves it
				// to [8,8].
				Assert.Equal(digit, vertical[line, 8 - column]);
				Assert.Equal(digit, horizontal[8 - line, column]);
				Assert.Equal(digit, diagonal[column, line]);
				Assert.Equal(digit, antiDiagonal[8 - column, 8 - line]);
				Assert.Equal(digit, clockwise[column, 8 - line]);
				Assert.Equal(digit, counter[8 - column, line]);
				Assert.Equal(digit, central[8 - line, 8 - column]);
			}
		// Comparing the text from before and after shows that none of the seven calls wrote into
		// the input.
		Assert.Equal(before, Grids.Text(digits));
		Assert.True(new Sudoku.GameSolver().IsDigitsValid(clockwise));
	}
}
