/*
 * Loads the level's JSON data from Resources/Data and fills the managers already on the level
 * object with the assets, lists and references they expect. Wire reads each file through Root and
 * turns its rows into ScriptableObject instances with Assets. It then stores them into private
 * fields by name through Fields.Set. Later steps reuse earlier results: apartments come from the
 * Items file, the player's starting job, education, apartment and clothes come from the storages
 * just built, and the named cards come from the ActivityStorage. Lists that the managers fill
 * themselves are set to new empty instances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using Activities;
using Activities.Types;
using Buildings;
using Data;
using Educations;
using Investments;
using Items;
using Jobs;
using Level;
using Pets;
using Players;
using Types;
using UnityEngine;

namespace Example
{
	/// <summary>
	/// Reads the level's data files (src/Resources) and hands them to the managers on the level object,
	/// as the scene's asset references do.
	/// </summary>
	public static class LevelData
	{
		/// <summary>
		/// ActivityManager's card fields and the id of the card each holds.
		/// </summary>
		private static readonly (string Field, int Id)[] Cards =
		{
			("_zombieCrimeCash", 212), ("_zombieCrimeBank", 218), ("_zombieCrimeAppliance", 219), ("_zombieCrimeClothes", 220),
			("_zombieCrimeNothing", 221), ("_slowDownActivity", 216), ("_firstPlayerActivity", 213), ("_plagueActivity", 214),
			("_stressActivity", 217), ("_petDead", 50), ("_petGhost", 51), ("_petSad", 52), ("_petThiefMoney", 53),
			("_petThiefZombie", 54), ("_petZombie", 55), ("_forgotToEat", 35), ("_isSick", 32), ("_wonLottery", 37),
			("_needNewClothes", 33), ("_foodSpoiled", 30), ("_rentIsDue", 34), ("_loanDept", 40), ("_tooManyFries", 39),
			("_muggedActivity", 38), ("_crimeWaveStartedActivity", 41), ("_crimeWaveEndedActivity", 42), ("_lostJobActivity", 48),
			("_healthyFoodActivity", 43), ("_applianceBonusActivity", 44), ("_gotMoneyFromRelatives", 36),
			("_burglarizedActivity", 31), ("_finishedGameActivity", 49)
		};

		/// <summary>
		/// The level must already carry ItemManager, BuildingManager, JobManager, EducationManager,
		/// PlayerManager, InvestmentManager, MissionManager, PetManager and ActivityManager,
		/// because each is found with GetComponent. LevelScene.Build calls this while the level is
		/// still inactive.
		/// </summary>
		public static void Wire(GameObject level)
		{
			var itemStorage = ScriptableObject.CreateInstance<LoadTextData.ItemStorage>();
			// Holds every asset in Data/Items, whatever its class. Only the Item ones go into the
			// storage; the Apartment ones are taken from the same list below.
			var items = Assets(Root("Items"));
			itemStorage.Items = items.OfType<Item>().ToList();
			var itemManager = level.GetComponent<ItemManager>();
			Fields.Set(itemManager, "_itemStorage", itemStorage);
			Fields.Set(itemManager, "_refrigerator", itemStorage.GetItem(ItemIds.AppliancesRefrigerator));
			Fields.Set(itemManager, "_lotteryTicket", itemStorage.GetItem(ItemIds.MarketLotteryTicket));
			Fields.Set(itemManager, "_newspaper", itemStorage.GetItem(ItemIds.MarketNewspaper));
			EmptyLists(itemManager, "_fastFoodItems", "_applianceItems", "_furnitureItems", "_marketItems", "_clothesItems", "_gymItems",
				"_cultureItems", "_refrigeratorFoodItems", "_investmentItems", "_hexItems", "_petItems", "_petFoodItems");

			var apartments = items.OfType<Apartment>().ToList();
			level.GetComponent<BuildingManager>().Apartments = apartments;

			var jobStorage = ScriptableObject.CreateInstance<JobStorage>();
			jobStorage.Jobs = Assets(Root("Jobs")).Cast<Job>().ToList();
			var jobManager = level.GetComponent<JobManager>();
			Fields.Set(jobManager, "_jobStorage", jobStorage);
			Fields.Set(jobManager, "_sprites", Enumerable.Range(0, 12).Select(i => new Sprite()).ToList());

			var educations = Assets(Root("Educations")).Cast<Education>().ToList();
			Fields.Set(level.GetComponent<EducationManager>(), "_education", educations);

			var playerManager = level.GetComponent<PlayerManager>();
			// Each First throws if nothing matches. The data must therefore hold job 0, an
			// education of type None and a CheapHousing apartment.
			playerManager.StartingJob = jobStorage.Jobs.First(j => j.Id == 0);
			playerManager.StartingEducation = educations.First(e => e.Type == EducationType.None);
			playerManager.StartingApartment = apartments.First(a => a.BuildingType == BuildingType.CheapHousing);
			// The cast throws unless that item was loaded as a ClothesItem.
			playerManager.StartingClothes = (ClothesItem)itemStorage.GetItem(ItemIds.MallBasicClothes);
			Fields.Set(playerManager, "_fries", itemStorage.GetItem(ItemIds.CluckerFries));

			var investmentManager = level.GetComponent<InvestmentManager>();
			investmentManager.Json = Resources.Load<TextAsset>("Data/Stocks");
			investmentManager.Items = itemStorage.Items.OfType<InvestmentItem>().ToList();

			var missionStorage = ScriptableObject.CreateInstance<MissionStorage>();
			missionStorage.Overwrite(Assets(Root("Missions")).Cast<GameMission>().ToList());
			level.GetComponent<MissionManager>().MissionStorage = missionStorage;

			var petManager = level.GetComponent<PetManager>();
			// The Pets file is applied directly onto the PetManager component, filling its Cats
			// and Dogs. Each pet then gets a blank sprite in place of art.
			JsonUtility.FromJsonOverwrite(Resources.Load<TextAsset>("Data/Pets").text, petManager);
			foreach (var pet in petManager.Cats.Concat(petManager.Dogs))
			{
				pet.Sprite = new Sprite();
			}

			// The Activities file holds two by-class objects, one under "Activities" and one under
			// "StaticActivities". GetProperty throws if either key is missing.
			var cards = Root("Activities");
			var activityStorage = ScriptableObject.CreateInstance<ActivityStorage>();
			Fields.Set(activityStorage, "_activities", Assets(cards.GetProperty("Activities")).Cast<Activity>().ToList());
			Fields.Set(activityStorage, "_staticActivities", Assets(cards.GetProperty("StaticActivities")).Cast<Activity>().ToList());
			var activityManager = level.GetComponent<ActivityManager>();
			activityManager.ActivityStorage = activityStorage;
			// Each card field gets the activity with its id, so _petDead gets activity 50. These
			// lookups need both storage lists set above.
			foreach (var (field, id) in Cards)
			{
				Fields.Set(activityManager, field, activityStorage.GetActivityById(id));
			}

			Fields.Set(activityManager, "_stressActivities", new[] { 45, 46, 47 }.Select(activityStorage.GetActivityById).ToArray());
			EmptyLists(activityManager, "_tier1Activities", "_tier2Activities", "_tier3Activities", "_tier4Activities", "_petActivities",
				"_educationActivities", "_applianceActivities", "_workActivities", "_cultureActivities", "_foodActivities",
				"_investmentActivities", "_hexActivities", "_transportActivities");
		}

		private static JsonElement Root(string file) =>
			JsonDocument.Parse(Resources.Load<TextAsset>("Data/" + file).text).RootElement;

		/// <summary>
		/// One asset per row; each key of the object names the class of the rows under it. Sprites are blank
		/// placeholders.
		/// </summary>
		private static List<ScriptableObject> Assets(JsonElement byClass)
		{
			var assets = new List<ScriptableObject>();
			foreach (var group in byClass.EnumerateObject())
			{
				// Finds the class by its simple name among the ScriptableObject types in Item's
				// assembly. First throws if no type matches.
				var type = typeof(Item).Assembly.GetTypes().First(t => t.Name == group.Name && typeof(ScriptableObject).IsAssignableFrom(t));
				foreach (var row in group.Value.EnumerateArray())
				{
					var asset = ScriptableObject.CreateInstance(type);
					JsonUtility.FromJsonOverwrite(row.GetRawText(), asset);
					// GetFields with no flags returns only public fields, so only public Sprite
					// fields get a blank sprite. The result keeps file order: groups in turn, then
					// rows within each group.
					foreach (var sprite in type.GetFields().Where(f => f.FieldType == typeof(Sprite)))
					{
						sprite.SetValue(asset, new Sprite());
					}

					assets.Add(asset);
				}
			}

			return assets;
		}

		/// <summary>
		/// The lists a manager fills in Awake or Start, empty as a scene saves them.
		/// </summary>
		private static void EmptyLists(Component target, params string[] fields)
		{
			foreach (var field in fields)
			{
				// The field must be a non-public instance field on the target's type. Its type
				// needs a public parameterless constructor, such as a List, for Activator to make
				// the empty value.
				var type = target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).FieldType;
				Fields.Set(target, field, Activator.CreateInstance(type));
			}
		}
	}
}
