/*
 * Builds a level by playing the menus' new-game chain and checks the state the level sets up for
 * each player before and after the opening comic. NewGame is shared, and the other test classes
 * use it to reach a loaded level.
 */
using System;
using System.IO;
using System.Linq;
using Example;
using Level;
using Types;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
	public class LevelTests
	{
		private readonly string _dataPath = Path.Combine(Path.GetTempPath(), "level-" + Guid.NewGuid());

		/// <summary>Plays the menus' new-game chain from the main menu and returns the level once it has loaded.</summary>
		public static LevelManager NewGame(string dataPath, params string[] lines)
		{
			StandIn.Reset(dataPath);
			Scenes.Hook();
			SceneManager.LoadScene("Menu");
			// Each line is asserted with itself as the message, so a failure names the button that
			// could not be pressed.
			foreach (var line in lines) Assert.True(OnScreen.Do(line), line);
			// At most 120 frames wait for the level scene, then one more frame passes before the
			// Level-tagged object is looked up.
			for (var frame = 0; frame < 120 && SceneManager.GetActiveScene().name != "Main - 2D"; frame++) OnScreen.Step();
			OnScreen.Step();
			return GameObject.FindGameObjectWithTag("Level").GetComponent<LevelManager>();
		}

		[Fact]
		public void TheLevelSetsUpEveryPlayer_DismissingTheComicDealsTheFirstPlayersWeekendCards()
		{
			var level = NewGame(_dataPath, "LocalGame", "3 Players", "Avatar2", "Avatar6", "Avatar4", "No Limit", "10 Weeks", "Peaceful", "No");
			var players = level.Game.PlayerShepherd.GetPlayers();
			var missions = level.MissionManager.CurrentMissions.Select(m => m.Id).ToArray();
			Assert.Equal(3, missions.Distinct().Count());
			foreach (var player in players)
			{
				// Every player starts with job 0, the starting education finished, the starting
				// apartment itself, the starting clothes and the missions in the level's order.
				Assert.Equal(0, player.CurrentJob.Id);
				Assert.True(player.Educations.HasFinished(level.PlayerManager.StartingEducation.Type));
				Assert.Same(level.PlayerManager.StartingApartment, player.CurrentApartment);
				Assert.Equal(level.PlayerManager.StartingClothes.Type, player.Clothes.Current);
				Assert.Equal(missions, player.Missions.Keys.OrderBy(id => Array.IndexOf(missions, id)));
				Assert.Equal(player == players[0], level.MapManager.Avatars[player.AvatarType].gameObject.activeSelf);
			}
			// Four tokens, one shown for each of the three players.
			Assert.Equal(new[] { true, true, true, false }, level.PlayerManager.Tokens.Select(t => t.gameObject.activeSelf));
			Assert.False(level.ActivityManager.CardsAreVisible);

			// Dismissing the comic hides the loading screen and deals the first player one
			// face-down weekend card with a full 240 on the clock.
			Assert.True(OnScreen.Do("MenuSelect"));
			OnScreen.WaitFor("MenuSelect");
			Assert.True(level.LoadingScreenHider.IsHidden);
			Assert.Single(players[0].WeekendStack);
			Assert.Contains("Card 1: face down k_card_", OnScreen.Describe());
			Assert.Equal(240, players[0].TimePiece.TimeLeft);
		}
	}
}
