/*
 * Builds, deals and plays out the weekend cards each player collects during a turn. The Push
 * methods append CardData entries to a player's WeekendStack, either from a configured activity
 * asset or built from hex values, and Start sorts every stored activity into the type and tier
 * lists that random picks draw from. LoadCards lays the stack out on the card views, applies
 * effects that must happen when the hand appears (job loss, item removal, loan growth, plague,
 * stress), and deals the cards with delayed coroutine tweens. ShowNextCard slides the top card
 * away, and OnCardAnimatedFinished flips it and applies its cash, happiness, health and time. Once
 * the index passes the end of the stack, HideCardsAndShowBoard clears the hand and returns control
 * to the week manager or the end screen, while _freeze gates taps between these steps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using DG.Tweening;
using Inputs;
using I2.Loc;
using Game;
using Items;
using Level;
using Network;
using Network.NetworkData;
using Players;
using Activities.Types;
using Data;
using Sirenix.OdinInspector;
using Types;
using UnityEngine;
using UnityEngine.UI;
using Utils;
using Random = UnityEngine.Random;
using CardData = Network.NetworkData.PlayerWeekData.CardData;

namespace Activities
{
    /// <summary>
    /// Needs a LevelManager on the same GameObject, because Awake fetches it with GetComponent and
    /// nearly every method reaches other managers through it.
    /// </summary>
    public class ActivityManager : MonoBehaviour
    {
        /// <summary>
        /// Source of every activity. Start sorts it into the lists below, and LoadCards looks each
        /// card's activity up by CardData.Id.
        /// </summary>
        public ActivityStorage ActivityStorage;
        /// <summary>
        /// Set true when LoadCards lays out a hand and false again in HideCardsAndShowBoard.
        /// </summary>
        public bool CardsAreVisible;
        /// <summary>
        /// Stays true from LoadCards until the wait after the final dealt card ends in
        /// CardDealtAnimation.
        /// </summary>
        public bool LoadingCards;
        /// <summary>
        /// The tier lists are serialized and Start only appends to them, so entries assigned in the
        /// inspector stay and stored activities are added after them.
        /// </summary>
        [SerializeField] private List<Activity> _tier1Activities;
        [SerializeField] private List<Activity> _tier2Activities;
        [SerializeField] private List<Activity> _tier3Activities;
        [SerializeField] private List<Activity> _tier4Activities;
        [SerializeField] private List<Activity> _petActivities;
        [SerializeField] private List<EducationActivity> _educationActivities;
        [SerializeField] private List<ApplianceActivity> _applianceActivities;
        [SerializeField] private List<WorkActivity> _workActivities;
        [SerializeField] private List<CultureActivity> _cultureActivities;
        [SerializeField] private List<FoodActivity> _foodActivities;
        [SerializeField] private List<InvestmentActivity> _investmentActivities;
        [SerializeField] private List<HexActivity> _hexActivities;
        [SerializeField] private List<TransportActivity> _transportActivities;
        /// <summary>
        /// Pool of on-screen card views. View i shows WeekendStack entry i, and the index lines up
        /// with _activityCardsRectTransforms.
        /// </summary>
        [SerializeField] private List<ActivityCard> _activityCards;

        #region Hex Activities

        /// <summary>
        /// Anchored x position that ShowNextCard slides the current card to before it is flipped.
        /// </summary>
        private const float TargetCardPos = -333.0f;

        /// <summary>
        /// These ids are compared against CardData.Id in LoadCards and against ActivityCard.CardId
        /// in OnCardAnimatedFinished, so they must match the ids of the matching assets in
        /// ActivityStorage.
        /// </summary>
        public const int MoneyFromRelativesId = 36;
        private const int ForgotToEatId = 35;
        private const int LostJobActivityId = 48;
        public const int BurglarizedActivityId = 31;
        private const int LoanIncreasedActivityId = 40;
        private const int StressedActivityId = 217;
        private const int SlowDownActivityId = 216;
        private const int PlagueActivityId = 214;
        private const int ZombieCrimeClothesId = 220;
        private const int ZombieCrimeStealItemId = 219;
        private const int ZombieCrimeBankId = 218;
        private const int ZombieCrimeCashId = 212;
        private const int ZombieCrimeNothingId = 221;
        public const int MuggedActivityId = 38;

        // investments
        private const int InvestmentActivityStocksId = 64;
        private const int InvestmentActivityByteCoinId = 66;

        /// <summary>
        /// PushZombieCrimeWaveActivity takes only the Id from these zombie crime assets. The cash,
        /// happiness and health values come from the hex or the stolen item.
        /// </summary>
        [BoxGroup("Hex Activities")] [SerializeField] private HexActivity _zombieCrimeCash;
        [BoxGroup("Hex Activities")] [SerializeField] private HexActivity _zombieCrimeBank;
        [BoxGroup("Hex Activities")] [SerializeField] private HexActivity _zombieCrimeAppliance;
        [BoxGroup("Hex Activities")] [SerializeField] private HexActivity _zombieCrimeClothes;
        [BoxGroup("Hex Activities")] [SerializeField] private HexActivity _zombieCrimeNothing;
        /// <summary>
        /// PushSlowDownActivity, PushPlagueActivity and PushStressActivity copy the Max values of
        /// these assets straight into CardData rather than calling GetCardData.
        /// </summary>
        [BoxGroup("Hex Activities")] [SerializeField] private HexActivity _slowDownActivity;
        [BoxGroup("Hex Activities")] [SerializeField] private HexActivity _firstPlayerActivity;
        [BoxGroup("Hex Activities")] [SerializeField] private HexActivity _plagueActivity;
        [BoxGroup("Hex Activities")] [SerializeField] private HexActivity _stressActivity;

        #endregion Hex Activities

        #region Static Activities

        /// <summary>
        /// PushActivity pushes one of these fixed assets for each ActivityType case, and
        /// GetAvailableActivities adds the ghost card to the random pool when the player has killed
        /// a pet.
        /// </summary>
        [BoxGroup("Static Activities")] [SerializeField] private Activity _petDead;
        [BoxGroup("Static Activities")] [SerializeField] private Activity _petGhost;
        [BoxGroup("Static Activities")] [SerializeField] private Activity _petSad;
        [BoxGroup("Static Activities")] [SerializeField] private Activity _petThiefMoney;
        [BoxGroup("Static Activities")] [SerializeField] private Activity _petThiefZombie;
        [BoxGroup("Static Activities")] [SerializeField] private Activity _petZombie;

        [BoxGroup("Static Activities")] [SerializeField] private Activity _forgotToEat;
        [BoxGroup("Static Activities")] [SerializeField] private Activity _isSick;
        [BoxGroup("Static Activities")] [SerializeField] private Activity _wonLottery;
        [BoxGroup("Static Activities")] [SerializeField] private Activity _needNewClothes;
        [BoxGroup("Static Activities")] [SerializeField] private Activity _foodSpoiled;
        [BoxGroup("Static Activities")] [SerializeField] private Activity _rentIsDue;
        [BoxGroup("Static Activities")] [SerializeField] private Activity _loanDept;
        [BoxGroup("Static Activities")] [SerializeField] private Activity _tooManyFries;
        [BoxGroup("Static Activities")] [SerializeField] private Activity _muggedActivity;
        [BoxGroup("Static Activities")] [SerializeField] private Activity _crimeWaveStartedActivity;
        [BoxGroup("Static Activities")] [SerializeField] private Activity _crimeWaveEndedActivity;
        [BoxGroup("Static Activities")] [SerializeField] private Activity _lostJobActivity;
        [BoxGroup("Static Activities")] [SerializeField] private Activity _healthyFoodActivity;
        [BoxGroup("Static Activities")] [SerializeField] private Activity _applianceBonusActivity;

        /// <summary>
        /// PushMoneyForClothesActivity overwrites the cash on this card's data with the clothes
        /// price.
        /// </summary>
        [BoxGroup("Static Activities")] [SerializeField]
        private MoneyForClothesActivity _gotMoneyFromRelatives;

        /// <summary>
        /// One shared asset whose Min/Max happiness and fitness are rewritten by PushActivity and
        /// whose Item text is rewritten by LoadCards on each burglary.
        /// </summary>
        [BoxGroup("Static Activities")] [SerializeField]
        private BurglarizedActivity _burglarizedActivity;

        [BoxGroup("Static Activities")] [SerializeField]
        private VictoryActivity _finishedGameActivity;

        /// <summary>
        /// PushActivity reads entries 0, 1 and 2 for low, medium and high stress, so the array
        /// needs at least three entries in that order.
        /// </summary>
        [BoxGroup("Static Activities")] [SerializeField]
        private Activity[] _stressActivities;

        #endregion Static Activities

        public Sprite EnglishBackSprite;
        public Sprite JapaneseBackSprite;

        [SerializeField] private bool _loadDebugCards;
        [SerializeField] private Activity[] _debugCards;

        /// <summary>
        /// Index of the next card to slide out. LoadCards sets it to 0, and OnCardAnimatedFinished
        /// advances it after each slide.
        /// </summary>
        private int _currentCardIndex;
        /// <summary>
        /// Keeps the AiClickingOnCards loop running. HideCardsAndShowBoard clears it for non-human
        /// or out-of-time players.
        /// </summary>
        private bool _aiCheckingCards = false;
        private LevelManager _levelManager;
        /// <summary>
        /// Stored so HideCardsAndShowBoard can stop the auto-advance coroutine.
        /// </summary>
        private Coroutine _clickCardsCoroutine;

        /// <summary>
        /// Ids already returned by GetAvailableActivities. Nothing in this class clears it, so
        /// random picks avoid repeats until every candidate in a pool has appeared once.
        /// </summary>
        private readonly HashSet<int> _shownActivities = new HashSet<int>();

        /// <summary>
        /// Caches the LevelManager before Start or any card call needs it.
        /// </summary>
        private void Awake()
        {
            _levelManager = GetComponent<LevelManager>();
        }

        /// <summary>
        /// Sorting compares the exact runtime type, so a subclass of one of these types is not
        /// matched here and falls through to the tier switch. A leftover activity whose Tier is not
        /// 1 to 4 is kept in no list.
        /// </summary>
        private void Start()
        {
            foreach (var activity in ActivityStorage.Activities)
            {
                var type = activity.GetType();
                if (type == typeof(EducationActivity))
                    _educationActivities.Add((EducationActivity)activity);
                else if (type == typeof(ApplianceActivity))
                    _applianceActivities.Add((ApplianceActivity)activity);
                else if (type == typeof(WorkActivity))
                    _workActivities.Add((WorkActivity)activity);
                else if (type == typeof(CultureActivity))
                    _cultureActivities.Add((CultureActivity)activity);
                else if (type == typeof(FoodActivity))
                    _foodActivities.Add((FoodActivity)activity);
                else if (type == typeof(InvestmentActivity))
                    _investmentActivities.Add((InvestmentActivity)activity);
                else if (type == typeof(HexActivity))
                    _hexActivities.Add((HexActivity)activity);
                else if (type == typeof(PetActivity))
                    _petActivities.Add((PetActivity)activity);
                else if (type == typeof(TransportActivity))
                    _transportActivities.Add((TransportActivity)activity);
                else
                {
                    switch (activity.Tier)
                    {
                        case 1:
                            _tier1Activities.Add(activity);
                            break;
                        case 2:
                            _tier2Activities.Add(activity);
                            break;
                        case 3:
                            _tier3Activities.Add(activity);
                            break;
                        case 4:
                            _tier4Activities.Add(activity);
                            break;
                    }
                }
            }

            // Subscribes so that a language change swaps the card backs, and then calls
            // UpdateCardBacks once for the language already active. OnDestroy removes the handler.
            I2.Loc.LocalizationManager.OnLocalizeEvent += UpdateCardBacks;
            UpdateCardBacks();

            // Caches each card's RectTransform at the same index as _activityCards. ResetCards,
            // ShowNextCard and the deal animation index into this list, so Start must run before
            // LoadCards.
            _activityCardsRectTransforms = new List<RectTransform>(_activityCards.Count);
            foreach (var ac in _activityCards)
            {
                _activityCardsRectTransforms.Add(ac.GetComponent<RectTransform>());
            }
        }

        /// <summary>
        /// Unsubscribes from the static localization event, so the event does not keep calling into
        /// a destroyed object.
        /// </summary>
        private void OnDestroy()
        {
            I2.Loc.LocalizationManager.OnLocalizeEvent -= UpdateCardBacks;
        }

        /// <summary>
        /// Only an exact match on the language name "Japanese" selects the Japanese back. Every
        /// other language gets the English sprite.
        /// </summary>
        private void UpdateCardBacks()
        {
            var japanese = LocalizationManager.CurrentLanguage == "Japanese";
            foreach (var card in _activityCards)
            {
                card.SetBack(japanese ? JapaneseBackSprite : EnglishBackSprite);
            }
        }

        /// <summary>
        /// Tap handler. _freeze is true while cards are being dealt or a card is sliding out, so
        /// taps in those moments are ignored.
        /// </summary>
        public void OnActionDown()
        {
            if (!_freeze)
                ShowNextCard();
        }

        /// <summary>
        /// Advances one card every two seconds until _aiCheckingCards is cleared. The 0.35 s slide
        /// in ShowNextCard finishes well inside each wait.
        /// </summary>
        private IEnumerator AiClickingOnCards()
        {
            while (_aiCheckingCards)
            {
                ShowNextCard();
                yield return new WaitForSeconds(2);
            }
        }

        /// <summary>
        /// Taking out the refrigerator also clears the food storage's HasFridge flag, so stored
        /// food no longer counts as refrigerated.
        /// </summary>
        private static void RemoveApartmentItem(Player player, ApartmentItem apartmentItem)
        {
            player.Appliances.Remove(apartmentItem);
            if (apartmentItem.Id == ItemManager.RefrigeratorId)
            {
                player.FoodStorage.HasFridge = false;
            }
        }

        /// <summary>
        /// Pushes activity with winner that will be shown last to player stack.
        /// </summary>
        /// <param name="winner"></param>
        public void PushVictorActivity(Player winner)
        {
            // Writes to the current player's stack, not the winner's. Clearing it first makes the
            // victory card the only card in that hand. Special holds the winner's Order plus one,
            // so Order 0 is stored as 1.
            var list = _levelManager.PlayerManager.CurrentPlayer.WeekendStack;
            var cardData = _finishedGameActivity.GetCardData(_levelManager.PlayerManager.CurrentPlayer);
            cardData.Special = winner.Order + 1;

            list.Clear();
            list.Add(cardData);
        }
        
        /// <summary>
        /// The player's naked state is reset as soon as the card is pushed, not when it is later
        /// revealed.
        /// </summary>
        public void PushMoneyForClothesActivity(Player player, int price)
        {
            CardData cardData = _gotMoneyFromRelatives.GetCardData(player);
            cardData.Cash = price;
            player.WeekendStack.Add(cardData);
            player.Clothes.ResetNakedState();
        }
        
        /// <summary>
        /// Fixed values from the asset's Max fields go straight onto the card, and nothing is
        /// rolled.
        /// </summary>
        public void PushPlagueActivity(Player player)
        {
            var cardData = new CardData
            {
                Id = _plagueActivity.Id,
                Cash = _plagueActivity.MaxCash,
                Happy = _plagueActivity.MaxHappiness,
                Health = _plagueActivity.MaxFitness
            };
            player.WeekendStack.Add(cardData);
        }

        public void PushStressActivity(Player player)
        {
            var cardData = new CardData
            {
                Id = _stressActivity.Id,
                Cash = _stressActivity.MaxCash,
                Happy = _stressActivity.MaxHappiness,
                Health = _stressActivity.MaxFitness
            };
            player.WeekendStack.Add(cardData);
        }

        public void PushSlowDownActivity(Player player)
        {
            var cardData = new CardData
            {
                Id = _slowDownActivity.Id,
                Cash = _slowDownActivity.MaxCash,
                Happy = _slowDownActivity.MaxHappiness,
                Health = _slowDownActivity.MaxFitness
            };
            player.WeekendStack.Add(cardData);
        }
        
        /// <summary>
        /// Based on a hex type and value create and push zombie crime wave activity to player stack.
        /// </summary>
        /// <param name="player"></param>
        /// <param name="type"></param>
        /// <param name="value"></param>
        public void PushZombieCrimeWaveActivity(Player player, HexType type, int value)
        {
            // The meaning of value depends on type. It is a cash amount for the cash, bank and
            // nothing cases, and an appliance id for the item case. Unknown types fall back to a
            // cash theft.
            var cardData = new CardData();

            switch (type)
            {
                case HexType.ZombieStealCash:
                    cardData.Id = _zombieCrimeCash.Id;
                    cardData.Cash = value;
                    break;

                case HexType.ZombieStealBank:
                    cardData.Id = _zombieCrimeBank.Id;
                    cardData.Cash = value;
                    break;

                case HexType.ZombieStealItem:
                    // The stolen appliance's happiness and health are negated, so losing it takes
                    // back its bonus. For example, an item with Happiness 3 gives Happy -3.
                    // Special keeps the id so LoadCards can remove the item and show its name.
                    var item = player.Appliances.GetAppliance(value);
                    cardData.Id = _zombieCrimeAppliance.Id;
                    cardData.Special = value;
                    cardData.Happy = -item.Happiness;
                    cardData.Health = -item.HealthEffect;
                    break;

                // This card carries no values. The clothes are taken off in OnCardAnimatedFinished
                // when the card flips.
                case HexType.ZombieStealClothes:
                    cardData.Id = _zombieCrimeClothes.Id;
                    break;

                case HexType.ZombieStealNothing:
                    cardData.Id = _zombieCrimeNothing.Id;
                    cardData.Cash = value;
                    break;

                default:
                    cardData.Id = _zombieCrimeCash.Id;
                    cardData.Cash = value;
                    break;
            }

            player.WeekendStack.Add(cardData);
        }

        /// <summary>
        /// Player got to hex first and will be first.
        /// </summary>
        /// <param name="player"></param>
        public void PushFirstPlayerTokenActivity(Player player)
        {
            player.WeekendStack.Add(_firstPlayerActivity.GetCardData(player));
        }

        /// <summary>
        /// Push an activity to player stack, activity type is based on activityType
        /// </summary>
        /// <param name="player"></param>
        /// <param name="activityType"></param>
        public void PushActivity(Player player, int activityType)
        {
            // Each case appends one card, with two exceptions. Random hands the work to
            // GetActivityForPlayer, which pushes its own card, and Burglarized pushes nothing when
            // the player owns no appliances. Unknown types only log a warning.
            var stack = player.WeekendStack;

            switch (activityType)
            {
                case ActivityType.FoodSpoiled:
                    stack.Add(_foodSpoiled.GetCardData(player));
                    break;

                case ActivityType.ForgotToEat:
                    stack.Add(_forgotToEat.GetCardData(player));
                    break;

                case ActivityType.IsSick:
                    stack.Add(_isSick.GetCardData(player));
                    break;

                case ActivityType.NeedNewClothes:
                    stack.Add(_needNewClothes.GetCardData(player));
                    break;

                case ActivityType.Random:
                    GetActivityForPlayer(player);
                    break;

                case ActivityType.RentIsDue:
                    stack.Add(_rentIsDue.GetCardData(player));
                    break;

                case ActivityType.WonTheLottery:
                    stack.Add(_wonLottery.GetCardData(player));
                    break;

                case ActivityType.LoanDeptIncreased:
                    stack.Add(_loanDept.GetCardData(player));
                    break;

                case ActivityType.TooManyFries:
                    stack.Add(_tooManyFries.GetCardData(player));
                    break;

                case ActivityType.StressLevelLow:
                    stack.Add(_stressActivities[0].GetCardData(player));
                    break;

                case ActivityType.StressLevelMedium:
                    stack.Add(_stressActivities[1].GetCardData(player));
                    break;

                case ActivityType.StressLevelHigh:
                    stack.Add(_stressActivities[2].GetCardData(player));
                    break;

                case ActivityType.Mugged:
                    stack.Add(_muggedActivity.GetCardData(player));
                    break;

                case ActivityType.CrimeWaveStarted:
                    stack.Add(_crimeWaveStartedActivity.GetCardData(player));
                    break;

                case ActivityType.CrimeWaveEnded:
                    stack.Add(_crimeWaveEndedActivity.GetCardData(player));
                    break;

                case ActivityType.LostJob:
                    stack.Add(_lostJobActivity.GetCardData(player));
                    break;

                case ActivityType.AteHealthyFood:
                    stack.Add(_healthyFoodActivity.GetCardData(player));
                    break;

                case ActivityType.PetDied:
                    stack.Add(_petDead.GetCardData(player));
                    break;

                case ActivityType.PetSad:
                    stack.Add(_petSad.GetCardData(player));
                    break;

                case ActivityType.PetStopMugger:
                    stack.Add(_petThiefMoney.GetCardData(player));
                    break;

                case ActivityType.PetStopZombie:
                    stack.Add(_petThiefZombie.GetCardData(player));
                    break;

                case ActivityType.Burglarized:
                    var allItems = player.Appliances.GetAll();
                    if (allItems.Count > 0)
                    {
                        // The integer Random.Range excludes its upper bound, so index runs from 0
                        // to Count-1 and every owned appliance is equally likely.
                        var index = UnityEngine.Random.Range(0, allItems.Count);
                        var item = allItems[index];
                        // The burglary values are written onto the shared activity asset before
                        // GetCardData reads them, a zero effect too, so no earlier item's
                        // penalty stays on it.
                        _burglarizedActivity.MinHappiness = -item.Happiness;
                        _burglarizedActivity.MaxHappiness = -item.Happiness;
                        _burglarizedActivity.MinFitness = -item.HealthEffect;
                        _burglarizedActivity.MaxFitness = -item.HealthEffect;

                        var cardData = _burglarizedActivity.GetCardData(player);
                        // The item id travels in Special so LoadCards can name the item and remove
                        // it when the hand is laid out.
                        cardData.Special = item.Id;
                        stack.Add(cardData);
                    }

                    break;

                default:
                    Debug.LogWarning("Received an unknown activity type " + activityType + " in PusActivity.");
                    break;
            }
        }

        /// <summary>
        /// Adds a investment activity card to stack with investment information.
        /// </summary>
        /// <param name="player"></param>
        /// <param name="itemId"></param>
        /// <param name="cash">Current value of investment</param>
        /// <param name="buyPrice"></param>
        /// <param name="profits"></param>
        public void PushInvestmentActivity(Player player, int itemId, int cash, int buyPrice, int profits)
        {
            // Only the first investment activity whose ItemId matches is pushed. If none matches,
            // nothing is added. Special and Special2 carry the buy price and profit, which
            // LoadCards reads to credit missions and achievements.
            var stack = player.WeekendStack;
            foreach (var a in _investmentActivities)
            {
                if (a.ItemId == itemId)
                {
                    var data = a.GetCardData(player);
                    data.Cash = cash;
                    data.Special = buyPrice;
                    data.Special2 = profits;
                    stack.Add(data);

                    return;
                }
            }
        }

        /// <summary>
        /// Get a culture activity if player has a culture or normal activity if not.
        /// Used when player lands on OUT_FOR_COMPANY hex.
        /// </summary>
        /// <param name="player"></param>
        private void GetActivityForPlayer(Player player)
        {
            // A player with a culture job draws only from that culture's cards. Everyone else
            // draws from the money-based pool in GetAvailableActivities.
            var stack = player.WeekendStack;

            // player has a culture job
            if (player.CurrentCulture != null)
            {
                var currentCultureActivities = new List<CultureActivity>(5);

                foreach (var c in _cultureActivities)
                {
                    if (c.CultureId == player.CurrentCulture.Id)
                        currentCultureActivities.Add(c);
                }

                // Uniform pick among the cards whose CultureId matches the player's current
                // culture.
                var currentRandom = Random.Range(0, currentCultureActivities.Count);
                var activityToShow = currentCultureActivities[currentRandom];
                stack.Add(activityToShow.GetCardData(player));
            }
            else
            {
                var activityToShow = GetAvailableActivities(player);
                stack.Add(activityToShow.GetCardData(player));
            }
        }

        /// <summary>
        /// Get a random activity from a tier or pet activity that is not already shown.
        /// </summary>
        /// <param name="player"></param>
        private Activity GetAvailableActivities(Player player)
        {
            // The pool holds pet cards if the player owns a pet, the ghost card after a pet was
            // killed, cards for owned appliances, and cards for the current transport, plus tier
            // cards chosen by wallet and bank money together.
            var allListTemp = new List<Activity>();
            var totalMoney = player.Wallet.Funds + player.BankDeposit;

            if (player.CurrentPet.Info.Type != PetType.None)
                allListTemp.AddRange(_petActivities);

            if (player.CurrentPet.HasKilledPet)
                allListTemp.Add(_petGhost);

            foreach (var a in _applianceActivities)
            {
                if (player.Appliances.HasAppliance(a.ApartmentItem.Id))
                    allListTemp.Add(a);
            }

            foreach (var a in _transportActivities)
            {
                if (player.Inventory.CurrentTransport == a.TransportType)
                    allListTemp.Add(a);
            }

            // Tier 1 appears only while total money is under 26. For example, 25 gives tier 1, 300
            // gives tier 2, 800 gives tiers 2 and 3, and 1200 gives tiers 2, 3 and 4.
            if (totalMoney < 26)
            {
                allListTemp.AddRange(_tier1Activities);
            }
            else
            {
                allListTemp.AddRange(_tier2Activities);


                if (totalMoney > 500)
                {
                    allListTemp.AddRange(_tier3Activities);

                    if (totalMoney > 1000)
                    {
                        allListTemp.AddRange(_tier4Activities);
                    }
                }
            }

            // shuffle list
            allListTemp.Shuffle();

            // After the shuffle, the first unseen card is a random unseen pick, and it is recorded
            // as shown. When every card in the pool has been seen, a plain random pick from the
            // whole pool follows, so repeats become possible.
            foreach (var activity in allListTemp)
            {
                if (!_shownActivities.Contains(activity.Id))
                {
                    _shownActivities.Add(activity.Id);
                    return activity;
                }
            }

            var randomAfterShownActivity = Random.Range(0, allListTemp.Count);
            return allListTemp[randomAfterShownActivity];
        }

        /// <summary>
        /// Turns off last hand's time slow-down, slow clock effect, plague effect and zombies
        /// before the new hand is shown. Cards in this hand can switch them back on.
        /// </summary>
        public void LoadCards()
        {
            TimeCost.Scalar = false;
            _levelManager.MapManager.ClockManager.SetSlowEffect(false);
            _levelManager.InteractionManager.TogglePlagueEffect(false);
            _levelManager.InteractionManager.ShowZombies(false);
            
            CardsAreVisible = true;
            LoadingCards = true;

            var currentPlayer = _levelManager.PlayerManager.CurrentPlayer;
            var allCards = currentPlayer.WeekendStack;

            // Non-human players drop cards with id 103 from their stack. Stepping i back re-checks
            // the entry that moved into the removed slot.
            if (!currentPlayer.IsHuman)
                for (var i = 0; i < allCards.Count; i++)
                {
                    if (allCards[i].Id == 103)
                        allCards.RemoveAt(i--);
                }

            var numberOfCards = allCards.Count;
            // Input stays blocked only when there is something to deal. With an empty stack the
            // first tap reaches ShowNextCard, where index 0 is already past the end and the board
            // returns.
            _freeze = numberOfCards > 0;
            ResetCards();

            // These keep the last MuggedActivity card and the last other card with negative
            // MaxCash in the hand. Both are combined after the loop.
            ActivityCard mugCard = null;
            ActivityCard attackerMugCard = null;
            for (var i = 0; i < _activityCards.Count; i++)
            {
                var card = _activityCards[i];
                if (i >= numberOfCards)
                {
                    card.gameObject.SetActive(false);
                    continue;
                }

                var data = allCards[i];
                var activity = ActivityStorage.GetActivityById(data.Id);

                if (activity is MuggedActivity)
                {
                    mugCard = card;
                }
                else if (activity.MaxCash < 0)
                {
                    attackerMugCard = card;
                }


                // Effects in this chain apply when the hand is laid out, before any card is
                // revealed. Cash, happiness, health and time apply one card at a time in
                // OnCardAnimatedFinished. A lost job resets the player to the starting job.
                if (activity.Id == LostJobActivityId)
                {
                    currentPlayer.CurrentJob = _levelManager.PlayerManager.StartingJob;
                }
                else if (activity.Id == BurglarizedActivityId)
                {
                    // The translated item name is written to the shared burglary asset before
                    // LoadCardData runs for this card. An unknown id uses the "k_empty"
                    // translation key instead.
                    var item = _levelManager.ItemManager.GetApartmentItem(data.Special);

                    if (item == null)
                    {
                        _burglarizedActivity.Item = LocalizationManager.GetTranslation("k_empty");
                    }
                    else
                    {
                        _burglarizedActivity.Item = LocalizationManager.GetTranslation(item.Name);
                    }

                    // If the player no longer owns the item, the card's happiness and health are
                    // zeroed, so there is no penalty for losing something already gone.
                    if (currentPlayer.Appliances.HasAppliance(data.Special))
                    {
                        RemoveApartmentItem(currentPlayer, item);
                    }
                    else
                    {
                        data.Happy = 0;
                        data.Health = 0;
                    }
                }
                else if (activity.Id == LoanIncreasedActivityId)
                {
                    // The loan grows by 10% and is truncated to an int. For example, 1005 becomes
                    // 1105.5 and is stored as 1105.
                    currentPlayer.LoanDept = (int)(currentPlayer.LoanDept * 1.1);
                    AchievementManager.Instance.CheckLoanAchievements(currentPlayer);
                }
                else if (activity.Id == PlagueActivityId)
                {
                    // Plague level and effect switch on when the hand is laid out. The emotion
                    // waits for the card to flip.
                    currentPlayer.PlagueLevel = 1;
                    _levelManager.InteractionManager.TogglePlagueEffect(true);
                }
                else if (activity.Id == StressedActivityId)
                {
                    currentPlayer.Stress.IncreaseStress(5);
                }
                else if (activity.Id == ZombieCrimeStealItemId)
                {
                    // Same flow as the burglary card, except the item name goes into the card's
                    // ITEM body parameter instead of the shared asset.
                    var item = _levelManager.ItemManager.GetApartmentItem(data.Special);
                    if (item == null)
                    {
                        card.SetBodyParams("ITEM", "k_empty");
                    }
                    else
                    {
                        card.SetBodyParams("ITEM", item.Name);
                    }


                    if (currentPlayer.Appliances.HasAppliance(data.Special))
                    {
                        RemoveApartmentItem(currentPlayer, item);
                    }
                    else
                    {
                        data.Happy = 0;
                        data.Health = 0;
                    }
                }
                else if (activity is InvestmentActivity)
                {
                    // Profit from Special2 always counts toward the investment mission.
                    // Achievements are checked only for the local player, and only when the profit
                    // is positive.
                    var profits = data.Special2;
                    _levelManager.PlayerManager.AddToMission(MissionType.MadeMostOnInvestments, profits);
                    if (_levelManager.PlayerManager.CurrentPlayer.IsMe)
                    {
                        if (data.Id == InvestmentActivityByteCoinId && profits > 0)
                        {
                            AchievementManager.Instance.SetAchievement("crypto_is_the_future");
                            AchievementManager.Instance.AddToAchievementProgress("bytecoins_can_only_go_up", "byte_profit", profits, 1000);
                        }
                        else if (data.Id == InvestmentActivityStocksId && profits > 0)
                        {
                            AchievementManager.Instance.AddToAchievementProgress("im_an_investor", "stock_profit", profits, 2000);
                        }
                    }
                }
                else if (activity is CultureActivity)
                {
                    // Culture cards add their combined happiness and health to the culture
                    // mission.
                    _levelManager.PlayerManager.AddToMission(MissionType.MostValueGottenFromCulture, data.Happy + data.Health);
                }

                // set active and put to first index, in case we shuffle cards
                card.gameObject.SetActive(true);
                // Each newly laid card goes to the back of the sibling order, so card 0 ends up
                // drawn on top. That is the first card ShowNextCard slides away.
                card.transform.SetAsFirstSibling();

                card.FlipCard(false);
                card.LoadCardData(activity, data);

                // Cards are dealt from the last index down. With 3 cards, card 2 starts at once,
                // card 1 after 0.45 s and card 0 after 0.9 s, and card 0 is flagged as the final
                // deal that unfreezes input.
                var delay = ((numberOfCards - 1) - i) * 0.45f;
                StartCoroutine(CardDealtAnimation(_activityCardsRectTransforms[i], delay, i == 0));
            }

            // The mugged card's cash becomes its own cash minus the other negative card's cash,
            // capped at 0. For example, -50 and -20 give -30, while -50 and -80 give +30, which is
            // capped to 0.
            if (mugCard != null && attackerMugCard != null)
            {
                var newCash = mugCard.Cash;
                newCash -= attackerMugCard.Cash;

                if (newCash > 0)
                {
                    newCash = 0;
                }

                mugCard.UpdateCashValueForMuggingHack(newCash);
            }

            _currentCardIndex = 0;
        }

        /// <summary>
        /// CardPos is the resting spot that ResetCards gives each card. CardDealtPos is the start
        /// point far below, where each card sits before it flies in.
        /// </summary>
        private static readonly Vector2 CardPos = new Vector2(333f, 125);
        private static readonly Vector2 CardDealtPos = new Vector2(333f, -1500f);
        private List<RectTransform> _activityCardsRectTransforms;

        /// <summary>
        /// The end position is read before the card is moved off-screen, so it is the CardPos that
        /// ResetCards just set. The integer Random.Range tilts the card by -30 to 29 degrees, and
        /// both tweens last 0.75 s.
        /// </summary>
        private IEnumerator CardDealtAnimation(RectTransform cardRectTransform, float delay, bool lastDealtCard)
        {
            // remember pos and rot values
            var endPos = cardRectTransform.anchoredPosition;
            var endRot = cardRectTransform.localEulerAngles;

            cardRectTransform.anchoredPosition = CardDealtPos;
            cardRectTransform.localEulerAngles = new Vector3(0, 0, Random.Range(-30, 30));

            yield return new WaitForSeconds(delay);
            cardRectTransform.DORotate(endRot, 0.75f).SetEase(Ease.OutCubic);
            cardRectTransform.DOAnchorPos(endPos, 0.75f).SetEase(Ease.OutCubic);

            MasterAudio.StopAllOfSound("flip-card-start1");
            MasterAudio.PlaySound("flip-card-start1");

            // One second after the final card starts moving, input unfreezes. A non-human player
            // then starts auto-advancing, and a human in a game that already has a winner is moved
            // to the next card automatically. Online games then report the action to the network
            // manager.
            if (lastDealtCard)
            {
                yield return new WaitForSeconds(1);

                _freeze = false;
                LoadingCards = false;
                if (!_levelManager.PlayerManager.CurrentPlayer.IsHuman)
                {
                    _aiCheckingCards = true;
                    _clickCardsCoroutine = StartCoroutine(AiClickingOnCards());
                }
                else if (_levelManager.WeekManager.HasWinner())
                {
                    ShowNextCard();
                }

                if (GameManager.IsOnline)
                {
                    NetworkManager.Instance.FinishedAction();
                }
            }
        }

        /// <summary>
        /// The first loop hides every card and returns it to its resting position before a new deal
        /// or after the hand ends.
        /// </summary>
        private void ResetCards()
        {
            for (var i = 0; i < _activityCards.Count; i++)
            {
                _activityCards[i].gameObject.SetActive(false);
                _activityCardsRectTransforms[i].anchoredPosition = CardPos;
            }

            // need two loops since cards can be shuffled in front of non active cards but will still throw a warning when trying to play an animation on them.
            foreach (var card in _activityCards)
            {
                card.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Freezes game input and lets the auto-advance coroutine play out the rest of the hand,
        /// two seconds per card.
        /// </summary>
        public void OutOfTimeFinishCards()
        {
            InputOverlord.Instance.SetGameMode(InputGameMode.Freeze);
            _aiCheckingCards = true;
            _clickCardsCoroutine = StartCoroutine(AiClickingOnCards());
        }

        /// <summary>
        /// _freeze stays set until OnCardAnimatedFinished clears it after the slide. Only the local
        /// player's advance is passed to the event manager's action receiver.
        /// </summary>
        public void ShowNextCard()
        {
            var currentPlayer = _levelManager.PlayerManager.CurrentPlayer;
            var cards = currentPlayer.WeekendStack;

            _freeze = true;

            // get next card
            if (currentPlayer.IsMe)
            {
                _levelManager.EventManager.ActionReceiver.PlayerShowNextCard();
            }

            // An index past the end means every card has been revealed, so the next tap closes the
            // hand.
            if (_currentCardIndex >= cards.Count)
            {
                HideCardsAndShowBoard();
            }
            else
            {
                var currentActivityCard = _activityCardsRectTransforms[_currentCardIndex];
                // Brings the leaving card to the front so it slides over the cards still in the
                // pile.
                currentActivityCard.transform.SetAsLastSibling();
                currentActivityCard.DOAnchorPosX(TargetCardPos, 0.35f).SetEase(Ease.OutQuad).OnComplete(OnCardAnimatedFinished);

                MasterAudio.StopAllOfSound("flip-card-start1");
                MasterAudio.PlaySound("flip-card-start1");
            }
        }

        /// <summary>
        /// With a winner, the end screen shows and the method returns before the stack is cleared,
        /// so the victory card stays in the current player's stack. Otherwise the cards are reset,
        /// the stack is emptied and the week manager is told that the weekend cards are finished.
        /// </summary>
        public void HideCardsAndShowBoard()
        {
            var currentPlayer = _levelManager.PlayerManager.CurrentPlayer;
            if (!currentPlayer.IsHuman || currentPlayer.OutOfTime)
            {
                _aiCheckingCards = false;
                if (_clickCardsCoroutine != null)
                {
                    StopCoroutine(_clickCardsCoroutine);
                    _clickCardsCoroutine = null;
                }
            }

            CardsAreVisible = false;

            if (_levelManager.WeekManager.HasWinner())
            {
                _levelManager.EndScreenController.Show();
                if (currentPlayer.IsMe)
                {
                    _levelManager.MapManager.ClockManager.StopRealtimeClock();
                }

                return;
            }

            ResetCards();

            // reset player cards
            _levelManager.PlayerManager.CurrentPlayer.WeekendStack.Clear();
            _levelManager.WeekManager.FinishedWeekendCards();
        }

        /// <summary>
        /// Starts true, so taps do nothing until LoadCards deals a hand.
        /// </summary>
        private bool _freeze = true;

        /// <summary>
        /// The card at _currentCardIndex is the one that has just slid out. The index moves on
        /// before its effects apply, so a card whose time empties the clock hands the rest of the
        /// hand to OutOfTimeFinishCards without being revealed again.
        /// </summary>
        private void OnCardAnimatedFinished()
        {
            // Reads the card at the current index, then advances the index.
            var activityCard = _activityCards[_currentCardIndex++];
            activityCard.FlipCard(true);
            _freeze = false;

            // Any of the five zombie crime cards shows the zombies and plays the shock emotion.
            if (activityCard.CardId == ZombieCrimeBankId || activityCard.CardId == ZombieCrimeClothesId || activityCard.CardId == ZombieCrimeStealItemId
                || activityCard.CardId == ZombieCrimeCashId || activityCard.CardId == ZombieCrimeNothingId)
            {
                _levelManager.InteractionManager.ShowZombies(true);
                _levelManager.EventManager.TriggerEmotionOnCurrentPlayer(EmotionType.Shock);
            }

            // Bank theft takes Cash from the deposit. Every other card adds Cash to the wallet, so
            // negative cash is a loss.
            if (activityCard.CardId == ZombieCrimeBankId)
            {
                _levelManager.PlayerManager.RemoveFromBankDeposit(activityCard.Cash);
            }
            else
            {
                _levelManager.PlayerManager.AddFunds(activityCard.Cash);
            }

            _levelManager.PlayerManager.AddToHappiness(activityCard.Happiness);
            _levelManager.PlayerManager.AddToHealth(activityCard.Fitness);
            // The card's Time is negated before it is passed to SpendTimeOnEvent.
            _levelManager.PlayerManager.SpendTimeOnEvent(-activityCard.Time);

            // Stolen clothes leave the player wearing the None clothes item, and the player
            // widgets are re-paired to show it.
            if (activityCard.CardId == ZombieCrimeClothesId)
            {
                _levelManager.PlayerManager.SetClothes(_levelManager.ItemManager.GetClothesItem(ClothesType.None));
                _levelManager.PlayerManager.PairPlayersWithWidgets(false);
            }
            else if (activityCard.CardId == ZombieCrimeCashId || activityCard.CardId == MuggedActivityId)
            {
                // Mugging and zombie cash theft add the card's cash to the mugging mission.
                _levelManager.PlayerManager.AddToMission(MissionType.MuggedTheMostValue, activityCard.Cash);
            }
            else if (activityCard.CardId == SlowDownActivityId)
            {
                // Turns on the time-cost scalar and slow clock effect, which LoadCards switches
                // off again when the next hand is dealt.
                TimeCost.Scalar = true;
                _levelManager.MapManager.ClockManager.SetSlowEffect(true);
                _levelManager.EventManager.TriggerEmotionOnCurrentPlayer(EmotionType.Confused);
            }
            else if (activityCard.CardId == ForgotToEatId)
            {
                _levelManager.PlayerManager.AddToMission(MissionType.ForgotToEatLeast);
                // The achievement check uses equality, so it fires only for the local player on
                // the tenth time eating is forgotten.
                _levelManager.PlayerManager.CurrentPlayer.ExtraData.ForgotToEatCount++;
                if (_levelManager.PlayerManager.CurrentPlayer.IsMe &&
                    _levelManager.PlayerManager.CurrentPlayer.ExtraData.ForgotToEatCount == 10)
                {
                    AchievementManager.Instance.SetAchievement("wasnt_hungry_anyway");
                }

                _levelManager.EventManager.TriggerEmotionOnCurrentPlayer(EmotionType.Stress1);

            }
            else if (activityCard.CardId == PlagueActivityId)
            {
                _levelManager.EventManager.TriggerEmotionOnCurrentPlayer(EmotionType.Sick);
            }
            else if (activityCard.CardId == StressedActivityId)
            {
                _levelManager.EventManager.TriggerEmotionOnCurrentPlayer(EmotionType.Stress2);
            }

            // Stops any playing copy of the flip sound before starting it again.
            MasterAudio.StopAllOfSound("flip-card-end1");
            MasterAudio.PlaySound("flip-card-end1");
        }
    }
}
