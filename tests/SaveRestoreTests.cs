/*
 * Drives the game through scripted on-screen input to check saving and restoring a match. Each
 * test starts a match, plays a hand, and presses U to write Game_000.sav under a temp data path
 * owned by the test instance. Restore then reloads the Menu scene in restore mode and steps frames
 * until the main scene is active. State flattens players, week, mode and pending next-week data
 * into one string, so a saved match and its restored copy are compared with a single equality.
 * Frame loops are capped at 120 or 600 frames, so a stuck condition fails the assertions that
 * follow instead of hanging.
 */
using System;
using System.IO;
using System.Linq;
using Example;
using Game;
using Level;
using Saves;
using Types;
using UnityEngine;
using UnityEngine.SceneManagement;
using Utils;
using Xunit;

namespace Tests
{
	public class SaveRestoreTests
	{
		/// <summary>
		/// xUnit builds a new instance for every test, so each test gets its own folder from a
		/// fresh Guid and no save file carries over.
		/// </summary>
		private readonly string _dataPath = Path.Combine(Path.GetTempPath(), "restore-" + Guid.NewGuid());

		/// <summary>
		/// Looked up on every access, because a restore loads a new scene and a LevelManager read
		/// earlier belongs to the old one.
		/// </summary>
		private static LevelManager Level => GameObject.FindGameObjectWithTag("Level").GetComponent<LevelManager>();

		/// <summary>Turns the dealt card over and puts the hand away, back to the board.</summary>
		private static void PlayHand(LevelManager level)
		{
			// Both selects must match a control on screen, since Do returns false otherwise.
			Assert.True(OnScreen.Do("MenuSelect"));
			Assert.True(OnScreen.Do("MenuSelect"));
			// Waits up to 600 frames for the cards to leave; if they never do, the loop just ends
			// and later assertions catch it.
			for (var frame = 0; frame < 600 && level.ActivityManager.CardsAreVisible; frame++) OnScreen.Step();
		}

		/// <summary>The current player's round ends: the avatar walks home and the next player's hand is played.</summary>
		private static void EndRound(LevelManager level)
		{
			level.PlayerManager.SetNextPlayer();
			// Waits for the next player's cards to appear first, otherwise PlayHand would press
			// select while the avatar is still walking.
			for (var frame = 0; frame < 600 && !level.ActivityManager.CardsAreVisible; frame++) OnScreen.Step();
			PlayHand(level);
		}

		/// <summary>Starts the Menu scene as the example's --restore does and returns the level once loaded.</summary>
		private LevelManager Restore()
		{
			// Given the same data path the match was saved under, so the Game_000.sav written by U
			// is the file the menu finds.
			StandIn.Reset(_dataPath);
			// Set before the scene loads; the CPU test expects the restored AiDirector path to
			// keep its CPU Brains/Short/ prefix.
			GameManager.Difficulty = DifficultyType.Short;
			Scenes.Hook();
			// RestoreOnMenu must come after Hook and before LoadScene, so the Menu scene comes up
			// already in restore mode.
			Scenes.RestoreOnMenu();
			SceneManager.LoadScene("Menu");
			for (var frame = 0; frame < 120 && SceneManager.GetActiveScene().name != "Main - 2D"; frame++) OnScreen.Step();
			// One extra frame after the scene switch, so the new scene has run once before Level
			// is looked up.
			OnScreen.Step();
			return Level;
		}

		private static string State(LevelManager level)
		{
			var players = level.Game.PlayerShepherd.GetPlayers().Select(p =>
				$"{p.Id} {p.AvatarType} ${p.Wallet.Funds} job {p.CurrentJob.Id} " +
				$"degrees {string.Join(",", p.Educations.GetDegrees().Select(d => $"{d.Education.Type}:{d.Progress}:{d.Finished}"))} " +
				$"items {string.Join(",", p.Appliances.GetAll().Select(a => a.Id))} " +
				$"pet {p.CurrentPet.Info.Id} max {p.CurrentPet.MaxHealth}/{p.CurrentPet.MaxHappiness} food {p.CurrentPet.FoodCount}/{p.CurrentPet.FoodQueue.Count} " +
				$"missions {string.Join(",", p.Missions.Values.Select(m => m.Id + ":" + m.Value))}");
			// The pending next-week data holds bought hexes and zombie crime wave entries, so
			// including it checks that interactions queued for next week survive the save.
			var week = level.InteractionManager._nextWeekData;
			return string.Join("\n", players) +
				$"\nweek {level.WeekManager.WeekCount} player {level.PlayerManager._currentPlayerNum} " +
				$"{GameManager.Difficulty} {level.Game.GameMode} {level.Game.TimeLimit} ai {level.Game.IsAiGame} seed {level.PetManager.PetSeed} " +
				$"missions {string.Join(",", level.MissionManager.CurrentMissions.Select(m => m.Id))} " +
				$"hexes {string.Join(",", week.BoughtHexes.Select(h => h.Key + ":" + h.Value))} " +
				$"zombies {string.Join(",", week.ZombieCrimeWaveData.Select(z => $"{z.AffectedPlayerId}:{z.ZombieType}:{z.Value}:{z.PetWillCancel}"))}";
		}

