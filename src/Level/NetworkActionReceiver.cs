using Educations;
using Items;
using Jobs;
using Network;
using Network.NetworkData;
using Types;

namespace Level {
    /// <summary>
    /// Sends each local player action to the other players as one keyed message under an OpCode.
    /// Every method follows the same order: take a data object from the pool, set its keys, send
    /// it, then release it. A method that releases the object must not touch it after the release,
    /// because the pool may hand it to the next caller.
    /// </summary>
    public class NetworkActionReceiver : IActionReceiver {
        private readonly NetworkManager _network;
        private readonly LevelManager _levelManager;

        public NetworkActionReceiver(LevelManager levelManager) {
            _network = NetworkManager.Instance;
            _levelManager = levelManager;
        }

        public void PlayerMoving (BuildingType origin, BuildingType target, int timeCost) {
            var data = _network.DataPool.Get ();
            // Enum values go out as ints, so the receiving side must map the same numbers back to
            // the same BuildingType members.
            data.Set (PoolConstants.BUILDING_TYPE, (int) origin);
            data.Set (PoolConstants.BUILDING_TARGET_TYPE, (int) target);
            data.Set (PoolConstants.TIME_COST, timeCost);
            NetworkManager.SendData (OpCode.MoveToBuilding, data);
            _network.DataPool.Release (data);
        }

        public void PlayerOpenBuilding (BuildingType building) {
            var data = _network.DataPool.Get ();
            data.Set (PoolConstants.BUILDING_TARGET_TYPE, (int) building);
            NetworkManager.SendData (OpCode.OpenBuilding, data);
            _network.DataPool.Release (data);
        }

        public void PlayerClosedBuilding (BuildingType building) {
            var data = _network.DataPool.Get ();
            data.Set (PoolConstants.BUILDING_TARGET_TYPE, (int) building);
            NetworkManager.SendData (OpCode.CloseBuilding, data);
            _network.DataPool.Release (data);
        }

        public void PlayerAppliedForJob (Job job, int blunder) {
            var data = _network.DataPool.Get ();
            data.Set (PoolConstants.JOB_ID, job.Id);
            // The ERROR key carries the blunder or success value passed in by the caller,
            // unchanged. The same key carries "success" in the other senders.
            data.Set (PoolConstants.ERROR, blunder);
            data.Set (PoolConstants.TIME_COST, TimeCost.JobApplication);
            NetworkManager.SendData (OpCode.ApplyForJob, data);
            _network.DataPool.Release (data);
        }

        /// <summary>
        /// Several methods share OpCode.BuyItem: plain items, priced items, gym items, hex items
        /// and pets. They differ only in which keys they set, so a key missing from one variant
        /// must not be assumed present by whoever reads BuyItem.
        /// </summary>
        public void PlayerBuyingItem (Item item, BuildingType building, int blunder) {
            var data = _network.DataPool.Get ();
            data.Set (PoolConstants.ITEM_ID, item.Id);
            // Here CONDITION holds the item's own Price. The overload below sends a price passed
            // in by the caller instead.
            data.Set (PoolConstants.CONDITION, item.Price);
            data.Set (PoolConstants.BUILDING_TARGET_TYPE, (int) building);
            data.Set (PoolConstants.TIME_COST, TimeCost.Buy);
            data.Set (PoolConstants.ERROR, blunder);
            NetworkManager.SendData (OpCode.BuyItem, data);
            _network.DataPool.Release (data);
        }

        /// <summary>
        /// Unlike the overload above, the caller supplies the price, the happiness and health
        /// effects, and the time cost, rather than taking them from the item and TimeCost.
        /// </summary>
        public void PlayerBuyingItem (Item item, int price, int happinessEffect, int healthEffect, int timeCost, BuildingType building, int blunder) {
            var data = _network.DataPool.Get ();
            data.Set (PoolConstants.ITEM_ID, item.Id);
            data.Set (PoolConstants.ITEM_HAPPINESS, happinessEffect);
            data.Set (PoolConstants.ITEM_HEALTH, healthEffect);
            data.Set (PoolConstants.CONDITION, price);
            data.Set (PoolConstants.BUILDING_TARGET_TYPE, (int) building);
            data.Set (PoolConstants.TIME_COST, timeCost);
            data.Set (PoolConstants.ERROR, blunder);
            NetworkManager.SendData (OpCode.BuyItem, data);
            _network.DataPool.Release (data);
        }

