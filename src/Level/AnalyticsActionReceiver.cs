/*
 * Records player actions for the AI recorder through the IActionReceiver callbacks. Each handler
 * that records something turns its event into an ActionType plus one integer and passes both to
 * Record. That integer is a job, item or investment Id, a building or education type cast to int,
 * or a cash amount. Record forwards the pair to the AiRecorder singleton only when blunder is zero
 * and the singleton exists. Handlers with no blunder parameter use the default 0. The GameType and
 * IsCpu setters are filled in by the caller, and many handlers have empty bodies.
 */
using AI;
using Educations;
using Items;
using Jobs;
using Network.NetworkData;
using Types;
using Types.Comparers;

namespace Level
{
    /// <summary>
    /// Analytics sink for player actions. Every event coming from a CPU player is ignored. The
    /// successful ones also reach AiRecorder.
    /// </summary>
    public class AnalyticsActionReceiver : IActionReceiver
    {
        private string _gameType = null;
        private bool _isCpu = false;


        //set game type
        public string GameType
        {
            set{
                _gameType = value;
            }
        }

        public bool IsCpu
        {
            set{
                _isCpu = value;
            }
        }

        IActionReceiver _actionReceiverImplementation;

        /// <summary>
        /// This is the single gate for all recording: a nonzero blunder or a missing AiRecorder
        /// instance drops the event without notice. Move and Exit pass no blunder, so they are
        /// dropped only when AiRecorder is absent.
        /// </summary>
        private static void Record(ActionType actionType, int value, int blunder = 0)
        {
            if (blunder == 0 && AiRecorder.Instance != null)
            {
                AiRecorder.Instance.Record(actionType, value);
            }
        }


        public void PlayerAppliedForJob(Job job, int blunder)
        {
            // The recorded value is the job's Id, not a building.
            Record(ActionType.ApplyForJob, job.Id, blunder);
            if(_isCpu) return;
        }

        public void PlayerMoving(BuildingType origin, BuildingType target, int timeCost)
        {
            // The value recorded is the target building's enum number. Origin and timeCost are not
            // recorded.
            Record(ActionType.Move, (int) target);
            if(_isCpu) return;
        }

        /// <summary>
        /// Opening a building records nothing here, while closing one records Exit.
        /// </summary>
        public void PlayerOpenBuilding(BuildingType building)
        {
            if(_isCpu) return;
        }

        public void PlayerClosedBuilding(BuildingType building)
        {
            // The closed building's enum value is recorded as Exit. No CPU check appears in this
            // handler.
            Record(ActionType.Exit, (int) building);

        }

        public void PlayerBuyingItem(Item item, BuildingType building, int blunder)
        {
            Record(ActionType.Buy, item.Id, blunder);
            if(_isCpu) return;
        }

        public void PlayerBuyingItem(Item item, int price,  int happinessEffect, int healthEffect, int timeCost, BuildingType building, int blunder)
        {

            // The long overload checks CPU and blunder before delegating, so a CPU purchase made
            // through this path is not recorded. Price and the happiness, health and time
            // arguments are dropped; only the item Id reaches Record.
            if(_isCpu || blunder != 0) return;

            PlayerBuyingItem(item, building, blunder);
        }

        public void PlayerBuyingGymItem(Item item, int happinessEffect, int healthEffect, BuildingType building, int blunder)
        {

            // Gym purchases are recorded exactly like normal items, as Buy with the item Id, and
            // only for non-CPU players without a blunder.
            if(_isCpu || blunder != 0) return;

            PlayerBuyingItem(item, building, blunder);
        }


        /// <summary>
        /// Tab switches are ignored.
        /// </summary>
        public void PlayerSwappingTab(int tabIndex, BuildingType building)
        {

        }

        public void PlayerWorking(BuildingType building, int cash, int blunder)
        {
            Record(ActionType.Work, (int) building, blunder);
            if(_isCpu) return;
        }

        public void PlayerRelaxing(BuildingType building, int blunder)
        {
            Record(ActionType.Relax, (int) building, blunder);
            if(_isCpu) return;


        }

