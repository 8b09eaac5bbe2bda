/*
 * Drives the settings window through OnScreen commands, either a control name or "Control =
 * value". The tests check the effects on MasterAudio, the screen, localization, skins and
 * CurrentSettings, and read PlayerPrefs.json from a temp path owned by the test to see what Close
 * saved. Start either loads Menu directly or builds the bootstrap scene. In the bootstrap case it
 * answers the language picker only when the first-time key is missing, so one helper serves both
 * the first start and later starts within the same test.
 */
using System;
using System.IO;
using System.Linq;
using DarkTonic.MasterAudio;
using Example;
using Game;
using I2.Loc;
using Menus;
using Settings;
using Spines;
using Tutorial;
using Types;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
	public class SettingsTests
	{
		/// <summary>
		/// A new folder per test instance, so each test begins with no saved prefs.
		/// </summary>
		private readonly string _dataPath = Path.Combine(Path.GetTempPath(), "settings-" + Guid.NewGuid());

		/// <summary>A start of the player at the main menu; with the bootstrap, through the language picker
		/// (on the first start) and the loading canvas.</summary>
		private GameManager Start(bool bootstrap = false)
		{
			StandIn.Reset(_dataPath);
			Scenes.Hook();
			if (bootstrap)
			{
				BootstrapScene.Build();
				// Only a first start shows the picker; the second bootstrap start in the
				// persistence test finds the key and skips it.
				if (!SaveManager.HasKey("LanguageSetForTheFirstTime")) Play("English");
				// Up to 600 frames to pass through the loading canvas into Menu.
				for (var frame = 0; frame < 600 && SceneManager.GetActiveScene().name != "Menu"; frame++) OnScreen.Step();
			}
			else SceneManager.LoadScene("Menu");
			// One frame after the Menu load, before the GameManager is looked up.
			OnScreen.Step();
			return GameObject.FindGameObjectWithTag("Game").GetComponent<GameManager>();
		}

		private static void Play(params string[] lines)
		{
			// The command is passed as the failure message, so a failed step names the control
			// that was not found.
			foreach (var line in lines) Assert.True(OnScreen.Do(line), line);
		}

		/// <summary>
		/// GameObject.Find only returns active objects, so the named control must be on screen.
		/// </summary>
		private static T Control<T>(string name) where T : Component => GameObject.Find(name).GetComponent<T>();

		private string Saved() => File.ReadAllText(Path.Combine(_dataPath, "PlayerPrefs.json"));

		[Fact]
		public void AudioSlidersAndMutesSetEveryLevel_DefaultResetsThem_CloseSavesAndReturnsToTheMainMenu()
		{
			Start();
			Play("Settings", "MasterVolumeSlider = 0.5", "SfxVolumeSlider = 0.3", "MusicVolumeToggle");
			// The master slider sets both MasterVolumeLevel and PlaylistMasterVolume, so both read
			// 0.5.
			Assert.Equal((0.5f, 0.5f, 0.3f), (MasterAudio.MasterVolumeLevel, MasterAudio.PlaylistMasterVolume, MasterAudio.GrabBusByName("SFX").volume));
			Assert.True(PlaylistController.InstanceByName("Playlist Music").isMuted);
			// Muting music moves its slider to 0.
			Assert.Equal(0f, Control<Slider>("MusicVolumeSlider").value);
			// Dragging the muted slider unmutes it; the next drag applies as well.
			Play("MusicVolumeSlider = 0.2", "MusicVolumeSlider = 0.3");
			Assert.False(PlaylistController.InstanceByName("Playlist Music").isMuted);
			Assert.Equal(0.3f, PlaylistController.InstanceByName("Playlist Music").PlaylistVolume);

			Play("SfxVolumeToggle");
			Assert.True(MasterAudio.GrabBusByName("SFX").isMuted);
			Play("Default");
			// Default restores master volume to 1 and SFX to 0.8 and clears both mutes.
			Assert.Equal((1f, 0.8f), (MasterAudio.MasterVolumeLevel, MasterAudio.GrabBusByName("SFX").volume));
			Assert.False(PlaylistController.InstanceByName("Playlist Music").isMuted);
			Assert.False(MasterAudio.GrabBusByName("SFX").isMuted);

			Play("SfxVolumeSlider = 0.6", "Close");
			// Close writes the 0.6 SFX volume to the prefs file and returns to the main menu.
			Assert.Contains("\"7\":0.6", Saved());
			Assert.StartsWith("MainMenu: [LocalGame]", OnScreen.Describe());
		}

		[Fact]
		public void VideoChangesAskToKeepOrRevert_FpsIsApplied_DefaultKeepsTheRefreshRate()
		{
			Start();
			Play("Settings", "Video", "FpsDropdown = 120");
			Assert.Equal(120, Application.targetFrameRate);

			Play("ScreenDropdown = 2");
			// A window mode change applies at once and raises the keep-or-revert prompt.
			Assert.Equal(FullScreenMode.Windowed, Screen.fullScreenMode);
			Play("RcpNo");
			// RcpNo restores FullScreenWindow and closes the prompt.
			Assert.Equal(FullScreenMode.FullScreenWindow, Screen.fullScreenMode);
			Assert.DoesNotContain("RcpNo", OnScreen.Describe());

			Play("ResolutionDropdown = 1280 x 720", "RcpYes");
			// Advancing 31 seconds shows that a confirmed resolution stays in place.
			StandIn.Run(31f);
			Assert.Equal((1280, 720), (Screen.width, Screen.height));

			Play("ResolutionDropdown = 1600 x 900");
			// The unconfirmed 1600 x 900 reverts to the kept 1280 x 720 once 31 seconds pass.
			StandIn.Run(31f);
			Assert.Equal((1280, 720), (Screen.width, Screen.height));

			Play("Default");
			// Default sets 60 fps and leaves the refresh rate at 60.
			Assert.Equal((60, 60), (Application.targetFrameRate, Screen.currentResolution.refreshRate));
		}

		[Fact]
		public void AResolutionPickedAfterALanguageChangeKeepsTheWindowMode()
		{
			Start();
			// Windowed mode is confirmed, the language is changed, then a resolution is picked,
			// and windowed mode must still hold afterwards.
			Play("Settings", "Video", "ScreenDropdown = 2", "RcpYes", "Gameplay", "LanguageDropdown = German", "Video", "ResolutionDropdown = 1280 x 720", "RcpYes");
			Assert.Equal(FullScreenMode.Windowed, Screen.fullScreenMode);
		}

		[Fact]
		public void GameplayChangesTakeEffectAtOnce_DefaultResetsOnlyTheVisiblePanel()
		{
			var game = Start();
			Play("Settings", "Video", "CharacterAnimationToggle", "Gameplay", "LanguageDropdown = German", "SkinDropdown = k_ui_halloween",
				"EnableTutorialToggle", "EnableOnlineEmojisToggle", "ClickOutsideWindowsToCloseThem");
			Assert.Equal("German", LocalizationManager.CurrentLanguage);
			Assert.Equal(GameSkin.Halloween, game.GameSkin);
			Assert.Equal("Background Halloween", Control<Image>("Background").sprite.name);
			Assert.Equal("Halloween", Control<Spine.Unity.SkeletonAnimation>("MenuSpine").Skeleton.Skin.Name);
			var settings = CurrentSettings.Instance;
			// Each toggle flipped its default, so all four read false.
			Assert.False(TutorialManager.ShowTutorials || settings.EnableCharacterAnimations || settings.EnabledOnlineEmojis || settings.EnableClickOutsideWindowsToCloseThem);

			Play("Default");
			Assert.Equal("English", LocalizationManager.CurrentLanguage);
			Assert.True(TutorialManager.ShowTutorials && settings.EnabledOnlineEmojis && settings.EnableClickOutsideWindowsToCloseThem);
			// Default on the Gameplay panel leaves the Video panel's character animation off, and
			// the skin stays Halloween as well.
			Assert.False(settings.EnableCharacterAnimations);
			Assert.Equal(GameSkin.Halloween, game.GameSkin);
		}

		[Fact]
		public void SavedSettingsAreAppliedAtTheNextStartAndShownInTheWindow()
		{
			Start(bootstrap: true);
			Play("Settings", "MasterVolumeSlider = 0.4", "MusicVolumeToggle", "SfxVolumeSlider = 0.2", "Video", "FpsDropdown = 120",
				"ScreenDropdown = 2", "RcpYes", "ResolutionDropdown = 1600 x 900", "RcpYes", "CharacterAnimationToggle", "LargeCursorToggle",
				"Gameplay", "LanguageDropdown = French", "SkinDropdown = k_ui_icelandic", "EnableTutorialToggle", "Close");
			// Language and resolution are reset by hand, so the values seen after the next start
			// can only come from the saved settings.
			LocalizationManager.CurrentLanguage = "English";
			Screen.SetResolution(1920, 1080, FullScreenMode.FullScreenWindow);

			var game = Start(bootstrap: true);
			Assert.Equal((0.4f, 0.2f), (MasterAudio.MasterVolumeLevel, MasterAudio.GrabBusByName("SFX").volume));
			// The music mute is saved and reapplied, not only the slider levels.
			Assert.True(PlaylistController.InstanceByName("Playlist Music").isMuted);
			Assert.Equal((120, 1600, 900, FullScreenMode.Windowed), (Application.targetFrameRate, Screen.width, Screen.height, Screen.fullScreenMode));
			Assert.Equal(("French", GameSkin.Icelandic), (LocalizationManager.CurrentLanguage, game.GameSkin));
			Assert.Equal("Background Icelandic", Control<Image>("Background").sprite.name);
			Assert.False(CurrentSettings.Instance.EnableTutorial || CurrentSettings.Instance.EnableCharacterAnimations);

			Play("Settings");
			// The reopened window shows the saved values, with the muted music slider at 0.
			Assert.Contains("[MasterVolumeSlider = 0.4] [MasterVolumeToggle off] [MusicVolumeSlider = 0] [MusicVolumeToggle on]", OnScreen.Describe());
			Play("Video");
			Assert.Contains("[ScreenDropdown = k_ui_windowed] [ResolutionDropdown = 1600 x 900] [FpsDropdown = 120] [BuildingAnimationToggle on] [CharacterAnimationToggle off] [LargeCursorToggle on]", OnScreen.Describe());
			Play("Gameplay");
			Assert.Contains("[EnableTutorialToggle off] [LanguageDropdown = French] [SkinDropdown = k_ui_icelandic]", OnScreen.Describe());

			// An unknown saved fps is applied and shown as 30.
			SaveManager.SetInt("8", 45);
			// Written to disk so the next Start reads the value.
			SaveManager.Save();
			// A plain Menu start, without the bootstrap, also applies the saved fps.
			Start();
			Assert.Equal(30, Application.targetFrameRate);
			Play("Settings", "Video");
			Assert.Contains("[FpsDropdown = 30]", OnScreen.Describe());
		}

		[Fact]
		public void FromTheInGameMenuChangesApply_CloseSavesAndReturnsToIt_TheIcelandicSkinRenamesCluckersAsItOpensAndWhileOpen()
		{
			var level = LevelTests.NewGame(_dataPath, "LocalGame", "2 Players", "Avatar3", "Avatar1", "No Limit", "10 Weeks", "Competitive");
			// Three selects clear the screens at the start of the match so the in-game menu can be
			// opened.
			for (var i = 0; i < 3; i++) Assert.True(OnScreen.Do("MenuSelect"));
			Play("Menu", "Settings", "MasterVolumeSlider = 0.5", "Gameplay", "SkinDropdown = k_ui_icelandic", "Close");
			Assert.Equal((0.5f, GameSkin.Icelandic), (MasterAudio.MasterVolumeLevel, level.Game.GameSkin));
			// Closing settings from the in-game menu also saves to the prefs file.
			Assert.Contains("\"4\":0.5", Saved());
			Assert.Contains("\"GameSkinKey\":3", Saved());
			Assert.Contains("In Game Menu: [Continue] [Settings] [ExitToMainMenu] [ExitGame]", OnScreen.Describe());
			// Close returns to the in-game menu and hides the settings window.
			Assert.False(level.Game.SettingsVisibility);

			Play("Continue");
			LooksTests.Enter(level, BuildingType.FastFood);
			// With the Icelandic skin, the cluckers_burger item opens with the k_item_ss_soup
			// label.
			Assert.Contains("[cluckers_burger \"k_item_ss_soup $12\"]", OnScreen.Describe());
			Play("Menu", "Settings", "Gameplay", "SkinDropdown = k_ui_default", "Close");
			// Switching back to the default skin while the building stays open relabels the item
			// immediately.
			Assert.Contains("[cluckers_burger \"k_item_cluckers_burger $12\"]", OnScreen.Describe());
		}
	}
}
