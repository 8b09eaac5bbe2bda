/*
 * Serializable snapshot of one player as flat public fields: identity, money, health and stress,
 * job, education, home goods, investments, weekend cards, pet state, missions and per-week
 * tracking. Collections are flattened into plain arrays. Many of them come as a separate id array
 * and value array with matching name prefixes. Nothing in this class checks that such arrays have
 * equal lengths.
 */
using System;

namespace Saves
{
    [Serializable]
    public class PlayerSaveGameData
    {
        public string Id;
        public string NickName;
        public string Name;
        public int Order;
        public int AvatarType;
        public bool HasEaten;
        /// <summary>
        /// Eaten items are kept as two arrays, one of ids and one of health effects, beside the
        /// single HasEaten flag.
        /// </summary>
        public int[] EatenItemsId;
        public int[] EatenItemsHealthEffect;
        public int Cash;
        public int BankDeposit;
        public int LoanDept;
        public int LotteryTickets;
        public int CurrentLocation;
        public int CurrentCulture;
        public int TimeLeft;
        public int Happiness;
        public int Health;
        public int Clothes;
        public int ClothesDeterioration;
        public int WeeksNaked;
        public int Job;
        public int JobSalary;
        public int Apartment;
        /// <summary>
        /// Education uses three separate arrays, Degrees, DegreesProgressed and DegreesFinished,
        /// whose lengths are not tied together here.
        /// </summary>
        public int[] Degrees;
        public int[] DegreesProgressed;
        public bool[] DegreesFinished;
        public int[] Appliances;
        public int[] FoodStorageId;
        public int[] FoodStorageHealthEffects;
        public bool HasRefrigerator;
        /// <summary>
        /// Each investment is spread over four arrays sharing the Investment prefix: id, price,
        /// week and return time.
        /// </summary>
        public int[] InvestmentId;
        public int[] InvestmentPrice;
        public int[] InvestmentWeek;
        public int[] InvestmentReturnTime;
        public int[] Sales;
        public int[] UnavailableJobs;
        public int Transport;
        public int Phone;
        /// <summary>
        /// The stress flags and counters are stored independently, so restoring a player has to set
        /// each one itself.
        /// </summary>
        public bool AteRottenFood;
        public bool IsStressed;
        public bool IsHungry;
        public int ExtraAccumulatedHealth;
        public int PlagueLevel;
        public int WorkoutCount;
        public int HexBoughtCount;
        public int StressLevel;
        public bool StressRelaxed;
        public bool StressExercised;
        public bool StressCultured;
        public bool StressMedicated;
        public int DueRent;
        public int OwedRent;
        public int JobXp;
        public bool WorkedThisRound;
        public int SkippedWorkCount;
        /// <summary>
        /// The human, host, local and ready flags are saved per player alongside the game data.
        /// </summary>
        public bool IsHuman;
        public bool IsHost;
        public bool IsMe;
        public bool IsReady;
        /// <summary>
        /// Weekend cards are split into seven arrays, one per card attribute, starting with the
        /// card id.
        /// </summary>
        public int[] WeekendCardId;
        public int[] WeekendCardCash;
        public int[] WeekendCardHealth;
        public int[] WeekendCardHappy;
        public int[] WeekendCardTime;
        public int[] WeekendCardSpecial;
        public int[] WeekendCardSpecial2;
        /// <summary>
        /// Pet state lives inside the player record as scalars plus a PetFood array, not as a
        /// separate object.
        /// </summary>
        public int PetId;
        public bool PetSawOwner;
        public bool PetWasPet;
        public bool PetIsHungry;
        public bool PetIsAlive;
        public bool PetJustDied;
        public bool PetHasKilledPet;
        public int PetWellBeingLevel;
        public int PetCurrentHappiness;
        public int PetCurrentHealth;
        public int PetMaxHappiness;
        public int PetMaxHealth;
        public int[] PetFood;
        public int[] MissionId;
        public int[] MissionValue;
        /// <summary>
        /// The per-week study and culture time use id and value array pairs, like the missions
        /// above.
        /// </summary>
        public int[] TimeUsedToStudyInWeekId;
        public int[] TimeUsedToStudyInWeekValue;
        public int[] CultureInWeekId;
        public int[] CultureInWeekValue;
        public int[] CultureVisitedInWeek;
        public int[] BuildingsEntered;
        public int[] AteAtCluckersInWeek;
        public int[] BoughtLottoInWeek;
        public int[] ClothesTypesBought;

        // Stats
        public int WorkedOutWeeksInRow;
        public int ForgotToEatCount;
        public int LeastFoodInFridge;
        public int WorkInRowCount;
        public int TotalLotteryTicketsBought;
        public int LotteryTicketsWeeksInRow;
        public int YogaWeeksInRow;
        public int HikeCount;
        public int SoccerMatchCount;
        public int LowestStressInGame;

        // Card stats
        public bool DidBankDeposit;
        public bool DidYoga;
        public bool DidntPayEveryRent;
    }
}
