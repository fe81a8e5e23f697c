/*
 * Plays files asynchronously through the winmm sndPlaySound call and keeps no open or closed
 * state: IsOpen is always true and Close does nothing. Open only checks that the file exists and
 * records the path in a list that only grows. MediaPlayer uses that list to send the same path
 * back here.
 */
using System;
using System.IO;
using System.Collections;
using System.Runtime.InteropServices;

namespace Teltaren.Sudoku
{
    internal class SoundPlayer : IMediaPlayer
    {
        [DllImport("winmm.dll")]
        private static extern int sndPlaySound(string sound, PlaySoundFlags flags);
        [Flags]
        private enum PlaySoundFlags
        {
            Async = 0x0001,
            NoDefault = 0x0002,
            FileName = 0x00020000
        }
        private string sound;
        private System.Collections.ArrayList list = new ArrayList();

        /// <summary>
        /// When no sound has been opened, Play fails because File.Exists rejects a null path.
        /// </summary>
        public bool Play() { return PlaySound(sound); }
        /// <summary>
        /// Passing null to sndPlaySound stops any sound that is playing.
        /// </summary>
        public bool Stop() { return PlayFile(null); }
        public void Close() { }

        public bool IsOpen { get { return true; } }

        public bool HasInList(string sound)
        {
            return list.Contains(sound);
        }

        public bool Open(string sound)
        {
            if (!File.Exists(sound)) return false;
            else if (!HasInList(sound))
                list.Add(sound);
            this.sound = sound;
            return true;
        }

        public bool PlaySound(string sound)
        {
            return Open(sound) && PlayFile(sound);
        }

        public bool PlayFile(string sound)
        {
            const PlaySoundFlags flags = PlaySoundFlags.Async
                | PlaySoundFlags.NoDefault
                | PlaySoundFlags.FileName;
            return sndPlaySound(sound, flags) != 0;
        }
    }
}
