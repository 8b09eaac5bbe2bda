/*
 * A plain bag of per-player counters, flags and sets that other code updates directly. It has no
 * logic of its own.
 */
#region

using System.Collections.Generic;

#endregion

namespace Players
{
	// Class for extra data collection, mainly to more effectively give correct results at the end depending on actions performed.
	public class ExtraData
	{
		/// <summary>
		/// The int-keyed sets only record membership, so adding the same key twice keeps one entry.
		/// The dictionaries map each int key to a single count.
		/// </summary>
		public readonly Dictionary<int, int> TimeUsedToStudyInWeek = new Dictionary<int, int>();
		public readonly Dictionary<int, int> CultureInWeek = new Dictionary<int, int>();
		public readonly HashSet<int> CultureVisitedInWeek = new HashSet<int>();
		public readonly HashSet<Types.BuildingType> BuildingsEntered = new HashSet<Types.BuildingType>();
		public readonly HashSet<int> AteAtCluckersInWeek = new HashSet<int>();
		public readonly HashSet<int> BoughtLottoInWeek = new HashSet<int>();
		public readonly HashSet<int> ClothesTypesBought = new HashSet<int>();
		/// <summary>
		/// Starts at -1, while every other counter starts at the default 0.
		/// </summary>
		public int LeastFoodInFridge = -1;

		public int WorkedOutWeeksInRow;
		public int ForgotToEatCount;
		public int WorkInRowCount;
		public int TotalLotteryTicketsBought;
		public int LotteryTicketsWeeksInRow;
		public int YogaWeeksInRow;
		public int HikeCount;
		public int SoccerMatchCount;
		public int LowestStressInGame;
		public bool DidBankDeposit;
		public bool DidYoga;
		public bool DidntPayEveryRent;
	}
}
