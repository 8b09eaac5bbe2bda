/*
 * Checks, applies and reports the current player's actions. A checking overload, called from
 * building screens such as the appliance store, runs its checks in order through Check or
 * CheckPurchase. On success it calls the matching applying overload with the costs it worked out.
 * It then reports the action and its Blunder code to ActionReceiver, failures included, and
 * returns the GameEvent to the caller. The applying overloads only change state through
 * PlayerManager and spend time, and Awake must run before any action because it sets Instance and
 * ActionReceiver.
 */
using System;
using System.Collections;
using Educations;
using Game;
using Items;
using Jobs;
using Level;
using Network.NetworkData;
using Players;
using Types;
using UnityEngine;

namespace Events
{
    /// <summary>
    /// Turns the current player's button presses into game actions. Each local form checks the
    /// action, applies it on success, relays it through ActionReceiver and returns the result.
    /// Each replay form applies an action another client already checked, with the costs it sent.
    /// </summary>
    public class EventManager : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake to the instance that woke last, and null before that.
        /// </summary>
        public static EventManager Instance { get; private set; }

        /// <summary>
        /// Time spent by actions that do not use a TimeCost value: one map step, a work shift, a
        /// rest, a petting and a pet purchase.
        /// </summary>
        private const int MoveTimeCost = 5;
        private const int WorkTimeCost = 60;
        private const int RelaxTimeCost = 25;
        private const int PettingTimeCost = 20;
        private const int PetTimeCost = 5;

        /// <summary>
        /// Chosen once in Awake: a NetworkActionReceiver in online games and an
        /// AnalyticsActionReceiver otherwise.
        /// </summary>
        public IActionReceiver ActionReceiver { get; private set; }

        private LevelManager _levelManager;

        /// <summary>
        /// Both properties go through the LevelManager on every use, so CurrentPlayer follows turn
        /// changes.
        /// </summary>
        private PlayerManager PlayerManager => _levelManager.PlayerManager;
        private Player CurrentPlayer => _levelManager.PlayerManager.CurrentPlayer;

        private void Awake()
        {
            Instance = this;
            // The LevelManager must sit on the same GameObject, because every action reads it.
            _levelManager = GetComponent<LevelManager>();
            ActionReceiver = GameManager.IsOnline
                ? new NetworkActionReceiver(_levelManager)
                : new AnalyticsActionReceiver();
        }

        /// <summary>
        /// The first failed check, or success when all pass. Checks run in order and stop at the
        /// first failure.
        /// </summary>
        private static GameEvent Check(params Func<GameEvent>[] checks)
        {
            // Checks are delegates, so a later one never runs once an earlier one fails; with no
            // time left, Check(HasTimeForEvent, CanGetTheJob) returns the time failure without
            // evaluating the job.
            foreach (var check in checks)
            {
                var gameEvent = check();
                if (!gameEvent.Successful)
                {
                    return gameEvent;
                }
            }

            // Also the result for an empty list, which CheckPurchase relies on for purchases with
            // no extra checks.
            return new GameEvent(true);
        }

        /// <summary>
        /// The blunder sent with an action: the reason it failed, 0 (None) on success.
        /// </summary>
        private static int Blunder(GameEvent gameEvent) => (int) gameEvent.Type;

        #region Time

        /// <summary>
        /// Each step along the ring costs MoveTimeCost on foot and one less per transport tier
        /// (bus, scooter, electric car) the current player owns.
        /// </summary>
        public int CalculateMovementTimeCost(BuildingType origin, BuildingType target)
        {
            // Example: with CurrentTransport casting to 2, a step costs 3, so a distance of 4
            // costs 12, or 24 when TimeCost.Scalar is set.
            var stepCost = MoveTimeCost - (int) CurrentPlayer.Inventory.CurrentTransport;
            var cost = _levelManager.MapManager.GetDistanceToBuilding(origin, target) * stepCost;
            return TimeCost.Scalar ? cost * 2 : cost;
        }

        /// <summary>
        /// The clock hit zero. A hand still on the table is revealed on its own, and a player in a
        /// building ends the round on leaving it (CloseBuildingMenuAfterDelay).
        /// </summary>
        public void PlayerRanOutOfTime(Player player)
        {
            // While cards are shown, ActivityManager finishes them itself and the turn is not
            // ended here.
            if (_levelManager.ActivityManager.CardsAreVisible)
            {
                _levelManager.ActivityManager.OutOfTimeFinishCards();
            }
            else if (_levelManager.BuildingManager.CurrentOpenBuildingMenu == null)
            {
                // Reached only when no building menu is open.
                PlayerIsOutOfTime(player);
            }
        }

