/*
 * Turns local player actions into network messages for the other clients in the match. Almost
 * every method follows the same steps: take a data object from the network manager's DataPool,
 * write the action's values under DataIndex keys, send it with an OpCode through the static
 * NetworkManager.SendData, then return the object to the pool. Enum values such as building and
 * education types are cast to int before they are stored. The few messages with no payload send
 * null instead of a pooled object, and quitting leaves the match without sending a message. Only
 * the weekly sync reads level state, through the level manager's crime manager.
 */
using Educations;
using Items;
using Jobs;
using Network;
using Network.NetworkData;
using Types;

namespace Level {
    /// <summary>
    /// Each action method here only builds and sends a message, and none of them changes game state
    /// directly. The only state is the two references set in the constructor.
    /// </summary>
    public class NetworkActionReceiver : IActionReceiver {
        /// <summary>
        /// Captured from NetworkManager.Instance once, at construction. It is used for the DataPool
        /// and for LeaveMatch, while sending and the host check go through static members.
        /// </summary>
        private readonly NetworkManager _network;
        /// <summary>
        /// Read only by PlayerSendData, to check the crime scheduling.
        /// </summary>
        private readonly LevelManager _levelManager;

        public NetworkActionReceiver(LevelManager levelManager) {
            // The singleton must already exist when this receiver is built, because the reference
            // is never looked up again.
            _network = NetworkManager.Instance;
            _levelManager = levelManager;
        }

        public void PlayerMoving (BuildingType origin, BuildingType target, int timeCost) {
            // Get and Release are paired in every pooled method. Release comes after SendData, so
            // the values are written and sent before the object goes back for reuse.
            var data = _network.DataPool.Get ();
            // Buildings travel as their numeric enum values, not their names.
            data.Set (DataIndex.OriginBuilding, (int) origin);
            data.Set (DataIndex.TargetBuilding, (int) target);
            // Here timeCost comes from the caller, while most other senders use a TimeCost
            // constant.
            data.Set (DataIndex.TimeCost, timeCost);
            NetworkManager.SendData (OpCode.MoveToBuilding, data);
            _network.DataPool.Release (data);
        }

        public void PlayerOpenBuilding (BuildingType building) {
            var data = _network.DataPool.Get ();
            data.Set (DataIndex.TargetBuilding, (int) building);
            // Opening and closing write the same single TargetBuilding key and differ only by
            // OpCode.
            NetworkManager.SendData (OpCode.OpenBuilding, data);
            _network.DataPool.Release (data);
        }

        public void PlayerClosedBuilding (BuildingType building) {
            var data = _network.DataPool.Get ();
            data.Set (DataIndex.TargetBuilding, (int) building);
            NetworkManager.SendData (OpCode.CloseBuilding, data);
            _network.DataPool.Release (data);
        }

        public void PlayerAppliedForJob (Job job, int blunder) {
            var data = _network.DataPool.Get ();
            // Only the job's Id is sent, and the time cost is the fixed TimeCost.JobApplication
            // rather than a value from the caller.
            data.Set (DataIndex.JobId, job.Id);
            // The Success key carries the blunder passed in by the caller, unchanged, as in the
            // other senders.
            data.Set (DataIndex.Success, blunder);
            data.Set (DataIndex.TimeCost, TimeCost.JobApplication);
            NetworkManager.SendData (OpCode.ApplyForJob, data);
            _network.DataPool.Release (data);
        }

        public void PlayerBuyingItem (Item item, BuildingType building, int blunder) {
            var data = _network.DataPool.Get ();
            data.Set (DataIndex.ItemId, item.Id);
            // Here CashCost holds the item's own Price. The overload below sends a price passed
            // in by the caller instead.
            data.Set (DataIndex.CashCost, item.Price);
            data.Set (DataIndex.TargetBuilding, (int) building);
            // Uses the fixed TimeCost.Buy, whereas the overload below lets the caller choose the
            // time cost.
            data.Set (DataIndex.TimeCost, TimeCost.Buy);
            data.Set (DataIndex.Success, blunder);
            NetworkManager.SendData (OpCode.BuyItem, data);
            _network.DataPool.Release (data);
        }

        /// <summary>
        /// Sets every key of the first overload plus HappinessEffect and HealthEffect, with the
        /// time cost supplied by the caller.
        /// </summary>
        public void PlayerBuyingItem (Item item, int price, int happinessEffect, int healthEffect, int timeCost, BuildingType building, int blunder) {
            var data = _network.DataPool.Get ();
            data.Set (DataIndex.ItemId, item.Id);
            data.Set (DataIndex.HappinessEffect, happinessEffect);
            data.Set (DataIndex.HealthEffect, healthEffect);
            data.Set (DataIndex.CashCost, price);
            data.Set (DataIndex.TargetBuilding, (int) building);
            data.Set (DataIndex.TimeCost, timeCost);
            data.Set (DataIndex.Success, blunder);
            NetworkManager.SendData (OpCode.BuyItem, data);
            _network.DataPool.Release (data);
        }

