/*
 * Screen placements used by Common.MoveInScreen, numbered like a numeric keypad.
 */
namespace Teltaren.Sudoku
{
    internal enum ScreenPosition : int
    {
        LeftBottom = 1, Bottom = 2, RightBottom = 3, 
        Left = 4, Center = 5, Right = 6, 
        LeftTop = 7, Top = 8, RightTop = 9
    }
}
