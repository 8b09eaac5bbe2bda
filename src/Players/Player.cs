/*
 * Gathers everything one player holds: money, time, education, items, food, stats, job, home and
 * per-game records. The parameterless constructor builds empty parts. The network constructor
 * chains to it and copies identity from a lobby player. The save constructor also chains to it,
 * then replaces most parts with ones rebuilt from saved data, looking up jobs, apartments,
 * educations and appliances through the level manager.
 */
using System;
using System.Collections.Generic;
using Educations;
using Experiences;
using Items;
using Jobs;
using Pets;
using UnityEngine;
using BuildingType = Types.BuildingType;
using Level;
using Network;
using Random = UnityEngine.Random;

namespace Players
{
	[Serializable]
	public class Player
	{
		public string Id;
		public string NickName;
		public string Name;
		public int Order;
		public bool HasEaten;
		public List<FoodStorage.EdibleItem> EatenItems;
		public readonly Wallet Wallet;
		public readonly TimePiece TimePiece;
		public readonly Educations Educations;
		public readonly Appliances Appliances;
		public readonly Investments.PlayerInvestments PlayerInvestments;
		public readonly FoodStorage FoodStorage;
		public readonly Inventory Inventory;
		public readonly Happiness Happiness;
		public readonly Health Health;
		public readonly Clothes.PlayerClothes Clothes;
		public readonly Sickness Sickness;
		public readonly Rent Rent;
		public readonly Stress Stress;
		public readonly JobExperience JobExperience;
		public Job CurrentJob;
		public Apartment CurrentApartment;
		public BuildingType CurrentLocation;
		public CultureItem CurrentCulture;

		public int BankDeposit;
		public int LoanDept;
		public int LotteryTickets;
		public int ExtraAccumulatedHealth;
		public Types.AvatarType AvatarType;
		public bool IsHuman;
		public bool IsHost;
		public bool IsMe;
		public bool IsReady;

		public int PlagueLevel;
		public bool WorkedThisRound;
		public int SkippedWorkCount;
		public int WorkoutCount;

		public int HexBoughtCount;
		public PlayerPet CurrentPet;
		public HashSet<int> Sales = new HashSet<int>();
		public HashSet<int> UnavailableJobIds = new HashSet<int>();
		/// <summary>
		/// The 10 is only starting capacity, so the list begins empty.
		/// </summary>
		public List<Network.NetworkData.PlayerWeekData.CardData> WeekendStack = new(10);

		public Dictionary<int, Missions.PlayerMission> Missions;
		/// <summary>
		/// True at zero or negative time left, not only at exactly zero.
		/// </summary>
		public bool OutOfTime => TimePiece.TimeLeft <= 0;

		public ExtraData ExtraData;

		// Get fund and all deposits
		public int Wealth =>
			Wallet.Funds
			+ BankDeposit
			- (LoanDept + Rent.DueRent + Rent.OwedRent);

		/// <summary>
		/// Every player starts as human at CheapHousing with zero happiness and health. Id, names,
		/// job and apartment stay null until another constructor or a caller sets them.
		/// </summary>
		public Player()
		{
			Wallet = new Wallet();
			TimePiece = new TimePiece();
			Educations = new Educations();
			Appliances = new Appliances();
			PlayerInvestments = new Investments.PlayerInvestments();
			FoodStorage = new FoodStorage();
			Inventory = new Inventory();
			Happiness = new Happiness(0);
			Health = new Health(0);
			Clothes = new Clothes.PlayerClothes();
			Sickness = new Sickness();
			Rent = new Rent();
			EatenItems = new List<FoodStorage.EdibleItem>();
			JobExperience = new JobExperience();
			Stress = new Stress();
			CurrentLocation = BuildingType.CheapHousing;
			HasEaten = false;

			IsHuman = true;
			CurrentPet = new PlayerPet();
			Missions = new Dictionary<int, Missions.PlayerMission>(3);

			ExtraData = new ExtraData();
		}

		// Create new player based on a network player
		public Player(NetworkPlayer networkPlayer, string myId) : this()
		{
			Id = networkPlayer.Id;
			NickName = networkPlayer.DisplayName;
			Name = networkPlayer.DisplayName;
			IsHost = networkPlayer.IsHost;
			Order = networkPlayer.Order;
			// C# string equality is ordinal, so only a player whose Id matches myId exactly
			// becomes the local one.
			IsMe = Id == myId;
			IsReady = false;
			// The network avatar number is cast directly, so its values must line up with
			// AvatarType's.
			AvatarType = (Types.AvatarType)networkPlayer.Avatar;
		}

