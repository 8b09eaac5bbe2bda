using System.Collections.Generic;

namespace Players
{
	/// <summary>
	/// The achievements the local player has earned and the stats that lead to them.
	/// </summary>
	public class AchievementManager
	{
		public static AchievementManager Instance { get; } = new AchievementManager();

		private readonly HashSet<string> _achievements = new HashSet<string>();
		private readonly Dictionary<string, float> _stats = new Dictionary<string, float>();

		public void SetAchievement(string id)
		{
			_achievements.Add(id);
		}

		/// <summary>
		/// Adds to the stat and earns the achievement once the stat reaches the target.
		/// </summary>
		public void AddToAchievementProgress(string id, string stat, float value, int target)
		{
			_stats.TryGetValue(stat, out var current);
			_stats[stat] = current + value;

			if (_stats[stat] >= target)
			{
				SetAchievement(id);
			}
		}

		// The rules of the achievements below are not in the game's code yet: later work.
		public void CheckForDeveloperAchievement(Player player)
		{
		}

		public void CheckLoanAchievements(Player player)
		{
		}

		public void CheckDepositAchievements(Player player)
		{
		}

		public void CheckEndGameAchievements(List<Player> players)
		{
		}

		public void CheckWinnerAchievements(Player player)
		{
		}
	}
}
