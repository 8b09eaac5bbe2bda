using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Educations;
using Game;
using Level;
using Players;
using Tutorial;
using Types;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class VictoryTests
	{
		private readonly string _dataPath = Path.Combine(Path.GetTempPath(), "victory-" + Guid.NewGuid());

		/// <summary>
		/// The objects LevelManager.Awake looks up: the "Game" and "Tutorial" tagged objects, then
		/// the level itself.
		/// </summary>
		private LevelManager BuildLevel(DifficultyType gameLength)
		{
			StandIn.Reset(_dataPath);
			GameManager.Difficulty = gameLength;
			new GameObject("Game", typeof(PlayerShepherd), typeof(GameManager)).tag = "Game";
			new GameObject("Tutorial", typeof(TutorialManager)).tag = "Tutorial";
			return new GameObject("Level").AddComponent<LevelManager>();
		}

		/// <summary>
		/// Degree levels as the university gives them, one degree per education type.
		/// </summary>
		private static Player PlayerWith(int health, int happiness, int cash, params int[] degreeLevels)
		{
			var player = new Player();
			player.Health.AddScore(health);
			player.Happiness.AddScore(happiness);
			player.Wallet.AddFunds(cash);
			for (var i = 0; i < degreeLevels.Length; i++)
			{
				var education = ScriptableObject.CreateInstance<Education>();
				typeof(Education).GetField("_type", BindingFlags.Instance | BindingFlags.NonPublic)
					.SetValue(education, (EducationType) (i + 1));
				player.Educations.Add(new Degree(education) {Progress = degreeLevels[i], Finished = degreeLevels[i] >= 10});
			}

			return player;
		}

		[Fact]
		public void OnlyAPlayerWhoMeetsEveryTargetOfTheGameLengthWins()
		{
			var level = BuildLevel(DifficultyType.Short);
			var targets = level.Difficulty.GetVictoryCondition(DifficultyType.Short);
			var winner = PlayerWith(targets.Health, targets.Happiness, targets.Wealth, 10, 10, 10);
			var missingOne = new List<Player>
			{
				PlayerWith(targets.Health - 1, targets.Happiness, targets.Wealth, 10, 10, 10),
				PlayerWith(targets.Health, targets.Happiness - 1, targets.Wealth, 10, 10, 10),
				PlayerWith(targets.Health, targets.Happiness, targets.Wealth - 1, 10, 10, 10),
				PlayerWith(targets.Health, targets.Happiness, targets.Wealth, 10, 10, 9)
			};

			Assert.Equal(30, targets.Education);
			Assert.Null(level.CheckForWinner(missingOne));
			Assert.Same(winner, level.CheckForWinner(new List<Player>(missingOne) {winner}));

			// A debt counts against wealth.
			winner.LoanDept = 1;
			Assert.Null(level.CheckForWinner(new List<Player> {winner}));

			// The same player has not reached the targets of a longer game.
			level = BuildLevel(DifficultyType.Medium);
			winner.LoanDept = 0;
			Assert.Null(level.CheckForWinner(new List<Player> {winner}));
		}

		[Fact]
		public void EducationCountsTheLevelsOfEveryDegreeUpToTheTargetAndScoresOnTheHealthScale()
		{
			var level = BuildLevel(DifficultyType.Short);
			var targets = level.Difficulty.GetVictoryCondition(DifficultyType.Short);

			var halfway = PlayerWith(0, 0, 0, 10, 5);
			Assert.Equal(15, level.Difficulty.GetEducationProgressForPlayer(halfway, DifficultyType.Short));
			Assert.Equal(targets.Health / 2, level.Difficulty.GetEducationScoreForPlayer(halfway, DifficultyType.Short));

			var beyond = PlayerWith(0, 0, 0, 10, 10, 10, 10);
			Assert.Equal(targets.Education, level.Difficulty.GetEducationProgressForPlayer(beyond, DifficultyType.Short));
			Assert.Equal(targets.Health, level.Difficulty.GetEducationScoreForPlayer(beyond, DifficultyType.Short));
		}
	}
}