        /// <summary>
        /// Shares the BuyItem code with the other purchases, but takes CashCost from item.Price and
        /// TimeCost from TimeCost.Workout.
        /// </summary>
        public void PlayerBuyingGymItem (Item item, int happinessEffect, int healthEffect, BuildingType building, int blunder) {
            var data = _network.DataPool.Get ();
            data.Set (DataIndex.ItemId, item.Id);
            data.Set (DataIndex.HappinessEffect, happinessEffect);
            data.Set (DataIndex.HealthEffect, healthEffect);
            data.Set (DataIndex.CashCost, item.Price);
            data.Set (DataIndex.TargetBuilding, (int) building);
            data.Set (DataIndex.TimeCost, TimeCost.Workout);
            data.Set (DataIndex.Success, blunder);
            NetworkManager.SendData (OpCode.BuyItem, data);
            _network.DataPool.Release (data);
        }

        public void PlayerSwappingTab (int tabIndex, BuildingType building) {
            var data = _network.DataPool.Get ();
            // Index holds the tab number as given, with no range check here.
            data.Set (DataIndex.Index, tabIndex);
            data.Set (DataIndex.TargetBuilding, (int) building);
            NetworkManager.SendData (OpCode.ChangeTab, data);
            _network.DataPool.Release (data);
        }

        public void PlayerOpenedEnrollmentWindow (Education education, int cost) {
            var data = _network.DataPool.Get ();
            // Sends the enrollment cost before any application. No time cost or Success key is set
            // at this step.
            data.Set (DataIndex.Education, (int) education.Type);
            data.Set (DataIndex.CashCost, cost);
            NetworkManager.SendData (OpCode.EnrollmentWindow, data);
            _network.DataPool.Release (data);
        }

        public void PlayerApplyingForEducation (Education education, int cost, int blunder, bool cancelled) {
            var data = _network.DataPool.Get ();
            // With a null education only Cancelled is written, so the message carries a single
            // key. For example, backing out with no education chosen sends Cancelled = 1 and
            // nothing else.
            if (education != null) {
                data.Set (DataIndex.Education, (int) education.Type);
                data.Set (DataIndex.TimeCost, TimeCost.Education);
                data.Set (DataIndex.CashCost, cost);
                data.Set (DataIndex.Success, blunder);
            }
            // The bool is stored as 1 for true and 0 for false.
            data.Set (DataIndex.Cancelled, cancelled ? 1 : 0);
            NetworkManager.SendData (OpCode.EducationApplication, data);
            _network.DataPool.Release (data);
        }

        public void PlayerStudying (Education education, int level, int blunder) {
            var data = _network.DataPool.Get ();
            data.Set (DataIndex.Education, (int) education.Type);
            // The level is passed through as given. TimeCost.Education is the same constant that
            // the application step uses.
            data.Set (DataIndex.EducationLevel, level);
            data.Set (DataIndex.Success, blunder);
            data.Set (DataIndex.TimeCost, TimeCost.Education);
            NetworkManager.SendData (OpCode.Study, data);
            _network.DataPool.Release (data);
        }

        public void PlayerWorking (BuildingType building, int cash, int blunder) {
            var data = _network.DataPool.Get ();
            // CashCost here carries the cash argument for the work done, and no TimeCost key is
            // set.
            data.Set (DataIndex.CashCost, cash);
            data.Set (DataIndex.TargetBuilding, (int) building);
            data.Set (DataIndex.Success, blunder);
            NetworkManager.SendData (OpCode.PerformWork, data);
            _network.DataPool.Release (data);
        }

        public void PlayerRelaxing (BuildingType buildingType, int blunder) {
            var data = _network.DataPool.Get ();
            data.Set (DataIndex.Success, blunder);
            // The time cost is the literal 25 rather than a TimeCost constant. Petting uses 20 and
            // buying a pet uses 5 in the same way.
            data.Set (DataIndex.TimeCost, 25);
            data.Set (DataIndex.TargetBuilding, (int) buildingType);
            NetworkManager.SendData (OpCode.Relax, data);
            _network.DataPool.Release (data);
        }

        public void PlayerRentedApartment (BuildingType buildingType, int cash, int blunder) {
            var data = _network.DataPool.Get ();
            data.Set (DataIndex.CashCost, cash);
            data.Set (DataIndex.TargetBuilding, (int) buildingType);
            data.Set (DataIndex.Success, blunder);
            data.Set (DataIndex.TimeCost, TimeCost.Buy);
            NetworkManager.SendData (OpCode.RentApartment, data);
            _network.DataPool.Release (data);
        }

