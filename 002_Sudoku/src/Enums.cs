/*
 * Enumerations for data locations, captured edges, item kinds and info items, plus a predicate
 * delegate that takes any object.
 */
using System;

namespace Teltaren.Sudoku
{
    internal enum DataIn : byte
    { Parent, Program, AppData }

    /// <summary>
    /// Each edge value is a separate bit, so edges combine; for example, Top | Left gives 3.
    /// </summary>
    [Flags]
    internal enum CapturePart : byte
    {
        None = 0,
        Top = 1, Left = 2, Right = 4, Bottom = 8
    }

    internal enum ItemType : byte
    {
        Undefined = 0,
        DigitSet,
        StartSet,
        PlayedGame,
        GamePlayer,
        CountPattern,
        GroupPattern,
        CellsPattern
    }

    internal delegate bool AcceptAction(object obj);

    internal enum InfoItem : byte
    {
        SelectedItem = 0,
        SelectedPage,
        AllPagesInfo,
        SelectedGame
    }
}
