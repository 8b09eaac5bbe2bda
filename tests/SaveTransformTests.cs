using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Buildings;
using Data;
using Game;
using Items;
using Jobs;
using Level;
using Players;
using Saves;
using Tutorial;
using Types;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class SaveTransformTests
	{
		private readonly string _dataPath = Path.Combine(Path.GetTempPath(), "saves-" + Guid.NewGuid());

		private static void SetField(object target, string name, object value) =>
			target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);

		/// <summary>
		/// The "Game" and "Tutorial" objects, then the level with the job and apartment lookups the
		/// loader uses; the level wakes once its fields are set, as a loaded scene does.
		/// </summary>
		private static LevelManager BuildLevel(bool restoredGame, Job job, Apartment apartment)
		{
			var game = new GameObject("Game", typeof(PlayerShepherd), typeof(GameManager));
			game.tag = "Game";
			game.GetComponent<GameManager>().IsRestoredGame = restoredGame;
			new GameObject("Tutorial", typeof(TutorialManager)).tag = "Tutorial";

			var level = new GameObject("Level");
			level.SetActive(false);
			var jobs = level.AddComponent<JobManager>();
			var storage = ScriptableObject.CreateInstance<JobStorage>();
			storage.Jobs = new List<Job> {job};
			SetField(jobs, "_jobStorage", storage);
			SetField(jobs, "_sprites", new List<Sprite>(new Sprite[12]));
			level.AddComponent<BuildingManager>().Apartments = new List<Apartment> {apartment};
			level.AddComponent<WeekManager>();
			var levelManager = level.AddComponent<LevelManager>();
			level.SetActive(true);
			return levelManager;
		}

		[Fact]
		public void ASavedGameIsWrittenTransformedAndARestoredLevelReadsItBack()
		{
			StandIn.Reset(_dataPath);
			var job = ScriptableObject.CreateInstance<Job>();
			job.Id = 7;
			var apartment = ScriptableObject.CreateInstance<Apartment>();
			SetField(apartment, "_buildingType", BuildingType.FancyHousing);
			var level = BuildLevel(false, job, apartment);

			var player = new Player {Id = "0", Name = "Ann Ümlaut", CurrentJob = job, CurrentApartment = apartment};
			player.Wallet.AddFunds(321);
			var state = new GameStateData
			{
				Players = new List<Player> {player}, CurrentWeek = 5, Missions = new[] {1, 2, 3}
			};
			level.Game.SaveGameManager.SaveGame(level, state);

			var text = File.ReadAllText(Path.Combine(_dataPath, "Game_000.sav"));
			Assert.False(text.StartsWith("{1}"));
			Assert.DoesNotContain("CurrentWeek", text);
			Assert.DoesNotContain("Ann", text);

			// A new start of the game that restores the save, as LevelManager does on Awake and Start.
			StandIn.Reset(_dataPath);
			level = BuildLevel(true, job, apartment);
			Assert.Equal(5, level.StateData.CurrentWeek);
			Assert.Equal(new[] {1, 2, 3}, level.StateData.Missions);
			Assert.False(level.Game.IsAiGame);

			var restored = Assert.Single(level.Game.SaveGameManager.GetPlayers(level));
			Assert.Equal("Ann Ümlaut", restored.Name);
			Assert.Equal(321, restored.Wallet.Funds);
			Assert.Same(job, restored.CurrentJob);
			Assert.Same(apartment, restored.CurrentApartment);
		}
	}
}
