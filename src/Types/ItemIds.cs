/*
 * Fixed int ids for every purchasable item, grouped by shop prefix. The ids are explicit, so their
 * order in this list does not matter. Every value is distinct, and they span 0 to 95, with 77 not
 * used. Several ids sit outside their group's main block, so a range check on one block does not
 * cover the whole group.
 */
namespace Types
{
	public static class ItemIds
	{
		/// <summary>
		/// The Clucker block covers 0 to 4 but is listed out of numeric order, with Fries at 2
		/// first.
		/// </summary>
		public const int CluckerFries = 2;
		public const int CluckerBucket = 0;
		public const int CluckerBurger = 1;
		public const int CluckerShake = 3;
		public const int CluckerSoda = 4;
		/// <summary>
		/// The bear combo is 67, outside the 0 to 4 Clucker block.
		/// </summary>
		public const int CluckerBearCombo = 67;
		public const int GymLetItBurn = 46;
		public const int GymProteinShake = 47;
		public const int GymWorkOut = 48;
		public const int GymYoga = 49;
		public const int InvestmentBonds = 50;
		public const int InvestmentByteCoin = 51;
		public const int InvestmentGold = 52;
		public const int InvestmentPorkButts = 53;
		public const int InvestmentSilver = 54;
		public const int InvestmentStock = 55;
		/// <summary>
		/// The hex items take the consecutive ids 70 to 75.
		/// </summary>
		public const int HexCloseBuilding = 70;
		public const int HexCrimeWave = 71;
		public const int HexFirstPlayerToken = 72;
		public const int HexPlagueTown = 73;
		public const int HexSlowDown = 74;
		public const int HexStressOut = 75;
		public const int MarketFoodForAWeek = 56;
		public const int MarketFoodFor2Weeks = 57;
		public const int MarketFoodFor4Weeks = 58;
		public const int MarketLotteryTicket = 59;
		public const int MarketCleansingFood = 60;
		/// <summary>
		/// The newspaper is 66, apart from the other market items at 56 to 60.
		/// </summary>
		public const int MarketNewspaper = 66;
		public const int CultureBaseballTickets = 40;
		public const int CultureConcertTickets = 41;
		public const int CultureOperaTickets = 42;
		public const int CultureSoccerTickets = 43;
		public const int CultureTripToSpace = 44;
		public const int CultureMountainHike = 45;
		/// <summary>
		/// The appliances occupy 5 to 21, plus the record player at 69.
		/// </summary>
		public const int AppliancesAirCondition = 5;
		public const int AppliancesFan = 6;
		public const int AppliancesFancyStereo = 7;
		public const int AppliancesFancyTV = 8;
		public const int AppliancesFireExtinguisher = 9;
		public const int AppliancesGamingConsole = 10;
		public const int AppliancesKettle = 11;
		public const int AppliancesLaptop = 12;
		public const int AppliancesMediaPlayer = 13;
		public const int AppliancesMicrowave = 14;
		public const int AppliancesRefrigerator = 15;
		public const int AppliancesRoboVacuum = 16;
		public const int AppliancesCrappyTV = 17;
		public const int AppliancesSmokeDetector = 18;
		public const int AppliancesStove = 19;
		public const int AppliancesToaster = 20;
		public const int AppliancesWasher = 21;
		public const int AppliancesRecordPlayer = 69;
		/// <summary>
		/// The mall furnishings occupy 22 to 39; the lucky d20 (68) and wool sweater (76) lie
		/// outside that block.
		/// </summary>
		public const int MallBoardgame = 22;
		public const int MallBooks = 23;
		public const int MallCurtains = 24;
		public const int MallCuttingBoard = 25;
		public const int MallElephantStatue = 26;
		public const int MallFancyKitchenKnives = 27;
		public const int MallFancyLighting = 28;
		public const int MallFishbowl = 29;
		public const int MallKitchenPotsAndPans = 30;
		public const int MallLargePlant = 31;
		public const int MallMat = 32;
		public const int MallOvenMitts = 33;
		public const int MallPoster1 = 34;
		public const int MallPoster2 = 35;
		public const int MallSmallPlant = 36;
		public const int MallSofa = 37;
		public const int MallSpiceRack = 38;
		public const int MallTable = 39;
		public const int MallLuckyD20 = 68;
		public const int MallWoolSweater = 76;
		/// <summary>
		/// Pets run consecutively from 78, so MallPetN equals 77 plus N; for example, MallPet5 is
		/// 82 and MallPet12 is 89.
		/// </summary>
		public const int MallPet1 = 78;
		public const int MallPet2 = 79;
		public const int MallPet3 = 80;
		public const int MallPet4 = 81;
		public const int MallPet5 = 82;
		public const int MallPet6 = 83;
		public const int MallPet7 = 84;
		public const int MallPet8 = 85;
		public const int MallPet9 = 86;
		public const int MallPet10 = 87;
		public const int MallPet11 = 88;
		public const int MallPet12 = 89;
		/// <summary>
		/// The pet toys and pet foods follow at 90 to 95.
		/// </summary>
		public const int MallRubberMice = 90;
		public const int MallBalls = 91;
		public const int MallBones = 92;
		public const int MallSqueakyToys = 93;
		public const int MallPetFood = 94;
		public const int MallUltraPetFood = 95;
		/// <summary>
		/// The clothes take 61 to 65, between the market foods and the newspaper, despite their
		/// Mall prefix.
		/// </summary>
		public const int MallBasicClothes = 61;
		public const int MallBusinessClothes = 62;
		public const int MallCasualClothes = 63;
		public const int MallFancyClothes = 64;
		public const int MallNoClothes = 65;
	}
}
