/*
 * Chooses between a SoundPlayer and an MCI-based AudioPlayer for each file and forwards playback
 * calls to the chosen one. Open and PlaySound first run SelectPlayer, which stores the choice in
 * player. Play, Stop, IsOpen and Close then act on that player, and they return false or do
 * nothing until a file has been selected.
 */
using System;
using System.IO;

namespace Teltaren.Sudoku
{
    class MediaPlayer : IMediaPlayer
    {
        private IMediaPlayer player;
        private AudioPlayer audioPlayer;
        private bool useSoundPlayer = true;
        private SoundPlayer soundPlayer = new SoundPlayer();
        public MediaPlayer(string playerName)
        {
            audioPlayer = new AudioPlayer(playerName);
        }

        public bool UseSoundPlayer
        {
            get { return useSoundPlayer; }
            set { useSoundPlayer = value; }
        }

        private bool SelectPlayer(string filePath)
        {
            FileInfo fi;
            // A path that one of the players has opened before skips the disk check; a new path
            // must exist and be longer than 58 bytes.
            if (!HasInList(filePath))
            {
                fi = new FileInfo(filePath);
                if (!fi.Exists || fi.Length <= 58) return false;
            }
            IMediaPlayer plr = null;
            // A player that opened this path before keeps it. Otherwise .wav files go to
            // SoundPlayer when UseSoundPlayer is set, and every other file goes to AudioPlayer.
            if (soundPlayer.HasInList(filePath)) plr = soundPlayer;
            else if (audioPlayer.HasInList(filePath)) plr = audioPlayer;
            if (plr == null && useSoundPlayer
                && Path.GetExtension(filePath).ToLower() == ".wav") plr = soundPlayer;
            if (plr == null) plr = audioPlayer;
            // The previous player is closed only when the choice switches to the other player.
            if (player != null && player != plr) player.Close();
            player = plr;
            return plr != null;
        }

        public bool Play() { return player != null && player.Play(); }

        public bool Stop() { return player != null && player.Stop(); }

        public bool IsOpen
        {
            get { return player != null && player.IsOpen; }
        }

        public void Close()
        {
            if (player != null && player.IsOpen)
            {
                player.Stop();
                player.Close();
            }
            player = null;
        }

        public bool HasInList(string filePath)
        {
            return soundPlayer.HasInList(filePath)
                || audioPlayer.HasInList(filePath);
        }

        public bool Open(string filePath)
        { return SelectPlayer(filePath) && player.Open(filePath); }
        public bool PlaySound(string filePath)
        { return SelectPlayer(filePath) && player.PlaySound(filePath); }
    }
}
