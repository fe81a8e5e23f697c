/*
 * Game items track changes, match each other, and save or load binary data with a version byte.
 */
using System.IO;

namespace Teltaren.Sudoku
{
    internal interface IGameItem
    {
        bool IsChanged { get; set; }
        bool CanDelete { get; }
        bool Matchs(IGameItem item);
        void Save(BinaryWriter writer);
        bool Load(BinaryReader reader, byte itemVersion);
    }
}