		[Fact]
		public void PressingUWritesTheMatchAsVersionLineAndJson()
		{
			// The one-hand match is enough to have players and missions to compare against the
			// file.
			var level = LevelTests.NewGame(_dataPath, "LocalGame", "2 Players", "Avatar3", "Avatar1", "No Limit", "10 Weeks", "Competitive");
			PlayHand(level);

			Assert.True(OnScreen.Do("key U"));
			OnScreen.Step();

			var file = File.ReadAllText(Path.Combine(_dataPath, "Game_000.sav"));
			// On disk the save is neither the version line nor plain JSON field names; only the
			// result of Wolfenstein3D.Blazkowicz starts with "{1}\n".
			Assert.False(file.StartsWith("{1}"));
			Assert.DoesNotContain("CurrentWeek", file);
			var text = Wolfenstein3D.Blazkowicz(file);
			Assert.StartsWith("{1}\n", text);
			// Substring(4) drops the four characters of "{1}\n", leaving the JSON for JsonUtility.
			var save = JsonUtility.FromJson<SaveGameData>(text.Substring(4));
			Assert.Equal(level.Game.PlayerShepherd.GetPlayers().Select(p => p.Id), save.Players.Select(p => p.Id));
			Assert.Equal(level.MissionManager.CurrentMissions.Select(m => m.Id), save.Missions);
			Assert.True(save.Competitive);
		}

		[Fact]
		public void ARestoredMatchHasTheSavedStateAndResumesAtTheSavedPlayersRound()
		{
			// Player 0's funds, job, education, appliance, pet, food and mission progress are all
			// changed before saving, so every part of State has a non-default value to compare.
			var level = LevelTests.NewGame(_dataPath, "LocalGame", "2 Players", "Avatar3", "Avatar1", "No Limit", "20 Weeks", "Competitive");
			PlayHand(level);
			var events = level.EventManager;
			var items = level.ItemManager;
			level.PlayerManager.AddFunds(1000);
			events.PlayerApplyingForJob(level.JobManager.GetJob(3), 10);
			var college = level.EducationManager.GetEducationForType(EducationType.JuniorCollege);
			events.PlayerApplyingForEducation(college, college.Cost, 10);
			events.PlayerStudying(college, 10);
			events.PlayerBuyingAppliance(items.GetApartmentItem(5), 100, 10);
			var pet = items.GetPetItem(78);
			pet.PetId = level.PetManager.GetRandomizedAvailablePets()[0].Id;
			events.PlayerBuyingPet(pet, 100, 10);
			events.PlayerBuyingPetFood(items.GetPetFoodItem(95), 10, 10);
			// Picks the first current mission of neither excluded type, so AddToMission adds 1000
			// to a mission that State will print.
			var mission = level.MissionManager.CurrentMissions.First(m => m.Type != MissionType.FastestToFinishTheRound && m.Type != MissionType.MuggedTheMostValue);
			level.PlayerManager.AddToMission(mission.Type, 1000);
			// With two players, three round ends go from player 0 to 1, back to 0, then to 1
			// again, which leaves week 1 with player 1, as the assertion below checks.
			EndRound(level);
			EndRound(level);
			EndRound(level);
			level.InteractionManager.PlayerBoughtHex(PlayerInteractionManager.ZombieCrimeWaveId, "1");
			Assert.True(OnScreen.Do("key U"));
			OnScreen.Step();
			var saved = State(level);
			Assert.Contains("week 1 player 1 ", saved);

			level = Restore();

			Assert.True(level.Game.IsRestoredGame);
			// Equal strings mean every field State prints came back from the file unchanged.
			Assert.Equal(saved, State(level));
			// After one select and the wait, the saved player's round resumes: player index 1 must
			// be current, its cards shown, its weekend stack non-empty and its avatar active on
			// the map.
			Assert.True(OnScreen.Do("MenuSelect"));
			OnScreen.WaitFor("MenuSelect");
			var current = level.PlayerManager.CurrentPlayer;
			Assert.Same(level.Game.PlayerShepherd.GetPlayers()[1], current);
			Assert.True(level.ActivityManager.CardsAreVisible && current.WeekendStack.Count > 0);
			Assert.True(level.MapManager.Avatars[current.AvatarType].gameObject.activeSelf);
		}

		[Fact]
		public void AMatchAgainstTheCpuComesBackWithTheCpuPlayingTheSavedRecording()
		{
			var level = LevelTests.NewGame(_dataPath, "LocalGame", "1 Player", "Avatar2", "No Limit", "10 Weeks", "Yes");
			// The path is recorded before saving, so the restored AiDirector must load exactly the
			// same recording.
			var path = level.AiDirector.AiPath;
			Assert.StartsWith("CPU Brains/Short/", path);
			PlayHand(level);
			Assert.True(OnScreen.Do("key U"));
			OnScreen.Step();

			level = Restore();

			Assert.True(level.Game.IsAiGame);
			Assert.True(level.AiDirector.enabled);
			Assert.Equal(path, level.AiDirector.AiPath);
		}

		[Fact]
		public void ARestoreWithoutASaveFileStartsANewGame()
		{
			// The fresh data path has no Game_000.sav, so the restore flag set below has nothing
			// to load.
			StandIn.Reset(_dataPath);
			Scenes.Hook();
			SceneManager.LoadScene("Menu");
			foreach (var line in new[] { "LocalGame", "2 Players", "Avatar3", "Avatar1", "No Limit", "10 Weeks" }) Assert.True(OnScreen.Do(line), line);
			// Set after the week choice and before Competitive, the choice that starts the match,
			// so the game sees a restore request without a save file.
			GameObject.FindGameObjectWithTag("Game").GetComponent<GameManager>().IsRestoredGame = true;
			Assert.True(OnScreen.Do("Competitive"));
			for (var frame = 0; frame < 120 && SceneManager.GetActiveScene().name != "Main - 2D"; frame++) OnScreen.Step();
			OnScreen.Step();

			Assert.False(Level.Game.IsRestoredGame);
			// Falling back to a new game clears the flag and deals each player 3 fresh missions.
			Assert.All(Level.Game.PlayerShepherd.GetPlayers(), p => Assert.Equal(3, p.Missions.Count));
		}
	}
}