        /// <summary>
        /// This is a purchase with the workout time cost and the item's listed price, sent under
        /// the same BuyItem code as other purchases.
        /// </summary>
        public void PlayerBuyingGymItem (Item item, int happinessEffect, int healthEffect, BuildingType building, int blunder) {
            var data = _network.DataPool.Get ();
            data.Set (PoolConstants.ITEM_ID, item.Id);
            data.Set (PoolConstants.ITEM_HAPPINESS, happinessEffect);
            data.Set (PoolConstants.ITEM_HEALTH, healthEffect);
            data.Set (PoolConstants.CONDITION, item.Price);
            data.Set (PoolConstants.BUILDING_TARGET_TYPE, (int) building);
            data.Set (PoolConstants.TIME_COST, TimeCost.Workout);
            data.Set (PoolConstants.ERROR, blunder);
            NetworkManager.SendData (OpCode.BuyItem, data);
            _network.DataPool.Release (data);
        }

        public void PlayerSwappingTab (int tabIndex, BuildingType building) {
            var data = _network.DataPool.Get ();
            data.Set (PoolConstants.TAB_INDEX, tabIndex);
            data.Set (PoolConstants.BUILDING_TARGET_TYPE, (int) building);
            NetworkManager.SendData (OpCode.ChangeTab, data);
            _network.DataPool.Release (data);
        }

        public void PlayerOpenedEnrollmentWindow (Education education, int cost) {
            var data = _network.DataPool.Get ();
            data.Set (PoolConstants.EDUCATION_TYPE, (int) education.Type);
            data.Set (PoolConstants.CONDITION, cost);
            NetworkManager.SendData (OpCode.EnrollmentWindow, data);
            _network.DataPool.Release (data);
        }

        /// <summary>
        /// With a null education, only the cancelled flag is sent. The education type, time cost,
        /// cost and result keys are then absent from the message, not zero.
        /// </summary>
        public void PlayerApplyingForEducation (Education education, int cost, int success, bool cancelled) {
            var data = _network.DataPool.Get ();
            if (education != null) {
                data.Set (PoolConstants.EDUCATION_TYPE, (int) education.Type);
                data.Set (PoolConstants.TIME_COST, TimeCost.Education);
                data.Set (PoolConstants.CONDITION, cost);
                data.Set (PoolConstants.ERROR, success);
            }
            // The bool goes on the wire as an int: 1 means cancelled, 0 means not cancelled.
            data.Set (PoolConstants.INT_PARAM, cancelled ? 1 : 0);
            NetworkManager.SendData (OpCode.EducationApplication, data);
            _network.DataPool.Release (data);
        }

        public void PlayerStudying (Education education, int level, int success) {
            var data = _network.DataPool.Get ();
            data.Set (PoolConstants.EDUCATION_TYPE, (int) education.Type);
            data.Set (PoolConstants.LEVEL, level);
            data.Set (PoolConstants.ERROR, success);
            data.Set (PoolConstants.TIME_COST, TimeCost.Education);
            NetworkManager.SendData (OpCode.Study, data);
            _network.DataPool.Release (data);
        }

        /// <summary>
        /// No TIME_COST is set for work, unlike most other actions.
        /// </summary>
        public void PlayerWorking (BuildingType building, int cash, int success) {
            var data = _network.DataPool.Get ();
            data.Set (PoolConstants.CONDITION, cash);
            data.Set (PoolConstants.BUILDING_TARGET_TYPE, (int) building);
            data.Set (PoolConstants.ERROR, success);
            NetworkManager.SendData (OpCode.PerformWork, data);
            _network.DataPool.Release (data);
        }

        public void PlayerRelaxing (BuildingType buildingType, int success) {
            var data = _network.DataPool.Get ();
            data.Set (PoolConstants.ERROR, success);
            // Relaxing always reports a fixed time cost of 25, whatever the building.
            data.Set (PoolConstants.TIME_COST, 25);
            data.Set (PoolConstants.BUILDING_TARGET_TYPE, (int) buildingType);
            NetworkManager.SendData (OpCode.Relax, data);
            _network.DataPool.Release (data);
        }