        /// <summary>
        /// Ends the player's round.
        /// </summary>
        public void PlayerIsOutOfTime(Player player)
        {
            // Any player other than the current one is ignored, so a late or repeated call for a
            // player whose turn has already passed does not skip the next player.
            if (player == CurrentPlayer)
            {
                PlayerManager.SetNextPlayer();
            }
        }

        /// <summary>
        /// Takes the current player's remaining time.
        /// </summary>
        public void PlayerIsOutOfTime()
        {
            var player = CurrentPlayer;
            // Zeroes the clock, then follows the same path as a natural timeout.
            player.TimePiece.SetTime(0);
            PlayerRanOutOfTime(player);
        }

        public IEnumerator CloseBuildingMenuAfterDelay()
        {
            // Waits half a second and then reads the current player again, so the turn ends only
            // if that player is still out of time.
            yield return new WaitForSeconds(0.5f);

            var player = CurrentPlayer;
            if (player.OutOfTime)
            {
                PlayerIsOutOfTime(player);
            }
        }

        public void PlayerSendSyncData(Player player)
        {
            // The week data is sent with the hex state from InteractionManager attached.
            ActionReceiver.PlayerSendData(new PlayerWeekData(player) { HexData = _levelManager.InteractionManager.GetWeekData() });
        }

        #endregion

        #region Feedback

        public void ShowEmotionForPlayer(EmotionType emotionType)
        {
            PlayerManager.TriggerPlayerEmotion(emotionType);
        }

        public void TriggerEmotionOnCurrentPlayer(EmotionType emotionType)
        {
            PlayerManager.TriggerPlayerEmotion(emotionType);
        }

        public void ShowTalkBubbleForPlayer(string term)
        {
            PlayerManager.TriggerPlayerTalkBubble(term);
        }

        #endregion

        #region Moving, jobs and education

        public GameEvent PlayerMoving(BuildingType target)
        {
            // Moving checks only the time left; unlike the other actions, it is reported only on
            // success, before the animation starts.
            var gameEvent = PlayerManager.HasTimeForEvent();
            if (gameEvent.Successful)
            {
                var origin = CurrentPlayer.CurrentLocation;
                var timeCost = CalculateMovementTimeCost(origin, target);
                ActionReceiver.PlayerMoving(origin, target, timeCost);
                // Input is frozen while the player animates to the target; the time cost goes to
                // the animation and is not spent in this method.
                _levelManager.InputOverlord.SetGameMode(InputGameMode.Freeze);
                PlayerManager.AnimateToBuilding(target, timeCost);
            }

            return gameEvent;
        }

        public GameEvent PlayerApplyingForJob(Job job)
        {
            // The lambda delays CanGetTheJob until the time check has passed.
            var gameEvent = Check(PlayerManager.HasTimeForEvent, () => PlayerManager.CanGetTheJob(job));
            if (gameEvent.Successful)
            {
                PlayerApplyingForJob(job, TimeCost.JobApplication);
            }

            // Reported whether or not the action succeeded; the blunder code tells the receiver
            // which.
            ActionReceiver.PlayerAppliedForJob(job, Blunder(gameEvent));
            return gameEvent;
        }

        public void PlayerApplyingForJob(Job job, int timeCost)
        {
            PlayerManager.AddTheJob(job);
            PlayerManager.AddToMission(MissionType.MostAmountOfDifferentJobs);
            PlayerManager.SpendTimeOnEvent(timeCost);
        }

        public GameEvent PlayerApplyingForEducation(Education education)
        {
            // The order is time, then eligibility, then the fee, and a failure reports the first
            // of these that failed.
            var gameEvent = Check(PlayerManager.HasTimeForEvent,
                () => PlayerManager.CanGetTheEducation(education),
                () => PlayerManager.CanPayForItem(education.Cost));
            if (gameEvent.Successful)
            {
                PlayerApplyingForEducation(education, education.Cost, TimeCost.Education);
            }

            ActionReceiver.PlayerApplyingForEducation(education, education.Cost, Blunder(gameEvent), false);
            return gameEvent;
        }