		// Create a player based on a save game data
		public Player(Saves.PlayerSaveGameData saveGameData, LevelManager levelManager) : this()
		{
			// this() runs first, so any part not reassigned below, such as Inventory, Stress,
			// CurrentPet, Missions and ExtraData, keeps its fresh empty state instead of saved
			// data.
			Id = saveGameData.Id;
			NickName = saveGameData.NickName;
			Name = saveGameData.Name;
			HasEaten = saveGameData.HasEaten;
			AvatarType = (Types.AvatarType)saveGameData.AvatarType;
			BankDeposit = saveGameData.BankDeposit;
			LoanDept = saveGameData.LoanDept;
			LotteryTickets = saveGameData.LotteryTickets;
			CurrentLocation = (BuildingType)saveGameData.CurrentLocation;
			Wallet = new Wallet(saveGameData.Cash);
			TimePiece = new TimePiece(saveGameData.TimeLeft);

			Educations = new Educations();
			// Degrees, DegreesFinished and DegreesProgressed are read at the same index, so the
			// last two must be at least as long as Degrees or indexing throws.
			int iLength = saveGameData.Degrees.Length;
			for (int i = 0; i < iLength; i++)
			{
				var educationItem = levelManager.EducationManager.GetEducationForType((Types.EducationType)saveGameData.Degrees[i]);
				var degree = new Degree(educationItem)
				{
					Finished = saveGameData.DegreesFinished[i],
					Progress = saveGameData.DegreesProgressed[i]
				};

				// A repeated education type in the save is ignored, so the first entry's progress
				// wins.
				Educations.Add(degree);
			}

			Appliances = new Appliances();
			iLength = saveGameData.Appliances.Length;
			for (int i = 0; i < iLength; i++)
			{
				// Duplicate saved appliance Ids collapse into one entry.
				Appliances.Add(levelManager.ItemManager.GetApplianceItem(saveGameData.Appliances[i]));
			}

			PlayerInvestments = new Investments.PlayerInvestments();
			FoodStorage = new FoodStorage();
			// The two food arrays are read at the same index and enqueued in saved order, so the
			// first saved item is eaten first.
			for (int i = 0; i < saveGameData.FoodStorageId.Length; i++)
			{
				FoodStorage.AddOne(saveGameData.FoodStorageId[i], saveGameData.FoodStorageHealthEffects[i]);
			}

			Sickness = new Sickness(saveGameData.AteRottenFood, saveGameData.HasEaten, saveGameData.IsStressed);
			Rent = new Rent(saveGameData.DueRent, saveGameData.OwedRent);
			Happiness = new Happiness(saveGameData.Happiness);
			Health = new Health(saveGameData.Health);
			Clothes = new Clothes.PlayerClothes((Types.ClothesType)saveGameData.Clothes, saveGameData.ClothesDeterioration);
			CurrentJob = levelManager.JobManager.GetJob(saveGameData.Job);
			CurrentApartment = levelManager.BuildingManager.GetApartment((BuildingType)saveGameData.Apartment);
			JobExperience = new JobExperience(saveGameData.JobXp);

			// The eaten-item arrays are also read at matching indexes.
			EatenItems = new List<FoodStorage.EdibleItem>();
			for (int i = 0; i < saveGameData.EatenItemsId.Length; i++)
			{
				EatenItems.Add(new FoodStorage.EdibleItem(saveGameData.EatenItemsId[i], saveGameData.EatenItemsHealthEffect[i]));
			}

			// AddOne never checks the fridge, so setting HasFridge after loading changes nothing
			// about what was loaded.
			FoodStorage.HasFridge = saveGameData.HasRefrigerator;
			Sickness.IsHungry = saveGameData.IsHungry;
			ExtraAccumulatedHealth = saveGameData.ExtraAccumulatedHealth;
			WorkedThisRound = saveGameData.WorkedThisRound;
			SkippedWorkCount = saveGameData.SkippedWorkCount;
			IsHuman = saveGameData.IsHuman;
		}

		/// <summary>
		/// Uses Health's ToString, which prints "Health: " followed by the score.
		/// </summary>
		public override string ToString() => "Player " + Id + "\n" + Health + "\n" + JobExperience + "\n";

	}
}
