/*
 * Serializable snapshot of a player for one AI round. The constructor copies wealth, health and
 * happiness scores from a Player and starts empty job and sale lists. The setters replace each
 * list with a fresh copy, so later edits to the caller's collections do not change the stored
 * round.
 */
using System.Collections.Generic;
using Activities.Types;
using AI;
using Network;

namespace AI {
	[System.Serializable]
	public class AiRound {
		public int WealthScore;
		public int HealthScore;
		public int HappinessScore;
		/// <summary>
		/// Education, food and the two difference fields are not set by the constructor and stay 0
		/// unless assigned elsewhere.
		/// </summary>
		public int EducationScore;
		public int FoodCount;
		public int HealthDifference;
		public int HappinessDifference;

		public List<Network.NetworkData.PlayerWeekData.CardData> WeekActivities;
		public List<int> UnavailableJobIds;
		public List<int> SaleIds;
		/// <summary>
		/// Stays null until SetRoundActions runs, because the constructor does not create it.
		/// </summary>
		public List<AiAction> RoundActions;

		public AiRound (Players.Player player) {
			WealthScore = player.Wealth;
			HealthScore = player.Health.Score;
			HappinessScore = player.Happiness.Score;
			// The 2 is only an initial capacity, so the list starts empty.
			WeekActivities = new List<Network.NetworkData.PlayerWeekData.CardData>(2);
			UnavailableJobIds = new List<int>();
			SaleIds = new List<int>();
		}

		public void SetUnavailableJobs(HashSet<int> unavailableJobIds){
			UnavailableJobIds = new List<int>(unavailableJobIds);
		}

		public void SetSaleIds(HashSet<int> saleIds){
			SaleIds = new List<int>(saleIds);
		}

		public void SetRoundActions(List<AiAction> actions){
			RoundActions = new List<AiAction>(actions);
		}
	}

}
