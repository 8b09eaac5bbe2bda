/*
 * Walks the main menu's screens with named buttons and with keys, and checks the choices that
 * reach the game and how Back and Start step back through the chain. Play presses a chain and
 * waits for the level scene through the sceneLoaded handler the test adds.
 */
using System;
using System.IO;
using System.Linq;
using Example;
using Game;
using Types;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
	public class MenuTests
	{
		private readonly string _dataPath = Path.Combine(Path.GetTempPath(), "menu-" + Guid.NewGuid());

		[Fact]
		public void TheNewGameChainLoadsTheLevelWithTheChoices_BackInTheMenuTheGameObjectIsTheSameAndTheKeysWalkTheChain()
		{
			StandIn.Reset(_dataPath);
			string loaded = null;
			Scenes.Hook();
			// The handler writes the test's local loaded; Play takes it by ref, so it resets and
			// reads that same variable.
			SceneManager.sceneLoaded += (scene, mode) => loaded = scene.name;
			SceneManager.LoadScene("Menu");
			OnScreen.Step();
			// The Game-tagged GameManager is read once and compared later, to show that it
			// survives the return to the menu.
			var game = GameObject.FindGameObjectWithTag("Game").GetComponent<GameManager>();

			// 30 Seconds maps to the Short time limit and 20 Weeks to the Medium difficulty.
			Play(ref loaded, "LocalGame", "2 Players", "Avatar3", "Avatar1", "30 Seconds", "20 Weeks", "Competitive");
			Assert.Equal(new[] { AvatarType.Avatar3, AvatarType.Avatar1 }, game.PlayerShepherd.GetPlayers().OrderBy(p => p.Id).Select(p => p.AvatarType));
			Assert.Equal((TimeLimitType.Short, DifficultyType.Medium, GameMode.Competitive, false),
				(game.TimeLimit, GameManager.Difficulty, game.GameMode, game.IsAiGame));

			// By keys: each screen selects its first button, the arrows move the selection and MenuSelect presses it.
			SceneManager.LoadScene("Menu");
			// The key-only chain ends with Avatar2, no time limit, the short difficulty and a
			// peaceful two-player game against the computer.
			Play(ref loaded, "MenuSelect", "MenuSelect", "down", "MenuSelect", "down", "down", "down", "MenuSelect", "MenuSelect", "MenuSelect");
			Assert.Equal(AvatarType.Avatar2, game.PlayerShepherd.GetPlayers()[0].AvatarType);
			Assert.Equal((TimeLimitType.NoLimit, DifficultyType.Short), (game.TimeLimit, GameManager.Difficulty));
			// Exactly one Game-tagged object exists, and it is the same instance as before.
			Assert.Same(game, GameObject.FindGameObjectsWithTag("Game").Single().GetComponent<GameManager>());
			Assert.Equal((2, true, GameMode.Peaceful), (game.PlayerCount, game.IsAiGame, game.GameMode));
			Assert.Equal(new[] { true, false }, game.PlayerShepherd.GetPlayers().Select(p => p.IsHuman));
		}

		private static void Play(ref string loaded, params string[] lines)
		{
			foreach (var line in lines) Assert.True(OnScreen.Do(line), line);
			// loaded is cleared after the lines, then up to 120 frames wait for a scene name,
			// which must be the level's.
			loaded = null;
			for (var frame = 0; frame < 120 && loaded == null; frame++) OnScreen.Step();
			Assert.Equal("Main - 2D", loaded);
		}

		[Fact]
		public void BackButtonsAndCancelStepBackThroughTheChain_TheMainMenuHeaderReturnsToItsPlace()
		{
			StandIn.Reset(_dataPath);
			Scenes.Hook();
			SceneManager.LoadScene("Menu");
			OnScreen.Step();
			var game = GameObject.FindGameObjectWithTag("Game").GetComponent<GameManager>();
			var header = (RectTransform)GameObject.Find("MainMenu").transform.Find("Header");
			var headerPosition = header.anchoredPosition;

			// The settings window by keys: down from its Audio tab to the master slider, its mute, and MenuSelect.
			foreach (var line in new[] { "down", "down", "MenuSelect", "down", "down", "MenuSelect" }) Assert.True(OnScreen.Do(line), line);
			Assert.True(game.SettingsVisibility);
			OnScreen.Step();
			Assert.Contains("[MasterVolumeToggle on]", OnScreen.Describe());
			Assert.True(OnScreen.Do("Close"));
			Assert.False(game.SettingsVisibility);

			var chain = new[] { "LocalGame", "1 Player", "Avatar4", "1 Minute", "10 Weeks", "Back", "Start", "Back", "Start", "Back" };
			// Select is lazy, so the lines are pressed as Assert.Equal enumerates them; each entry
			// is the screen name before the first colon of Describe, or the line itself when the
			// press or the wait failed, which marks the failing step.
			var screens = chain.Select(line => OnScreen.Do(line) && OnScreen.WaitFor("up") ? OnScreen.Describe().Split(':')[0] : line);
			// Start steps back just as Back does.
			Assert.Equal(new[] { "PlayerSelection", "AvatarSelection", "TimeLimitSelection", "DifficultySelection", "ChallengeCpu",
				"DifficultySelection", "TimeLimitSelection", "AvatarSelection", "PlayerSelection", "MainMenu" }, screens);
			// The header is back where it was.
			Assert.Equal(headerPosition, header.anchoredPosition);
			Assert.False(game.IsAiGame);
		}
	}
}
