/*
 * Drives whole local games through the menus, frame by frame, and checks how turns pass between
 * players. Each test starts a game from its own temporary data folder, then advances time with
 * StandIn.Step at 1/60 s or through OnScreen. The helpers share an order: PlayHand reveals and
 * puts away the dealt hand, and EndRound then forces the round to end. The tests cover the round
 * clock, how drawn cards apply their effects, burglary penalties, week-end bookkeeping and the
 * winning path to the end screen.
 */
using System;
using System.IO;
using System.Linq;
using Activities;
using Events;
using Example;
using Level;
using Players;
using Types;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
	public class TurnTests
	{
		/// <summary>
		/// A fresh GUID per test instance keeps saved data from one test out of the next, since
		/// xUnit builds a new instance for every test.
		/// </summary>
		private readonly string _dataPath = Path.Combine(Path.GetTempPath(), "turns-" + Guid.NewGuid());

		/// <summary>
		/// Steps whole 1/60 s frames until the summed time reaches the given seconds, so Run(3f)
		/// takes about 180 steps; float rounding can add one more.
		/// </summary>
		private static void Run(float seconds)
		{
			for (var t = 0f; t < seconds; t += 1f / 60f) StandIn.Step(1f / 60f);
		}

		/// <summary>Runs until the current player's hand has been dealt, then reveals every card and puts the hand away.</summary>
		internal static void PlayHand(LevelManager level)
		{
			// Waits at most 600 frames (10 s) for the hand, then presses MenuSelect once per card;
			// each press must be handled, or the loop would spin forever.
			for (var frame = 0; frame < 600 && !level.ActivityManager.CardsAreVisible; frame++) StandIn.Step(1f / 60f);
			while (level.ActivityManager.CardsAreVisible) Assert.True(OnScreen.Do("MenuSelect"));
		}

		/// <summary>Ends the current round the way running out of time does and runs until the next player has the turn.</summary>
		private static Player EndRound(LevelManager level)
		{
			var player = level.PlayerManager.CurrentPlayer;
			EventManager.Instance.PlayerIsOutOfTime();
			// Gives the turn change up to 120 frames (2 s) to happen before the assert fails.
			for (var frame = 0; frame < 120 && level.PlayerManager.CurrentPlayer == player; frame++) StandIn.Step(1f / 60f);
			Assert.NotSame(player, level.PlayerManager.CurrentPlayer);
			return level.PlayerManager.CurrentPlayer;
		}

		[Fact]
		public void ClosingTheHandStartsTheRealtimeClock_WhenItRunsOutTheRoundEndsWithItsChecksAndTheSecondPlayersRoundStarts()
		{
			var level = LevelTests.NewGame(_dataPath, "LocalGame", "2 Players", "Avatar3", "Avatar1", "30 Seconds", "10 Weeks", "Competitive");
			var players = level.Game.PlayerShepherd.GetPlayers();
			Assert.True(OnScreen.Do("MenuSelect"));
			OnScreen.WaitFor("MenuSelect");
			var card = players[0].WeekendStack.Single();
			var happiness = players[0].Happiness.Score;
			Assert.True(OnScreen.Do("MenuSelect"));
			OnScreen.WaitFor("MenuSelect");
			Assert.Equal(happiness + card.Happy, players[0].Happiness.Score);
			// The turn clock starts at 240 and has the card's time added, so a card with Time -20
			// would leave 220.
			Assert.Equal(240 + card.Time, players[0].TimePiece.TimeLeft);
			Assert.True(OnScreen.Do("MenuSelect"));
			OnScreen.Step();
			Assert.False(level.ActivityManager.CardsAreVisible);
			Assert.Empty(players[0].WeekendStack);

			// The limit is 30 seconds: after 28 s the first player still has the turn, and after
			// 31 s it has passed.
			Run(28f);
			Assert.Same(players[0], level.PlayerManager.CurrentPlayer);
			Run(3f);
			Assert.Same(players[1], level.PlayerManager.CurrentPlayer);
			// The first widget is the current player's.
			players[1].Wallet.SetFunds(123);
			OnScreen.Step();
			Assert.Contains("Player Widget 1: $ 123", OnScreen.Describe());
			Assert.Equal(0, players[0].TimePiece.TimeLeft);
			// The first player ate nothing this round: their next hand holds the forgot-to-eat card.
			Assert.Contains(players[0].WeekendStack, c => c.Id == 35);
			Assert.True(level.ActivityManager.CardsAreVisible);
			Assert.Single(players[1].WeekendStack);
			Assert.Equal(240, players[1].TimePiece.TimeLeft);
			Assert.Equal(0, level.WeekManager.WeekCount);
		}

		[Fact]
		public void ACardWhoseTimeEmptiesTheClockIsAppliedOnce_TheRestOfTheHandRevealsItselfAndTheTurnPassesOn()
		{
			var level = LevelTests.NewGame(_dataPath, "LocalGame", "2 Players", "Avatar3", "Avatar1", "No Limit", "10 Weeks", "Competitive");
			var players = level.Game.PlayerShepherd.GetPlayers();
			level.ActivityManager.PushActivity(players[0], ActivityType.IsSick);
			level.ActivityManager.PushActivity(players[0], ActivityType.ForgotToEat);
			players[0].Health.AddScore(100);
			players[0].Happiness.AddScore(100);
			Assert.True(OnScreen.Do("MenuSelect"));
			OnScreen.WaitFor("MenuSelect");
			var hand = players[0].WeekendStack.ToList();
			var (cash, happiness, health) = (players[0].Wallet.Funds, players[0].Happiness.Score, players[0].Health.Score);
			// Applying the first card adds its Time, so starting from -Time leaves exactly zero on
			// the clock.
			players[0].TimePiece.SetTime(-hand[0].Time);

			// The forgot-to-eat card applies once it has slid out itself, not when the sick card slides again.
			Assert.True(OnScreen.Do("MenuSelect"));
			var secondCard = UnityEngine.Object.FindObjectsOfType<ActivityCard>().Single(c => c.name == "Card 2").GetComponent<RectTransform>();
			// Steps until happiness changes, which marks the moment the forgot-to-eat card has
			// been applied.
			for (var frame = 0; frame < 120 && players[0].Happiness.Score == happiness; frame++) StandIn.Step(1f / 60f);
			Assert.Equal(-333f, secondCard.anchoredPosition.x);
			Run(5f);
			Assert.Same(players[1], level.PlayerManager.CurrentPlayer);
			// Each total equals the start plus every card's value exactly once, so a card applied
			// twice or skipped would show here.
			Assert.Equal(cash + hand.Sum(c => c.Cash), players[0].Wallet.Funds);
			Assert.Equal(happiness + hand.Sum(c => c.Happy), players[0].Happiness.Score);
			Assert.Equal(health + hand.Sum(c => c.Health), players[0].Health.Score);
		}

		[Fact]
		public void ABurglaryCardTakesTheStolenItemsOwnEffects_NotAnEarlierBurglarysPenalty()
		{
			var level = LevelTests.NewGame(_dataPath, "LocalGame", "2 Players", "Avatar3", "Avatar1", "No Limit", "10 Weeks", "Competitive");
			var players = level.Game.PlayerShepherd.GetPlayers();
			// The fancy TV gives happiness only, the refrigerator health only.
			players[0].Appliances.Add(level.ItemManager.GetApartmentItem(8));
			level.ActivityManager.PushActivity(players[0], ActivityType.Burglarized);
			players[1].Appliances.Add(level.ItemManager.GetApartmentItem(15));
			// The second burglary must take the refrigerator's effects, not reuse the card built
			// for the first player's TV.
			level.ActivityManager.PushActivity(players[1], ActivityType.Burglarized);
			var stolen = players[1].WeekendStack.Single(c => c.Id == ActivityManager.BurglarizedActivityId);
			// Zero happiness and -10 health matches the refrigerator, which gives health only.
			Assert.Equal((0, -10), (stolen.Happy, stolen.Health));
		}

		[Fact]
		public void AWeekEndsAfterTheLastPlayer_ChecksInterestHexesAndMissionsCount()
		{
			var level = LevelTests.NewGame(_dataPath, "LocalGame", "2 Players", "Avatar3", "Avatar1", "No Limit", "10 Weeks", "Competitive");
			var players = level.Game.PlayerShepherd.GetPlayers();
			var relaxing = level.MissionManager.MissionStorage.Items.First(m => m.Type == MissionType.RelaxedMost);
			level.MissionManager.CurrentMissions[0] = relaxing;
			// Called after swapping in the mission, so the players' mission tracking includes it.
			level.MissionManager.AddMissionsToPlayers();
			Assert.True(OnScreen.Do("MenuSelect"));
			PlayHand(level);
			players[0].BankDeposit = 1000;
			players[0].HexBoughtCount = 2;
			Assert.True(EventManager.Instance.PlayerRelaxing().Successful);
			Assert.Equal(1, players[0].Missions[relaxing.Id].Value);

			EndRound(level);
			// Ending the first player's round pays interest: 1000 becomes 1050, but the week count
			// stays the same until the last player is done.
			Assert.Equal(1050, players[0].BankDeposit);
			Assert.Equal(0, level.WeekManager.WeekCount);
			PlayHand(level);
			// After the last player the turn goes back to the first, the week count rises and the
			// hex purchase count resets to zero.
			Assert.Same(players[0], EndRound(level));
			Assert.Equal(1, level.WeekManager.WeekCount);
			Assert.Equal(0, players[0].HexBoughtCount);
			Assert.Equal(new[] { players[0].Id }, level.MissionManager.GetWinners(players)[0]);
		}

		[Fact]
		public void ATwoPlayerGamePlaysWeeksUntilSomeoneWins_TheEndScreenScoresItAndReturnsToTheMenu()
		{
			var level = LevelTests.NewGame(_dataPath, "LocalGame", "2 Players", "Avatar3", "Avatar1", "No Limit", "10 Weeks", "Competitive");
			var players = level.Game.PlayerShepherd.GetPlayers();
			var targets = level.Difficulty.GetVictoryCondition(DifficultyType.Short);
			Assert.True(OnScreen.Do("MenuSelect"));
			// Each pass plays both players' hands, so three passes end three weeks.
			for (var week = 0; week < 3; week++)
			{
				PlayHand(level);
				EndRound(level);
				PlayHand(level);
				if (week == 2)
				{
					// The second player reaches every target of the game length; without the last one, or
					// with a debt that takes its wealth under the target, it does not win, nor has it
					// reached a longer game's targets. Education counts up to its target and scores on
					// the health scale.
					players[1].Health.AddScore(targets.Health);
					players[1].Happiness.AddScore(targets.Happiness);
					players[1].Wallet.AddFunds(targets.Wealth);
					Assert.Null(level.CheckForWinner(players));
					players[1].Educations.GetDegrees().First().Progress = targets.Education + 10;
					// The debt is set to one more than the wealth above the target, leaving the
					// player's wealth one short of it.
					players[1].LoanDept = players[1].Wealth - targets.Wealth + 1;
					Assert.Null(level.CheckForWinner(players));
					players[1].LoanDept = 0;
					// Short game targets are enough to win here, but they do not satisfy the
					// Medium length.
					Assert.Null(level.Difficulty.CheckForVictory(players, DifficultyType.Medium));
					Assert.Equal(targets.Education, level.Difficulty.GetEducationProgressForPlayer(players[1], DifficultyType.Short));
					Assert.Equal(targets.Health, level.Difficulty.GetEducationScoreForPlayer(players[1], DifficultyType.Short));
				}
				EndRound(level);
			}
			Assert.Equal(3, level.WeekManager.WeekCount);
			Assert.True(level.WeekManager.HasWinner());

			// The victory card turns over on its own; putting it away shows the end screen.
			for (var frame = 0; frame < 300 && !OnScreen.Describe().Contains("k_card_"); frame++) OnScreen.Step();
			Assert.True(OnScreen.Do("MenuSelect"));
			OnScreen.Step();
			Assert.True(level.EndScreenController.IsVisible);
			// Allows up to 100 s in 0.05 s steps for the end screen to finish scoring and enable
			// Main Menu.
			for (var frame = 0; frame < 2000 && !OnScreen.Ready("Main Menu"); frame++) OnScreen.Step(0.05f);
			var screen = OnScreen.Describe();
			Assert.Contains("Podium 1: " + level.EndScreenController.Podiums[0].ScoreLabel.text, screen);
			// A two-player game fills only two podiums.
			Assert.DoesNotContain("Podium 3", screen);
			var winner = level.EndScreenController.Podiums[0];
			Assert.Same(level.EndScreenController.VictoryAvatarSprites[(int)players[1].AvatarType], winner.VictoryAvatar.sprite);
			// The winner's first four star icons must all be shown.
			Assert.True(winner.StarIcons.Take(4).All(star => star.activeSelf));
			Assert.Same(level.EndScreenController.LoserAvatarSprites[(int)players[0].AvatarType], level.EndScreenController.Podiums[1].VictoryAvatar.sprite);

			Assert.True(OnScreen.Click("Main Menu"));
			for (var frame = 0; frame < 120 && SceneManager.GetActiveScene().name != "Menu"; frame++) OnScreen.Step();
			// Going back into the local game menu and choosing a player count shows the menu works
			// again after a finished game.
			Assert.True(OnScreen.Do("LocalGame"));
			Assert.True(OnScreen.Do("1 Player"));
		}
	}
}