        public void PlayerApplyingForEducation(Education education, int cost, int timeCost)
        {
            // Pays before the education is added, then spends the time.
            PlayerManager.PayForItem(cost);
            PlayerManager.AddEducation(education);
            PlayerManager.SpendTimeOnEvent(timeCost);
        }

        public GameEvent PlayerStudying(Education education)
        {
            var gameEvent = Check(PlayerManager.HasTimeForEvent, PlayerManager.HasClothesForStudying);
            if (gameEvent.Successful)
            {
                PlayerStudying(education, TimeCost.Education);
            }

            // Read after studying, so a successful session reports the new progress; a player
            // without the degree reports 0.
            var level = CurrentPlayer.Educations.HasDegree(education.Type) ? CurrentPlayer.Educations.GetProgress(education.Type) : 0;
            ActionReceiver.PlayerStudying(education, level, Blunder(gameEvent));
            return gameEvent;
        }

        public void PlayerStudying(Education education, int timeCost)
        {
            PlayerManager.Study(education);
            PlayerManager.AddToMission(MissionType.MostEducated);
            PlayerManager.SpendTimeOnEvent(timeCost);
        }

        public GameEvent PlayerPerformingWork(BuildingType buildingType)
        {
            var gameEvent = Check(PlayerManager.HasTimeForEvent, () => PlayerManager.CanPerformWork(buildingType));
            // The salary is read whatever the check result and is sent with the report even on
            // failure.
            var cash = CurrentPlayer.CurrentJob.Salary;
            if (gameEvent.Successful)
            {
                PlayerPerformingWork(cash, WorkTimeCost);
            }

            ActionReceiver.PlayerWorking(buildingType, cash, Blunder(gameEvent));
            return gameEvent;
        }

        public void PlayerPerformingWork(int cash, int timeCost)
        {
            PlayerManager.AddFundsFromWork(cash);
            PlayerManager.AddXp();
            PlayerManager.AddToMission(MissionType.WorkedMost);
            PlayerManager.SpendTimeOnEvent(timeCost);
        }

        #endregion

        #region Bank and investments

        public GameEvent PlayerBankDeposit(int value)
        {
            // Only a positive amount within the wallet passes: with 100 in funds, 100 succeeds,
            // while 0, -5 and 101 fail as NotEnoughFunds.
            var gameEvent = Check(PlayerManager.HasTimeForEvent, () => value > 0 && CurrentPlayer.Wallet.Funds >= value
                ? new GameEvent(true)
                : new GameEvent(false, GameEventType.NotEnoughFunds));
            if (gameEvent.Successful)
            {
                PlayerBankDeposit(value, TimeCost.Buy);
            }

            ActionReceiver.PlayerBankDeposit(value, Blunder(gameEvent));
            return gameEvent;
        }

        public void PlayerBankDeposit(int value, int timeCost)
        {
            // The amount leaves the wallet and the same amount is added to the deposit.
            CurrentPlayer.Wallet.RemoveFunds(value);
            PlayerManager.AddToBankDeposit(value);
            PlayerManager.SpendTimeOnEvent(timeCost);
        }

        public GameEvent PlayerBankWithdraw(int value)
        {
            var gameEvent = Check(PlayerManager.HasTimeForEvent, () => PlayerManager.CanRemoveFromBankDeposit(value));
            if (gameEvent.Successful)
            {
                PlayerBankWithdraw(value, TimeCost.Buy);
            }

            ActionReceiver.PlayerBankWithdraw(value, Blunder(gameEvent));
            return gameEvent;
        }

        public void PlayerBankWithdraw(int value, int timeCost)
        {
            // The reverse of a deposit: the deposit shrinks by value and funds grow by the same
            // value.
            PlayerManager.RemoveFromBankDeposit(value);
            PlayerManager.AddFunds(value);
            PlayerManager.SpendTimeOnEvent(timeCost);
        }

        public GameEvent PlayerApplyingForLoan(int amount, int amountWithInterest)
        {
            // Only the principal is checked; the amount with interest is supplied by the caller.
            var gameEvent = Check(PlayerManager.HasTimeForEvent, () => PlayerManager.CanGetLoan(amount));
            if (gameEvent.Successful)
            {
                PlayerApplyingForLoan(amount, amountWithInterest, TimeCost.Buy);
            }

            ActionReceiver.PlayerApplyingForLoan(amount, amountWithInterest, Blunder(gameEvent));
            return gameEvent;
        }