        /// <summary>
        /// Writes the same keys as the bank deposit and withdraw messages, so only the OpCode tells
        /// these apart.
        /// </summary>
        public void PlayerPaidRent (int cash, int week, int blunder) {
            var data = _network.DataPool.Get ();
            data.Set (DataIndex.CashCost, cash);
            data.Set (DataIndex.Success, blunder);
            data.Set (DataIndex.TimeCost, TimeCost.Buy);
            NetworkManager.SendData (OpCode.PayRent, data);
            _network.DataPool.Release (data);
        }

        public void PlayerBankDeposit (int cash, int blunder) {
            var data = _network.DataPool.Get ();
            data.Set (DataIndex.CashCost, cash);
            data.Set (DataIndex.Success, blunder);
            data.Set (DataIndex.TimeCost, TimeCost.Buy);
            NetworkManager.SendData (OpCode.BankDeposit, data);
            _network.DataPool.Release (data);
        }

        /// <summary>
        /// Identical to the deposit except for the OpCode, so the direction of the transfer lives
        /// only in that code.
        /// </summary>
        public void PlayerBankWithdraw (int cash, int blunder) {
            var data = _network.DataPool.Get ();
            data.Set (DataIndex.CashCost, cash);
            data.Set (DataIndex.Success, blunder);
            data.Set (DataIndex.TimeCost, TimeCost.Buy);
            NetworkManager.SendData (OpCode.BankWithdraw, data);
            _network.DataPool.Release (data);
        }

        /// <summary>
        /// CashCost holds the amount borrowed, and Interest holds the same loan including interest.
        /// </summary>
        public void PlayerApplyingForLoan (int cash, int amountWithInterest, int blunder) {
            var data = _network.DataPool.Get ();
            data.Set (DataIndex.CashCost, cash);
            data.Set (DataIndex.Interest, amountWithInterest);
            data.Set (DataIndex.Success, blunder);
            // Applying for a loan and paying one back both use TimeCost.Buy, but repayment sends
            // no Interest key.
            data.Set (DataIndex.TimeCost, TimeCost.Buy);
            NetworkManager.SendData (OpCode.ApplyForLoan, data);
            _network.DataPool.Release (data);
        }

        public void PlayerPayingLoan (int cash, int blunder) {
            var data = _network.DataPool.Get ();
            data.Set (DataIndex.CashCost, cash);
            data.Set (DataIndex.Success, blunder);
            data.Set (DataIndex.TimeCost, TimeCost.Buy);
            NetworkManager.SendData (OpCode.PayLoan, data);
            _network.DataPool.Release (data);
        }

        public void PlayerAddingInvestment (InvestmentItem investment, int price, int blunder) {
            var data = _network.DataPool.Get ();
            // The investment travels by Id under ItemId, the same key PlayerSelectingInvestment
            // uses, and no TimeCost is set.
            data.Set (DataIndex.ItemId, investment.Id);
            data.Set (DataIndex.CashCost, price);
            data.Set (DataIndex.Success, blunder);
            NetworkManager.SendData (OpCode.BuyInvestment, data);
            _network.DataPool.Release (data);
        }

        /// <summary>
        /// Sends the weekly sync. The week data is always included. The crime duration is added
        /// only when this client is host and a crime starts next week, so receivers have to treat
        /// that key as optional.
        /// </summary>
        public void PlayerSendData (PlayerWeekData playerWeekData) {
            var data = _network.DataPool.Get ();
            // The whole PlayerWeekData object is stored under this key rather than an int.
            data.Set (DataIndex.WeekData, playerWeekData);
            // The && evaluates IsHost first, so on a guest the crime manager is never read and the
            // message holds WeekData alone.
            if (NetworkManager.IsHost && _levelManager.CrimeManager.StartsNextWeek) {
                data.Set (DataIndex.CrimeDuration, _levelManager.CrimeManager.Duration);
            }
            NetworkManager.SendData (OpCode.PlayerSyncInfo, data);
            _network.DataPool.Release (data);
        }

        public void PlayerShowNextCard () {
            // Passes null as the payload, so no pooled object is taken or released and receivers
            // get the OpCode alone. ShowInfo and HideInfo work the same way.
            NetworkManager.SendData (OpCode.ShowNextCard, null);
        }

        public void ShowPlayerInfo () {
            NetworkManager.SendData (OpCode.ShowInfo, null);
        }

        public void HidePlayerInfo () {
            NetworkManager.SendData (OpCode.HideInfo, null);
        }

