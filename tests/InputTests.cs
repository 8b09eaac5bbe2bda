/*
 * Drives a two-player local game through its input paths (keys, mouse, pad actions and typed cheat
 * codes) and checks what each does on the board, in buildings, in the in-game menu and on the
 * score screen. Every test starts from Board, which plays the menu chain through
 * LevelTests.NewGame into a fresh data folder and puts away the opening comic and hand. Actions go
 * through OnScreen.Do, and its result is asserted, so an action that cannot be carried out stops
 * the test at that line. Time passes only through OnScreen.Step and Run, so each check comes after
 * the frames its effect needs.
 */
using System;
using System.Linq;
using System.IO;
using Example;
using Inputs;
using Level;
using Tutorial;
using Types;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
	public class InputTests
	{
		private readonly string _dataPath = Path.Combine(Path.GetTempPath(), "input-" + Guid.NewGuid());

		/// <summary>A two-player game on the board: the comic dismissed, the first hand played and put away.</summary>
		private LevelManager Board()
		{
			// The lines are menu buttons pressed in this order: two players on Avatar3 and
			// Avatar1, no time limit, ten weeks and the competitive mode.
			var level = LevelTests.NewGame(_dataPath, "LocalGame", "2 Players", "Avatar3", "Avatar1", "No Limit", "10 Weeks", "Competitive");
			// Three MenuSelect presses put the comic and the first hand away, and each press must
			// be accepted.
			for (var i = 0; i < 3; i++) Assert.True(OnScreen.Do("MenuSelect"));
			// Waits until MenuSelect can be pressed again, so the board takes input; the result is
			// not asserted, so a wait that runs out does not fail here.
			OnScreen.WaitFor("MenuSelect");
			return level;
		}

		private static void Run(float seconds) => StandIn.Run(seconds);

		/// <summary>Presses each key in its own frame, as typed.</summary>
		private static void Type(params KeyCode[] keys)
		{
			foreach (var key in keys)
			{
				// Pressing and then stepping for each key lets the game see every key in a
				// separate frame, which is how a code such as PFCASH gets typed.
				Input.Press(key);
				OnScreen.Step();
			}
		}

		private static void Type(string letters)
		{
			// Each character is parsed by name into a KeyCode, case-sensitively, so only capital
			// letters fit here; a digit would parse as the enum's numeric value rather than as an
			// Alpha key, so number keys go through the KeyCode overload.
			foreach (var letter in letters) Type(Enum.Parse<KeyCode>(letter.ToString()));
		}

		[Fact]
		public void TheKeysMoveTheHighlightWalkIntoTheChosenBuildingAndLeaveIt_InventoryOpensAndStartClosesTheInformationWindow()
		{
			var level = Board();
			var buildings = level.BuildingManager;
			// From the highlight the board starts with, three presses of left land on the Gym; the
			// extra frame lets the highlight settle before it is read.
			foreach (var line in new[] { "left", "left", "left" }) Assert.True(OnScreen.Do(line));
			OnScreen.Step();
			Assert.Equal(BuildingType.Gym, buildings.CurrentSelectedBuilding.Type);

			Assert.True(OnScreen.Do("MenuSelect"));
			// Ten seconds of game time cover the walk, after which both the open building menu and
			// the player's location are the Gym.
			Run(10f);
			Assert.Same(buildings.GymMenu, buildings.CurrentOpenBuildingMenu);
			Assert.Equal(BuildingType.Gym, level.PlayerManager.CurrentPlayer.CurrentLocation);
			// Entering with the tutorial enabled shows the tutorial first, so the first Start
			// closes only the tutorial and the Gym menu stays open.
			Assert.True(TutorialManager.IsShowingTutorial);
			Assert.True(OnScreen.Do("Start"));
			Run(0.1f);
			Assert.False(TutorialManager.IsShowingTutorial);
			Assert.Same(buildings.GymMenu, buildings.CurrentOpenBuildingMenu);
			// With no tutorial showing, Start leaves the building: no menu is open and the Gym
			// screen's object is inactive.
			Assert.True(OnScreen.Do("Start"));
			OnScreen.Step();
			Assert.Null(buildings.CurrentOpenBuildingMenu);
			Assert.False(buildings.GymMenu.gameObject.activeSelf);

			// Inventory opens the current player's information window, and Start closes it again
			// once a second of game time has passed.
			Assert.True(OnScreen.Do("Inventory"));
			OnScreen.Step();
			Assert.True(level.PlayerManager.InformationWindow.gameObject.activeSelf);
			Assert.True(OnScreen.Do("Start"));
			Run(1f);
			Assert.False(level.PlayerManager.InformationWindow.gameObject.activeSelf);
		}

		[Fact]
		public void TheMouseHighlightsThePointedBuildingWalksThereOnAClickAndLeavesOnARightClick_AWidgetClickOpensTheInformationWindow()
		{
			var level = Board();
			var buildings = level.BuildingManager;
			// The cursor starts hidden and appears once the pointer moves; two frames pass before
			// the check.
			Assert.False(Cursor.visible);
			Assert.True(OnScreen.Do("point Market"));
			OnScreen.Step();
			OnScreen.Step();
			Assert.True(Cursor.visible);
			Assert.Equal(BuildingType.Market, buildings.CurrentSelectedBuilding.Type);

			// Pointing at the Gym and clicking walks there, which is the same result the keys give
			// in the test above.
			Assert.True(OnScreen.Do("point Gym"));
			Assert.True(OnScreen.Do("click"));
			Run(10f);
			Assert.Same(buildings.GymMenu, buildings.CurrentOpenBuildingMenu);
			// Each right click is stepped in its own frame, and only after the second is no
			// building menu open.
			Assert.True(OnScreen.Do("rightclick"));
			OnScreen.Step();
			Assert.True(OnScreen.Do("rightclick"));
			OnScreen.Step();
			Assert.Null(buildings.CurrentOpenBuildingMenu);

			// A click on the first player's widget opens the information window, and a second
			// click closes it within a second.
			Assert.True(OnScreen.Do("point Player Widget 1"));
			Assert.True(OnScreen.Do("click"));
			OnScreen.Step();
			Assert.True(level.PlayerManager.InformationWindow.gameObject.activeSelf);
			Assert.True(OnScreen.Do("click"));
			Run(1f);
			Assert.False(level.PlayerManager.InformationWindow.gameObject.activeSelf);
		}

		[Fact]
		public void TheInGameMenuOpensByKeyOrButton_KeysMoveAndPressItsButtons_SettingsReturnToIt_ExitAsksFirst()
		{
			var level = Board();
			var menu = level.InGameMenu;
			// MenuHide opens the in-game menu and switches input to menu mode, with Settings
			// selected first; one press of down moves to ExitToMainMenu.
			Assert.True(OnScreen.Do("MenuHide"));
			OnScreen.Step();
			Assert.Equal(InputMenuMode.Menu, level.InputOverlord.GetMenuMode());
			Assert.Equal("Settings", EventSystem.current.currentSelectedGameObject.name);
			Assert.True(OnScreen.Do("down"));
			OnScreen.Step();
			Assert.Equal("ExitToMainMenu", EventSystem.current.currentSelectedGameObject.name);
			// Pressing exit does not leave: it opens the quit confirmation with No selected, so
			// the next MenuSelect answers No and closes it.
			Assert.True(OnScreen.Do("MenuSelect"));
			OnScreen.Step();
			Assert.True(menu.QuitConfirmation.activeSelf);
			Assert.Equal("No", EventSystem.current.currentSelectedGameObject.name);
			Assert.True(OnScreen.Do("MenuSelect"));
			OnScreen.Step();
			Assert.False(menu.QuitConfirmation.activeSelf);
			// Start closes the in-game menu and puts input back in Hidden mode.
			Assert.True(OnScreen.Do("Start"));
			Run(1f);
			Assert.Equal(InputMenuMode.Hidden, level.InputOverlord.GetMenuMode());

			// Here the buttons are pressed by name: Settings opens from the menu, and Start closes
			// only the settings, so menu mode stays on.
			Assert.True(OnScreen.Do("Menu"));
			Assert.True(OnScreen.Do("Settings"));
			OnScreen.Step();
			Assert.True(level.Game.SettingsVisibility);
			Assert.True(OnScreen.Do("Start"));
			OnScreen.Step();
			Assert.False(level.Game.SettingsVisibility);
			Assert.Equal(InputMenuMode.Menu, level.InputOverlord.GetMenuMode());
			Assert.True(OnScreen.Do("ExitGame"));
			Assert.True(OnScreen.Do("No"));
			Assert.True(OnScreen.Do("Continue"));
			Run(1f);
			Assert.Equal(InputMenuMode.Hidden, level.InputOverlord.GetMenuMode());
			Assert.False(StandIn.QuitRequested);

			// ExitToMainMenu answered with Yes loads the Menu scene; waiting for its LocalGame
			// button shows that the main menu is up.
			Assert.True(OnScreen.Do("Menu"));
			Assert.True(OnScreen.Do("ExitToMainMenu"));
			Assert.True(OnScreen.Do("Yes"));
			Assert.True(OnScreen.WaitFor("LocalGame"));
			Assert.Equal("Menu", SceneManager.GetActiveScene().name);
		}
	
		[Fact]
		public void CheatsActOnlyWhenEnabled_TheSpeedKeysStepTheTimeScale_ATimeTravelTakesOneNumberOnly()
		{
			var level = Board();
			// The game runs at normal speed until a speed key is pressed.
			Assert.Equal(1f, Time.timeScale);
			var cheats = level.GetComponent<Debugs.CheatManager>();
			var player = level.PlayerManager.CurrentPlayer;
			var funds = player.Wallet.Funds;
			// Typed before the cheats are enabled, the code changes nothing.
			Type("PFCASH");
			Assert.Equal(funds, player.Wallet.Funds);

			// Fields.Set writes the CheatManager's _enableCheats field by name; once it is true,
			// the same code adds 10000 to the funds.
			Fields.Set(cheats, "_enableCheats", true);
			Type("PFCASH");
			Assert.Equal(funds + 10000, player.Wallet.Funds);
			// Worked through: one KeypadPlus takes the time scale from 1 to 6, and two KeypadMinus
			// presses bring it back to 1.
			Type(KeyCode.KeypadPlus);
			Assert.Equal(6f, Time.timeScale);
			Type(KeyCode.KeypadMinus, KeyCode.KeypadMinus);
			Assert.Equal(1f, Time.timeScale);

			var week = level.WeekManager.WeekCount;
			// PFWEEK followed by the digit 3 moves the week count forward by 2 from where it was.
			Type("PFWEEK");
			Type(KeyCode.Alpha3);
			Assert.Equal(week + 2, level.WeekManager.WeekCount);
			Run(15f);
			// The week is read again after the travel settles, so a lone 3 typed without PFWEEK
			// before it must leave this value unchanged.
			week = level.WeekManager.WeekCount;
			Type(KeyCode.Alpha3);
			Run(15f);
			Assert.Equal(week, level.WeekManager.WeekCount);
		}

		[Fact]
		public void TheChecksRunOnTheLevel_JobIdsOnShiftR_CardsPerActivity_ACardFoundByTerm_TheTestedAvatarPlaysItsStressAnimation()
		{
			var level = Board();
			var log = new StringWriter();
			var console = Console.Out;
			// Console output is captured while Shift+R runs the job check, and it is restored in
			// finally, so a failing step cannot leave later tests writing into this StringWriter.
			Console.SetOut(log);
			try
			{
				OnScreen.Step();
				// Shift is pressed without a frame of its own, so it is down in the frame where R
				// is pressed.
				Input.Press(KeyCode.LeftShift);
				Type(KeyCode.R);
			}
			finally
			{
				Console.SetOut(console);
			}
			Assert.Contains("No two jobs share the same id.", log.ToString());

			// The level's card tester shows none; a developer's shows one card per listed activity.
			var checks = GameObject.Find("Checks");
			// The level's own Checks card tester has an empty card list.
			Assert.Equal(0, checks.transform.Find("Card Scroll").Find("Content").childCount);
			// A tester built by LevelScene.BuildChecks for three activities holds three cards, and
			// the first is named after the first stored activity.
			var content = LevelScene.BuildChecks(level, 3).transform.Find("Card Scroll").Find("Content");
			Assert.Equal(3, content.childCount);
			var first = System.Linq.Enumerable.First(level.ActivityManager.ActivityStorage.Activities);
			Assert.Equal(first.name, content.GetChild(0).name);

			// The term finder reports a term it cannot match, and it clears its message when the
			// term is the first activity's body text.
			var finder = checks.GetComponentInChildren<Debugs.JapaneseDebug>();
			finder.Term = "no such term";
			finder.FindWeekendCard();
			Assert.Equal("Unable to find Activity with term: no such term", finder.Message);
			finder.Term = first.Body;
			finder.FindWeekendCard();
			Assert.Equal("", finder.Message);

			// With Avatar2 as avatar A and the tester engaged, triggering Stress1 plays the stress
			// animation on track 0 of controller A.
			var duplex = checks.GetComponent<Tests.AvatarDuplexTester>();
			duplex.TestAvatarTypeA = AvatarType.Avatar2;
			duplex.Engage();
			checks.GetComponent<AvatarAnimationTester>().TriggerAvatarAnimation(EmotionType.Stress1);
			Assert.Equal("Stress_1", duplex.ControllerA.SkeletonGraphic.AnimationState.GetCurrent(0).Animation.Name);
		}
	
		[Fact]
		public void InABuildingTheTabKeysCycleItsTabsBothWays()
		{
			var level = Board();
			// Tutorials are turned off, so no tutorial opens over the building's tabs.
			Settings.CurrentSettings.Instance.EnableTutorial = false;
			var clothing = (Buildings.WorkBuildingTabs)LooksTests.Enter(level, BuildingType.Clothing);
			// The true argument includes inactive pages, so the array holds every tab page in
			// child order, whether it is shown or not.
			var pages = clothing.GetComponentsInChildren<Menus.TabContent>(true).Select(page => page.gameObject).ToArray();
			Assert.True(pages[0].activeSelf);

			Assert.True(OnScreen.Do("TabForward"));
			OnScreen.Step();
			Assert.True(pages[1].activeSelf);
			// Worked through: TabForward moves from page 0 to page 1, and two UISwitchBack presses
			// go to page 0 and then wrap around to the last page.
			Assert.True(OnScreen.Do("UISwitchBack"));
			Assert.True(OnScreen.Do("UISwitchBack"));
			OnScreen.Step();
			Assert.True(pages[pages.Length - 1].activeSelf);
			Assert.False(pages[0].activeSelf);
		}

		[Fact]
		public void TheMouseExplodesAPointedPeepThatComesBackIdle_AndAZombie_AndWakesTheTrex()
		{
			var level = Board();
			// Points at the named object, clicks, steps one frame and returns that object's Spine
			// animation state for checking.
			Spine.AnimationState Clicked(string name)
			{
				Assert.True(OnScreen.Do("point " + name));
				Assert.True(OnScreen.Do("click"));
				OnScreen.Step();
				return GameObject.Find(name).GetComponent<Spine.Unity.SkeletonAnimation>().AnimationState;
			}
			var peep = Clicked("Peep 1 Character");
			Assert.Equal("Explode", peep.GetCurrent(0).Animation.Name);
			// It comes back ten seconds later, standing idle until it first walks.
			Run(10.5f);
			Assert.Equal("idle", peep.GetCurrent(0).Animation.Name);
			// Clicking the Trex plays its Action animation and does not walk the player away from
			// CheapHousing.
			Assert.Equal("Action", Clicked("Trex").GetCurrent(0).Animation.Name);
			Assert.Equal(BuildingType.CheapHousing, level.PlayerManager.CurrentPlayer.CurrentLocation);

			// With zombies shown, an exploded zombie does not come back: after 11 seconds Zombie 2
			// is gone while Zombie 1 is still active.
			level.InteractionManager.ShowZombies(true);
			Assert.Equal("Explode", Clicked("Zombie 2").GetCurrent(0).Animation.Name);
			Run(11f);
			Assert.Null(GameObject.Find("Zombie 2"));
			Assert.True(GameObject.Find("Zombie 1").activeSelf);
		}

		[Fact]
		public void AClickOnAPlayerWidgetsRingInFrontOfAHoveredPeepLeavesThePeep()
		{
			Board();
			Assert.True(OnScreen.Do("point Peep 1 Character"));
			// Waiting here lets the hover on the peep take effect before the pointer moves onto
			// the widget's ring.
			Assert.True(OnScreen.WaitFor("click"));
			// The board's hover still has the peep behind the widget when the pointer clicks the widget's ring.
			Input.Point(GameObject.Find("Player Widget 1").transform.Find("Health Ring").gameObject);
			// The click lands on the ring, and after one frame the peep behind it must not be
			// playing Explode.
			Assert.True(OnScreen.Act("click"));
			OnScreen.Step();
			Assert.NotEqual("Explode", GameObject.Find("Peep 1 Character").GetComponent<Spine.Unity.SkeletonAnimation>().AnimationState.GetCurrent(0).Animation.Name);
		}

		[Fact]
		public void InTheBankHelpTogglesItsTutorial_TheTabKeysSwapToTheBrokerAndBack()
		{
			var level = Board();
			// With tutorials off, Help shows the bank's Rent Due example, and a second press hides
			// it; 0.05 s passes after each press.
			Settings.CurrentSettings.Instance.EnableTutorial = false;
			var bank = BuildingTests.Enter(level, BuildingType.Bank);
			var example = bank.transform.Find("Rent Due").gameObject;
			Assert.True(OnScreen.Do("Help"));
			Run(0.05f);
			Assert.True(example.activeSelf);
			Assert.True(OnScreen.Do("Help"));
			Run(0.05f);
			Assert.False(example.activeSelf);

			// TabForward swaps the bank for the investments screen, where Go To Bank appears, and
			// UISwitchBack swaps back, where See Broker appears.
			Assert.True(OnScreen.Do("TabForward"));
			Assert.True(OnScreen.WaitFor("Go To Bank"));
			Assert.Same(level.BuildingManager.InvestmentsMenu, level.BuildingManager.CurrentOpenBuildingMenu);
			Assert.True(OnScreen.Do("UISwitchBack"));
			Assert.True(OnScreen.WaitFor("See Broker"));
			Assert.Same(bank, level.BuildingManager.CurrentOpenBuildingMenu);
		}

		[Fact]
		public void InBuildingsAClickHidesTheTalkBubbleAndTheNewspaper_FiveOnTheFancyPaintingShowTheEasterEgg()
		{
			var level = Board();
			var player = level.PlayerManager.CurrentPlayer;
			Settings.CurrentSettings.Instance.EnableTutorial = false;
			var bank = BuildingTests.Enter(level, BuildingType.Bank);
			// Paying 100 on the loan brings up the bank's talk bubble, and pointing at it and
			// clicking hides it.
			Assert.True(OnScreen.Do("Pay Loan 100"));
			var bubble = bank.transform.Find("Talk Bubble").gameObject;
			Assert.True(bubble.activeSelf);
			Input.Point(bubble);
			Assert.True(OnScreen.Do("click"));
			OnScreen.Step();
			Assert.False(bubble.activeSelf);
			Assert.True(OnScreen.Do("Exit"));

			BuildingTests.Enter(level, BuildingType.Market);
			// Describe lists the newspaper term while the newspaper shows; after a click and a
			// second it is gone.
			Assert.True(OnScreen.Do("newspaper"));
			Assert.Contains("k_ui_newspaper", OnScreen.Describe());
			Assert.True(OnScreen.Do("click"));
			Run(1f);
			Assert.DoesNotContain("k_ui_newspaper", OnScreen.Describe());
			Assert.True(OnScreen.Do("Exit"));

			// Funds of 1000 let the player rent the fancy apartment before the painting is
			// clicked.
			player.Wallet.SetFunds(1000);
			BuildingTests.Enter(level, BuildingType.FancyHousing);
			Assert.True(OnScreen.Do("Rent"));
			Assert.True(OnScreen.Do("point Painting"));
			// Dralevik is checked absent before each of the five clicks, so it appears only after
			// the fifth.
			for (var i = 0; i < 5; i++)
			{
				Assert.Null(GameObject.Find("Dralevik"));
				Assert.True(OnScreen.Do("click"));
				OnScreen.Step();
			}
			Assert.NotNull(GameObject.Find("Dralevik"));
		}

		[Fact]
		public void TheCheatsGiveHappinessTimeTheJobSpeedClothesFurnitureAndTheWin_PfendAndF1EndTheTurn()
		{
			var level = Board();
			var players = level.PlayerManager;
			var player = players.CurrentPlayer;
			Fields.Set(level.GetComponent<Debugs.CheatManager>(), "_enableCheats", true);
			// PFHAPPY raises happiness, and PFTIME refills a clock that was set to 10 back to 240.
			var happiness = player.Happiness.Score;
			Type("PFHAPPY");
			Assert.True(player.Happiness.Score > happiness);
			player.TimePiece.SetTime(10);
			Type("PFTIME");
			Assert.Equal(240, player.TimePiece.TimeLeft);
			// IDDQD gives the player a job whose salary equals the highest among all jobs.
			Type("IDDQD");
			Assert.Equal(System.Linq.Enumerable.Max(level.JobManager.GetJobs(), j => j.Salary), player.CurrentJob.Salary);
			// IDKFA sets the static avatar map speed; finally puts it back to 0.1 even when the
			// check fails, so later tests do not walk at the cheat's speed.
			try
			{
				Type("IDKFA");
				Assert.Equal(0.0001f, Maps.MapManager.AvatarMapSpeed);
			}
			finally
			{
				Maps.MapManager.AvatarMapSpeed = 0.1f;
			}
			// PFOKM leaves no clothes and zero funds, and PFIKEA gives every appliance the player
			// housing menu lists.
			Type("PFOKM");
			Assert.Equal((ClothesType.None, 0), (player.Clothes.Current, player.Wallet.Funds));
			Type("PFIKEA");
			Assert.All(level.BuildingManager.PlayerHousingMenu.ApartmentAppliances, a => Assert.True(player.Appliances.HasAppliance(a.Type)));
			// PFWIN sets the funds to 8887 and the job experience to 6400.
			Type("PFWIN");
			Assert.Equal((8887, 6400), (player.Wallet.Funds, player.JobExperience.Xp));

			// PFEND and F1 each end the turn: a second later another player is current.
			Type("PFEND");
			Run(1f);
			Assert.NotSame(player, players.CurrentPlayer);
			var second = players.CurrentPlayer;
			Type(KeyCode.F1);
			Run(1f);
			Assert.NotSame(second, players.CurrentPlayer);
		}

		[Fact]
		public void OnTheScoreScreenAKeyReselectsTheMainMenuButtonAndSelectPressesIt()
		{
			var level = Board();
			Fields.Set(level.GetComponent<Debugs.CheatManager>(), "_enableCheats", true);
			// The first player wins by cheat, both turns are ended, and up to 600 frames are
			// stepped until Describe shows the victory header.
			Type("PFWIN");
			Type("PFEND");
			Run(1f);
			Type(KeyCode.F1);
			for (var frame = 0; frame < 600 && !OnScreen.Describe().Contains("k_card_victory_header"); frame++) OnScreen.Step();
			Run(2f);
			Assert.True(OnScreen.Do("MenuSelect"));
			// Steps of 0.05 s, at most 2000 of them, wait for the Main Menu button to be ready;
			// input is then in score-screen mode.
			for (var frame = 0; frame < 2000 && !OnScreen.Ready("Main Menu"); frame++) OnScreen.Step(0.05f);
			Assert.Equal(InputMenuMode.ScoreScreen, level.InputOverlord.GetMenuMode());
			// A click beside the button loses the selection.
			EventSystem.current.SetSelectedGameObject(null);
			// With the selection cleared, one press of down reselects Main Menu, and MenuSelect
			// then loads the Menu scene within 120 frames.
			Assert.True(OnScreen.Do("down"));
			OnScreen.Step();
			Assert.Equal("Main Menu", EventSystem.current.currentSelectedGameObject.name);
			Assert.True(OnScreen.Do("MenuSelect"));
			for (var frame = 0; frame < 120 && SceneManager.GetActiveScene().name != "Menu"; frame++) OnScreen.Step();
			Assert.Equal("Menu", SceneManager.GetActiveScene().name);
		}
	}
}
