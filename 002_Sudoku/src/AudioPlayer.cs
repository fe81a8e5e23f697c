namespace Teltaren.Sudoku
{
    /// <summary>
    /// Специализация управления аудио-плеером
    /// </summary>
    public class AudioPlayer : MediaPlayerBase
    {
        /// <summary>
        /// The default MCI device type is mpegvideo, and playerName becomes the MCI alias.
        /// </summary>
        public AudioPlayer(string playerName) : base("mpegvideo", playerName) { }
    }
}
