namespace Teltaren.Sudoku
{
    /// <summary>
    /// Базовый интерфейс управления медиа-плеером
    /// </summary>
    public interface IMediaPlayer
    {
        /// <summary>
        /// Операции с плеером (mciSendString): открыть, проиграть, остановить, закрыть
        /// </summary>
        bool Open(string sound);

        /// <summary>
        /// True when this player has opened the file before.
        /// </summary>
        bool HasInList(string sound);
        /// <summary>
        /// Возвращает флаг состояния плеера: Открыт - Закрыт
        /// </summary>
        bool IsOpen { get; }

        /// <summary>
        /// Проиграть открытую аудиозапись
        /// </summary>
        bool Play();
        /// <summary>
        /// Stop halts playback; Close releases the opened record.
        /// </summary>
        bool Stop();

        /// <summary>
        /// Открыть аудиозапись и проиграть звуковой файл
        /// </summary>
        /// <param name="sound">Полное имя файла с аудио-данными</param>
        bool PlaySound(string sound);

        void Close();
    }
}
