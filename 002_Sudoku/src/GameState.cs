/*
 * Enumerations for the game's state, its difficulty level, the field layout, the start layout and
 * the timer options.
 */
namespace Teltaren.Sudoku
{
    internal enum GameState : byte
    {
        InPreset = 0, CanStart,
        Prepared, InGame, Paused ,
        IsOver, Finish
    }

    /// <summary>
    /// Уровни сложности игры
    /// </summary>
    internal enum GameLevel : byte
    {
        /// <summary>
        /// Count comes after the five levels, so its value is 5.
        /// </summary>
        Simple, Beginning, Intermediate, Advanced, Master, Count
    }

    /// <summary>
    /// Структура игрового поля - "шаблон"
    /// </summary>
    internal enum GameLayout : byte
    {
        Basic = 0,
        BasicPlus,
        Extended
    }

    internal enum StartLayout : byte
    {
        /// <summary>
        /// Last takes the value 0, so each other name sits one above its GameLayout counterpart.
        /// </summary>
        Last = 0,
        Basic,
        BasicPlus,
        Extended
    }

    internal enum TimerMode : byte
    { YShow, NShow, OnEnd, IsOff }

    internal enum TimerPlus : byte
    { TrCur, TrApp, TrCmp, TrAny }
}
