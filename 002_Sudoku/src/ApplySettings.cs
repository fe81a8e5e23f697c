/*
 * Callback signature that takes a setting name and its data and returns a bool.
 */
namespace Teltaren.Sudoku
{
    internal delegate bool ApplySettings(string name, string data);
}
