/*
 * Builds a serializable snapshot of one player from a Player object. It copies scalar stats,
 * stores enums as ints and copies the pet into a PetData. Collections are reduced to lists of ids
 * where possible, and degrees become two parallel lists of type and progress. The weekend cards
 * are kept as CardData records and the missions as PlayerMission objects.
 */
using System.Collections.Generic;
using System.Linq;
using Educations;
using Investments;
using Sirenix.Utilities;
using Level;
using Network.Photon;
using Photon.Pun;
using Missions;
using Players;
using Types;

namespace Network.NetworkData
{
    [System.Serializable]
    public class PlayerWeekData
    {
        public string Id;
        
        public int Cash;
        public int Happiness;
        public int Health;
        public int RentOwed;
        public int RentDue;
        public int Food;
        /// <summary>
        /// DegreeIds[i] and DegreeValues[i] describe the same degree, type as int and progress. The
        /// constructor grows both together, so they always have the same length.
        /// </summary>
        public List<int> DegreeIds = new List<int>();
        public List<int> DegreeValues = new List<int>();
        public List<int> Appliances = new List<int>();
        public List<int> Investments = new List<int>();
        public int CurrentClothes;
        public int CurrentJob;
        public int CurrentApartment;
        public int Stress;
        public int BankDeposit;
        public int LoanDept;
        public int WorkXpValue;
        public List<int> SaleIds;
        public int TransportType;
        public int PhoneType;

        public List<int> UnavailableJobIds;

        public List<CardData> CardDataList;
        
        // Level Data.
        public HexWeekData HexData;
        
        public PetData PetData;
        
        public List<PlayerMission> MissionData;

        public PlayerWeekData(Player player)
        {
            Id = player.Id;
            Cash = player.Wallet.Funds;
            Happiness = player.Happiness.Score;
            Health = player.Health.Score;
            RentOwed = player.Rent.OwedRent;
            RentDue = player.Rent.DueRent;
            Food = player.FoodStorage.GetFoodCount();
            // Enum values are stored as their ints, so reading them back relies on the same enum
            // numbering.
            CurrentClothes = (int) player.Clothes.Current;
            CurrentJob = player.CurrentJob.Id;
            CurrentApartment = (int) player.CurrentApartment.BuildingType;
            Stress = player.Stress.Level;
            BankDeposit = player.BankDeposit;
            LoanDept = player.LoanDept;
            WorkXpValue = player.JobExperience.Xp;
            TransportType = (int) player.Inventory.CurrentTransport;
            PhoneType = (int) player.Inventory.CurrentPhone;

            // player.CurrentPet and its Info are dereferenced here without checks, so a Player
            // without them makes the constructor throw.
            PetData = new PetData()
            {
                PetType = player.CurrentPet.Info.Type,
                SkinName = player.CurrentPet.Info.SkinName,
                IsAlive = player.CurrentPet.IsAlive,
                WellBeingLevel = player.CurrentPet.WellBeingLevel,
                CurrentHappiness = player.CurrentPet.CurrentHappiness,
                CurrentHealth = player.CurrentPet.CurrentHealth,
                IsHungry = player.CurrentPet.IsHungry,
                FoodCount = player.CurrentPet.FoodCount,
                WasPet = player.CurrentPet.WasPet,
                HasKilledPet = player.CurrentPet.HasKilledPet
            };
            
            player.Educations.GetDegrees().ForEach(item =>
            {
                DegreeIds.Add((int) item.Education.Type);
                DegreeValues.Add(item.Progress);
            });
            
            player.Appliances.GetAll().ForEach(item => { Appliances.Add(item.Id); });

            // Only item.Value.Id is kept for each investment.
            player.PlayerInvestments.GetAll().ForEach(item => { Investments.Add(item.Value.Id); });

            // ToList makes new lists, so later changes to player.Sales or UnavailableJobIds don't
            // reach this snapshot.
            SaleIds = player.Sales.ToList();

            UnavailableJobIds = player.UnavailableJobIds.ToList();

            CardDataList = player.WeekendStack;

            // 3 is only the starting capacity; AddRange appends every value in
            // player.Missions.Values.
            MissionData = new List<PlayerMission>(3);
            MissionData.AddRange(player.Missions.Values);
        }

        [System.Serializable]
        public class CardData
        {
            public int Id;
            public int Cash;
            public int Health;
            public int Happy;
            public int Time;
            public int Special;
            public int Special2;
        }
    }
}
