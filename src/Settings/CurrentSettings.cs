/*
 * Reads stored player preferences through SaveManager and applies them. Volumes and mute flags go
 * to MasterAudio playlists and the SFX bus. Display toggles are set on instance fields, the frame
 * rate on Application.targetFrameRate, and the chosen skin on GameManager. Volumes are static so
 * LoadAudioSettings and ResetAmbiance can run without an instance. ResetAmbiance reuses the
 * ambience volume from the last load. Each missing key falls back to a fixed default. Any setting
 * stored as the int 1 counts as on and any other stored int as off.
 */
using System;
using DarkTonic.MasterAudio;
using Game;
using Menus;
using Photon.Pun;
using UnityEngine;
using UnityEngine.Audio;
using static Settings.CurrentSettings;

namespace Settings
{
    public class CurrentSettings
    {
        public bool EnableCharacterAnimations;
        public bool EnableBuildingAnimations;
        public bool EnableHighQualityGraphics;
        public bool EnableTutorial;
        public bool EnabledOnlineEmojis;
        public bool EnableClickOutsideWindowsToCloseThem;
        /// <summary>
        /// Filled by LoadAudioSettings. Until then they hold 0, the default for a static float.
        /// </summary>
        public static float CurrentMasterVolume;
        public static float CurrentMusicVolume;
        public static float CurrentSfxVolume;
        public static float CurrentAmbienceVolume;
        /// <summary>
        /// Set by every constructor call, so it points at the most recently created instance and is
        /// null before the first one.
        /// </summary>
        public static CurrentSettings Instance;

        private GameManager _game;
        /// <summary>
        /// 9 divided by 16, which is 0.5625.
        /// </summary>
        private const float RefResolution = 9f / 16f;


        public CurrentSettings(GameManager gameManager)
        {
            Instance = this;
            _game = gameManager;
        }

        /// <summary>
        /// Reads the master and ambience settings first, then music, then SFX, and applies the
        /// master level last. A fade time of 0 applies each volume at once. Master mute only
        /// triggers MuteEverything. No unmute call here undoes it when master is not muted.
        /// </summary>
        public static void LoadAudioSettings()
        {
             PreSetupVolume(SettingsConstants.MasterVolumeKey, SettingsConstants.MasterVolumeMutedKey, out CurrentMasterVolume, out var isMasterMuted);
             PreSetupVolume(SettingsConstants.AmbienceVolumeKey, SettingsConstants.AmbienceVolumeMutedKey, out CurrentAmbienceVolume, out var isAmbienceMuted);
            MasterAudio.FadePlaylistToVolume("Playlist Ambience Inside", CurrentAmbienceVolume, 0);
            MasterAudio.FadePlaylistToVolume("Playlist Ambience Outside", CurrentAmbienceVolume, 0);
            // Mute is set separately from volume, so a muted playlist still carries its stored
            // volume.
            if (isAmbienceMuted)
            {
                MasterAudio.MutePlaylist("Playlist Ambience Inside");
                MasterAudio.MutePlaylist("Playlist Ambience Outside");
            }
            else
            {
                MasterAudio.UnmutePlaylist("Playlist Ambience Inside");
                MasterAudio.UnmutePlaylist("Playlist Ambience Outside");
            }

          PreSetupVolume(SettingsConstants.MusicVolumeKey, SettingsConstants.MusicVolumeMutedKey, out CurrentMusicVolume, out var isMusicMuted);
            MasterAudio.FadePlaylistToVolume("Playlist Music",  CurrentMusicVolume, 0);
            if (isMusicMuted){
                MasterAudio.MutePlaylist("Playlist Music");
            }
            else
            {
                MasterAudio.UnmutePlaylist("Playlist Music");
            }

            PreSetupVolume(SettingsConstants.SfxVolumeKey, SettingsConstants.SfxVolumeMutedKey, out CurrentSfxVolume, out var isSfxMuted);
            MasterAudio.FadeBusToVolume("SFX", CurrentSfxVolume, 0);
            if (isSfxMuted)
            {
                MasterAudio.MuteBus("SFX");
            }
            else
            {
                MasterAudio.UnmuteBus("SFX");
            }

            // The master value is written both to the overall master level and to the playlist
            // master volume.
            MasterAudio.MasterVolumeLevel = CurrentMasterVolume;
            MasterAudio.PlaylistMasterVolume = CurrentMasterVolume;
            if (isMasterMuted)
            {
                MasterAudio.MuteEverything();
            }
        }

        /// <summary>
        /// Switches the ambience to the outside playlist and restores it to CurrentAmbienceVolume.
        /// Before any load, that volume is still 0.
        /// </summary>
        public static void ResetAmbiance()
        {
            MasterAudio.PausePlaylist("Playlist Ambience Inside");
            MasterAudio.UnpausePlaylist("Playlist Ambience Outside");
            MasterAudio.FadePlaylistToVolume("Playlist Ambience Outside", CurrentAmbienceVolume, 0);
        }

        /// <summary>
        /// A present slider key gives its stored float. A missing one gives DefaultMasterVolume for
        /// the master key and DefaultVolume for every other key. The mute flag is true only when
        /// the stored int is exactly 1. A stored 2 or a missing key both mean unmuted.
        /// </summary>
        private static void PreSetupVolume(string sliderKey, string toggleKey, out float volume, out bool isMuted)
        {
            if (SaveManager.HasKey(sliderKey))
            {
                volume = SaveManager.GetFloat(sliderKey, 0);
            }
            else
            {
                volume = sliderKey == SettingsConstants.MasterVolumeKey ? SettingsConstants.DefaultMasterVolume : SettingsConstants.DefaultVolume;
            }

            if (SaveManager.HasKey(toggleKey))
            {
                isMuted = SaveManager.GetInt(toggleKey, 0) == 1;
            }
            else
            {
                isMuted = false;
            }
        }

