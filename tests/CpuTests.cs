using System;
using System.IO;
using System.Linq;
using AI;
using Debugs;
using Events;
using Example;
using Game;
using Level;
using Types;
using Types.Comparers;
using UnityEngine;
using UnityEngine.SceneManagement;
using Utils;
using Xunit;

namespace Tests
{
	public class CpuTests
	{
		private readonly string _dataPath = Path.Combine(Path.GetTempPath(), "cpu-" + Guid.NewGuid());

		private static AiGame Read(string text) => JsonUtility.FromJson<AiGame>(Wolfenstein3D.Blazkowicz(text));

		/// <summary>
		/// Plays a one-player game of the length for some weeks while AiRecorder records it, and
		/// returns the saved file. Each week the player turns the hand, walks into the burger bar,
		/// (as the buildings' buttons call EventManager) applies for the cook's job in the first
		/// week, works, eats, relaxes, studies and deposits 20, and leaves; in the last week the player is handed the length's
		/// targets, so the week ends in victory.
		/// </summary>
		public static string RecordGame(string dataPath, string folder, string length, int weeks)
		{
			var level = LevelTests.NewGame(dataPath, "LocalGame", "1 Player", "Avatar2", "No Limit", length, "No");
			var player = level.Game.PlayerShepherd.GetPlayers().Single();
			level.AiRecorder.Folder = folder;
			level.AiRecorder.StartRecording();
			var events = EventManager.Instance;
			Assert.True(OnScreen.Do("MenuSelect"));
			for (var week = 0; week < weeks; week++)
			{
				TurnTests.PlayHand(level);
				events.PlayerMoving(BuildingType.FastFood);
				for (var frame = 0; frame < 600 && level.BuildingManager.CurrentOpenBuildingMenu == null; frame++) StandIn.Step(1f / 60f);
				if (week == 0) events.PlayerApplyingForJob(level.JobManager.GetJob(1));
				events.PlayerPerformingWork(player.CurrentJob.Location);
				events.PlayerBuyingFoodItem(level.ItemManager.FastFoodItems[0]);
				events.PlayerRelaxing();
				events.PlayerStudying(level.PlayerManager.StartingEducation);
				events.PlayerBankDeposit(20);
				if (week == weeks - 1)
				{
					var targets = level.Difficulty.GetVictoryCondition(Game.GameManager.Difficulty);
					player.Health.AddScore(targets.Health);
					player.Happiness.AddScore(targets.Happiness);
					player.Wallet.AddFunds(targets.Wealth);
					player.Educations.GetDegrees().First().Progress += targets.Education;
				}
				Assert.True(OnScreen.Click("Exit"));
				events.PlayerIsOutOfTime();
				for (var frame = 0; frame < 120 && level.WeekManager.WeekCount == week; frame++) StandIn.Step(1f / 60f);
			}
			Assert.True(level.WeekManager.HasWinner());
			level.AiRecorder.StopRecording();
			return level.AiRecorder.Save();
		}

		[Fact]
		public void AiRecorderRecordsEachRoundOfAPlayedGame_ItsHandJobsSalesActionsAndScores()
		{
			var folder = Path.Combine(_dataPath, "CPU Brains");
			var path = RecordGame(_dataPath, folder, "20 Weeks", 2);
			var level = GameObject.FindGameObjectWithTag("Level").GetComponent<LevelManager>();
			var player = level.Game.PlayerShepherd.GetPlayers().Single();

			Assert.Equal(Path.Combine(folder, "Medium"), Path.GetDirectoryName(path));
			var game = Read(File.ReadAllText(path));
			Assert.Equal((int)DifficultyType.Medium, game.GameLength);
			Assert.Equal(2, game.Rounds.Count);
			Assert.Equal(level.InvestmentManager.InvestmentSource.Keys, game.InvestmentKeys);
			Assert.Equal(level.InvestmentManager.InvestmentSource.Values, game.InvestmentValues);
			var last = game.Rounds[1];
			Assert.Equal(new[] { ActionType.Move, ActionType.Work, ActionType.Buy, ActionType.Relax, ActionType.Study, ActionType.Deposit, ActionType.Exit },
				last.RoundActions.Select(a => a.ActionType));
			Assert.Equal((int)BuildingType.FastFood, last.RoundActions.Last().Value);
			Assert.Equal((player.Health.Score, player.Happiness.Score), (last.HealthScore, last.HappinessScore));
			Assert.True(last.WealthScore >= 5000 && last.EducationScore >= 50);
			Assert.NotEmpty(game.Rounds[0].WeekActivities);
		}

