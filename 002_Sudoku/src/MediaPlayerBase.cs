using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Runtime.InteropServices;

namespace Teltaren.Sudoku
{
    /// <summary>
    /// Базовый класс управления медиа-плеером на основе Windows Mutimedia Control Interface
    /// </summary>
    public abstract class MediaPlayerBase : IMediaPlayer, IDisposable
    {
        protected string type;
        /// <summary>
        /// Every command of this instance uses this one MCI alias, so only one file is open at a
        /// time.
        /// </summary>
        protected string alias;
        protected bool isOpen;

        /// <summary>
        /// The finalizer also sends close, so an open MCI device is released even without Dispose.
        /// </summary>
        ~MediaPlayerBase() { Close(); }

        /// <summary>
        /// Закрытие плеера, освобождение ресурсов
        /// </summary>
        public void Dispose() { Close(); }
        
        /// <summary>
        /// Закрытие плеера, освобождение ресурсов
        /// </summary>
        public void Close()
        {
            if (isOpen) DoIt("close");
            // The flag is cleared even when the close command fails.
            isOpen = false;
        }

        [DllImport("winmm.dll", CharSet = CharSet.Auto, EntryPoint = "mciSendString")]
        private static extern int mciSendString(string command, StringBuilder returnValue, int returnLength, IntPtr winHandle);

        public MediaPlayerBase(string type, string alias)
        {
            this.type = type;
            this.alias = alias;
        }

        private System.Collections.ArrayList list = new ArrayList();

        public bool HasInList(string sound)
        { return list.Contains(sound); }

        /// <summary>
        /// Открыть звукозапись для проигрывания
        /// </summary>
        /// <param name="sound">Полное имя файла с аудио-данными</param>
        /// <returns>Признак успешного завершения операции</returns>
        public virtual bool Open(string sound)
        {
            // The alias is reused, so the previous record is closed first.
            Close();
            string t = type;
            // Known extensions pick the MCI device type; other files use the type given to the
            // constructor.
            switch (Path.GetExtension(sound).ToLower().TrimStart('.'))
            {
                case "mid": case "midi": t = "sequencer"; break;
                case "wav": t = "waveaudio"; break;
                case "wma":
                case "mp3": t = "mpegvideo"; break;
            }
            // Quotes keep a path with spaces as one MCI argument. Only files that opened
            // successfully join the list.
            isOpen = t != null && Open('"' + sound + '"', t);
            if (isOpen && !HasInList(sound)) list.Add(sound);
            return isOpen;
        }
        
        protected bool Open(string name, string type)
        {
            return isOpen = DoIt("open " + name + " type " + type + " alias");
        }
        
        /// <summary>
        /// Открыть аудиозапись и проиграть звуковой файл
        /// </summary>
        /// <param name="sound">Полное имя файла с аудио-данными</param>
        /// <returns>Признак успешного завершения операции</returns>
        public virtual bool PlaySound(string sound)
        {
            if (!Open(sound)) return false;
            return Play();
        }

        /// <summary>
        /// Возвращает флаг состояния плеера: Открыт - Закрыт
        /// </summary>
        public bool IsOpen { get { return isOpen; } }

        /// <summary>
        /// Проиграть аудио-данные
        /// </summary>
        public virtual bool Play() { return DoIt("play"); }

        /// <summary>
        /// Остановить проигрывание аудио-данных
        /// </summary>
        public virtual bool Stop() { return DoIt("stop"); }

        protected virtual bool DoIt(string action)
        {
            try
            {
                // mciSendString returns 0 on success; a failed call or a missing winmm.dll gives
                // false.
                return mciSendString(action + " " + alias, null, 0, IntPtr.Zero) == 0;
            }
            catch { return false; }
        }
    }
}
