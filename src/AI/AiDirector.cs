using System.Collections.Generic;
using System.Linq;
using Buildings;
using Events;
using Game;
using Items;
using Level;
using Players;
using Types;
using Types.Comparers;
using UnityEngine;
using Utils;
using CardData = Network.NetworkData.PlayerWeekData.CardData;

namespace AI
{
	/// <summary>
	/// Plays the CPU seat from a recorded game in Resources/CPU Brains/&lt;game length&gt;. Disabled
	/// until an AI game starts. Each CPU round gets the recorded round of that week: its weekend
	/// cards, unavailable jobs, sales and loan offer at the round's start, then its actions one at a
	/// time through EventManager and the open building, and the recorded scores at the round's end.
	/// </summary>
	public class AiDirector : MonoBehaviour
	{
		private const string RecordingsFolder = "CPU Brains/";
		private const int CrimeWaveStartedId = 41;
		private const int CrimeWaveEndedId = 42;
		private const int OnlineGameCardId = 103;
		private const float ActionDelay = 1f;
		private const float SalePercentage = 0.75f;

		public static AiDirector Instance { get; private set; }

		/// <summary>
		/// The Resources path of the recording being played, kept in saves.
		/// </summary>
		public string AiPath { get; private set; }

		/// <summary>
		/// The loan the CPU takes at its next bank visit; -1 once taken.
		/// </summary>
		public int LoanValue { get; set; } = -1;

		/// <summary>
		/// Time.time of the CPU's last action.
		/// </summary>
		public float LastActionTime { get; private set; }

		private LevelManager _levelManager;
		private Player _aiPlayer;
		private AiGame _game;
		private AiRound _round;
		private List<AiAction> _actions;
		private int _nextAction;
		private bool _walking;

		private void Awake()
		{
			Instance = this;
			_levelManager = GetComponent<LevelManager>();
		}

		/// <summary>
		/// Plays GameManager.AiGame when one is set (AiTester), else a random recording of the game
		/// length.
		/// </summary>
		public void LoadRecordingAndPlay(Player aiPlayer, DifficultyType gameLength)
		{
			if (_levelManager.Game.AiGame != null)
			{
				Play(aiPlayer, null, _levelManager.Game.AiGame);
				return;
			}

			var folder = RecordingsFolder + gameLength;
			var recordings = Resources.LoadAll<TextAsset>(folder);
			var path = recordings.Length == 0 ? null : folder + "/" + recordings[Random.Range(0, recordings.Length)].name;

			LoadSavedRecordingAndPlay(aiPlayer, path);
		}

		public void LoadSavedRecordingAndPlay(Player aiPlayer, string aiPath)
		{
			var recording = Resources.Load<TextAsset>(aiPath);
			Play(aiPlayer, aiPath, JsonUtility.FromJson<AiGame>(Wolfenstein3D.Blazkowicz(recording.text)));
		}

		private void Play(Player aiPlayer, string aiPath, AiGame game)
		{
			_aiPlayer = aiPlayer;
			AiPath = aiPath;
			_game = game;
			LastActionTime = Time.time;
			_levelManager.InvestmentManager.LoadInvestmentData(game.InvestmentKeys
				.Select((key, i) => (key, value: game.InvestmentValues[i])).ToDictionary(p => p.key, p => p.value));
		}

		private AiRound GetRound(int week)
		{
			return _game != null && week < _game.Rounds.Count ? _game.Rounds[week] : null;
		}

		/// <summary>
		/// Whether the cards the players are dealt next week tell of a crime wave starting.
		/// </summary>
		public bool CurrentRoundHasCrimeWaveStarted()
		{
			var round = GetRound(_levelManager.WeekManager.WeekCount + 1);
			return round != null && round.WeekActivities.Any(c => c.Id == CrimeWaveStartedId);
		}