        public void PlayerApplyingForLoan(int amount, int amountWithInterest, int timeCost)
        {
            // Funds grow by the principal while the debt grows by the total, so borrowing 1000 at
            // 1100 adds 1000 to funds and 1100 to debt.
            PlayerManager.AddFunds(amount);
            PlayerManager.AddToBankLoanDept(amountWithInterest);
            PlayerManager.SpendTimeOnEvent(timeCost);
        }

        public GameEvent PlayerPayingLoan(int value)
        {
            // HasLoan runs before CanPayLoan, so a player without a loan gets HasLoan's failure.
            var gameEvent = Check(PlayerManager.HasTimeForEvent, PlayerManager.HasLoan, () => PlayerManager.CanPayLoan(value));
            if (gameEvent.Successful)
            {
                PlayerPayingLoan(value, TimeCost.Buy);
            }

            ActionReceiver.PlayerPayingLoan(value, Blunder(gameEvent));
            return gameEvent;
        }

        public void PlayerPayingLoan(int value, int timeCost)
        {
            CurrentPlayer.Wallet.RemoveFunds(value);
            PlayerManager.RemoveFromBankLoanDept(value);
            PlayerManager.SpendTimeOnEvent(timeCost);
        }

        public GameEvent PlayerPayingRent(int value)
        {
            var gameEvent = Check(PlayerManager.HasTimeForEvent, () => PlayerManager.CanPayRent(value));
            if (gameEvent.Successful)
            {
                PlayerPayingRent(value, TimeCost.Buy);
            }

            // The current week number is reported with the rent.
            ActionReceiver.PlayerPaidRent(value, _levelManager.WeekManager.WeekCount, Blunder(gameEvent));
            return gameEvent;
        }

        public void PlayerPayingRent(int value, int timeCost)
        {
            // Pays, clears the due rent, then spends the time.
            PlayerManager.PayForItem(value, true);
            PlayerManager.PayDueRent();
            PlayerManager.SpendTimeOnEvent(timeCost);
        }

        public GameEvent PlayerInvesting(InvestmentItem item)
        {
            // The price is taken for the investment manager's current week and is the same value
            // that is charged and reported.
            var price = _levelManager.InvestmentManager.GetInvestmentPrice(item.Id, _levelManager.InvestmentManager.CurrentWeek);
            var gameEvent = Check(PlayerManager.HasTimeForEvent, () => PlayerManager.HasInvestment(item), () => PlayerManager.CanPayForItem(price));
            if (gameEvent.Successful)
            {
                PlayerInvesting(item, price);
            }

            ActionReceiver.PlayerAddingInvestment(item, price, Blunder(gameEvent));
            return gameEvent;
        }

        public void PlayerInvesting(InvestmentItem item, int cash)
        {
            PlayerManager.PayForItem(cash);
            PlayerManager.AddToMission(MissionType.SpentMostOnInvestments, cash);
            _levelManager.InvestmentManager.PlayerBoughtInvestment(CurrentPlayer, item, cash);
            // Always spends TimeCost.Buy; this form takes no time cost.
            PlayerManager.SpendTimeOnEvent(TimeCost.Buy);
        }

        #endregion

        #region Buying

        /// <summary>
        /// The checks every purchase shares: time left, then the price.
        /// </summary>
        private GameEvent CheckPurchase(int price, params Func<GameEvent>[] checks)
        {
            // Time is checked first, the extra checks only if it passed, and the price last; a
            // player who already owns an appliance gets that failure even without the money for
            // it.
            var gameEvent = Check(PlayerManager.HasTimeForEvent);
            if (gameEvent.Successful)
            {
                gameEvent = Check(checks);
            }

            return gameEvent.Successful ? PlayerManager.CanPayForItem(price) : gameEvent;
        }

        /// <summary>
        /// Pays and spends the time of a purchase.
        /// </summary>
        private void Buy(int price, int timeCost)
        {
            // In every purchase, payment comes before the time is spent.
            PlayerManager.PayForItem(price);
            PlayerManager.SpendTimeOnEvent(timeCost);
        }

