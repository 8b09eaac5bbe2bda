/*
 * Checks the buildings from the player's side: walking there, the time and money each action
 * costs, and the refusals, read back as raw terms in the talk bubble or in OnScreen.Describe. The
 * constructor starts a fresh two-player local game and presses MenuSelect three times until "quit"
 * is clickable. It then gives the current player 1000 funds and full time, so expected values are
 * worked from 1000 and 240. Enter highlights a square, presses MenuSelect and waits for "Exit",
 * and Until steps frames toward a condition. Every action goes through named on-screen controls.
 */
using System;
using System.IO;
using System.Linq;
using Buildings;
using Example;
using Items;
using Level;
using Players;
using TMPro;
using Types;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The current player walks to buildings (the highlighted square, then MenuSelect) and uses their
	/// screens through their own buttons.
	/// </summary>
	public class BuildingTests
	{
		/// <summary>
		/// xUnit builds a new instance for each test, so every test gets its own game and save
		/// folder.
		/// </summary>
		private readonly LevelManager _level;
		private readonly Player _player;

		public BuildingTests()
		{
			_level = LevelTests.NewGame(Path.Combine(Path.GetTempPath(), "buildings-" + Guid.NewGuid()),
				"LocalGame", "2 Players", "Avatar3", "Avatar1", "No Limit", "20 Weeks", "Competitive");
			for (var i = 0; i < 3; i++) Assert.True(OnScreen.Do("MenuSelect"));
			Assert.True(OnScreen.WaitFor("quit"));
			_player = _level.PlayerManager.CurrentPlayer;
			SetFunds(1000);
			_player.TimePiece.ResetTime();
		}

		private void SetFunds(int funds) => _player.Wallet.SetFunds(funds);

		/// <summary>
		/// Inside this class, Time names this property and not UnityEngine.Time.
		/// </summary>
		private int Time => _player.TimePiece.TimeLeft;

		/// <summary>Highlights the square and presses MenuSelect; returns once the screen's exit is clickable.</summary>
		private Building Enter(BuildingType type) => Enter(_level, type);

		/// <summary>Walks the current player to the building and returns its screen once its exit is clickable.</summary>
		internal static Building Enter(LevelManager level, BuildingType type)
		{
			level.BuildingManager.HighlightBuilding(level.BuildingManager.GetBuilding(type));
			Assert.True(OnScreen.Do("MenuSelect"));
			Assert.True(OnScreen.WaitFor("Exit"));
			return level.BuildingManager.CurrentOpenBuildingMenu;
		}

		private static void Until(Func<bool> done)
		{
			// The condition gets at most 120 frames. It is checked once more after the loop, so
			// one still false fails the test.
			for (var frame = 0; frame < 120 && !done(); frame++) OnScreen.Step();
			Assert.True(done());
		}

		/// <summary>
		/// The button name is the assertion message, so a failed press names the control.
		/// </summary>
		private void Click(string button) => Assert.True(OnScreen.Do(button), button);

		/// <summary>
		/// Reads the TMP text under the building's "Talk Bubble/Talk" child, where refusals and
		/// confirmations appear as terms.
		/// </summary>
		private static string Said(Component building) =>
			building.transform.Find("Talk Bubble").Find("Talk").GetComponent<TMP_Text>().text;

		private Item ItemById(int id) => _level.ItemManager.ItemStorage.GetItem(id);

		[Fact]
		public void Walking_ChargesTheStepsOnArrival_LessWithACar_LocksInput_OpensTheRightScreen_LeavingReturnsToTheBoard()
		{
			_level.BuildingManager.HighlightBuilding(_level.BuildingManager.GetBuilding(BuildingType.Bank));
			Assert.True(OnScreen.Do("MenuSelect"));
			// One step into the walk, the Inventory key is tried; the closed information window
			// below shows that input is locked while walking.
			OnScreen.Step();
			Assert.True(OnScreen.Act("Inventory"));
			Assert.True(OnScreen.WaitFor("Exit"));
			Assert.False(_level.PlayerManager.InformationWindow.gameObject.activeSelf);
			// On foot the bank walk costs 5 * 5, so 240 becomes 215, charged by the time the
			// screen opens.
			Assert.Equal(240 - 5 * 5, Time);
			Assert.IsType<Bank>(_level.BuildingManager.CurrentOpenBuildingMenu);
			Assert.Equal(BuildingType.Bank, _player.CurrentLocation);

			Click("See Broker");
			Assert.True(OnScreen.WaitFor("Go To Bank"));
			Assert.IsType<Buildings.Investments>(_level.BuildingManager.CurrentOpenBuildingMenu);
			Click("Go To Bank");
			Click("Exit");
			Assert.Null(_level.BuildingManager.CurrentOpenBuildingMenu);
			// After Exit no menu is open and the board's canvas is described with the bank's name.
			Assert.Contains("Canvas: k_building_bank", OnScreen.Describe());

			_player.Inventory.CurrentTransport = TransportationType.ElectricCar;
			var home = Enter(BuildingType.CheapHousing);
			// 205 = 240 - 25 (the earlier bank walk) - 5 * 2 for this walk, made with the electric
			// car.
			Assert.Equal(240 - 25 - 5 * 2, Time);
			Assert.IsType<PlayerHousing>(home);
			Click("Exit");
			Assert.IsType<RentableApartment>(Enter(BuildingType.FancyHousing));
			Click("Exit");
			Assert.IsType<ApplianceStore>(Enter(BuildingType.Appliances));
		}

		[Fact]
		public void Work_PaysTheSalaryForTheShift_AddsExperience_RefusedWithoutTime()
		{
			// The cook's salary is 20, so one shift takes 1000 to 1020 and 60 time.
			var cook = _level.JobManager.GetJobs(BuildingType.FastFood).First(j => j.Salary == 20);
			_level.PlayerManager.AddTheJob(cook);
			var cluckers = Enter(BuildingType.FastFood);
			var (time, xp) = (Time, _player.JobExperience.Xp);
			Click("Work");
			Assert.Equal(1020, _player.Wallet.Funds);
			Assert.Equal(time - 60, Time);
			Assert.True(_player.JobExperience.Xp > xp);

			// With no time left the shift is refused: funds stay at 1020 and the bubble says there
			// is not enough time.
			_player.TimePiece.SetTime(0);
			Click("Work");
			Assert.Equal(1020, _player.Wallet.Funds);
			Assert.Equal("k_message_not_enough_time", Said(cluckers));
		}

		[Fact]
		public void Bank_DepositsWithdrawsLendsAndTakesLoanAndRentPayments_RefusesPayingAMissingLoan()
		{
			_player.Rent.SetDueRent(250);
			var bank = Enter(BuildingType.Bank);
			var time = Time;
			// With no loan taken yet, paying one is refused before anything else happens.
			Click("Pay Loan 100");
			Assert.Equal("k_message_dont_have_loan", Said(bank));
			Click("Deposit 500");
			Click("Withdraw 100");
			// Deposit 500 then withdraw 100: funds 1000 - 500 + 100 = 600, deposit 400.
			Assert.Equal((600, 400), (_player.Wallet.Funds, _player.BankDeposit));
			Click("Loan");
			// The loan adds 300 to the funds but 330 to the debt; paying 100 lowers both by 100.
			Assert.Equal((900, 330), (_player.Wallet.Funds, _player.LoanDept));
			Click("Pay Loan 100");
			Assert.Equal((800, 230), (_player.Wallet.Funds, _player.LoanDept));
			Click("Pay Rent");
			// Paying the 250 due rent leaves 800 - 250 = 550 and nothing due.
			Assert.Equal((550, 0), (_player.Wallet.Funds, _player.Rent.DueRent));
			// The six clicks together cost 25 time, counted from the time read after entering.
			Assert.Equal(time - 5 * 5, Time);
			Assert.StartsWith("k_message_bank_pay_rent", Said(bank));
		}

		[Fact]
		public void Investments_ChartOfTheChosenStock_Buys_RefusesASecondOfTheSame()
		{
			Enter(BuildingType.Bank);
			Click("See Broker");
			Assert.True(OnScreen.WaitFor("Go To Bank"));
			var broker = _level.BuildingManager.CurrentOpenBuildingMenu;
			var gold = (InvestmentItem)ItemById(52);
			// The expected price comes from the investment manager with 1 as its second argument,
			// before anything is bought.
			var price = _level.InvestmentManager.GetInvestmentPrice(gold.Id, 1);
			Click("gold");
			Assert.Contains("k_item_gold [bonds", OnScreen.Describe());
			Assert.Contains("[gold \"k_item_gold owned\"]", OnScreen.Describe());
			Assert.Contains("$" + price + " k_ui_now", OnScreen.Describe());
			Assert.Equal(1000 - price, _player.Wallet.Funds);
			Assert.True(_player.PlayerInvestments.HasInvestment(gold.Id));
			// A second gold purchase is refused, leaving the funds as they were after the first.
			Click("gold");
			Assert.Equal(1000 - price, _player.Wallet.Funds);
			Assert.Equal("k_message_already_has_investment", Said(broker));
		}

		[Fact]
		public void Market_StocksTheFridge_SellsLotteryTickets_ShowsTheNewspaperUntilClosedOrLeft_RefusesWithoutMoney()
		{
			Enter(BuildingType.Market);
			Click("food_for_2_weeks");
			Click("lottery_ticket");
			Assert.Equal(2, _player.FoodStorage.GetFoodCount());
			Assert.Equal(1, _player.LotteryTickets);
			Click("newspaper");
			Assert.Contains("Newspaper: k_ui_newspaper", OnScreen.Describe());
			Click("MenuSelect");
			// MenuSelect closes the newspaper, which may take some frames, so the test waits until
			// its text leaves the description.
			Until(() => !OnScreen.Describe().Contains("k_ui_newspaper"));
			// The three purchases are charged at the prices of their items, looked up by id.
			Assert.Equal(1000 - ItemById(57).Price - ItemById(59).Price - ItemById(66).Price, _player.Wallet.Funds);

			SetFunds(0);
			Click("food_for_a_week");
			// With no funds the smaller food pack is refused and the food count stays at 2.
			Assert.Equal(2, _player.FoodStorage.GetFoodCount());
			Assert.StartsWith("k_message_foodmart_no_funds", Said(_level.BuildingManager.MarketMenu));

			// Leaving while the newspaper closes leaves the board playable.
			SetFunds(1000);
			Click("newspaper");
			Click("MenuSelect");
			// Exit comes right after MenuSelect starts closing the newspaper; the following Enter
			// must still succeed on the board.
			Click("Exit");
			Enter(BuildingType.Market);
		}

		[Fact]
		public void FastFoodGymCultureAndAppliances_SellTheirItems_WorkoutGivesItsHealth_RefuseWhatTheRulesRefuse()
		{
			Enter(BuildingType.FastFood);
			var (health, happiness) = (_player.Health.Score, _player.Happiness.Score);
			Click("cluckers_burger");
			Click("fries");
			// The burger and fries cost 12 and 6 and raise happiness by 10 together.
			Assert.Equal(1000 - 12 - 6, _player.Wallet.Funds);
			Assert.Equal(happiness + 10, _player.Happiness.Score);
			Click("Exit");

			var gym = Enter(BuildingType.Gym);
			var workout = (GymItem)ItemById(48);
			health = _player.Health.Score;
			Click("work_out");
			// Health rises by exactly the workout item's HealthEffect.
			Assert.Equal(health + workout.HealthEffect, _player.Health.Score);
			SetFunds(0);
			Click("yoga");
			Assert.Equal("k_message_not_enough_funds", Said(gym));
			Click("Exit");

			SetFunds(1000);
			var culture = Enter(BuildingType.Culture);
			Click("opera_tickets");
			Assert.Equal(42, _player.CurrentCulture.Id);
			Click("concert_tickets");
			// A second culture ticket is refused while one is held, so the culture id stays 42.
			Assert.Equal(42, _player.CurrentCulture.Id);
			Assert.Equal("k_message_already_has_culture", Said(culture));
			Click("Exit");

			// Putting appliance 6 on sale makes the store list the fan at $45 with a sale mark.
			_player.Sales.Add(6);
			var store = Enter(BuildingType.Appliances);
			Assert.Contains("fan \"k_item_fan $45 sale\"", OnScreen.Describe());
			var funds = _player.Wallet.Funds;
			Click("fan");
			Click("fan");
			// Only one fan is charged; the second click is refused as already owned.
			Assert.Equal(funds - 45, _player.Wallet.Funds);
			Assert.True(_player.Appliances.HasAppliance(6));
			Assert.Equal("k_message_already_has_item", Said(store));
		}

		[Fact]
		public void ByKeys_AScreenSelectsItsFirstItem_TheArrowsStepThroughItsButtonsAndJobs_MenuSelectBuys_AClickOutsideLeavesWhenSetTo()
		{
			var office = Enter(BuildingType.GovernmentOffice);
			// The office selects its first item on entry. Down then MenuSelect tries a job whose
			// education requirement is unmet.
			foreach (var line in new[] { "down", "MenuSelect" }) Assert.True(OnScreen.Do(line), line);
			Until(() => Said(office).StartsWith("k_message_government_office_edu_req_not_met"));
			Click("Exit");

			var cluckers = Enter(BuildingType.FastFood);
			foreach (var line in new[] { "down", "MenuSelect" }) Assert.True(OnScreen.Do(line), line);
			// At Cluckers the same keys buy item 0, seen as the funds dropping by its price.
			Until(() => _player.Wallet.Funds == 1000 - ItemById(0).Price);

			Settings.CurrentSettings.Instance.EnableClickOutsideWindowsToCloseThem = false;
			// The pointer is set on the blur overlay and clicked. With the setting off, the same
			// menu stays open a frame later.
			foreach (var line in new[] { "point Blur Overlay", "click" }) Assert.True(OnScreen.Do(line), line);
			OnScreen.Step();
			Assert.Same(cluckers, _level.BuildingManager.CurrentOpenBuildingMenu);
			Settings.CurrentSettings.Instance.EnableClickOutsideWindowsToCloseThem = true;
			// This click reuses the pointer on the overlay and now closes the menu within Until's
			// frames.
			Assert.True(OnScreen.Do("click"));
			Until(() => _level.BuildingManager.CurrentOpenBuildingMenu == null);
		}

		[Fact]
		public void TechStartupAndClothing_SellTransportPhoneClothesFurniturePetsAndPetFood_RefuseAWorseVehicle()
		{
			SetFunds(5000);
			var tech = Enter(BuildingType.TechStartup);
			Click("bus_pass");
			Click("electric_car");
			Click("bus_pass");
			// The electric car is already owned, so buying the bus pass again is refused.
			Assert.Equal("k_message_has_better_transport", Said(tech));
			Click("vex_phone");
			Assert.Equal(TransportationType.ElectricCar, _player.Inventory.CurrentTransport);
			Assert.NotEqual(VexPhoneType.None, _player.Inventory.CurrentPhone);
			// Three charges are expected, since the refused bus pass adds none.
			Assert.Equal(5000 - 100 - 1500 - 600, _player.Wallet.Funds);
			Click("Exit");

			Enter(BuildingType.Clothing);
			Click("clothes_business");
			Assert.Equal(ClothesType.Tier4, _player.Clothes.Current);
			Click("Furniture Tab");
			Click("sofa");
			Assert.True(_player.Appliances.HasAppliance(37));
			Click("Pets Tab");
			Click("pet_1");
			Assert.True(_player.CurrentPet.HasPet());
			Click("Pet Food Tab");
			Click("pet_food");
			Assert.True(_player.CurrentPet.FoodCount > 0);
		}

		[Fact]
		public void University_EnrolsStudiesAndGraduates_JobOffice_ListsEachWorkplacesJobs_HiresOrRefuses()
		{
			var uni = Enter(BuildingType.University);
			SetFunds(10);
			Click("junior_college");
			// Enrolling asks for confirmation first; with 10 funds the Yes is refused for lack of
			// funds.
			Click("Yes");
			Assert.Equal("k_message_not_enough_funds", Said(uni));
			SetFunds(1000);
			Click("junior_college");
			Assert.Contains("k_message_do_you_want_to_enroll", OnScreen.Describe());
			Click("Yes");
			// Enrolment costs 50 of the 1000.
			Assert.Equal(950, _player.Wallet.Funds);
			while (!_player.Educations.HasFinished(EducationType.JuniorCollege))
			{
				// Time is refilled before each study click, so each click can study until the
				// course is finished.
				_player.TimePiece.ResetTime();
				Click("junior_college");
			}
			// Finishing junior college makes the grad_school button interactable.
			Assert.True(((Component)uni).transform.Find("grad_school").GetComponent<UnityEngine.UI.Button>().interactable);
			Click("Exit");

			// Clearing the unavailable ids lets the office list every job.
			_player.UnavailableJobIds.Clear();
			var office = Enter(BuildingType.GovernmentOffice);
			Assert.Contains("[k_job_cook]", OnScreen.Describe());
			Click("k_job_restaurant_manager");
			Assert.Equal("k_message_not_enough_experience", Said(office));
			// The refused hire leaves the player's job at id 0.
			Assert.Equal(0, _player.CurrentJob.Id);
			Click("Gym Tab");
			Assert.Contains("[k_job_trainer]", OnScreen.Describe());
			var janitor = _level.JobManager.GetJobs().First(j => j.Name == "k_job_janitor");
			Click("k_job_janitor");
			Assert.Equal(janitor, _player.CurrentJob);
			Assert.Contains("hired", OnScreen.Describe());
		}

		[Fact]
		public void Hex_BuysAHex_ClosesTheChosenBuilding_RefusesAThird_Home_RelaxesPetsShowsAppliancesAndFridge_RentsTheOtherApartment()
		{
			var hex = Enter(BuildingType.Hex);
			Click("hex_first_player_token");
			Assert.Equal("k_message_hex_1p_not_available", Said(hex));
			Click("hex_close_building");
			// Choosing "close building" lists each building as a "Close <name>" button.
			Assert.Contains("[Close Gym \"k_building_gym\"]", OnScreen.Describe());
			Click("Close Gym");
			Assert.False(_level.InteractionManager.IsHexAvailable(70));
			Click("hex_slow_down");
			Click("hex_stress_out");
			// Two hexes are bought for 100 and 75; the third, stress out, is refused as too many.
			Assert.Equal(2, _player.HexBoughtCount);
			Assert.Equal(1000 - 100 - 75, _player.Wallet.Funds);
			Assert.Equal("k_message_too_many_hexes", Said(hex));
			Click("Exit");

			var pet = (PetItem)ItemById(78);
			// The pet item gets the first known pet id before it is given to the player.
			pet.PetId = _level.PetManager.PetInfos.Keys.First();
			_level.PlayerManager.SetPet(pet);
			_level.PlayerManager.AddAppliance((ApartmentItem)ItemById(5));
			_level.PlayerManager.AddAppliance((ApartmentItem)ItemById(15));
			_level.PlayerManager.AddFoodToStorage(56, 1, 5);
			Enter(BuildingType.CheapHousing);
			OnScreen.WaitFor("quit", 1);
			Assert.Contains("air_condition: k_item_air_condition", OnScreen.Describe());
			Assert.Contains("refrigerator: k_item_refrigerator", OnScreen.Describe());
			// The fridge holds the food just added, shown as a count of weeks.
			Assert.Contains("1 k_ui_week", OnScreen.Describe());
			var (time, happiness) = (Time, _player.Happiness.Score);
			Click("Relax");
			Assert.True(_player.Happiness.Score > happiness);
			Click("Pet");
			Assert.True(_player.CurrentPet.WasPet);
			// Relax and Pet cost 25 and 20 time.
			Assert.Equal(time - 25 - 20, Time);
			Click("Exit");

			_player.Rent.SetDueRent(250);
			SetFunds(1000);
			var fancy = _level.BuildingManager.GetApartment(BuildingType.FancyHousing);
			Enter(BuildingType.FancyHousing);
			Assert.Contains("$" + fancy.Rent, OnScreen.Describe());
			Click("Rent");
			Assert.Same(fancy, _player.CurrentApartment);
			// Renting charges the fancy apartment's rent and clears the 250 due, with no separate
			// charge for it, then opens the player's home screen there.
			Assert.Equal((1000 - fancy.Rent, 0), (_player.Wallet.Funds, _player.Rent.DueRent));
			Assert.IsType<PlayerHousing>(_level.BuildingManager.CurrentOpenBuildingMenu);
		}

		[Fact]
		public void InformationWindow_OpensWithTheInventoryKeyOnTheBoard_AndClosesWithIt()
		{
			// Nothing is highlighted, so the Inventory key acts on the board and not on a
			// building.
			_level.BuildingManager.DeHighlightBuildings();
			Click("Inventory");
			Assert.True(OnScreen.WaitFor("quit"));
			Assert.Contains("Information Window: k_menu_player 1", OnScreen.Describe());
			Click("Inventory");
			Assert.True(OnScreen.WaitFor("quit"));
			Assert.False(_level.PlayerManager.InformationWindow.gameObject.activeSelf);
		}
	}
}
