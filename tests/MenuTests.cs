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
		public void TheNewGameChainLoadsTheLevelWithTheChoices_BackInTheMenuTheGameObjectIsTheSame()
		{
			StandIn.Reset(_dataPath);
			string loaded = null;
			Scenes.Hook();
			SceneManager.sceneLoaded += (scene, mode) => loaded = scene.name;
			SceneManager.LoadScene("Menu");
			OnScreen.Step();
			var game = GameObject.FindGameObjectWithTag("Game").GetComponent<GameManager>();

			Play(ref loaded, "LocalGame", "2 Players", "Avatar3", "Avatar1", "30 Seconds", "20 Weeks", "Competitive");
			Assert.Equal(new[] { AvatarType.Avatar3, AvatarType.Avatar1 }, game.PlayerShepherd.GetPlayers().OrderBy(p => p.Id).Select(p => p.AvatarType));
			Assert.Equal((TimeLimitType.Short, DifficultyType.Medium, GameMode.Competitive, false),
				(game.TimeLimit, GameManager.Difficulty, game.GameMode, game.IsAiGame));

			SceneManager.LoadScene("Menu");
			Play(ref loaded, "LocalGame", "1 Player", "Avatar2", "No Limit", "10 Weeks", "Yes");
			Assert.Same(game, GameObject.FindGameObjectsWithTag("Game").Single().GetComponent<GameManager>());
			Assert.Equal((2, true, GameMode.Peaceful), (game.PlayerCount, game.IsAiGame, game.GameMode));
			Assert.Equal(new[] { true, false }, game.PlayerShepherd.GetPlayers().Select(p => p.IsHuman));
		}

		private static void Play(ref string loaded, params string[] lines)
		{
			foreach (var line in lines) Assert.True(OnScreen.Do(line), line);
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

			Assert.True(OnScreen.Do("Settings"));
			Assert.True(game.SettingsVisibility);
			Assert.True(OnScreen.Do("Close"));
			Assert.False(game.SettingsVisibility);

			var chain = new[] { "LocalGame", "1 Player", "Avatar4", "1 Minute", "10 Weeks", "Back", "Start", "Back", "Start", "Back" };
			var screens = chain.Select(line => OnScreen.Do(line) && OnScreen.WaitFor("up") ? OnScreen.Describe().Split(':')[0] : line);
			Assert.Equal(new[] { "PlayerSelection", "AvatarSelection", "TimeLimitSelection", "DifficultySelection", "ChallengeCpu",
				"DifficultySelection", "TimeLimitSelection", "AvatarSelection", "PlayerSelection", "MainMenu" }, screens);
			Assert.Equal(headerPosition, header.anchoredPosition);
			Assert.False(game.IsAiGame);
		}
	}
}
