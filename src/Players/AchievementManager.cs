using System.Collections.Generic;
using Game;
using Steamworks.NET;

namespace Players
{
	/// <summary>
	/// Earns the local player's achievements and adds to their stats, held by Steam: nothing is
	/// kept without a Steam client. Only players at this machine (IsMe) earn them.
	/// </summary>
	public class AchievementManager
	{
		public static AchievementManager Instance { get; } = new AchievementManager();

		/// <summary>
		/// The saved keys of the five developers hidden in town, each set once found.
		/// </summary>
		private static readonly string[] Developers = {"FoundDevMilo", "FoundDevDralevik", "FoundDevSylano", "FoundDevTorrodor", "FoundDevRuna"};

		/// <summary>
		/// The bank stops paying interest at this deposit (PlayerManager.CheckForBankDeposit).
		/// </summary>
		private const int FullDeposit = 99999;
		private const int DeepDebt = 10000;
		private const int VeteranGames = 10;

		public void SetAchievement(string id)
		{
			if (SteamManager.Initialized)
			{
				SteamManager.Instance.SetAchievement(id);
			}
		}

		public void AddToAchievementProgress(string id, string stat, float value, int target)
		{
			if (SteamManager.Initialized)
			{
				SteamManager.Instance.AddToAchievementProgress(id, stat, value, target);
			}
		}

		/// <summary>
		/// Earned once every developer has been found, in this game or an earlier one.
		/// </summary>
		public void CheckForDeveloperAchievement(Player player)
		{
			if (!player.IsMe)
			{
				return;
			}

			foreach (var developer in Developers)
			{
				if (SaveManager.GetInt(developer, 0) == 0)
				{
					return;
				}
			}

			SetAchievement("found_all_developers");
		}

		/// <summary>
		/// Earned when the loan's interest has grown the debt to DeepDebt.
		/// </summary>
		public void CheckLoanAchievements(Player player)
		{
			if (player.IsMe && player.LoanDept >= DeepDebt)
			{
				SetAchievement("deep_in_debt");
			}
		}

		/// <summary>
		/// Earned when the deposit reaches the most the bank pays interest on.
		/// </summary>
		public void CheckDepositAchievements(Player player)
		{
			if (player.IsMe && player.BankDeposit >= FullDeposit)
			{
				SetAchievement("full_vault");
			}
		}

		/// <summary>
		/// A finished game counts once for this machine, however many of its players sit here.
		/// </summary>
		public void CheckEndGameAchievements(List<Player> players)
		{
			if (!players.Exists(player => player.IsMe))
			{
				return;
			}

			SetAchievement("finished_a_game");
			AddToAchievementProgress("veteran", "games_finished", 1, VeteranGames);
		}

		/// <summary>
		/// A win, and a win at this game length.
		/// </summary>
		public void CheckWinnerAchievements(Player player)
		{
			if (!player.IsMe)
			{
				return;
			}

			SetAchievement("won_a_game");
			SetAchievement("won_" + GameManager.Difficulty.ToString().ToLowerInvariant());
		}
	}
}
