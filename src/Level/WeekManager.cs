using Players;
using Types;
using UnityEngine;

namespace Level
{
	/// <summary>
	/// Counts the weeks and starts each player's round. A round is one player's turn, a week one
	/// pass through all players (PlayerManager.SwitchPlayers calls RoundEnded, then RoundStart or
	/// WeekEnded).
	/// </summary>
	public class WeekManager : MonoBehaviour
	{
		/// <summary>
		/// 0-based: the first week is week 0.
		/// </summary>
		public int WeekCount { get; set; }

		private LevelManager _levelManager;
		private Player _winner;

		private void Awake()
		{
			_levelManager = GetComponent<LevelManager>();
		}

		private void Start()
		{
			_levelManager.MapManager.ClockManager.PlayerRanOutOfTimeCallback = _levelManager.EventManager.PlayerIsOutOfTime;
		}

		public bool HasWinner()
		{
			return _winner != null;
		}

		/// <summary>
		/// The player gets a full clock back, this round's job openings and sales, and a random
		/// weekend card; their hand is dealt. An empty hand goes straight to the board.
		/// </summary>
		public void RoundStart(Player player)
		{
			player.TimePiece.ResetTime();
			_levelManager.JobManager.SetJobOpenings(player);
			_levelManager.PlayerManager.CheckApplianceSales(player);
			// Online, the players waiting for their turn get the emoji row.
			Network.EmojiCanvas.Instance.gameObject.SetActive(Game.GameManager.IsOnline && !player.IsMe && Settings.CurrentSettings.Instance.EnabledOnlineEmojis);
			if (!HasWinner())
			{
				_levelManager.ActivityManager.PushActivity(player, ActivityType.Random);
			}

			_levelManager.AiDirector.RoundStart(player);
			_levelManager.AiRecorder.RoundStart(player);
			if (player.WeekendStack.Count == 0)
			{
				FinishedWeekendCards();
				return;
			}

			_levelManager.InputOverlord.SetGameMode(InputGameMode.Weekend);
			_levelManager.ActivityManager.LoadCards();
		}

		/// <summary>
		/// The player's weekly checks, run as their round ends while they are still the current
		/// player. The cards they push are dealt in the player's next hand.
		/// </summary>
		public void RoundEnded(Player player)
		{
			var players = _levelManager.PlayerManager;
			_levelManager.AiRecorder.RoundEnded(player);
			_levelManager.AiDirector.RoundEnded(player);
			player.Stress.RoundEnded();
			players.CheckForRent(player);
			players.CheckForWork(player);
			players.CheckForStress(player);
			players.CheckForHunger(player);
			players.CheckForSickness(player);
			players.CheckForBankDeposit(player);
			players.CheckForLottery(player);
			players.CheckForClothes(player);
			players.CheckForLoan(player);
			players.CheckForCrime(player);
			_levelManager.InvestmentManager.GetReturnOnInvestments(player);

			var pet = player.CurrentPet;
			pet.OnRoundEnd();
			if (pet.JustDied)
			{
				pet.JustDied = false;
				_levelManager.ActivityManager.PushActivity(player, ActivityType.PetDied);
			}
			else if (pet.HasPet() && pet.ShowSadCard())
			{
				_levelManager.ActivityManager.PushActivity(player, ActivityType.PetSad);
			}
		}

		/// <summary>
		/// Moves on to the next week: crime waves and last week's hex tokens take effect, and a
		/// player who has reached every target wins: the victory card is the next hand, and
		/// closing it shows the end screen.
		/// </summary>
		public void WeekEnded()
		{
			WeekCount++;

			var players = _levelManager.Game.PlayerShepherd.GetPlayers();
			foreach (var player in players)
			{
				player.HexBoughtCount = 0;
			}

			_levelManager.CrimeManager.OnWeekStarted();
			_levelManager.InteractionManager.OnNewWeekStarting();

			_winner = _levelManager.CheckForWinner(players);
			if (_winner != null)
			{
				_levelManager.ActivityManager.PushVictorActivity(_winner);
			}

			RoundStart(_levelManager.PlayerManager.CurrentPlayer);
		}

		/// <summary>
		/// The hand is closed: the player moves on to the board and the realtime clock starts, or,
		/// when the cards took all their time, the round ends.
		/// </summary>
		public void FinishedWeekendCards()
		{
			var player = _levelManager.PlayerManager.CurrentPlayer;
			if (player.OutOfTime)
			{
				_levelManager.EventManager.PlayerIsOutOfTime(player);
				return;
			}

			_levelManager.InputOverlord.SetGameMode(InputGameMode.Board);
			if (player.IsMe)
			{
				_levelManager.MapManager.ClockManager.StartRealtimeClock();
			}
		}
	}
}