        public GameEvent PlayerBuyingAppliance(ApartmentItem item, int price, BuildingType buildingType)
        {
            var gameEvent = CheckPurchase(price, () => PlayerManager.CanBuyAppliance(item));
            if (gameEvent.Successful)
            {
                PlayerBuyingAppliance(item, price, TimeCost.Buy);
            }

            // Besides the price, the report carries the item's happiness and health effects and
            // TimeCost.Buy.
            ActionReceiver.PlayerBuyingItem(item, price, item.Happiness, item.HealthEffect, TimeCost.Buy, buildingType, Blunder(gameEvent));
            return gameEvent;
        }

        public void PlayerBuyingAppliance(ApartmentItem item, int price, int timeCost)
        {
            PlayerManager.AddAppliance(item);
            PlayerManager.AddToMission(MissionType.MostAmountSpentOnItems, price);
            PlayerManager.AddToMission(MissionType.MostItemsInApartment);
            Buy(price, timeCost);
        }

        public GameEvent PlayerBuyingClothes(ClothesItem item)
        {
            var gameEvent = CheckPurchase(item.Price);
            if (gameEvent.Successful)
            {
                // The argument order is time cost before price.
                PlayerBuyingClothes(item, TimeCost.Buy, item.Price);
            }

            ActionReceiver.PlayerBuyingItem(item, item.Source, Blunder(gameEvent));
            return gameEvent;
        }

        public void PlayerBuyingClothes(ClothesItem item, int timeCost, int price)
        {
            PlayerManager.SetClothes(item);
            PlayerManager.AddToMission(MissionType.MostMoneySpentOnClothes, price);
            Buy(price, timeCost);
        }

        public GameEvent PlayerBuyingPet(PetItem item, int price, BuildingType buildingType)
        {
            var gameEvent = CheckPurchase(price, () => PlayerManager.CanBuyPet(item));
            if (gameEvent.Successful)
            {
                // A pet purchase spends PetTimeCost rather than TimeCost.Buy.
                PlayerBuyingPet(item, price, PetTimeCost);
            }

            ActionReceiver.PlayerBuyingPet(item, price, buildingType, Blunder(gameEvent));
            return gameEvent;
        }

        public void PlayerBuyingPet(PetItem item, int price, int timeCost)
        {
            PlayerManager.SetPet(item);
            PlayerManager.AddToMission(MissionType.MostMoneySpentOnPet, price);
            Buy(price, timeCost);
        }

        public GameEvent PlayerBuyingPetFood(Item item, int price, BuildingType buildingType)
        {
            var gameEvent = CheckPurchase(price, PlayerManager.CanBuyPetFood);
            if (gameEvent.Successful)
            {
                PlayerBuyingPetFood(item, price, TimeCost.Buy);
            }

            // Pet food is reported with zero happiness and zero health.
            ActionReceiver.PlayerBuyingItem(item, price, 0, 0, TimeCost.Buy, buildingType, Blunder(gameEvent));
            return gameEvent;
        }

        public void PlayerBuyingPetFood(Item item, int price, int timeCost)
        {
            PlayerManager.BoughtPetFood(item);
            PlayerManager.AddToMission(MissionType.MostMoneySpentOnPet, price);
            Buy(price, timeCost);
        }

        public GameEvent PlayerBuyingCultural(CultureItem item)
        {
            var gameEvent = CheckPurchase(item.Price, PlayerManager.CanBuyCulture);
            if (gameEvent.Successful)
            {
                PlayerBuyingCultural(item, TimeCost.Buy, item.Price, item.Happiness, item.Health);
            }

            ActionReceiver.PlayerBuyingItem(item, item.Price, item.Happiness, item.Health, TimeCost.Buy, item.Source, Blunder(gameEvent));
            return gameEvent;
        }

        public void PlayerBuyingCultural(CultureItem item, int timeCost, int price, int happiness, int health)
        {
            // The bought item becomes the player's current culture before its effects are added.
            CurrentPlayer.CurrentCulture = item;
            PlayerManager.AddToMission(MissionType.CulturedTheMost);
            PlayerManager.AddToHappiness(happiness);
            PlayerManager.AddToHealth(health);
            Buy(price, timeCost);
        }

        public GameEvent PlayerBuyingFoodItem(FoodItem item)
        {
            var gameEvent = CheckPurchase(item.Price);
            if (gameEvent.Successful)
            {
                // The food's effects, including whether it stops hunger, all go through
                // EatFoodItem.
                PlayerBuyingFoodItem(item.Id, TimeCost.Buy, item.Price, item.Happiness, item.HealthEffect, item.StopsHunger);
            }

            ActionReceiver.PlayerBuyingItem(item, item.Price, item.Happiness, item.HealthEffect, TimeCost.Buy, item.Source, Blunder(gameEvent));
            return gameEvent;
        }