		public bool CurrentRoundHasCrimeWaveEnded()
		{
			var round = GetRound(_levelManager.WeekManager.WeekCount + 1);
			return round != null && round.WeekActivities.Any(c => c.Id == CrimeWaveEndedId);
		}

		public void EnteredBuilding()
		{
			_walking = false;
			LastActionTime = Time.time;
		}

		/// <summary>
		/// The CPU's round starts with the recorded week's hand, job openings, sales and loan offer
		/// (a victory hand stays, with no round to play). Without a recorded week it has no actions and
		/// ends at once, which is no action of the CPU's (AiTester's hang check sees it stop).
		/// </summary>
		public void RoundStart(Player player)
		{
			if (player != _aiPlayer || _game == null)
			{
				return;
			}

			var round = _round = GetRound(_levelManager.WeekManager.WeekCount);
			_actions = _levelManager.WeekManager.HasWinner() ? null : round?.RoundActions ?? new List<AiAction>();
			_nextAction = 0;
			_walking = false;
			if (round == null || _levelManager.WeekManager.HasWinner())
			{
				return;
			}

			LastActionTime = Time.time;

			// The online game card is no CPU's (ActivityManager.LoadCards drops it), so a hand of only
			// that card goes straight to the board.
			player.WeekendStack.Clear();
			player.WeekendStack.AddRange(round.WeekActivities.Where(c => c.Id != OnlineGameCardId).Select(c => new CardData
				{ Id = c.Id, Cash = c.Cash, Health = c.Health, Happy = c.Happy, Time = c.Time, Special = c.Special, Special2 = c.Special2 }));
			player.UnavailableJobIds = new HashSet<int>(round.UnavailableJobIds);
			player.Sales = new HashSet<int>(round.SaleIds);
			var loan = _actions.FirstOrDefault(a => a.ActionType == ActionType.TakeLoan);
			LoanValue = loan == null ? -1 : loan.Value;
		}

		/// <summary>
		/// The CPU's scores become the recorded week's as its round ends, before the week's checks.
		/// </summary>
		public void RoundEnded(Player player)
		{
			var round = _round;
			if (player != _aiPlayer || round == null)
			{
				return;
			}

			_actions = null;
			_round = null;

			player.Health.SetScore(round.HealthScore);
			player.Happiness.SetScore(round.HappinessScore);
			player.Wallet.AddFunds(round.WealthScore - player.Wealth);
			var degrees = player.Educations.GetDegrees();
			degrees[0].Progress += round.EducationScore - degrees.Sum(d => d.Progress);
			player.FoodStorage.AiUpdateFoodState(round.FoodCount);
		}

		private void Update()
		{
			if (_game == null || _levelManager.PlayerManager.CurrentPlayer != _aiPlayer)
			{
				return;
			}

			// The CPU puts the opening comic away when it plays first, as it turns its cards.
			if (!_levelManager.LoadingScreenHider.IsHidden)
			{
				_levelManager.LoadingScreenHider.Hide();
				return;
			}

			// Out of time on the board, the round is already ending.
			var building = _levelManager.BuildingManager.CurrentOpenBuildingMenu;
			if (_actions == null || _levelManager.ActivityManager.CardsAreVisible || _walking
			    || _aiPlayer.OutOfTime && building == null || Time.time - LastActionTime < ActionDelay)
			{
				return;
			}

			if (_round != null)
			{
				LastActionTime = Time.time;
			}
			var last = _nextAction == _actions.Count - 1 && _actions[_nextAction].ActionType == ActionType.Exit;
			if (_nextAction < _actions.Count && !last)
			{
				PlayAction(_actions[_nextAction++]);
				return;
			}

			// Out of actions (a last exit included): the clock is emptied, and an open building ends
			// the round as it closes.
			_actions = null;
			if (building != null)
			{
				_aiPlayer.TimePiece.SetTime(0);
				building.AiGetExitButton().onClick.Invoke();
			}
			else
			{
				EventManager.Instance.PlayerIsOutOfTime();
			}
		}

