/*
 * Moves the player between the game board and building interiors and tracks which building square
 * is hovered. Awake builds two lookup tables from inspector references: one maps BuildingType to
 * its BuildingSquare on the map, and the other maps it to its menu. The getters, entry handling
 * and hover fallbacks read these tables. OnPlayerEnteredBuilding records the open menu, applies
 * plague and work-clothes effects and switches input to building mode. OnPlayerLeftBuilding undoes
 * the overlay and input changes and, for the local or computer-controlled player, reports the
 * exit. Both crossfade the inside and outside ambience playlists through a shared pause coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using Events;
using Game;
using I2.Loc;
using Items;
using Level;
using Players;
using Settings;
using Sirenix.OdinInspector;
using Types;
using UnityEngine;

namespace Buildings
{
    public class BuildingManager : SerializedMonoBehaviour
    {
        #region Buildings

        /// <summary>
        /// Awake fills this once with 14 entries; the capacity of 12 is only an initial size. Bank
        /// and Investments map to the same square. Types without an entry (None, Any, Housing,
        /// RentableApartment) make the indexer throw KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<BuildingType, BuildingSquare> _buildings = 
            new Dictionary<BuildingType, BuildingSquare>(12, new Types.Comparers.BuildingTypeComparer());

        /// <summary>
        /// GetBuildingMenu reads this table. CheapHousing and FancyHousing share PlayerHousingMenu,
        /// and RentableApartmentMenu has no entry, so only ShowBuildingMenu reaches it.
        /// </summary>
        private readonly Dictionary<BuildingType, Building> _menus =
            new Dictionary<BuildingType, Building>(12, new Types.Comparers.BuildingTypeComparer());

        /// <summary>
        /// The square currently hovered; DeHighlightBuildings sets it to null. Because it is
        /// serialized it can hold a starting square, which Awake copies into _lastSelectedBuilding.
        /// </summary>
        [SerializeField] private BuildingSquare _currentSelectedBuilding;
        public BuildingSquare CurrentSelectedBuilding => _currentSelectedBuilding;
        
        [Space]
        public BuildingSquare Bank;
        public BuildingSquare Market;
        public BuildingSquare EmploymentOffice;
        public BuildingSquare Factory;
        public BuildingSquare Gym;
        public BuildingSquare University;
        public BuildingSquare LowCostHousing;
        public BuildingSquare Burgers;
        public BuildingSquare Clothing;
        public BuildingSquare SocketCity;
        public BuildingSquare SecureHousing;
        public BuildingSquare Culture;
        public BuildingSquare Hex;

        #endregion Buildings

        #region Menus

        [Space]
        public Bank BankMenu;
        public PlayerHousing PlayerHousingMenu;
        public Clothing ClothingMenu;
        public ApplianceStore ApplianceStoreMenu;
        public TechStartup TechStartupMenu;
        public Cluckers FastFoodMenu;
        public GovernmentBuilding GovernmentMenu;
        public Gym GymMenu;
        public Investments InvestmentsMenu;
        public Market MarketMenu;
        public Uni Oni;
        public Culture CultureMenu;
        public RentableApartment RentableApartmentMenu;
        public Hex HexMenu;
        
        public List<Apartment> Apartments;
        public Localize HoverText;

        /// <summary>
        /// OnPlayerEnteredBuilding sets this and OnPlayerLeftBuilding checks it for null, but
        /// ExitCurrentBuilding uses it directly.
        /// </summary>
        [HideInInspector] public Building CurrentOpenBuildingMenu;

        #endregion Menus

        #region Private Variables

        private LevelManager _levelManager;

        private int _buildingCount;
        private int _buildingHalfCount;

        /// <summary>
        /// The previously hovered or last entered square. DeHighlightBuildings and
        /// HighLightLastBuilding fall back to it, and nothing in this class clears it.
        /// </summary>
        private BuildingSquare _lastSelectedBuilding;

        
        public int WeekCount => _levelManager.WeekManager.WeekCount;

        #endregion Private Variables

        #region Initialization

        /// <summary>
        /// Dictionary.Add throws on a repeated key, so each BuildingType may appear only once per
        /// table. An unassigned inspector field is stored as a null value, not rejected.
        /// </summary>
        private void Awake()
        {
            // buildings
            _buildings.Add(BuildingType.CheapHousing, LowCostHousing);
            _buildings.Add(BuildingType.FancyHousing, SecureHousing);
            _buildings.Add(BuildingType.Market, Market);
            _buildings.Add(BuildingType.Bank, Bank);
            _buildings.Add(BuildingType.TechStartup, Factory);
            _buildings.Add(BuildingType.GovernmentOffice, EmploymentOffice);
            _buildings.Add(BuildingType.University, University);
            _buildings.Add(BuildingType.Appliances, SocketCity);
            _buildings.Add(BuildingType.Clothing, Clothing);
            _buildings.Add(BuildingType.FastFood, Burgers);
            _buildings.Add(BuildingType.Gym, Gym);
            _buildings.Add(BuildingType.Culture, Culture);
            _buildings.Add(BuildingType.Investments, Bank);
            _buildings.Add(BuildingType.Hex, Hex);

            // menus
            _menus.Add(BuildingType.Bank, BankMenu);
            _menus.Add(BuildingType.Market, MarketMenu);
            _menus.Add(BuildingType.GovernmentOffice, GovernmentMenu);
            _menus.Add(BuildingType.TechStartup, TechStartupMenu);
            _menus.Add(BuildingType.Gym, GymMenu);
            _menus.Add(BuildingType.CheapHousing, PlayerHousingMenu);
            _menus.Add(BuildingType.University, Oni);
            _menus.Add(BuildingType.FastFood, FastFoodMenu);
            _menus.Add(BuildingType.Clothing, ClothingMenu);
            _menus.Add(BuildingType.Appliances, ApplianceStoreMenu);
            _menus.Add(BuildingType.Culture, CultureMenu);
            _menus.Add(BuildingType.Investments, InvestmentsMenu);
            _menus.Add(BuildingType.FancyHousing, PlayerHousingMenu);
            _menus.Add(BuildingType.Hex, HexMenu);
            
            // LevelManager must sit on the same GameObject; every later call that reaches players,
            // input, the map or the game mode goes through this reference.
            _levelManager = GetComponent<LevelManager>();
            _lastSelectedBuilding = _currentSelectedBuilding;
            CurrentOpenBuildingMenu = null;
        }
        
        private void Start()
        {
            // In demo mode the Hex square is hidden, and University and Culture become each
            // other's right and left neighbours, replacing whatever links were serialized there.
            if (_levelManager.Game.GameMode == GameMode.Demo)
            {
                Hex.gameObject.SetActive(false);
                University._nextBuildingRight = Culture;
                Culture._nextBuildingLeft = University;
            }
            
            HideHoverText();
            // A target volume of 0 over a duration of 0 silences the inside playlist immediately
            // at start.
            MasterAudio.FadePlaylistToVolume("Playlist Ambience Inside", 0f, 0f);
        }

        #endregion Initialization

        #region Building Menus

        /// <summary>
        /// Opens the menu matching the type for the current player; types with no menu of their own
        /// fall through to the empty default.
        /// </summary>
        public void ShowBuildingMenu(BuildingType buildingType)
        {
            Player player = _levelManager.PlayerManager.CurrentPlayer;

            switch (buildingType)
            {
                case BuildingType.GovernmentOffice:
                    GovernmentMenu.OpenBuilding(player);
                    break;

                case BuildingType.FastFood:
                    FastFoodMenu.OpenBuilding(player);
                    break;

                case BuildingType.University:
                    Oni.OpenBuilding(player);
                    break;

                case BuildingType.Appliances:
                    ApplianceStoreMenu.OpenBuilding(player);
                    break;

                case BuildingType.Clothing:
                    ClothingMenu.OpenBuilding(player);
                    break;

                case BuildingType.Bank:
                    BankMenu.OpenBuilding(player);
                    break;

                case BuildingType.Investments:
                    InvestmentsMenu.OpenBuilding(player);
                    break;

                case BuildingType.CheapHousing:
                case BuildingType.FancyHousing:
                    // Housing first shows the pet widget, then picks a menu. If the player's
                    // current apartment has the requested type (for example CheapHousing while
                    // living in cheap housing), PlayerHousingMenu opens; otherwise
                    // RentableApartmentMenu opens. player.CurrentApartment must be non-null.
                    _levelManager.PlayerManager.ShowPetWidget(player, true);
                    
                    if (player.CurrentApartment.BuildingType == buildingType)
                        PlayerHousingMenu.OpenBuilding(player);
                    else
                        RentableApartmentMenu.OpenBuilding(player);
                    break;

                case BuildingType.Market:
                    MarketMenu.OpenBuilding(player);
                    break;

                case BuildingType.TechStartup:
                    TechStartupMenu.OpenBuilding(player);
                    break;

                case BuildingType.Gym:
                    GymMenu.OpenBuilding(player);
                    break;

                case BuildingType.Culture:
                    CultureMenu.OpenBuilding(player);
                    break;

                case BuildingType.Hex:
                    HexMenu.OpenBuilding(player);
                    break;

                case BuildingType.None:
                case BuildingType.Any:
                case BuildingType.Housing:
                case BuildingType.RentableApartment:
                default:
                    break;
            }
        }

        /// <summary>
        /// Closes the open building only when the click-outside-to-close setting is on; otherwise
        /// the click does nothing.
        /// </summary>
        public void ClickedOutsideBuildingMenu()
        {
            if (Settings.CurrentSettings.Instance.EnableClickOutsideWindowsToCloseThem)
                ExitCurrentBuilding();
        }
        
        /// <summary>
        /// Call this only while a menu is recorded, since CurrentOpenBuildingMenu is set by
        /// OnPlayerEnteredBuilding and is not checked here.
        /// </summary>
        public void ExitCurrentBuilding()
        {
            CurrentOpenBuildingMenu.Exit();
        }

        public void OnPlayerLeftBuilding()
        {
            // Returns early when no building has been entered yet.
            if (CurrentOpenBuildingMenu == null)
                return;

            _levelManager.MapManager.BlurOverlay.Hide();
            _levelManager.PlayerManager.ClosePlayerWidget();
            _levelManager.InputOverlord.SetGameMode(InputGameMode.Board);

            BuildingType exitedBuildingType = CurrentOpenBuildingMenu.Type;
            Player player = _levelManager.PlayerManager.CurrentPlayer;

            // Leaving the building where the player works puts them back into street clothes, the
            // reverse of the work-clothes swap on entry.
            if (exitedBuildingType == player.CurrentJob.Location)
                _levelManager.PlayerManager.ChangeToStreetClothes();

            // Only exits by this client's own player and by computer players are reported and
            // followed by the delayed menu close; a remote human's exit skips both.
            if (player.IsMe || !player.IsHuman)
            {
                EventManager.Instance.ActionReceiver.PlayerClosedBuilding(exitedBuildingType);
                StartCoroutine(EventManager.Instance.CloseBuildingMenuAfterDelay());
            }

            SwitchAmbiance("Playlist Ambience Outside", "Playlist Ambience Inside");

            // Stopping any playing instance first keeps door sounds from stacking when the player
            // enters and leaves in quick succession.
            MasterAudio.StopAllOfSound("close_door1");
            MasterAudio.PlaySound("close_door1");
        }

        /// <summary>
        /// Order matters: _lastSelectedBuilding is set to the entered square before
        /// DeHighlightBuildings runs, so if nothing is hovered that call still returns the entered
        /// square to idle. The dictionary lookup throws for a menu whose Type has no square.
        /// </summary>
        public void OnPlayerEnteredBuilding(Building building)
        {
            CurrentOpenBuildingMenu = building;
            _lastSelectedBuilding = _buildings[building.Type];
            
            _levelManager.MapManager.BlurOverlay.Show(true);
            _levelManager.InputOverlord.SetGameMode(InputGameMode.Building);
            DeHighlightBuildings();
            _levelManager.PlayerManager.OpenPlayerWidget();

            Player player = _levelManager.PlayerManager.CurrentPlayer;
            if (_lastSelectedBuilding.IsPlagued)
            {
                player.PlagueLevel++;
                // Plague damage grows with each plagued entry. PlagueLevel goes from 0 to 1 for 25
                // health, the next plagued entry goes from 1 to 2 for 50, then 75, and so on. Each
                // hit also counts toward the PlagueCloudsDodged mission.
                player.Health.AddScore(player.PlagueLevel * -25);
                EventManager.Instance.ShowEmotionForPlayer(EmotionType.Puking);
                _levelManager.PlayerManager.AddToMission(MissionType.PlagueCloudsDodged);
            }

            // Work clothes go on only at the job's location, and only when the player is dressed
            // and wears the clothes the job requires.
            if (building.Type == player.CurrentJob.Location &&
                !player.Clothes.IsNaked() &&
                player.Clothes.CompareClothes(player.CurrentJob.RequiredClothes))
            {
                _levelManager.PlayerManager.ChangeToWorkClothes(building.Type);
            }
            
            // The cast assumes the FastFood menu is a Cluckers. Its Icelandic mode is set from the
            // game skin on every entry.
            if (building.Type == BuildingType.FastFood)
            {
                ((Cluckers) CurrentOpenBuildingMenu).ToggleIcelandicMode(_levelManager.Game.GameSkin == GameSkin.Icelandic);
            }
            
            SwitchAmbiance("Playlist Ambience Inside", "Playlist Ambience Outside");
            
            MasterAudio.StopAllOfSound("open_door1");
            MasterAudio.PlaySound("open_door1");
        }

        /// <summary>
        /// Fades the old playlist out, then resets the new one to volume 0, unpauses it and fades
        /// it up to the ambience volume from settings, so the two playlists overlap instead of
        /// cutting.
        /// </summary>
        private void SwitchAmbiance(string newAmbiance, string oldAmbiance)
        {
            MasterAudio.FadePlaylistToVolume(oldAmbiance, 0f);

            // A pending pause from an earlier switch is cancelled first. Otherwise, entering and
            // leaving within a second would let it pause the playlist that has just faded back in.
            if (_ambiancePauseRoutine != null)
                StopCoroutine(_ambiancePauseRoutine);

            _ambiancePauseRoutine = StartCoroutine(PauseAmbienceLate(oldAmbiance));
            
            MasterAudio.FadePlaylistToVolume(newAmbiance, 0f, 0f);
            MasterAudio.UnpausePlaylist(newAmbiance);
            MasterAudio.FadePlaylistToVolume(newAmbiance, CurrentSettings.CurrentAmbienceVolume);
        }

        /// <summary>
        /// Waits one second so the fade-out started in SwitchAmbiance can play before the playlist
        /// is paused.
        /// </summary>
        private IEnumerator PauseAmbienceLate(string ambienceName)
        {
            yield return new WaitForSeconds(1f);
            MasterAudio.PausePlaylist(ambienceName);
        }

        /// <summary>
        /// Throws KeyNotFoundException for types missing from _buildings; Investments returns the
        /// Bank square.
        /// </summary>
        public BuildingSquare GetBuilding(BuildingType type) => _buildings[type];
        
        /// <summary>
        /// Scans the list in order and returns the first apartment of that type, or null when none
        /// matches or the list is empty.
        /// </summary>
        public Apartment GetApartment(BuildingType type)
        {
            foreach (Apartment apartment in Apartments)
            {
                if (apartment.BuildingType == type)
                    return apartment;
            }

            return null;
        }

        /// <summary>
        /// Throws for types without a menu entry; both housing types return PlayerHousingMenu.
        /// </summary>
        public Building GetBuildingMenu(BuildingType type) => _menus[type];

        #endregion Building Menus

        #region Hovering

        /// <summary>
        /// Ignores null. When online and the current player belongs to this client, the hovered
        /// type is sent out before the local visuals change.
        /// </summary>
        public void HighlightBuilding(BuildingSquare building)
        {
            if (building == null)
                return;
            
            if (GameManager.IsOnline && _levelManager.PlayerManager.CurrentPlayer.IsMe)
                EventManager.Instance.ActionReceiver.PlayerHighlightingBuilding(building.Type);

            // The current square is saved as last before DeHighlightBuildings clears
            // _currentSelectedBuilding, so HighLightLastBuilding can return to it.
            _lastSelectedBuilding = _currentSelectedBuilding;

            DeHighlightBuildings();
            building.SetHover();

            _currentSelectedBuilding = building;
            ShowHoverText();
            
            MasterAudio.StopAllOfSound("UI_Click_Cut_mono");
            MasterAudio.PlaySound("UI_Click_Cut_mono");
        }

        /// <summary>
        /// Only one square is reset: the current one if set, otherwise the last one. The hover
        /// label is always hidden.
        /// </summary>
        public void DeHighlightBuildings()
        {
            if (_currentSelectedBuilding != null)
            {
                _currentSelectedBuilding.SetIdle();
            }
            else if (_lastSelectedBuilding != null)
            {
                _lastSelectedBuilding.SetIdle();
            }

            _currentSelectedBuilding = null;
            
            HideHoverText();
        }

        /// <summary>
        /// Restores a highlight by trying the current square, then the last square, then
        /// LowCostHousing, so some square always ends up highlighted.
        /// </summary>
        public void HighLightLastBuilding()
        {
            if (_currentSelectedBuilding != null)
            {
                HighlightBuilding(_currentSelectedBuilding);
            }
            else if (_lastSelectedBuilding != null)
            {
                HighlightBuilding(_lastSelectedBuilding);
            }
            else
            {
                HighlightBuilding(LowCostHousing);
            }
        }

        /// <summary>
        /// Requires _currentSelectedBuilding to be set. The label's term is the square's
        /// localization key, and the label's grandparent object is what gets shown and hidden.
        /// </summary>
        private void ShowHoverText()
        {
            HoverText.Term = _currentSelectedBuilding.NameKey;
            HoverText.transform.parent.parent.gameObject.SetActive(true);
        }

        private void HideHoverText()
        {
            HoverText.transform.parent.parent.gameObject.SetActive(false);
        }

        #endregion Hovering

        #region Easter Eggs

        /// <summary>
        /// Prefers the hovered square. Otherwise it returns the square at the current player's
        /// location, which throws if that location has no square.
        /// </summary>
        public BuildingSquare GetSelectedSquare()
        {
            if (_currentSelectedBuilding != null)
                return _currentSelectedBuilding;
            
            return GetBuilding(_levelManager.PlayerManager.CurrentPlayer.CurrentLocation);
        }

        /// <summary>
        /// Only FancyHousing has an easter egg here; other types are ignored.
        /// </summary>
        public void ShowEasterEgg(BuildingType buildingType)
        {
            if (buildingType == BuildingType.FancyHousing)
                PlayerHousingMenu.ShowEasterEgg(BuildingType.FancyHousing, true);
        }

        public void ResetAvatarClothes() => _levelManager.PlayerManager.UpdateAvatarClothes(BuildingType.None);

        #endregion Easter Eggs

        #region Plague

        public GameObject BadCloudPrefab;
        /// <summary>
        /// Holds the pending PauseAmbienceLate coroutine so SwitchAmbiance can stop it before
        /// starting another.
        /// </summary>
        private Coroutine _ambiancePauseRoutine;

        #endregion Plague
    }
}