        public void PlayerRentedApartment (BuildingType buildingType, int cash, int success) {
            var data = _network.DataPool.Get ();
            data.Set (PoolConstants.CONDITION, cash);
            data.Set (PoolConstants.BUILDING_TARGET_TYPE, (int) buildingType);
            data.Set (PoolConstants.ERROR, success);
            data.Set (PoolConstants.TIME_COST, TimeCost.Buy);
            NetworkManager.SendData (OpCode.RentApartment, data);
            _network.DataPool.Release (data);
        }

        /// <summary>
        /// Rent is sent with a time cost of 0.
        /// </summary>
        public void PlayerPaidRent (int cash, int week, int success) {
            var data = _network.DataPool.Get ();
            data.Set (PoolConstants.CONDITION, cash);
            data.Set (PoolConstants.ERROR, success);
            data.Set (PoolConstants.TIME_COST, 0);
            NetworkManager.SendData (OpCode.PayRent, data);
            _network.DataPool.Release (data);
        }

        /// <summary>
        /// Bank deposits are sent with a time cost of 0, the same as withdrawals.
        /// </summary>
        public void PlayerBankDeposit (int cash, int success) {
            var data = _network.DataPool.Get ();
            data.Set (PoolConstants.CONDITION, cash);
            data.Set (PoolConstants.ERROR, success);
            data.Set (PoolConstants.TIME_COST, 0);
            NetworkManager.SendData (OpCode.BankDeposit, data);
            _network.DataPool.Release (data);
        }

        public void PlayerBankWithdraw (int cash, int success) {
            var data = _network.DataPool.Get ();
            data.Set (PoolConstants.CONDITION, cash);
            data.Set (PoolConstants.ERROR, success);
            data.Set (PoolConstants.TIME_COST, 0);
            NetworkManager.SendData (OpCode.BankWithdraw, data);
            _network.DataPool.Release (data);
        }

        /// <summary>
        /// CONDITION holds the amount borrowed, and PRICE holds the same loan including interest.
        /// </summary>
        public void PlayerApplyingForLoan (int cash, int amountWithInterest, int success) {
            var data = _network.DataPool.Get ();
            data.Set (PoolConstants.CONDITION, cash);
            data.Set (PoolConstants.PRICE, amountWithInterest);
            data.Set (PoolConstants.ERROR, success);
            NetworkManager.SendData (OpCode.ApplyForLoan, data);
            _network.DataPool.Release (data);
        }

        public void PlayerPayingLoan (int cash, int success) {
            var data = _network.DataPool.Get ();
            data.Set (PoolConstants.CONDITION, cash);
            data.Set (PoolConstants.ERROR, success);
            NetworkManager.SendData (OpCode.PayLoan, data);
            _network.DataPool.Release (data);
        }

        public void PlayerAddingInvestment (InvestmentItem investment, int price, int success) {
            var data = _network.DataPool.Get ();
            data.Set (PoolConstants.ITEM_ID, investment.Id);
            data.Set (PoolConstants.CONDITION, price);
            data.Set (PoolConstants.ERROR, success);
            NetworkManager.SendData (OpCode.BuyInvestment, data);
            _network.DataPool.Release (data);
        }

        /// <summary>
        /// Sends the weekly sync. The week data is always included. The crime duration is added
        /// only when this client is host and a crime starts next week, so receivers have to treat
        /// that key as optional. Unlike the other senders, this method never returns the data
        /// object to the pool.
        /// </summary>
        public void PlayerSendData (PlayerWeekData playerWeekData) {
            var data = _network.DataPool.Get ();
            data.Set (PoolConstants.PLAYER_WEEK_DATA, playerWeekData);
            // Only the host decides crime timing. Non-host clients never add the crime key, even
            // when their own CrimeManager reports a crime starting.
            if (NetworkManager.IsHost && _levelManager.CrimeManager.StartsNextWeek) {
                data.Set (PoolConstants.CRIME_DURATION, _levelManager.CrimeManager.Duration);
            }
            NetworkManager.SendData (OpCode.PlayerSyncInfo, data);
        }

        /// <summary>
        /// These signals carry no payload, so null is passed instead of a pooled data object and
        /// nothing is released.
        /// </summary>
        public void PlayerShowNextCard () {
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
            data.Set (PoolConstants.BUILDING_TARGET_TYPE, (int) buildingType);
            NetworkManager.SendData (OpCode.HighlightBuilding, data);
            _network.DataPool.Release (data);
        }

