/*
 * Bit flags for filling pages. Single bits combine into named page kinds, and ByDigit equals No,
 * which is zero. For example, ByCount is Common | PCount, 16 + 32 = 48, and GetPages covers the
 * four lowest bits, 15.
 */
using System;

namespace Teltaren.Sudoku
{
    [Flags]
    internal enum FillPage : byte
    {
        No = 00,
        Saved = 01, Plays = 02, Synced = 04, Players = 8,
        Common = 16,
        PCount = 32, PGroup = 64, PCells = 128,

        ByDigit = No,
        Pattern = PCount | PGroup | PCells,
        ByGames = Saved | Synced | Players,
        ByPlays = Plays | Synced | Players,
        ByPlayer = Plays | Synced,
        ByCount = Common | PCount,
        ByGroup = Common | PGroup,
        ByCells = Common | PCells,

        GetPages = Saved | Plays | Synced | Players,
        NewPages = Common | Pattern,
        Patterns = Common | PCount | PGroup,
    }
}
