/*
 * Runs the weekly special-hex effects, where purchases made during one week take effect when the
 * next week starts. PlayerBoughtHex records purchases and rolls random effect details into the
 * next-week record. GetWeekData and SetWeekData exchange that record with other players through a
 * synced buffer. OnNewWeekStarting merges the buffer, promotes the next week to current, and
 * applies each effect through activities, building visuals and zombie objects. Awake and Start
 * restore the week records and their visuals for a restored game. OnNewWeekStarting replaces the
 * current and next records with other instances, so a reference held across a week change points
 * to stale data.
 */
using System.Collections.Generic;
using System.Linq;
using Activities;
using Buildings;
using DG.Tweening;
using Game;
using Items;
using Maps;
using Network;
using Network.NetworkData;
using Players;
using Saves;
using Sirenix.OdinInspector;
using Types;
using UnityEngine;
using Utils;
using Random = UnityEngine.Random;

namespace Level
{
    public class PlayerInteractionManager : MonoBehaviour
    {
        /// <summary>
        /// Hex ids 70 to 75 select which effect a purchase triggers; they are the keys of
        /// BoughtHexes and the cases of the switches below.
        /// </summary>
        public const int CloseBuildingId = 70;
        public const int ZombieCrimeWaveId = 71;
        public const int FirstPlayerTokenId = 72;
        public const int PlagueId = 73;
        public const int SlowDownId = 74;
        public const int StressId = 75;

        public BuildingType CloseBuildingType => _currentWeekData.ClosedBuildingType;

        public GameObject BadCloudInstance;
        public Zombie[] Zombies;

        private LevelManager _levelManager;

        /// <summary>
        /// Orders items by ascending Id, with null items sorting first; SearchForNewHexType uses it
        /// so the stolen item is chosen by position rather than at random.
        /// </summary>
        private class ItemComparer : IComparer<Item>
        {
            public int Compare(Item x, Item y)
            {
                if (x == null)
                {
                    if (y != null)
                    {
                        return -1;
                    }
                    return 0;
                }

                if (y == null)
                {
                    if (x != null)
                    {
                        return 1;
                    }
                    return 0;
                }

                if (x.Id > y.Id)
                {
                    return 1;
                }

                if (x.Id < y.Id)
                {
                    return -1;
                }

                return 0;
            }
        }
        private ItemComparer _itemComparer;

        /// <summary>
        /// Current holds the effects active this week, next collects purchases for the coming week,
        /// and synced buffers data received from other players until OnNewWeekStarting merges it
        /// into next.
        /// </summary>
        public InteractionWeekData _currentWeekData;
        public InteractionWeekData _nextWeekData;
        public InteractionWeekData _syncedWeekData;
        /// <summary>
        /// Candidate buildings for the plague; the list is shuffled in place on each plague
        /// purchase.
        /// </summary>
        private readonly List<BuildingType> _buildingTypes;

        public PlayerInteractionManager()
        {
            _currentWeekData = new InteractionWeekData();
            _nextWeekData = new InteractionWeekData();
            _syncedWeekData = new InteractionWeekData();

            _buildingTypes = new List<BuildingType>();
            _buildingTypes.Add(BuildingType.Appliances);
            _buildingTypes.Add(BuildingType.Bank);
            _buildingTypes.Add(BuildingType.CheapHousing);
            _buildingTypes.Add(BuildingType.Clothing);
            _buildingTypes.Add(BuildingType.Culture);
            _buildingTypes.Add(BuildingType.FancyHousing);
            _buildingTypes.Add(BuildingType.FastFood);
            _buildingTypes.Add(BuildingType.GovernmentOffice);
            _buildingTypes.Add(BuildingType.Gym);
            _buildingTypes.Add(BuildingType.Hex);
            _buildingTypes.Add(BuildingType.Market);
            _buildingTypes.Add(BuildingType.TechStartup);
            _buildingTypes.Add(BuildingType.University);
        }

        private void Awake()
        {
            _levelManager = GetComponent<LevelManager>();
            _itemComparer = new ItemComparer();
            // Only competitive restored games reload the week records; all other games keep the
            // empty records created in the constructor.
            if (_levelManager.Game.IsRestoredGame && _levelManager.StateData.Competitive)
            {
                _currentWeekData = SaveGameManager.CreateInteractionData(_levelManager.StateData.CurrentWeekData);
                _nextWeekData =
                    SaveGameManager.CreateInteractionData(_levelManager.StateData.NextWeekData);
            }

            // Zombies start hidden whatever the saved state; Start shows them again if the
            // restored week has a crime wave.
            ShowZombies(false);
        }