        public void PlayerOpenedEnrollmentWindow(Education education, int cost)
        {

        }

        public void PlayerApplyingForEducation(Education education, int cost, int blunder, bool cancelled)
        {
            // A cancelled application records nothing. Otherwise the education's Type enum value
            // is recorded as Enroll.
            if (!cancelled) Record(ActionType.Enroll, (int) education.Type, blunder);

        }

        public void PlayerStudying(Education education, int level, int blunder)
        {
            // Study records the education type, not the level reached.
            Record(ActionType.Study, (int) education.Type, blunder);
            if(_isCpu) return;

        }

        public void PlayerRentedApartment(BuildingType buildingType, int cash, int blunder)
        {
            Record(ActionType.Rent, (int) buildingType, blunder);
            if(_isCpu) return;


        }

        public void PlayerPaidRent(int cash, int week, int blunder)
        {
            // For money events the recorded value is the cash amount rather than an id. The week
            // is not recorded.
            Record(ActionType.PayRent, cash, blunder);
            if(_isCpu) return;
        }

        public void PlayerBankDeposit(int cash, int blunder)
        {
            Record(ActionType.Deposit, cash, blunder);
            if(_isCpu) return;
        }

        public void PlayerBankWithdraw(int cash, int blunder)
        {
            Record(ActionType.Withdraw, cash, blunder);
            if(_isCpu) return;
        }

        public void PlayerApplyingForLoan(int cash, int amountWithInterest, int blunder)
        {
            // Only the principal is recorded; amountWithInterest is not.
            Record(ActionType.TakeLoan, cash, blunder);
            if(_isCpu) return;
         }

        public void PlayerPayingLoan(int cash, int blunder)
        {
            Record(ActionType.PayLoan, cash, blunder);
            if(_isCpu) return;
        }

        public void PlayerAddingInvestment(InvestmentItem investment, int cash, int blunder)
        {
            // The investment's Id is the recorded value, and the cash amount is ignored.
            Record(ActionType.BuyInvestment, investment.Id, blunder);
            if(_isCpu) return;
         }

    /// <summary>
    /// This handler and the other empty ones below ignore their events entirely.
    /// </summary>
    public void PlayerSendData(PlayerWeekData playerWeekData)
        {

        }

        public void PlayerShowNextCard()
        {

        }

        public void ShowPlayerInfo()
        {

        }

        public void HidePlayerInfo()
        {

        }

        public void PlayerHighlightingBuilding(BuildingType buildingType)
        {

        }

        public void PlayerSelectingInvestment(int investmentId)
        {

        }

        public void PlayerSelectingJob(int id)
        {

        }

        public void PlayerQuitGame(int playerCount, int week)
        {
            // Quitting records nothing.
            if(_isCpu) return;
        }

        public void PlayerUsingEmoji(int emojiType, int emojiTextNumber)
        {

        }

        public void PlayerBuyingHexItem(HexItem item, int itemPrice, int itemHappinessPrice, int itemHealthPrice, int timeCost,
                                        BuildingType currentBuildingType, BuildingType closeBuildingType, int blunder)
        {
            // Hex items share ActionType.Buy with regular items and record the item Id. This
            // handler has no CPU check.
            Record(ActionType.Buy, item.Id, blunder);

        }

        public void PlayerPetting(BuildingType buildingType, int blunder)
        {
            Record(ActionType.Pet, (int) buildingType, blunder);
            if(_isCpu) return;
        }

        public void PlayerBuyingPet(PetItem item, int price, BuildingType buildingType, int blunder)
        {

            // Pet purchases go through the short item overload. They are recorded as Buy with the
            // pet item's Id, and unlike the gym and long item overloads there is no CPU or blunder
            // pre-check before delegating.
            PlayerBuyingItem(item, buildingType, blunder);
        }

        public void OnCloseBuildingButtonSelected(BuildingType buildingType)
        {

        }
        public void OnCloseBuildingButtonDeselected(BuildingType buildingType)
        {

        }
    }
}