        public void PlayerBuyingFoodItem(int itemId, int timeCost, int price, int happiness, int health, bool stopsHunger)
        {
            PlayerManager.EatFoodItem(itemId, health, happiness, stopsHunger);
            Buy(price, timeCost);
        }

        /// <summary>
        /// Value of the result is the health the workout gave.
        /// </summary>
        public GameEvent PlayerBuyingGymItem(GymItem item)
        {
            var gameEvent = CheckPurchase(item.Price);
            if (gameEvent.Successful)
            {
                PlayerBuyingGymItem(item.Id, TimeCost.Workout, item.Price, item.HappinessEffect, item.HealthEffect);
                // Value is set only on success; a failed result keeps its own Value.
                gameEvent.Value = item.HealthEffect;
            }

            ActionReceiver.PlayerBuyingGymItem(item, item.HappinessEffect, item.HealthEffect, BuildingType.Gym, Blunder(gameEvent));
            return gameEvent;
        }

        public void PlayerBuyingGymItem(int itemId, int timeCost, int price, int happiness, int health)
        {
            PlayerManager.AddToHappiness(happiness);
            PlayerManager.DoWorkout(health);
            PlayerManager.AddToMission(MissionType.WorkedOutMost);
            Buy(price, timeCost);
        }

        /// <summary>
        /// A hex costs its price plus health and happiness that grow every ten weeks (the same
        /// scale PlayerManager.CanPayForHexItem checks).
        /// </summary>
        public GameEvent PlayerBuyingHexItem(HexItem item, BuildingType affectedBuilding)
        {
            // The hex's availability is checked after the time and before the cost.
            var gameEvent = Check(PlayerManager.HasTimeForEvent, () => _levelManager.InteractionManager.IsHexAvailable(item.Id)
                ? new GameEvent(true)
                : new GameEvent(false, GameEventType.NotAvailable), () => PlayerManager.CanPayForHexItem(item));
            // Integer division steps the scale every ten weeks: weeks 0 to 9 give 1 and weeks 10
            // to 19 give 2, so a HappinessPrice of 5 becomes 10 in week 12. The scaled values are
            // computed even on failure and sent in the report.
            var scale = _levelManager.WeekManager.WeekCount / 10 + 1;
            var happiness = scale * item.HappinessPrice;
            var health = scale * item.HealthPrice;
            if (gameEvent.Successful)
            {
                PlayerBuyingHex(item.Id, TimeCost.Buy, item.Price, happiness, health);
            }

            // The report adds the player's location and the building the hex affects.
            ActionReceiver.PlayerBuyingHexItem(item, item.Price, happiness, health, TimeCost.Buy, CurrentPlayer.CurrentLocation, affectedBuilding, Blunder(gameEvent));
            return gameEvent;
        }

        /// <summary>
        /// Takes values that are already scaled, so it applies exactly what the checking form
        /// computed.
        /// </summary>
        public void PlayerBuyingHex(int itemId, int timeCost, int price, int happiness, int health)
        {
            PlayerManager.AddToMission(MissionType.SpentMostOnHexes, -price);
            PlayerManager.AddToHappiness(happiness);
            PlayerManager.AddToHealth(health);
            Buy(price, timeCost);
        }

        public GameEvent PlayerBuyingLotteryTickets(Item item)
        {
            var gameEvent = CheckPurchase(item.Price);
            if (gameEvent.Successful)
            {
                PlayerBuyingLotteryTickets(item.Price, TimeCost.Buy);
            }

            ActionReceiver.PlayerBuyingItem(item, item.Source, Blunder(gameEvent));
            return gameEvent;
        }

        public void PlayerBuyingLotteryTickets(int price, int timeCost)
        {
            PlayerManager.AddToLotteryTickets();
            Buy(price, timeCost);
        }

        public GameEvent PlayerBuyingNewspaper(Item item)
        {
            var gameEvent = CheckPurchase(item.Price);
            if (gameEvent.Successful)
            {
                PlayerBuyingNewspaper(item.Price, TimeCost.Buy);
            }

            ActionReceiver.PlayerBuyingItem(item, item.Source, Blunder(gameEvent));
            return gameEvent;
        }