        private void Start()
        {
            // Only effects with lasting visuals are re-applied on restore; stress, slow-down and
            // first-player hexes push activities in OnNewWeekStarting and are not replayed here.
            if (_levelManager.Game.IsRestoredGame)
            {
                foreach (int hexBought in _currentWeekData.BoughtHexes.Keys)
                {
                    switch (hexBought)
                    {
                        case ZombieCrimeWaveId:
                            ShowZombies(true);
                            break;
                        case PlagueId:
                            TogglePlagueEffect(true);
                            break;
                        case CloseBuildingId:
                            CloseBuilding();
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Builds the data sent to other players: only the hexes this player owns in the next week,
        /// plus the closed building and the rolled zombie and plague details.
        /// </summary>
        public HexWeekData GetWeekData()
        {
            HexWeekData newData = new HexWeekData();
            Player player = _levelManager.Game.PlayerShepherd.GetMe();
            newData.CloseBuildingType = _nextWeekData.ClosedBuildingType;
            foreach (KeyValuePair<int, string> boughtHex in _nextWeekData.BoughtHexes)
            {
                if (boughtHex.Value == player.Id)
                {
                    newData.BoughtHexes.Add(boughtHex.Key);
                }
            }

            // The lists are shared with the next-week record rather than copied, and empty lists
            // stay null so SetWeekData skips them.
            if (_nextWeekData.ZombieCrimeWaveData.Count > 0)
            {
                newData.ZombieData = _nextWeekData.ZombieCrimeWaveData;
            }

            if (_nextWeekData.PlagueAffectedBuildings.Count > 0)
            {
                newData.PlagueAffectedBuildings = _nextWeekData.PlagueAffectedBuildings;
            }
            return newData;
        }

        /// <summary>
        /// Stores another player's GetWeekData output in the synced buffer and marks each of its
        /// hexes with sender as the owner; a later sender overwrites the owner of the same hex id.
        /// </summary>
        public void SetWeekData(string sender, HexWeekData weekData)
        {
            if (weekData.CloseBuildingType != BuildingType.None)
            {
                _syncedWeekData.ClosedBuildingType = weekData.CloseBuildingType;
            }

            foreach (int boughtHex in weekData.BoughtHexes)
            {
                _syncedWeekData.BoughtHexes[boughtHex] = sender;
            }

            if (weekData.ZombieData != null)
            {
                _syncedWeekData.ZombieCrimeWaveData.AddRange(weekData.ZombieData);
            }

            if (weekData.PlagueAffectedBuildings != null)
            {
                _syncedWeekData.PlagueAffectedBuildings.AddRange(weekData.PlagueAffectedBuildings);
            }
        }

        /// <summary>
        /// Exchanges hex ids only. SetBoughtHexes adds each unknown id with an empty owner and
        /// leaves known ids untouched, so InteractionWeekData.Add can later fill in the owner from
        /// synced data.
        /// </summary>
        public List<int> GetBoughtHexes()
        {
            return _nextWeekData.BoughtHexes.Keys.ToList();
        }
        public void SetBoughtHexes(List<int> boughtHexes)
        {
            foreach (int boughtHex in boughtHexes)
            {
                if (!_nextWeekData.BoughtHexes.ContainsKey(boughtHex))
                {
                    _nextWeekData.BoughtHexes.Add(boughtHex, "");
                }
            }
        }

        public bool IsHexAvailable(int id)
        {
            // The first-player token cannot be bought while the current player's Order is 0.
            if (id == FirstPlayerTokenId && _levelManager.PlayerManager.CurrentPlayer.Order == 0)
            {
                return false;
            }
            return !_nextWeekData.BoughtHexes.ContainsKey(id);
        }

        public void PlayerBoughtHex(int id, string playerId, int type = 0)
        {
            // The owner is recorded on every client, even when the random details below are
            // skipped.
            _nextWeekData.BoughtHexes[id] = playerId;
            // When online, the random details are rolled only if the current player is the local
            // one; other clients skip them.
            if (
                GameManager.IsOnline &&
                !_levelManager.PlayerManager.CurrentPlayer.IsMe)
            {
                return;
            }

            if (id == CloseBuildingId)
            {
                // The type argument is read only for the closed building, where it is cast to a
                // BuildingType.
                _nextWeekData.ClosedBuildingType = (BuildingType) type;
            }
            else if (id == PlagueId)
            {
                // Integer Random.Range excludes its upper bound, so 4 or 5 buildings are plagued;
                // taking the first entries after a shuffle keeps them distinct.
                int buildingsAffected = Random.Range(4, 6);
                _buildingTypes.Shuffle();
                for (int i = 0; i < buildingsAffected; i++)
                {
                    _nextWeekData.PlagueAffectedBuildings.Add(_buildingTypes[i]);
                }
            }
            else if (id == ZombieCrimeWaveId)
            {
                List<Player> players = _levelManager.Game.PlayerShepherd.GetPlayers();
                foreach (Player player in players)
                {
                    // The buyer is never a target of the crime wave.
                    if (player.Id != playerId)
                    {
                        List<HexType> possibilities = new List<HexType>();
                        int itemId = -1;
                        if (player.Appliances.GetApplianceCount() > 0)
                        {
                            possibilities.Add(HexType.ZombieStealItem);
                        }

                        if (player.Wallet.Funds > 0)
                        {
                            possibilities.Add(HexType.ZombieStealCash);
                        }

                        if (player.BankDeposit > 0)
                        {
                            possibilities.Add(HexType.ZombieStealBank);
                        }

                        if (!player.Clothes.IsNaked())
                        {
                            possibilities.Add(HexType.ZombieStealClothes);
                        }

                        // A player with nothing to steal still gets an entry, so every other
                        // player receives exactly one ZombieData.
                        if (possibilities.Count == 0)
                        {
                            possibilities.Add(HexType.ZombieStealNothing);
                        }

                        HexType hexType = possibilities[Random.Range(0, possibilities.Count)];
                        if (hexType == HexType.ZombieStealItem)
                        {
                            List<ApartmentItem> items = player.Appliances.GetAll();
                            // StartZombieCrimeWave checks again that the player still owns this
                            // item when the week starts.
                            itemId = items[Random.Range(0, items.Count)].Id;
                        }

                        // Gives a 33% chance that a pet, if the player owns one when the wave
                        // starts, cancels this theft.
                        _nextWeekData.ZombieCrimeWaveData.Add(new ZombieData(player.Id, hexType, itemId, Random.Range(0f, 1f) < 0.33f));
                    }
                }
            }
        }

        /// <summary>
        /// Acts only on the current week's plague list, so calling it with false before the week
        /// swap clears last week's buildings.
        /// </summary>
        public void TogglePlagueEffect(bool active)
        {
            foreach (BuildingType plaguedBuilding in _currentWeekData.PlagueAffectedBuildings)
            {
                BuildingSquare buildingSquare = _levelManager.BuildingManager.GetBuilding(plaguedBuilding);
                buildingSquare.IsPlagued = active;
                buildingSquare.PlagueCloud.gameObject.SetActive(active);
            }
        }

        /// <summary>
        /// The order of steps matters. Last week's closure and plague visuals are undone while
        /// _currentWeekData still names them. Synced data is merged into next before next becomes
        /// current. The synced record is then cleared in place for the coming week's exchanges.
        /// </summary>
        public void OnNewWeekStarting()
        {
            List<Player> players = _levelManager.Game.PlayerShepherd.GetPlayers();

            if (_currentWeekData.ClosedBuildingType != BuildingType.None)
            {
                _levelManager.BuildingManager.GetBuilding(_currentWeekData.ClosedBuildingType).SetGrayScale(false);
                BadCloudInstance.SetActive(false);
            }

            foreach (Player player in players)
            {
                // Plague levels are reset for every player before the new effects are applied.
                player.PlagueLevel = 0;
            }

            TogglePlagueEffect(false);

            _nextWeekData.Add(_syncedWeekData);

            _currentWeekData = _nextWeekData;
            // A fresh record is needed because the old next record has just become the current
            // one.
            _nextWeekData = new InteractionWeekData();
            _syncedWeekData.Clear();

            // Each bought hex triggers its effect once; hex ids outside the switch are ignored.
            foreach (KeyValuePair<int, string> bought in _currentWeekData.BoughtHexes)
            {
                int hexId = bought.Key;
                string playerId = bought.Value;
                switch (hexId)
                {
                    case ZombieCrimeWaveId:
                        StartZombieCrimeWave();
                        break;
                    case PlagueId:
                        Plague(playerId, players);
                        break;
                    case StressId:
                        Stress(playerId, players);
                        break;
                    case SlowDownId:
                        SlowDown(playerId, players);
                        break;
                    case CloseBuildingId:
                        CloseBuilding();
                        break;
                    case FirstPlayerTokenId:
                        FirstPlayer(playerId);
                        break;
                }
            }
        }

        private void CloseBuilding()
        {
            // Moves the single shared cloud object under the closed building's marker; passing
            // false to SetParent keeps its local position values relative to the new parent.
            BuildingSquare buildingSquare = _levelManager.BuildingManager.GetBuilding(_currentWeekData.ClosedBuildingType);
            buildingSquare.SetGrayScale(true);
            BadCloudInstance.SetActive(true);
            BadCloudInstance.transform.SetParent(buildingSquare.BadCloudPosition.transform, false);
        }

        /// <summary>
        /// The shepherd's first player, the current player, the tokens and the widget pairing are
        /// all updated before the activity is pushed for that player.
        /// </summary>
        private void FirstPlayer(string playerId)
        {
            _levelManager.Game.PlayerShepherd.SetFirstPlayer(playerId);
            _levelManager.PlayerManager.SetCurrentPlayer(playerId);
            _levelManager.PlayerManager.RegisterTokens();
            _levelManager.PlayerManager.PairPlayersWithWidgets(true);
            _levelManager.ActivityManager.PushFirstPlayerTokenActivity(
                _levelManager.Game.PlayerShepherd.GetPlayer(playerId));
        }

        private void Plague(string playerId, List<Player> players)
        {
            foreach (Player player in players)
            {
                if (player.Id != playerId)
                {
                    _levelManager.ActivityManager.PushPlagueActivity(player);
                }
            }

            foreach (BuildingType plaguedBuilding in _currentWeekData.PlagueAffectedBuildings)
            {
                BuildingSquare buildingSquare = _levelManager.BuildingManager.GetBuilding(plaguedBuilding);
                buildingSquare.IsPlagued = true;
                buildingSquare.PlagueCloud.gameObject.SetActive(true);
                // Starts each cloud's first animation track at a random time between 0 and 2.1, so
                // the clouds do not animate in step.
                buildingSquare.PlagueCloud.AnimationState.Tracks.Items[0].TrackTime = Random.Range(0, 2.1f);
            }
        }

        private void Stress(string playerId, List<Player> players)
        {
            foreach (Player player in players)
            {
                if (player.Id != playerId)
                {
                    _levelManager.ActivityManager.PushStressActivity(player);
                }
            }
        }

        private void SlowDown(string playerId, List<Player> players)
        {
            foreach (Player player in players)
            {
                if (player.Id != playerId)
                    _levelManager.ActivityManager.PushSlowDownActivity(player);
            }
        }

        /// <summary>
        /// Picks a replacement theft when the planned one no longer applies, and never returns the
        /// current type. The current type sets a start index (Cash 0, Bank or Nothing 1, Clothes 2,
        /// Item 3), and up to four indices are then tried in a cycle: 0 item, 1 cash, 2 bank, 3
        /// clothes. For example, a planned Cash theft on a player with no appliances but a bank
        /// deposit tries 0 (no items), then 1 (cash excluded), then 2, and returns Bank.
        /// </summary>
        private HexType SearchForNewHexType(Player player, HexType currentHexType, ref int itemId)
        {
            int currentPossibility = -1;
            switch (currentHexType)
            {
                case HexType.ZombieStealCash:
                    currentPossibility = 0;
                    break;
                case HexType.ZombieStealBank:
                case HexType.ZombieStealNothing:
                    currentPossibility = 1;
                    break;
                case HexType.ZombieStealClothes:
                    currentPossibility = 2;
                    break;
                case HexType.ZombieStealItem:
                    currentPossibility = 3;
                    break;
            }

            if (currentPossibility != -1)
            {
                for (int i = 0; i < 4; i++)
                {
                    if (currentHexType != HexType.ZombieStealItem && currentPossibility == 0 &&
                        player.Appliances.GetApplianceCount() > 0)
                    {
                        List<ApartmentItem> items = player.Appliances.GetAll();
                        // The middle item by Id is taken rather than a random one: with 3 sorted
                        // items, index 3/2 = 1 selects the second.
                        items.Sort(_itemComparer);
                        int index = items.Count / 2;
                        itemId = items[index].Id;
                        return HexType.ZombieStealItem;
                    }

                    if (currentHexType != HexType.ZombieStealCash && currentPossibility == 1 &&
                        player.Wallet.Funds > 0)
                    {
                        return HexType.ZombieStealCash;
                    }

                    if (currentHexType != HexType.ZombieStealBank && currentPossibility == 2 &&
                        player.BankDeposit > 0)
                    {
                        return HexType.ZombieStealBank;
                    }
                    
                    if (currentHexType != HexType.ZombieStealClothes && currentPossibility == 3 && !player.Clothes.IsNaked())
                    {
                        return HexType.ZombieStealClothes;
                    }

                    // Wraps from 3 back to 0, so after four steps every index has been tried once.
                    currentPossibility = currentPossibility == 3 ? 0 : ++currentPossibility;
                }
            }

            // Reached when no index applies, or when currentHexType matched no case and the index
            // stayed -1.
            return HexType.ZombieStealNothing;
        }

        private void StartZombieCrimeWave()
        {
            foreach (ZombieData data in _currentWeekData.ZombieCrimeWaveData)
            {
                string playerId = data.AffectedPlayerId;
                // Entries for players no longer present are skipped.
                if (_levelManager.Game.PlayerShepherd.HasPlayerWithId(playerId))
                {
                    Player player = _levelManager.Game.PlayerShepherd.GetPlayer(playerId);
                    // The pet cancels the theft only if the player has a pet now and the roll made
                    // at purchase succeeded.
                    if (player.CurrentPet.HasPet() && data.PetWillCancel)
                    {
                        _levelManager.ActivityManager.PushActivity(player, ActivityType.PetStopZombie);
                    }
                    else
                    {
                        HexType zombieType = data.ZombieType;
                        int value = data.Value;

                        int availableFunds = player.Wallet.Funds;
                        int burglarizedItemId = -1;
                        // Available funds also include weekend stack cash, except the
                        // money-from-relatives card; a burglarized card's Special is remembered as
                        // the item already taken.
                        foreach (PlayerWeekData.CardData cardData in player.WeekendStack)
                        {
                            if (cardData.Id != ActivityManager.MoneyFromRelativesId)
                            {
                                availableFunds += cardData.Cash;
                            }

                            if (cardData.Id == ActivityManager.BurglarizedActivityId)
                            {
                                burglarizedItemId = cardData.Special;
                            }
                        }

                        // If the planned theft has nothing to take, SearchForNewHexType picks
                        // another type and may replace value with a new item id.
                        if (zombieType == HexType.ZombieStealNothing ||
                            (zombieType == HexType.ZombieStealItem && !player.Appliances.HasAppliance(value))
                            || (zombieType == HexType.ZombieStealCash && availableFunds <= 0)
                            || (zombieType == HexType.ZombieStealBank && player.BankDeposit <= 0)
                            || (zombieType == HexType.ZombieStealClothes && player.Clothes.IsNaked())
                        )
                        {
                            zombieType = SearchForNewHexType(player, zombieType, ref value);
                        }

                        // An item already taken by the burglary card this weekend is not stolen a
                        // second time.
                        if (zombieType == HexType.ZombieStealItem && burglarizedItemId == value)
                        {
                            zombieType = HexType.ZombieStealNothing;
                        }

                        int cost;
                        switch (zombieType)
                        {
                            case HexType.ZombieStealCash:
                                // Integer division truncates toward zero, so 75 available funds
                                // gives a cost of -37.
                                cost = -availableFunds / 2;
                                break;
                            case HexType.ZombieStealBank:
                                cost = -player.BankDeposit / 2;
                                break;
                            case HexType.ZombieStealItem:
                                // For an item theft, the value passed on as cost is the item id
                                // itself.
                                cost = value;
                                break;
                            case HexType.ZombieStealClothes:
                                cost = (int) player.Clothes.Current;
                                break;
                            default:
                                // The no-theft case uses the CluckerFries price, or 0 if that food
                                // item is not found.
                                FoodItem foodItem = _levelManager.ItemManager.GetFoodItem(ItemIds.CluckerFries);
                                cost = foodItem == null ? 0 : foodItem.Price;
                                break;
                        }

                        _levelManager.ActivityManager.PushZombieCrimeWaveActivity(player, zombieType, cost);
                    }
                }
            }
        }

        public void ShowZombies(bool value)
        {
            foreach (Zombie zombie in Zombies)
            {
                zombie.gameObject.SetActive(value);
                if (value)
                {
                    // Reset is called each time the zombies are shown, and not when they are
                    // hidden.
                    zombie.Reset();
                }
            }
        }
    }
}
