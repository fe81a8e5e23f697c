/*
 * Delegate signatures for reporting a changed game pattern or a named event.
 */
namespace Teltaren.Sudoku
{
    internal delegate void PatternChanged(GamePattern pattern);
    internal delegate void NamedEvent(string name);
}