        public void PlayerSelectingInvestment (int investmentId) {
            var data = _network.DataPool.Get ();
            data.Set (PoolConstants.ITEM_ID, investmentId);
            NetworkManager.SendData (OpCode.InvestmentSelected, data);
            _network.DataPool.Release (data);
        }

        public void PlayerSelectingJob (int id) {
            var data = _network.DataPool.Get ();
            data.Set (PoolConstants.JOB_ID, id);
            NetworkManager.SendData (OpCode.JobSelected, data);
            _network.DataPool.Release (data);
        }

        public void PlayerQuitGame (int playerCount, int week) {
        }

        public void PlayerUsingEmoji (int emojiType, int emojiTextNumber) {
            var data = _network.DataPool.Get ();
            data.Set (PoolConstants.EMOJI_TYPE, emojiType);
            data.Set (PoolConstants.EMOJI_ID, emojiTextNumber);
            NetworkManager.SendData (OpCode.EmojiClicked, data);
            _network.DataPool.Release (data);
        }

        /// <summary>
        /// Carries two buildings. BUILDING_TARGET_TYPE is where the purchase happens, and
        /// HEX_AFFECTED_BUILDINGTYPE is the building the hex item targets.
        /// </summary>
        public void PlayerBuyingHexItem (HexItem item, int itemPrice, int happinessPrice, int healthPrice, int timeCost,
            BuildingType currentBuilding, BuildingType affectedBuilding, int blunder) {
            var data = _network.DataPool.Get ();
            data.Set (PoolConstants.BUILDING_TARGET_TYPE, (int) currentBuilding);
            data.Set (PoolConstants.ITEM_ID, item.Id);
            data.Set (PoolConstants.CONDITION, itemPrice);
            data.Set (PoolConstants.ITEM_HAPPINESS, happinessPrice);
            data.Set (PoolConstants.ITEM_HEALTH, healthPrice);
            data.Set (PoolConstants.TIME_COST, timeCost);
            data.Set (PoolConstants.HEX_AFFECTED_BUILDINGTYPE, (int) affectedBuilding);
            data.Set (PoolConstants.ERROR, blunder);
            NetworkManager.SendData (OpCode.BuyItem, data);
            _network.DataPool.Release (data);
        }

        public void PlayerPetting (BuildingType buildingType, int success) {
            var data = _network.DataPool.Get ();
            data.Set (PoolConstants.ERROR, success);
            // Petting always reports a fixed time cost of 20.
            data.Set (PoolConstants.TIME_COST, 20);
            data.Set (PoolConstants.BUILDING_TARGET_TYPE, (int) buildingType);
            NetworkManager.SendData (OpCode.Petting, data);
            _network.DataPool.Release (data);
        }

        /// <summary>
        /// A pet purchase also goes out as BuyItem, with a fixed time cost of 5.
        /// </summary>
        public void PlayerBuyingPet (PetItem item, int price, BuildingType buildingType, int success) {
            var data = _network.DataPool.Get ();
            data.Set (PoolConstants.ITEM_ID, item.Id);
            data.Set (PoolConstants.CONDITION, price);
            data.Set (PoolConstants.TIME_COST, 5);
            data.Set (PoolConstants.BUILDING_TARGET_TYPE, (int) buildingType);
            data.Set (PoolConstants.ERROR, success);
            NetworkManager.SendData (OpCode.BuyItem, data);
            _network.DataPool.Release (data);
        }

        /// <summary>
        /// Selecting and deselecting the close button use separate OpCodes but send the same single
        /// building key.
        /// </summary>
        public void OnCloseBuildingButtonSelected (BuildingType buildingType) {
            var data = _network.DataPool.Get ();
            data.Set (PoolConstants.BUILDING_TARGET_TYPE, (int)buildingType);
            NetworkManager.SendData (OpCode.SelectCloseBuilding, data);
            _network.DataPool.Release (data);
        }

        public void OnCloseBuildingButtonDeselected (BuildingType buildingType) {
            var data = _network.DataPool.Get ();
            data.Set (PoolConstants.BUILDING_TARGET_TYPE, (int)buildingType);
            NetworkManager.SendData (OpCode.DeselectCloseBuilding, data);
            _network.DataPool.Release (data);
        }
    }
}