		/// <summary>
		/// Does what the recorded player's click did, through the same EventManager member or
		/// building the click reaches.
		/// </summary>
		private void PlayAction(AiAction action)
		{
			var events = EventManager.Instance;
			var value = action.Value;
			switch (action.ActionType)
			{
				case ActionType.Move:
					_walking = events.PlayerMoving((BuildingType) value).Successful;
					break;
				case ActionType.Exit:
					_levelManager.BuildingManager.CurrentOpenBuildingMenu?.AiGetExitButton().onClick.Invoke();
					break;
				case ActionType.Work:
					// The workplace's own button, which also counts the shift as worked this round.
					(_levelManager.BuildingManager.CurrentOpenBuildingMenu as WorkBuilding)?.AiGetWorkButton().onClick.Invoke();
					break;
				case ActionType.Relax:
					events.PlayerRelaxing();
					break;
				case ActionType.Pet:
					events.PlayerPetting();
					break;
				case ActionType.Rent:
					events.PlayerRentingApartment(_levelManager.BuildingManager.GetApartment((BuildingType) value));
					break;
				case ActionType.PayRent:
					events.PlayerPayingRent(value);
					break;
				case ActionType.Deposit:
					events.PlayerBankDeposit(value);
					break;
				case ActionType.Withdraw:
					events.PlayerBankWithdraw(value);
					break;
				case ActionType.TakeLoan:
					LoanValue = -1;
					events.PlayerApplyingForLoan(value, (int) (value * 1.1f));
					break;
				case ActionType.PayLoan:
					events.PlayerPayingLoan(value);
					break;
				case ActionType.BuyInvestment:
					events.PlayerInvesting(_levelManager.InvestmentManager.GetInvestmentById(value));
					break;
				case ActionType.ApplyForJob:
					events.PlayerApplyingForJob(_levelManager.JobManager.GetJob(value));
					break;
				case ActionType.Enroll:
					events.PlayerApplyingForEducation(_levelManager.EducationManager.GetEducationForType((EducationType) value));
					break;
				case ActionType.Study:
					events.PlayerStudying(_levelManager.EducationManager.GetEducationForType((EducationType) value));
					break;
				case ActionType.Buy:
				case ActionType.BuyNewspaper:
					Buy(_levelManager.ItemManager.ItemStorage.GetItem(value));
					break;
			}
		}

		/// <summary>
		/// A purchase through the member the item's shop calls.
		/// </summary>
		private void Buy(Item item)
		{
			var events = EventManager.Instance;
			var price = _aiPlayer.Sales.Contains(item.Id) ? (int) (item.Price * SalePercentage) : item.Price;
			switch (item)
			{
				case FoodItem food:
					events.PlayerBuyingFoodItem(food);
					break;
				case ClothesItem clothes:
					events.PlayerBuyingClothes(clothes);
					break;
				case CultureItem culture:
					events.PlayerBuyingCultural(culture);
					break;
				case GymItem gym:
					events.PlayerBuyingGymItem(gym);
					break;
				case RefrigeratorFoodItem food:
					events.PlayerBuyingStorageFood(food);
					break;
				case ApartmentItem appliance:
					events.PlayerBuyingAppliance(appliance, price, _aiPlayer.CurrentLocation);
					break;
				case PetItem pet:
					events.PlayerBuyingPet(pet, price, _aiPlayer.CurrentLocation);
					break;
				case HexItem hex:
					events.PlayerBuyingHexItem(hex, BuildingType.None);
					break;
				default:
					if (item.Source == BuildingType.TechStartup)
						events.PlayerBuyingStartupItem(item);
					else if (item.Source == BuildingType.Clothing)
						events.PlayerBuyingPetFood(item, price, BuildingType.Clothing);
					else if (item.Id == ItemIds.MarketLotteryTicket)
						events.PlayerBuyingLotteryTickets(item);
					else
						events.PlayerBuyingNewspaper(item);
					break;
			}
		}
	}
}
