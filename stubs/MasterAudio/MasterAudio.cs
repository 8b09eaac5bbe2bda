// Stand-in for Master Audio (DarkTonic.MasterAudio): plays nothing. It keeps the values callers read
// back: the master volumes, and each playlist's volume, mute and pause on its PlaylistController
// (a component on a game object named as the playlist), and each bus's volume and mute (a bus is
// made on first use). Fades take effect at once.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DarkTonic.MasterAudio
{
    /// <summary>
    /// Keeps Master Audio's settings as plain state. Master volumes and buses are statics that
    /// Fresh clears when StandIn.Resets changes. Playlist calls look up an active
    /// PlaylistController by game-object name and do nothing when none is found.
    /// </summary>
    public class PlaySoundResult { }

    public class GroupBus
    {
        public string busName;
        public float volume = 1f;
        public bool isMuted;
    }

    public class MasterAudio : MonoBehaviour
    {
        private static float _masterVolume = 1f;
        private static float _playlistMasterVolume = 1f;
        private static int _resets;
        private static readonly Dictionary<string, GroupBus> Buses = new Dictionary<string, GroupBus>();

        public static float MasterVolumeLevel
        {
            get { Fresh(); return _masterVolume; }
            set { Fresh(); _masterVolume = value; }
        }

        public static float PlaylistMasterVolume
        {
            get { Fresh(); return _playlistMasterVolume; }
            set { Fresh(); _playlistMasterVolume = value; }
        }

        public static PlaySoundResult PlaySound(string sType, float volumePercentage = 1f, float? pitch = null,
            float delaySoundTime = 0f, string variationName = null, double? timeToSchedulePlay = null,
            bool isChaining = false, bool isSingleSubscribedPlay = false) => new PlaySoundResult();

        public static void StopAllOfSound(string sType) { }
        public static void FadeOutAllOfSound(string sType, float fadeTime) { }

        public static void FadeBusToVolume(string busName, float newVolume, float fadeTime, Action completionCallback = null,
            bool willStopAfterFade = false, bool willResetVolumeAfterFade = false)
        {
            GrabBusByName(busName).volume = newVolume;
            completionCallback?.Invoke();
        }

        public static void MuteBus(string busName) => GrabBusByName(busName).isMuted = true;
        public static void UnmuteBus(string busName, bool shouldCheckMutedStatus = true) => GrabBusByName(busName).isMuted = false;

        public static GroupBus GrabBusByName(string busName)
        {
            Fresh();
            return Buses.TryGetValue(busName, out var bus) ? bus : Buses[busName] = new GroupBus { busName = busName };
        }

        public static void MuteEverything()
        {
            // Only playlists are muted here, unlike Master Audio, whose MuteEverything also mutes
            // the sound groups.
            foreach (var playlist in PlaylistController.All()) playlist.isMuted = true;
        }

        public static void UnmuteEverything()
        {
            foreach (var playlist in PlaylistController.All()) playlist.isMuted = false;
        }

        public static void FadePlaylistToVolume(string playlistControllerName, float targetVolume, float fadeTime = 0f)
        {
            var playlist = PlaylistController.InstanceByName(playlistControllerName);
            if (playlist != null) playlist.PlaylistVolume = targetVolume;
        }

        public static void MutePlaylist(string playlistControllerName) => SetMuted(playlistControllerName, true);
        public static void UnmutePlaylist(string playlistControllerName) => SetMuted(playlistControllerName, false);
        public static void PausePlaylist(string playlistControllerName) => SetPaused(playlistControllerName, true);
        public static void UnpausePlaylist(string playlistControllerName) => SetPaused(playlistControllerName, false);

        private static void SetMuted(string name, bool muted)
        {
            var playlist = PlaylistController.InstanceByName(name);
            if (playlist != null) playlist.isMuted = muted;
        }

        private static void SetPaused(string name, bool paused)
        {
            var playlist = PlaylistController.InstanceByName(name);
            if (playlist != null) playlist.IsPaused = paused;
        }

        // Volumes start anew with a fresh start of the player (StandIn.Reset).
        private static void Fresh()
        {
            if (_resets == StandIn.Resets) return;
            _resets = StandIn.Resets;
            _masterVolume = _playlistMasterVolume = 1f;
            Buses.Clear();
        }
    }

    public class PlaylistController : MonoBehaviour
    {
        public float PlaylistVolume { get; set; } = 1f;
        public bool isMuted { get; internal set; }

        /// <summary>Stand-in-only: set by PausePlaylist and UnpausePlaylist.</summary>
        public bool IsPaused { get; internal set; }

        public static PlaylistController InstanceByName(string playlistControllerName, bool throwErrorOnFail = true)
        {
            var found = All().FirstOrDefault(p => p.name == playlistControllerName);
            if (found == null && throwErrorOnFail) Debug.LogError("Could not find Playlist Controller '" + playlistControllerName + "'.");
            return found;
        }

        internal static PlaylistController[] All() =>
            StandIn.Objects.Where(o => o.activeInHierarchy).SelectMany(o => o.GetComponents<PlaylistController>()).ToArray();
    }
}