        public void PlayerHighlightingBuilding (BuildingType buildingType) {
            var data = _network.DataPool.Get ();
            data.Set (DataIndex.TargetBuilding, (int) buildingType);
            // Carries only the building, so the others can mirror which building this player is
            // pointing at.
            NetworkManager.SendData (OpCode.HighlightBuilding, data);
            _network.DataPool.Release (data);
        }

        public void PlayerSelectingInvestment (int investmentId) {
            var data = _network.DataPool.Get ();
            // The selected investment's id goes under ItemId, just as a bought investment's id
            // does.
            data.Set (DataIndex.ItemId, investmentId);
            NetworkManager.SendData (OpCode.InvestmentSelected, data);
            _network.DataPool.Release (data);
        }

        public void PlayerSelectingJob (int id) {
            var data = _network.DataPool.Get ();
            // Only the id of the selected job is sent, under the same JobId key that the job
            // application uses.
            data.Set (DataIndex.JobId, id);
            NetworkManager.SendData (OpCode.JobSelected, data);
            _network.DataPool.Release (data);
        }

        /// <summary>
        /// Leaving the match tells the others at once that this player is gone.
        /// </summary>
        public void PlayerQuitGame (int playerCount, int week) {
            // Calls the instance's LeaveMatch instead of SendData, so no pooled object is
            // involved.
            _network.LeaveMatch ();
        }

        public void PlayerUsingEmoji (int emojiType, int emojiTextNumber) {
            var data = _network.DataPool.Get ();
            // The emoji type goes under Type and the chosen text number under Number, each passed
            // through unchecked.
            data.Set (DataIndex.Type, emojiType);
            data.Set (DataIndex.Number, emojiTextNumber);
            NetworkManager.SendData (OpCode.EmojiClicked, data);
            _network.DataPool.Release (data);
        }

        /// <summary>
        /// Carries two buildings. TargetBuilding is where the purchase happens, and
        /// AffectedBuilding is the building the hex item targets.
        /// </summary>
        public void PlayerBuyingHexItem (HexItem item, int itemPrice, int happinessPrice, int healthPrice, int timeCost,
            BuildingType currentBuilding, BuildingType affectedBuilding, int blunder) {
            var data = _network.DataPool.Get ();
            data.Set (DataIndex.TargetBuilding, (int) currentBuilding);
            data.Set (DataIndex.ItemId, item.Id);
            data.Set (DataIndex.CashCost, itemPrice);
            // The happinessPrice and healthPrice arguments land in the same effect keys that the
            // other purchases use.
            data.Set (DataIndex.HappinessEffect, happinessPrice);
            data.Set (DataIndex.HealthEffect, healthPrice);
            data.Set (DataIndex.TimeCost, timeCost);
            // Among the BuyItem senders in this class, only this one writes AffectedBuilding.
            data.Set (DataIndex.AffectedBuilding, (int) affectedBuilding);
            data.Set (DataIndex.Success, blunder);
            NetworkManager.SendData (OpCode.BuyItem, data);
            _network.DataPool.Release (data);
        }

        public void PlayerPetting (BuildingType buildingType, int blunder) {
            var data = _network.DataPool.Get ();
            data.Set (DataIndex.Success, blunder);
            // Fixed at 20 rather than taken from a TimeCost constant or from the caller.
            data.Set (DataIndex.TimeCost, 20);
            data.Set (DataIndex.TargetBuilding, (int) buildingType);
            NetworkManager.SendData (OpCode.Petting, data);
            _network.DataPool.Release (data);
        }

        public void PlayerBuyingPet (PetItem item, int price, BuildingType buildingType, int blunder) {
            var data = _network.DataPool.Get ();
            data.Set (DataIndex.ItemId, item.Id);
            data.Set (DataIndex.CashCost, price);
            // TimeCost is fixed at 5 while the price comes from the caller, unlike the plain
            // purchase, which reads item.Price.
            data.Set (DataIndex.TimeCost, 5);
            data.Set (DataIndex.TargetBuilding, (int) buildingType);
            data.Set (DataIndex.Success, blunder);
            NetworkManager.SendData (OpCode.BuyItem, data);
            _network.DataPool.Release (data);
        }

        public void OnCloseBuildingButtonSelected (BuildingType buildingType) {
            var data = _network.DataPool.Get ();
            // Select and deselect carry the same single key and differ only by OpCode, so the pair
            // marks the close button's state for the others.
            data.Set (DataIndex.TargetBuilding, (int)buildingType);
            NetworkManager.SendData (OpCode.SelectCloseBuilding, data);
            _network.DataPool.Release (data);
        }

        public void OnCloseBuildingButtonDeselected (BuildingType buildingType) {
            var data = _network.DataPool.Get ();
            data.Set (DataIndex.TargetBuilding, (int)buildingType);
            NetworkManager.SendData (OpCode.DeselectCloseBuilding, data);
            _network.DataPool.Release (data);
        }
    }
}