        public void PlayerBuyingNewspaper(int price, int timeCost)
        {
            // A newspaper costs only money and time.
            Buy(price, timeCost);
        }

        public GameEvent PlayerBuyingStorageFood(RefrigeratorFoodItem item)
        {
            // CanStoreFood runs before the price check.
            var gameEvent = CheckPurchase(item.Price, () => PlayerManager.CanStoreFood(item));
            if (gameEvent.Successful)
            {
                PlayerBuyingStorageFood(item.Id, TimeCost.Buy, item.Quantity, item.Price, item.HealthEffect);
            }

            ActionReceiver.PlayerBuyingItem(item, item.Source, Blunder(gameEvent));
            return gameEvent;
        }

        public void PlayerBuyingStorageFood(int itemId, int timeCost, int quantity, int price, int health)
        {
            // Stores the item's quantity together with its health effect.
            PlayerManager.AddFoodToStorage(itemId, quantity, health);
            Buy(price, timeCost);
        }

        public GameEvent PlayerBuyingStartupItem(Item item)
        {
            var gameEvent = CheckPurchase(item.Price, () => PlayerManager.CanBuyStartupItem(item.Id));
            if (gameEvent.Successful)
            {
                PlayerBuyingStartupItem(item.Id, TimeCost.Buy, item.Price);
            }

            ActionReceiver.PlayerBuyingItem(item, item.Source, Blunder(gameEvent));
            return gameEvent;
        }

        public void PlayerBuyingStartupItem(int itemId, int timeCost, int price)
        {
            PlayerManager.BuyingStartupItem(itemId);
            Buy(price, timeCost);
        }

        public GameEvent PlayerRentingApartment(Apartment apartment)
        {
            // Renting the apartment already held fails with AlreadyHasItem before the rent is
            // checked.
            var gameEvent = CheckPurchase(apartment.Rent, () => CurrentPlayer.CurrentApartment == apartment
                ? new GameEvent(false, GameEventType.AlreadyHasItem)
                : new GameEvent(true));
            if (gameEvent.Successful)
            {
                PlayerRentingApartment(apartment, apartment.Rent, TimeCost.Buy);
            }

            ActionReceiver.PlayerRentedApartment(apartment.BuildingType, apartment.Rent, Blunder(gameEvent));
            return gameEvent;
        }

        public void PlayerRentingApartment(Apartment apartment, int rent, int timeCost)
        {
            // The apartment is switched before the rent is paid.
            CurrentPlayer.CurrentApartment = apartment;
            Buy(rent, timeCost);
        }

        #endregion

        #region At home

        public GameEvent PlayerRelaxing()
        {
            // Relaxing needs only time, and the report carries the player's location.
            var gameEvent = PlayerManager.HasTimeForEvent();
            if (gameEvent.Successful)
            {
                PlayerRelaxing(RelaxTimeCost);
            }

            ActionReceiver.PlayerRelaxing(CurrentPlayer.CurrentLocation, Blunder(gameEvent));
            return gameEvent;
        }

        public void PlayerRelaxing(int timeCost)
        {
            PlayerManager.Relax();
            PlayerManager.AddToMission(MissionType.RelaxedMost);
            PlayerManager.SpendTimeOnEvent(timeCost);
        }

        public GameEvent PlayerPetting()
        {
            var pet = CurrentPlayer.CurrentPet;
            // A missing pet fails with PetIsDead when the player's pet was killed, and with
            // DontHavePet otherwise.
            var gameEvent = Check(PlayerManager.HasTimeForEvent, () => pet.HasPet()
                ? new GameEvent(true)
                : new GameEvent(false, pet.HasKilledPet ? GameEventType.PetIsDead : GameEventType.DontHavePet));
            if (gameEvent.Successful)
            {
                PlayerPetting(PettingTimeCost);
            }

            ActionReceiver.PlayerPetting(CurrentPlayer.CurrentLocation, Blunder(gameEvent));
            return gameEvent;
        }

        public void PlayerPetting(int timeCost)
        {
            // PetMe receives the count of pet items among the player's appliances.
            CurrentPlayer.CurrentPet.PetMe(CurrentPlayer.Appliances.GetPetItemCount());
            PlayerManager.AddToMission(MissionType.PettedMost);
            PlayerManager.SpendTimeOnEvent(timeCost);
        }

        #endregion
    }
}
