// Stands in for Master Audio (DarkTonic.MasterAudio): keeps the mute and playlist state and logs
// each sound it is asked to play; nothing is heard.
using System.Collections.Generic;
using UnityEngine;

namespace DarkTonic.MasterAudio
{
    public static class MasterAudio
    {
        public static bool MixerMuted { get; private set; }
        /// <summary>
        /// The playlist each playlist controller plays.
        /// </summary>
        private static readonly Dictionary<string, string> Playlists = new Dictionary<string, string>();

        /// <summary>
        /// Pitch is ignored and nothing is played, only logged; Master Audio itself plays the
        /// sound, at the given pitch when one is set.
        /// </summary>
        public static void PlaySound(string sType, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f)
        {
            Play(sType, volumePercentage, delaySoundTime);
        }

        public static void PlaySoundAndForget(string sType, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f, string variationName = null)
        {
            Play(sType, volumePercentage, delaySoundTime);
        }

        /// <summary>
        /// The transform is ignored here; Master Audio plays the sound positioned at that
        /// transform.
        /// </summary>
        public static void PlaySound3DAtTransform(string sType, Transform sourceTrans, float volumePercentage = 1f)
        {
            Play(sType, volumePercentage, 0f);
        }

        public static void PlaySound3DAtTransformAndForget(string sType)
        {
            Play(sType, 1f, 0f);
        }

        public static void StopAllOfSound(string sType)
        {
            Log("stop " + sType);
        }

        public static void MuteEverything()
        {
            MixerMuted = true;
            Log("mute everything");
        }

        public static void UnmuteEverything()
        {
            MixerMuted = false;
            Log("unmute everything");
        }

        public static void MuteBus(string busName)
        {
            Log("mute bus " + busName);
        }

        public static void UnmuteBus(string busName)
        {
            Log("unmute bus " + busName);
        }

        public static void MuteAllPlaylists()
        {
            Log("mute playlists");
        }

        public static void UnmuteAllPlaylists()
        {
            Log("unmute playlists");
        }

        public static void ResumeAllPlaylists()
        {
            Log("resume playlists " + string.Join(", ", Playlists.Values));
        }

        public static void FadeAllPlaylistsToVolume(float targetVolume, float fadeTime)
        {
            Log("playlist volume " + targetVolume + " over " + fadeTime + " s");
        }

        public static void StartPlaylist(string playlistControllerName, string playlistName)
        {
            Playlists[playlistControllerName] = playlistName;
            Log("start playlist " + playlistName + " on " + playlistControllerName);
        }

        public static void RestartPlaylist(string playlistControllerName)
        {
            string playlistName;
            Playlists.TryGetValue(playlistControllerName, out playlistName);
            Log("restart playlist " + playlistName + " on " + playlistControllerName);
        }

        private static void Play(string sType, float volume, float delay)
        {
            Log("play " + sType + " volume " + volume + (delay > 0f ? " after " + delay + " s" : "") + (MixerMuted ? " (muted)" : ""));
        }

        private static void Log(string text)
        {
            Debug.Log("MasterAudio: " + text);
        }
    }
}
