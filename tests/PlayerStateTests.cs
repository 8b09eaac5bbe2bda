/*
 * Builds a bare Level object by hand (PlayerManager, ItemManager and ActivityManager, with their
 * private inspector fields filled by reflection) and checks the player state that jobs depend on:
 * clothes wearing out and money sent for new ones, the clothes needed for work and study,
 * experience earned per shift, and sickness from hunger or stress. Each test calls BuildLevel
 * first. BuildLevel also sets the three clothes fields the tests dress players in. Assertions
 * compare the ids of the cards left on a player's weekend stack, in order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Activities;
using Activities.Types;
using Data;
using Educations;
using Experiences;
using Game;
using Items;
using Jobs;
using Level;
using Pets;
using Players;
using Tutorial;
using Types;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The player state a job rests on (clothes wear, job experience, sickness), driven through
	/// PlayerManager's actions and weekly checks on the managers of the Level object.
	/// </summary>
	public class PlayerStateTests
	{
		private const int NeedNewClothesCard = 4;
		private const int IsSickCard = 3;
		private const int ForgotToEatCard = 35;
		private const int MoneyFromRelativesCard = 36;
		private const int StressLowCard = 11;

		/// <summary>
		/// xUnit makes a new instance for each test, so each test gets its own temporary data
		/// folder.
		/// </summary>
		private readonly string _dataPath = Path.Combine(Path.GetTempPath(), "player-state-" + Guid.NewGuid());
		/// <summary>
		/// Null until BuildLevel runs, and replaced on each call.
		/// </summary>
		private ClothesItem _naked, _tier1, _tier2;

		/// <summary>
		/// The Level object's managers with the inspector values they read, woken as the scene
		/// loads (LevelManager.Start is not run). The clothes shop sells None, Tier1 and Tier2.
		/// </summary>
		private PlayerManager BuildLevel(params Player[] players)
		{
			StandIn.Reset(_dataPath);
			new GameObject("Game", typeof(PlayerShepherd), typeof(GameManager)).tag = "Game";
			new GameObject("Tutorial", typeof(TutorialManager)).tag = "Tutorial";
			var level = new GameObject("Level");
			// The object stays inactive while the managers are added and their fields are filled,
			// so they wake only at SetActive(true) below, with every field already in place.
			level.SetActive(false);
			level.AddComponent<LevelManager>();
			var playerManager = level.AddComponent<PlayerManager>();
			var itemManager = level.AddComponent<ItemManager>();
			var activityManager = level.AddComponent<ActivityManager>();

			playerManager.InformationWindow = Hidden("InformationWindow").AddComponent<InformationWindow>();
			playerManager.InformationWindow.RectTransform = playerManager.InformationWindow.gameObject.AddComponent<RectTransform>();
			var widget = Hidden("PlayerWidget").AddComponent<PlayerWidget>();
			widget.PetWidget = Hidden("PetWidget").AddComponent<PetWidget>();
			// PlayerManager reads its widgets from this private array; one widget is enough for
			// the players built here.
			Set(playerManager, "_playerWidgets", new[] {widget});

			// Durability counts weeks of wear. Tier1 (2) sends its first card on the second weekly
			// check, and Tier2 (4) outlasts every check the tests make.
			_naked = NewClothes(ClothesType.None, 0, 0);
			_tier1 = NewClothes(ClothesType.Tier1, 50, 2);
			_tier2 = NewClothes(ClothesType.Tier2, 150, 4);
			var storage = ScriptableObject.CreateInstance<LoadTextData.ItemStorage>();
			storage.Items = new List<Item> {_naked, _tier1, _tier2};
			Set(itemManager, "_itemStorage", storage);
			Set(itemManager, "_refrigerator", ScriptableObject.CreateInstance<Item>());
			Set(itemManager, "_clothesItems", new List<ClothesItem>());

			Set(activityManager, "_needNewClothes", Card<Activity>(NeedNewClothesCard));
			Set(activityManager, "_isSick", Card<Activity>(IsSickCard));
			Set(activityManager, "_forgotToEat", Card<Activity>(ForgotToEatCard));
			Set(activityManager, "_gotMoneyFromRelatives", Card<MoneyForClothesActivity>(MoneyFromRelativesCard));
			// StressLowCard is first in this array, and that is the card the stress test expects.
			Set(activityManager, "_stressActivities", new[] {Card<Activity>(StressLowCard), Card<Activity>(12), Card<Activity>(13)});

			level.SetActive(true);
			// The first player passed in is the current one; the single-argument PlayerManager
			// calls in the tests act on this player.
			playerManager.CurrentPlayer = players[0];
			foreach (var player in players)
			{
				// The new-game defaults of PlayerManager.Start: a finished starting degree, the
				// first job and the starting clothes.
				player.Educations.Add(new Degree(ScriptableObject.CreateInstance<Education>()) {Finished = true, Progress = 10});
				// This overload takes the player explicitly, so every player, not only the current
				// one, starts with a level 1 job that needs Tier1.
				playerManager.AddTheJob(player, NewJob(1, ClothesType.Tier1));
				player.Clothes.ChangeClothes(_tier1);
			}

			return playerManager;
		}

		private static GameObject Hidden(string name)
		{
			var gameObject = new GameObject(name);
			gameObject.SetActive(false);
			return gameObject;
		}

		/// <summary>
		/// GetField returns null for a missing or renamed field, so SetValue then throws and the
		/// test fails while building the level.
		/// </summary>
		private static void Set(object target, string field, object value) =>
			target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);

		private static ClothesItem NewClothes(ClothesType type, int price, int durability)
		{
			var item = ScriptableObject.CreateInstance<ClothesItem>();
			item.Type = type;
			item.Price = price;
			item.Durability = durability;
			item.Source = BuildingType.Clothing;
			return item;
		}

		private static T Card<T>(int id) where T : Activity
		{
			var card = ScriptableObject.CreateInstance<T>();
			card.Id = id;
			return card;
		}

		private static Job NewJob(int experienceLevel, ClothesType clothes)
		{
			var job = ScriptableObject.CreateInstance<Job>();
			job.Type = JobType.Business;
			job.RequiredClothes = clothes;
			// The requirement level is what CanGetTheJob checks against the player's experience,
			// and it is the level used in the experience test.
			job.JobRequirementField = new Job.JobRequirement {Type = JobType.Business, Level = experienceLevel};
			return job;
		}

		/// <summary>
		/// Keeps the stack order, so the assertions also check which card came first.
		/// </summary>
		private static List<int> Cards(Player player) => player.WeekendStack.Select(card => card.Id).ToList();

		[Fact]
		public void ClothesWearOutWeekByWeekAndANakedPlayerShortOfCashGetsMoneyForClothes()
		{
			var player = new Player();
			var playerManager = BuildLevel(player);
			player.Wallet.AddFunds(1000);

			// Tier1 lasts two weeks, then asks for new clothes every week until new ones are worn.
			playerManager.CheckForClothes(player);
			Assert.Empty(Cards(player));
			playerManager.CheckForClothes(player);
			playerManager.CheckForClothes(player);
			Assert.Equal(new List<int> {NeedNewClothesCard, NeedNewClothesCard}, Cards(player));
			player.Clothes.ChangeClothes(_tier2);
			player.WeekendStack.Clear();
			playerManager.CheckForClothes(player);
			Assert.Empty(Cards(player));

			// Naked and short of the Tier1 price plus 50: after a week naked the relatives send it.
			player.Clothes.ChangeClothes(_naked);
			// With an empty wallet the player cannot afford Tier1 at 50 plus the 50 margin, so the
			// relatives card should carry 50 + 50 = 100.
			player.Wallet.RemoveAllFunds();
			playerManager.CheckForClothes(player);
			Assert.Empty(Cards(player));
			// The first naked week only counts up WeeksNaked; the card comes on the second check.
			Assert.Equal(1, player.Clothes.WeeksNaked);
			playerManager.CheckForClothes(player);
			Assert.Equal(new List<int> {MoneyFromRelativesCard}, Cards(player));
			Assert.Equal(_tier1.Price + 50, player.WeekendStack[0].Cash);
		}

		[Fact]
		public void WorkNeedsClothesOfTheJobsTierOrBetterAndStudyNeedsAnyClothes()
		{
			var player = new Player();
			var playerManager = BuildLevel(player);

			Assert.True(playerManager.CanPerformWork(BuildingType.Bank).Successful);
			Assert.True(playerManager.HasClothesForStudying().Successful);

			// The single-argument overload replaces the current player's job, which now needs
			// Tier2 while the player still wears Tier1.
			playerManager.AddTheJob(NewJob(1, ClothesType.Tier2));
			var work = playerManager.CanPerformWork(BuildingType.Bank);
			Assert.False(work.Successful);
			Assert.Equal(GameEventType.HasNoClothes, work.Type);

			player.Clothes.ChangeClothes(_tier2);
			Assert.True(playerManager.CanPerformWork(BuildingType.Bank).Successful);
			playerManager.AddTheJob(NewJob(1, ClothesType.Tier1));
			// Tier2 is better than a Tier1 requirement, so work is still allowed after the job
			// changes back.
			Assert.True(playerManager.CanPerformWork(BuildingType.Bank).Successful);

			player.Clothes.ChangeClothes(_naked);
			Assert.False(playerManager.CanPerformWork(BuildingType.Bank).Successful);
			Assert.Equal(GameEventType.HasClothesForStudying, playerManager.HasClothesForStudying().Type);
		}

		[Fact]
		public void ShiftsGiveExperienceByTheJobsLevelUntilTheNextJobOpens()
		{
			var player = new Player();
			var playerManager = BuildLevel(player);
			var levelTwoJob = NewJob(2, ClothesType.Tier1);

			// Level 1 needs no experience; level 5 needs the 6400 XP the win cheat gives.
			Assert.True(player.JobExperience.HasExperience(1));
			Assert.Equal(6400, JobExperience.XpForLevel(5));
			Assert.Equal(GameEventType.NotEnoughExperience, playerManager.CanGetTheJob(levelTwoJob).Type);

			var shifts = 0;
			// Each AddXp stands for one shift of the level 1 job; the loop counts how many it
			// takes for the level 2 job to open.
			while (!playerManager.CanGetTheJob(levelTwoJob).Successful)
			{
				playerManager.AddXp();
				shifts++;
			}

			Assert.Equal(JobExperience.XpForLevel(2), player.JobExperience.Xp);
			// This division is exact only if the XP lands exactly on XpForLevel(2), which the
			// assertion above checks.
			var levelOneShift = player.JobExperience.Xp / shifts;

			// A shift of the level 2 job teaches twice as much.
			playerManager.AddTheJob(levelTwoJob);
			playerManager.AddXp();
			// Worked example: if a level 1 shift gives x XP, one shift at the level 2 job adds 2x
			// on top of the level 2 threshold.
			Assert.Equal(JobExperience.XpForLevel(2) + 2 * levelOneShift, player.JobExperience.Xp);
			Assert.False(player.JobExperience.HasExperience(3));
		}

		[Fact]
		public void HungerOrStressMakeTheCurrentPlayerSickForOneWeek()
		{
			var current = new Player();
			var other = new Player();
			var playerManager = BuildLevel(current, other);

			// The weekly order: hunger and stress set the causes, sickness reads and resets them.
			void EndWeek(Player player)
			{
				// Hunger and stress must run before sickness, which reads the causes they set and
				// then clears them.
				playerManager.CheckForHunger(player);
				playerManager.CheckForStress(player);
				playerManager.CheckForSickness(player);
			}

			playerManager.EatFoodItem(1, 0, 0, true);
			EndWeek(current);
			Assert.Empty(Cards(current));

			// Nothing eaten and nothing stored.
			EndWeek(current);
			// The cards follow the order of the calls: hunger's card first, then the sickness
			// card.
			Assert.Equal(new List<int> {ForgotToEatCard, IsSickCard}, Cards(current));

			// Fed again, but stressed beyond 3.
			current.WeekendStack.Clear();
			playerManager.EatFoodItem(1, 0, 0, true);
			current.Stress.Aggravated = true;
			current.Stress.Level = 4;
			EndWeek(current);
			Assert.Equal(new List<int> {StressLowCard, IsSickCard}, Cards(current));

			// Only the current player is shown the card, though every player's causes reset.
			other.Stress.Aggravated = true;
			other.Stress.Level = 4;
			EndWeek(other);
			// The other player gets the cause cards but no IsSick card, and its stress cause is
			// still cleared.
			Assert.Equal(new List<int> {ForgotToEatCard, StressLowCard}, Cards(other));
			Assert.False(other.Sickness.IsStressed);
		}
	}
}
