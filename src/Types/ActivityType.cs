/*
 * Int codes for activity events, running from 0 to 23 with no gaps; because they are plain
 * constants rather than an enum, any int compiles where one of them is expected.
 */
namespace Types
{
	public static class ActivityType
	{
		public const int FoodSpoiled = 0;
		public const int ForgotToEat = 1;
		public const int GotMoneyFromRelatives = 2;
		public const int IsSick = 3;
		public const int NeedNewClothes = 4;
		public const int Random = 5;
		public const int RentIsDue = 6;
		public const int WonTheLottery = 7;
		public const int LoanDeptIncreased = 8;
		public const int WonTheGame = 9;
		public const int TooManyFries = 10;
		/// <summary>
		/// The three stress levels take the consecutive codes 11 to 13.
		/// </summary>
		public const int StressLevelLow = 11;
		public const int StressLevelMedium = 12;
		public const int StressLevelHigh = 13;
		public const int Mugged = 14;
		public const int Burglarized = 15;
		public const int CrimeWaveStarted = 16;
		public const int CrimeWaveEnded = 17;
		public const int LostJob = 18;
		public const int AteHealthyFood = 19;
		/// <summary>
		/// The pet events take the last four codes, 20 to 23.
		/// </summary>
		public const int PetDied = 20;
		public const int PetSad = 21;
		public const int PetStopMugger = 22;
		public const int PetStopZombie = 23;
	}
}
