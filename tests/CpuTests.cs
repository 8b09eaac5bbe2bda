using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AI;
using Debugs;
using Events;
using Example;
using Game;
using Educations;
using Items;
using Jobs;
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
		/// Plays a one-player game of the length for some weeks, or until the player wins, while
		/// AiRecorder records it, and returns the saved file. Each week the player turns the hand and
		/// walks into buildings to use their buttons while the clock allows: at the job office it
		/// applies for the best-paid job, at least $10 a shift above its own, that its degrees,
		/// experience, the openings and its clothes (or the money for them) allow; worn-out clothes, or
		/// ones below the job's, are replaced at the clothing store; at Cluckers it has a burger and a
		/// shake (no hunger, no stress); it works while more than an hour is left; at the bank it pays
		/// the rent when due, deposits $100 when the wallet holds $400 and takes $100 out when it holds
		/// less than $50; with the time left it studies the first degree, in the university's order, it
		/// may take. Clothes and fees are bought only when $100 and the rent due are left.
		/// </summary>
		public static string RecordGame(string dataPath, string folder, string length, int weeks)
		{
			var level = LevelTests.NewGame(dataPath, "LocalGame", "1 Player", "Avatar2", "No Limit", length, "No");
			var player = level.Game.PlayerShepherd.GetPlayers().Single();
			var events = EventManager.Instance;
			var degrees = Enum.GetValues<EducationType>().Skip(1).Select(level.EducationManager.GetEducationForType).ToList();
			ClothesItem ClothesFor(Job job) => level.ItemManager.GetClothesItem((ClothesType)Math.Max((int)job.RequiredClothes, (int)ClothesType.Tier1));
			bool Affords(int price) => price + 100 + player.Rent.DueRent <= player.Wallet.Funds;
			Education NextDegree() => degrees.FirstOrDefault(d => level.PlayerManager.CanGetTheEducation(d).Successful && (player.Educations.HasDegree(d.Type) || Affords(d.Cost)));
			void Click(string button) => Assert.True(OnScreen.Click(button), button);
			bool Visit(BuildingType building)
			{
				if (level.BuildingManager.CurrentOpenBuildingMenu?.Type == building) return true;
				if (events.CalculateMovementTimeCost(player.CurrentLocation, building) >= player.TimePiece.TimeLeft) return false;
				if (level.BuildingManager.CurrentOpenBuildingMenu != null) Click("Exit");
				Assert.True(events.PlayerMoving(building).Successful);
				Assert.True(OnScreen.WaitFor("Exit"));
				return true;
			}
			level.AiRecorder.Folder = folder;
			level.AiRecorder.StartRecording();
			Assert.True(OnScreen.Do("MenuSelect"));
			for (var week = 0; week < weeks && !level.WeekManager.HasWinner(); week++)
			{
				TurnTests.PlayHand(level);
				var job = level.JobManager.GetJobs().Where(j => j.Salary >= player.CurrentJob.Salary + 10 && level.PlayerManager.CanGetTheJob(j).Successful
					&& (player.Clothes.CompareClothes(j.RequiredClothes) || Affords(ClothesFor(j).Price))).MaxBy(j => j.Salary);
				if (job != null && Visit(BuildingType.GovernmentOffice))
				{
					OnScreen.Click(job.Location + " Tab");
					Click(job.Name);
				}
				var clothes = ClothesFor(player.CurrentJob);
				if ((player.Clothes.Deterioration == 0 || !player.Clothes.CompareClothes(clothes.Type)) && Affords(clothes.Price) && Visit(BuildingType.Clothing))
					Click(clothes.Name.Replace("k_item_", ""));
				if (Visit(BuildingType.FastFood))
				{
					Click("cluckers_burger");
					Click("shake");
				}
				if (player.CurrentJob.Salary > 0 && Visit(player.CurrentJob.Location))
					for (var shift = 0; shift < 4 && player.TimePiece.TimeLeft > 60; shift++) Click("Work");
				if ((player.Rent.IsDue() || player.Wallet.Funds >= 400) && Visit(BuildingType.Bank))
				{
					if (player.Rent.IsDue()) Click("Pay Rent");
					if (player.Wallet.Funds >= 400) Click("Deposit 100");
					if (player.Wallet.Funds < 50 && player.BankDeposit >= 100) Click("Withdraw 100");
				}
				if (NextDegree() != null && Visit(BuildingType.University))
					for (var lesson = 0; lesson < 8 && !player.OutOfTime && NextDegree() is { } degree; lesson++)
					{
						var enrolled = player.Educations.HasDegree(degree.Type);
						Click(degree.Name.Replace("k_education_", ""));
						if (!enrolled) Click("Yes");
					}
				if (!player.OutOfTime) events.PlayerIsOutOfTime();
				if (level.BuildingManager.CurrentOpenBuildingMenu != null) Click("Exit");
				for (var frame = 0; frame < 120 && level.WeekManager.WeekCount == week; frame++) StandIn.Step(1f / 60f);
				Assert.Equal(week + 1, level.WeekManager.WeekCount);
			}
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
			var job = player.CurrentJob;

			Assert.Equal(Path.Combine(folder, "Medium"), Path.GetDirectoryName(path));
			var game = Read(File.ReadAllText(path));
			Assert.Equal((int)DifficultyType.Medium, game.GameLength);
			Assert.Equal(2, game.Rounds.Count);
			Assert.Equal(level.InvestmentManager.InvestmentSource.Keys, game.InvestmentKeys);
			Assert.Equal(level.InvestmentManager.InvestmentSource.Values, game.InvestmentValues);
			var first = game.Rounds[0].RoundActions.Select(a => (a.ActionType, a.Value)).ToList();
			Assert.Equal(new[] { (ActionType.Move, (int)BuildingType.GovernmentOffice), (ActionType.ApplyForJob, job.Id), (ActionType.Exit, (int)BuildingType.GovernmentOffice) }, first.Take(3));
			Assert.Equal(new[] { (ActionType.Move, (int)BuildingType.FastFood), (ActionType.Buy, 1), (ActionType.Buy, 3) },
				first.SkipWhile(a => a != (ActionType.Move, (int)BuildingType.FastFood)).Take(3));
			Assert.Contains((ActionType.Work, (int)job.Location), first);
			var last = game.Rounds[1];
			Assert.Equal(ActionType.Exit, last.RoundActions.Last().ActionType);
			Assert.Equal((player.Wealth, player.Health.Score, player.Happiness.Score, player.Educations.GetDegrees().Sum(d => d.Progress)),
				(last.WealthScore, last.HealthScore, last.HappinessScore, last.EducationScore));
			Assert.NotEmpty(game.Rounds[0].WeekActivities);
		}

		[Fact]
		public void AOnePlayerGameAgainstTheCpu_TheCpuPlaysItsRecordedRoundsAndItsScoresFollowThem()
		{
			var level = LevelTests.NewGame(_dataPath, "LocalGame", "1 Player", "Avatar3", "No Limit", "10 Weeks", "Yes");
			var (human, cpu) = (level.Game.PlayerShepherd.GetPlayers()[0], level.Game.PlayerShepherd.GetPlayers()[1]);
			Assert.True(level.AiDirector.enabled);
			Assert.StartsWith("CPU Brains/Short/", level.AiDirector.AiPath);
			var recording = Read(Resources.Load<TextAsset>(level.AiDirector.AiPath).text);
			Assert.True(OnScreen.Do("MenuSelect"));
			for (var week = 0; week < 3; week++)
			{
				var round = recording.Rounds[week];
				TurnTests.PlayHand(level);
				EventManager.Instance.PlayerIsOutOfTime();
				for (var frame = 0; frame < 600 && level.PlayerManager.CurrentPlayer != cpu; frame++) StandIn.Step(1f / 60f);
				for (var frame = 0; frame < 600 && !level.ActivityManager.CardsAreVisible && cpu.WeekendStack.Count > 0; frame++) StandIn.Step(1f / 60f);
				var hand = round.WeekActivities.Where(c => c.Id != 103).ToList();
				if (hand.Count > 0) Assert.Equal(hand.Select(c => c.Id), cpu.WeekendStack.Select(c => c.Id));
				Assert.Equal(round.SaleIds, cpu.Sales);

				// The CPU turns its cards and plays the round's actions on its own until out of time (my keys do
				// not act in its building): its scores are then those the recorded player earned (less the
				// online game card it is not dealt).
				for (var frame = 0; frame < 3000 && level.BuildingManager.CurrentOpenBuildingMenu == null; frame++) StandIn.Step(1f / 60f);
				var building = level.BuildingManager.CurrentOpenBuildingMenu;
				Assert.True(OnScreen.Act("MenuSelect"));
				OnScreen.Step();
				Assert.Same(building, level.BuildingManager.CurrentOpenBuildingMenu);
				for (var frame = 0; frame < 6000 && !cpu.OutOfTime; frame++) StandIn.Step(1f / 60f);
				Assert.Equal((round.WealthScore, round.HealthScore, round.HappinessScore - round.WeekActivities.Sum(c => c.Id == 103 ? c.Happy : 0), round.EducationScore),
					(cpu.Wealth, cpu.Health.Score, cpu.Happiness.Score, cpu.Educations.GetDegrees().Sum(d => d.Progress)));
				Assert.Equal(recording.Rounds.Take(week + 1).SelectMany(r => r.RoundActions).Last(a => a.ActionType == ActionType.ApplyForJob).Value, cpu.CurrentJob.Id);
				for (var frame = 0; frame < 300 && level.PlayerManager.CurrentPlayer == cpu; frame++) StandIn.Step(1f / 60f);
				// Its recorded shifts count as worked: no skipped work towards losing the job.
				Assert.Equal(0, cpu.SkippedWorkCount);
			}
			Assert.Same(human, level.PlayerManager.CurrentPlayer);
			Assert.Equal(3, level.WeekManager.WeekCount);
			Assert.False(level.WeekManager.HasWinner());
		}

		/// <summary>
		/// No shipped recording reaches its length's targets: past its last round the CPU has no actions
		/// and only runs out its time, week after week, so the tester logs the replay as hung some weeks
		/// after its recording, and writes its log once its list is done.
		/// </summary>
		[Fact]
		public void AiTesterReplaysTheShortRecording_ItHangsPastItsLastRound_TheLogSaysSo()
		{
			const string log = "./Assets/Resources/CPU Brains/Recording-Log.txt";
			if (Directory.Exists("./Assets")) Directory.Delete("./Assets", true);
			StandIn.Reset(_dataPath);
			Scenes.Hook();
			SceneManager.LoadScene("Menu");
			OnScreen.Step();
			var tester = new GameObject("AiTester").AddComponent<AiTester>();
			tester.GameManager = GameObject.FindGameObjectWithTag("Game").GetComponent<GameManager>();
			var recording = Resources.LoadAll<TextAsset>("CPU Brains/Short").Single();
			tester.Recordings = new List<TextAsset> { recording };
			OnScreen.Step();

			tester.StartPlaybacks();
			for (var frame = 0; frame < 200000 && !File.Exists(log); frame++) StandIn.Step(1f / 60f);
			var line = File.ReadAllLines(log).Single();
			Assert.StartsWith(recording.name + " Failed! Hung in week: ", line);
			Assert.True(int.Parse(line.Split(": ")[1].Split(' ')[0]) > Read(recording.text).Rounds.Count);
			Assert.Equal(DifficultyType.Short, GameManager.Difficulty);
		}
	}
}