        /// <summary>
        /// Audio is loaded first, then the toggles, frame rate, graphics quality and skin. It ends
        /// by calling ChangeGameSkin, which needs the GameManager given to the constructor.
        /// </summary>
        public void LoadSettings()
        {
            LoadAudioSettings();
            

            // Same pattern for each toggle: a stored 1 turns it on, a stored 0 turns it off, and a
            // missing key turns it on.
            if (SaveManager.HasKey(SettingsConstants.CharacterAnimationKey))
                EnableCharacterAnimations = SaveManager.GetInt(SettingsConstants.CharacterAnimationKey, 0) == 1;
            else
                EnableCharacterAnimations = true;

            if (SaveManager.HasKey(SettingsConstants.BuildingAnimationKey))
                EnableBuildingAnimations = SaveManager.GetInt(SettingsConstants.BuildingAnimationKey, 0) == 1;
            else
                EnableBuildingAnimations = true;

            if (SaveManager.HasKey(SettingsConstants.TutorialKey))
                EnableTutorial = SaveManager.GetInt(SettingsConstants.TutorialKey, 0) == 1;
            else
                EnableTutorial = true;

            if (SaveManager.HasKey(SettingsConstants.OnlineEmojisKey))
                EnabledOnlineEmojis = SaveManager.GetInt(SettingsConstants.OnlineEmojisKey, 0) == 1;
            else
                EnabledOnlineEmojis = true;

            if (SaveManager.HasKey(SettingsConstants.ClickOutsideWindowsToCloseThemKey))
                EnableClickOutsideWindowsToCloseThem =
                    SaveManager.GetInt(SettingsConstants.ClickOutsideWindowsToCloseThemKey, 0) == 1;
            else
                EnableClickOutsideWindowsToCloseThem = true;

            // A missing key uses DefaultFps. An unrecognized stored value uses Fps30Value instead.
            int tempTarget;
            if (SaveManager.HasKey(SettingsConstants.FpsValueKey))
            {
                tempTarget = SaveManager.GetInt(SettingsConstants.FpsValueKey, 0);
                // The settings window's rates 30, 60, 120 and 240 are accepted; any other stored
                // rate, such as 45, falls back to 30 as the window shows it.
                switch (tempTarget)
                {
                    case SettingsConstants.Fps30Value:
                    case SettingsConstants.Fps60Value:
                    case SettingsConstants.Fps120Value:
                    case SettingsConstants.Fps240Value:
                        break;
                    default:
                        tempTarget = SettingsConstants.Fps30Value;
                        break;
                }
            }
            else
            {
                tempTarget = SettingsConstants.DefaultFps;
            }
            // Sets the engine's frame-rate target for the whole application.
            Application.targetFrameRate = tempTarget;

            // Only LowQualityValue turns high quality off. HighQualityValue, any other stored int
            // and a missing key all turn it on.
            if (SaveManager.HasKey(SettingsConstants.GraphicsQualityKey))
            {
                var tempQuality = SaveManager.GetInt(SettingsConstants.GraphicsQualityKey, 0);
                switch (tempQuality)
                {
                    case SettingsConstants.LowQualityValue:
                    {
                        EnableHighQualityGraphics = false;
                        break;
                    }
                    case SettingsConstants.HighQualityValue:
                    {
                        EnableHighQualityGraphics = true;
                        break;
                    }
                    default:
                        EnableHighQualityGraphics = true;
                        break;
                }
            }
            else
            {
                EnableHighQualityGraphics = true;
            }

            // A stored skin key overrides the calendar. Any unknown int maps to Default. Icelandic
            // is reachable only through the stored key, because the date check chooses only
            // Halloween or Christmas.
            var skin = Types.GameSkin.Default;
            if (SaveManager.HasKey(SettingsConstants.GameSkinKey))
            {
                var skinKey = SaveManager.GetInt(SettingsConstants.GameSkinKey, 0);
                skin = skinKey switch
                {
                    SettingsConstants.HalloweenSkin => Types.GameSkin.Halloween,
                    SettingsConstants.ChristmasSkin => Types.GameSkin.Christmas,
                    SettingsConstants.IcelandicSkin => Types.GameSkin.Icelandic,
                    _ => Types.GameSkin.Default
                };
            }
            else
            {
                // If either time zone exception is thrown inside this block, it is written to the
                // console and the skin falls back to Default.
                try
                {
                    // Uses local time. Halloween covers 28 to 31 October, since the end date is
                    // excluded. Christmas covers 1 to 31 December; the date alone is compared.
                    var now = DateTime.Now;
                    var halloweenBeginDate = new DateTime(now.Year, 10, 28);
                    var halloweenEndDate = new DateTime(now.Year, 11, 1);
                    var christmasBeginDate = new DateTime(now.Year, 12, 1);
                    var christmasEndDate = new DateTime(now.Year, 12, 31);

                    if (now >= halloweenBeginDate && now < halloweenEndDate)
                    {
                        skin = Types.GameSkin.Halloween;
                    }
                    else if (now >= christmasBeginDate && now.Date <= christmasEndDate)
                    {
                        skin = Types.GameSkin.Christmas;
                    }
                }
                catch (InvalidTimeZoneException e)
                {
                    Console.WriteLine(e);
                    skin = Types.GameSkin.Default;
                }
                catch (TimeZoneNotFoundException e)
                {
                    Console.WriteLine(e);
                    skin = Types.GameSkin.Default;
                }
            }

            // Runs even when the skin is Default, so the game always receives a skin at the end of
            // loading.
            _game.ChangeGameSkin(skin);
        }
    }
}