		[Fact]
		public void AOnePlayerGameAgainstTheCpu_TheCpuPlaysItsRecordingWeekByWeekAndWinsWhenItDid()
		{
			var level = LevelTests.NewGame(_dataPath, "LocalGame", "1 Player", "Avatar3", "No Limit", "10 Weeks", "Yes");
			var (human, cpu) = (level.Game.PlayerShepherd.GetPlayers()[0], level.Game.PlayerShepherd.GetPlayers()[1]);
			Assert.True(level.AiDirector.enabled);
			Assert.StartsWith("CPU Brains/Short/", level.AiDirector.AiPath);
			var recording = Read(Resources.Load<TextAsset>(level.AiDirector.AiPath).text);
			Assert.True(OnScreen.Do("MenuSelect"));
			for (var week = 0; week < recording.Rounds.Count; week++)
			{
				var round = recording.Rounds[week];
				TurnTests.PlayHand(level);
				EventManager.Instance.PlayerIsOutOfTime();
				for (var frame = 0; frame < 600 && level.PlayerManager.CurrentPlayer != cpu; frame++) StandIn.Step(1f / 60f);
				for (var frame = 0; frame < 600 && !level.ActivityManager.CardsAreVisible && cpu.WeekendStack.Count > 0; frame++) StandIn.Step(1f / 60f);
				var hand = round.WeekActivities.Where(c => c.Id != 103).ToList();
				if (hand.Count > 0) Assert.Equal(hand.Select(c => c.Id), cpu.WeekendStack.Select(c => c.Id));
				Assert.Equal(round.SaleIds, cpu.Sales);

				// The CPU turns its cards and plays the round's actions on its own, then runs out of time;
				// my keys do not act in its building.
				for (var frame = 0; frame < 3000 && level.BuildingManager.CurrentOpenBuildingMenu == null; frame++) StandIn.Step(1f / 60f);
				var building = level.BuildingManager.CurrentOpenBuildingMenu;
				Assert.True(OnScreen.Act("MenuSelect"));
				OnScreen.Step();
				Assert.Same(building, level.BuildingManager.CurrentOpenBuildingMenu);
				for (var frame = 0; frame < 3000 && !cpu.OutOfTime; frame++) StandIn.Step(1f / 60f);
				if (week < recording.Rounds.Count - 1)
					Assert.Equal((round.WealthScore, round.HealthScore, round.HappinessScore - round.WeekActivities.Sum(c => c.Id == 103 ? c.Happy : 0)),
						(cpu.Wealth, cpu.Health.Score, cpu.Happiness.Score));
				Assert.Equal(recording.Rounds[0].RoundActions.Single(a => a.ActionType == ActionType.ApplyForJob).Value, cpu.CurrentJob.Id);
				for (var frame = 0; frame < 120 && level.PlayerManager.CurrentPlayer == cpu; frame++) StandIn.Step(1f / 60f);
			}
			Assert.Same(human, level.PlayerManager.CurrentPlayer);
			Assert.Equal(recording.Rounds.Count, level.WeekManager.WeekCount);
			Assert.True(level.WeekManager.HasWinner());
			Assert.Same(cpu, level.CheckForWinner(level.Game.PlayerShepherd.GetPlayers()));
		}

		[Fact]
		public void AiTesterReplaysEveryShippedRecordingToItsVictory_ItsLogListsEachAsFinished()
		{
			const string log = "./Assets/Resources/CPU Brains/Recording-Log.txt";
			if (Directory.Exists("./Assets")) Directory.Delete("./Assets", true);
			StandIn.Reset(_dataPath);
			Scenes.Hook();
			SceneManager.LoadScene("Menu");
			OnScreen.Step();
			var tester = new GameObject("AiTester").AddComponent<AiTester>();
			tester.GameManager = GameObject.FindGameObjectWithTag("Game").GetComponent<GameManager>();
			OnScreen.Step();

			tester.StartAllPlaybacks();
			for (var frame = 0; frame < 20000 && !File.Exists(log); frame++) StandIn.Step(1f / 60f);
			var names = new[] { "Short", "Medium", "Long", "Marathon" }.SelectMany(l => Resources.LoadAll<TextAsset>("CPU Brains/" + l)).Select(r => r.name);
			Assert.Equal(names.Select(name => name + " Finished!"), File.ReadAllLines(log).Select(line => line.Split(" (")[0]));
			Assert.Equal(DifficultyType.Marathon, GameManager.Difficulty);
		}
	}
}
