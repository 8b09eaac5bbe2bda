using System.Collections.Generic;
using System.IO;
using System.Linq;
using Game;
using Level;
using Players;
using Types.Comparers;
using UnityEngine;
using Utils;
using CardData = Network.NetworkData.PlayerWeekData.CardData;

namespace AI
{
	/// <summary>
	/// Records the first human player's game as an AiGame for the CPU to replay: round by round,
	/// the hand, job openings and sales it started with, its successful actions and its scores as
	/// it ended, and the game's investment price series. Saved through the same transform
	/// AiDirector reads, under Folder/&lt;game length&gt;/.
	/// </summary>
	public class AiRecorder : MonoBehaviour
	{
		public static AiRecorder Instance { get; private set; }

		public bool IsRecording { get; private set; }

		public string Folder = "./Assets/Resources/CPU Brains/";

		public AiGame Game { get; private set; }

		private LevelManager _levelManager;
		private Player _player;
		private AiRound _round;
		private readonly List<AiAction> _actions = new List<AiAction>();

		private void Awake()
		{
			Instance = this;
			_levelManager = GetComponent<LevelManager>();
		}

		public void StartRecording()
		{
			var sources = _levelManager.InvestmentManager.InvestmentSource;
			Game = new AiGame
			{
				Id = System.Environment.TickCount & int.MaxValue,
				GameLength = (int) GameManager.Difficulty,
				Rounds = new List<AiRound>(),
				InvestmentKeys = sources.Keys.ToList(),
				InvestmentValues = sources.Values.ToList()
			};
			_player = null;
			_round = null;
			IsRecording = true;
		}

		public void StopRecording()
		{
			IsRecording = false;
		}

		/// <summary>
		/// Called as each round starts, once the player's hand is dealt.
		/// </summary>
		public void RoundStart(Player player)
		{
			if (!IsRecording || !player.IsHuman || (_player != null && player != _player))
			{
				return;
			}

			_player = player;
			_actions.Clear();
			_round = new AiRound(player);
			_round.WeekActivities.AddRange(player.WeekendStack.Select(c => new CardData
				{ Id = c.Id, Cash = c.Cash, Health = c.Health, Happy = c.Happy, Time = c.Time, Special = c.Special, Special2 = c.Special2 }));
			_round.SetUnavailableJobs(player.UnavailableJobIds);
			_round.SetSaleIds(player.Sales);
		}

		/// <summary>
		/// A successful action of the player whose round is recorded.
		/// </summary>
		public void Record(ActionType actionType, int value)
		{
			if (IsRecording && _round != null && _levelManager.PlayerManager.CurrentPlayer == _player)
			{
				_actions.Add(new AiAction(actionType, value));
			}
		}

		/// <summary>
		/// Called as each round ends, before the week's checks: the round joins the game with the
		/// player's scores.
		/// </summary>
		public void RoundEnded(Player player)
		{
			if (!IsRecording || _round == null || player != _player)
			{
				return;
			}

			var round = new AiRound(player)
			{
				EducationScore = player.Educations.GetDegrees().Sum(d => d.Progress),
				FoodCount = player.FoodStorage.GetFoodCount(),
				WeekActivities = _round.WeekActivities,
				UnavailableJobIds = _round.UnavailableJobIds,
				SaleIds = _round.SaleIds
			};
			round.SetRoundActions(_actions);
			Game.Rounds.Add(round);
			_round = null;
		}

		/// <summary>
		/// Writes the recording and returns its file's path.
		/// </summary>
		public string Save()
		{
			var folder = Path.Combine(Folder, ((Types.DifficultyType) Game.GameLength).ToString());
			Directory.CreateDirectory(folder);
			var path = Path.Combine(folder, "Recording-" + Game.Id + ".txt");
			File.WriteAllText(path, Wolfenstein3D.Blazkowicz(JsonUtility.ToJson(Game)));
			return path;
		}
	}
}
