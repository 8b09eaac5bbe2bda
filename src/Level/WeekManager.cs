using Players;
using Types;
using UnityEngine;

namespace Level
{
	/// <summary>
	/// Counts the weeks and starts each player's round. A round is one player's turn, a week one
	/// pass through all players (PlayerManager.SwitchPlayers calls RoundStart or WeekEnded).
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

		public bool HasWinner()
		{
			return _winner != null;
		}

		/// <summary>
		/// The player gets a full clock back, draws a random weekend card and their hand is dealt.
		/// </summary>
		public void RoundStart(Player player)
		{
			player.TimePiece.ResetTime();
			_levelManager.ActivityManager.PushActivity(player, ActivityType.Random);
			_levelManager.InputOverlord.SetGameMode(InputGameMode.Weekend);
			_levelManager.ActivityManager.LoadCards();
		}

		/// <summary>
		/// Moves on to the next week. A player who has reached every target wins: the victory card
		/// is the next hand, and closing it shows the end screen.
		/// </summary>
		public void WeekEnded()
		{
			WeekCount++;

			_winner = _levelManager.CheckForWinner(_levelManager.Game.PlayerShepherd.GetPlayers());
			if (_winner != null)
			{
				_levelManager.ActivityManager.PushVictorActivity(_winner);
			}

			RoundStart(_levelManager.PlayerManager.CurrentPlayer);
		}

		/// <summary>
		/// The hand is closed: the player moves on to the board, or, when the cards took all
		/// their time, the round ends.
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
		}
	}
}
