/*
 * Runs each player's turn and their state during a board-game match: it sets players up at level
 * start, hands the turn from one player to the next, runs the weekly checks (rent, hunger, crime,
 * stress, lottery and others) and handles buying, working, studying and moving on the map. Most
 * public methods come in pairs: a short overload that applies to CurrentPlayer, and an overload
 * that takes a Player. CurrentPlayer and _currentPlayerNum are shared state and must stay in step,
 * because _currentPlayerNum indexes the list from PlayerShepherd.GetPlayers(). The Can... methods
 * only validate and return a GameEvent, and a separate call makes the change, so callers check
 * first and then apply. Widget slot 0 always shows the current player, and PairPlayersWithWidgets
 * rebuilds the mapping from player order to widget slot whenever the turn changes.
 */
using System;
using System.Collections.Generic;
using Buildings;
using DG.Tweening;
using Educations;
using Events;
using Game;
using I2.Loc;
using Items;
using Jobs;
using Level;
using Maps;
using Missions;
using Network;
using Pets;
using Sirenix.Utilities;
using TMPro;
using Types;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace Players
{
    /// <summary>
    /// MonoBehaviour on the same GameObject as LevelManager; Awake reads that component, and nearly
    /// every call goes through it to the other managers.
    /// </summary>
    public class PlayerManager : MonoBehaviour
    {
        /// <summary>
        /// Item ids that the shop and food code compare against; the four startup ids are the only
        /// values CanBuyStartupItem and BuyingStartupItem accept.
        /// </summary>
        private const int OrganicFoodId = 60;
        private const int BusPassId = 96;
        private const int ElectricScooterId = 97;
        private const int ElectricCarId = 98;
        private const int VexPhoneId = 99;

        [HideInInspector] public Player CurrentPlayer;

        public Job StartingJob;
        public Education StartingEducation;
        public Apartment StartingApartment;
        public ClothesItem StartingClothes;
        /// <summary>
        /// Widget slots in screen order; slot 0 belongs to whoever holds the turn, and slot i shows
        /// the player i places before them.
        /// </summary>
        [SerializeField] PlayerWidget[] _playerWidgets;
        [SerializeField] FoodItem _fries;
        public InformationWindow InformationWindow;
        public Color[] AvatarColors;
        public Image[] Tokens;
        /// <summary>
        /// Original anchors and positions of each token slot, filled once in Start; sized for four
        /// tokens, so Tokens must not hold more than four entries.
        /// </summary>
        Vector2[] _tokenOriginalAnchorMin = new Vector2[4];
        Vector2[] _tokenOriginalAnchorMax = new Vector2[4];
        Vector3[] _tokenOriginalPositions = new Vector3[4];
        /// <summary>
        /// Index of the current player in the PlayerShepherd list; SwitchPlayers advances it and
        /// wraps it back to 0.
        /// </summary>
        public int _currentPlayerNum;

        /// <summary>
        /// Maps a player's index in the list (its Order) to the widget slot that shows that player;
        /// rebuilt on every PairPlayersWithWidgets call.
        /// </summary>
        Dictionary<int, PlayerWidget> _widgetByPlayerOrder = new Dictionary<int, PlayerWidget>();
        LevelManager _levelManager;
        Tweener _infoTweener;
        Tweener _tokenTweener;

        public Dictionary<int, PlayerWidget> WidgetByPlayerOrder
        {
            get => _widgetByPlayerOrder;
        }

        /// <summary>
        /// Saves the information window's resting position before hiding it, because
        /// ShowInformationWindow slides the window back to FirstPosition and needs it stored first.
        /// </summary>
        void Awake()
        {
            _levelManager = GetComponent<LevelManager>();
            InformationWindow.FirstPosition = InformationWindow.RectTransform.anchoredPosition;
            InformationWindow.gameObject.SetActive(false);
            _playerWidgets[0].PetWidget.gameObject.SetActive(false);
        }

        /// <summary>
        /// A restored game only takes the saved turn index, while a new game also gives every
        /// player the starting clothes, apartment, job and a finished starting degree. Token slots
        /// are cached before PairPlayersWithWidgets runs, because pairing moves tokens onto those
        /// cached slots.
        /// </summary>
        void Start()
        {
            List<Player> players = _levelManager.Game.PlayerShepherd.GetPlayers();
            if (_levelManager.Game.IsRestoredGame)
            {
                // StateData.CurrentPlayer is used directly as an index into the player list, so it
                // must be below players.Count.
                _currentPlayerNum = _levelManager.StateData.CurrentPlayer;
                CurrentPlayer = players[_currentPlayerNum];
            }
            else
            {
                _currentPlayerNum = 0;
                CurrentPlayer = players[_currentPlayerNum];
                foreach (Player player in players)
                {
                    player.Clothes.ChangeClothes(StartingClothes);
                    player.CurrentApartment = StartingApartment;
                    player.CurrentPet.SetGameLength(GameManager.Difficulty);
                    // Job 0 from JobManager replaces the serialized StartingJob value, so the
                    // Inspector value is not the one used.
                    StartingJob = _levelManager.JobManager.GetJob(0);
                    AddTheJob(player, StartingJob);
                    // Progress 10 and Finished true make the starting degree count as complete for
                    // the job and education prerequisite checks.
                    Degree degree = new Degree(StartingEducation) {Finished = true, Progress = 10};
                    player.Educations.Add(degree);
                }
            }

            // Stores each slot's layout by slot index, not by player, so slot i is where the token
            // of the player shown in widget i is moved.
            for (int i = 0; i < Tokens.Length; i++)
            {
                _tokenOriginalAnchorMin[i] = Tokens[i].rectTransform.anchorMin;
                _tokenOriginalAnchorMax[i] = Tokens[i].rectTransform.anchorMax;
                _tokenOriginalPositions[i] = Tokens[i].rectTransform.anchoredPosition3D;
            }

            _levelManager.MapManager.InitializeAvatars();
            RegisterTokens();
            PairPlayersWithWidgets(false);
        }

        /// <summary>
        /// Hides widgets and tokens beyond the player count and tints each remaining token with its
        /// player's avatar color. Called again after a player leaves, so freed slots get hidden.
        /// </summary>
        public void RegisterTokens()
        {
            List<Player> players = _levelManager.Game.PlayerShepherd.GetPlayers();
            _playerWidgets[0].PetWidget.gameObject.SetActive(false);
            for (int i = 0; i < Tokens.Length; i++)
            {
                if (i >= players.Count)
                {
                    _playerWidgets[i].gameObject.SetActive(false);
                    Tokens[i].gameObject.SetActive(false);
                    continue;
                }

                int id = (int) players[i].AvatarType;
                // Index [1] takes the second Image in the token's hierarchy, since
                // GetComponentsInChildren lists the token's own Image first; AvatarColors is
                // indexed by the AvatarType enum value.
                Tokens[i].GetComponentsInChildren<Image>()[1].color = AvatarColors[id];
            }
        }

        /// <summary>
        /// The guard ignores the call while a show or hide slide is still running, which stops the
        /// two tweens from fighting over the window position.
        /// </summary>
        public void ShowInformationWindow()
        {
            if (_infoTweener != null && _infoTweener.IsActive())
            {
                return;
            }

            ShowPetWidget(CurrentPlayer, true);

            _levelManager.InputOverlord.SetGameMode(InputGameMode.PlayerInformation);
            _levelManager.MapManager.BlackWhiteOverlay.gameObject.SetActive(true);
            _levelManager.MapManager.BlackWhiteOverlay.color = new Color(1, 1, 1, 0);
            _levelManager.MapManager.BlackWhiteOverlay.DOColor(new Color(1, 1, 1, 1), 0.5f);
            InformationWindow.gameObject.SetActive(true);
            Vector3 pos = InformationWindow.RectTransform.anchoredPosition;
            // The window starts off-screen on the left (negative X) and eases to FirstPosition;
            // HideInformationWindow sends it off to the right instead.
            InformationWindow.RectTransform.anchoredPosition = new Vector3(-InformationWindow.OffscreenXPosition, pos.y, pos.z);
            _infoTweener = InformationWindow.RectTransform.DOAnchorPos(InformationWindow.FirstPosition, 0.5f).SetEase(Ease.OutQuint);
            // The number shown starts at 1: _currentPlayerNum 0 is shown as "Player 1".
            InformationWindow.PlayerName.text = $"{LocalizationManager.GetTranslation("k_menu_player")} {_currentPlayerNum + 1}";

            OpenPlayerWidget();

            //sets job
            if (CurrentPlayer.CurrentJob.Type == JobType.None)
            {
                InformationWindow.JobText.text = LocalizationManager.GetTranslation("k_job_unemployed");
            }
            else
            {
                // Shows the translated job name and the translated name of the building where the
                // job is held, joined by " / ".
                InformationWindow.JobText.text = LocalizationManager.GetTranslation(CurrentPlayer.CurrentJob.Name) + " / " + LocalizationManager.GetTranslation(_levelManager.BuildingManager.GetBuilding(CurrentPlayer.CurrentJob.Location).NameKey);
            }

            //sets salary
            InformationWindow.SalaryValue.text = "$" + CurrentPlayer.CurrentJob.Salary;

            //sets deposit
            InformationWindow.DepositValue.text = "$" + CurrentPlayer.BankDeposit;

            //sets rent
            InformationWindow.RentValue.text = "$" + (CurrentPlayer.Rent.DueRent + CurrentPlayer.Rent.OwedRent);

            //sets loan
            InformationWindow.LoanValue.text = "$" + CurrentPlayer.LoanDept;

            //sets fridge
            int fridge = CurrentPlayer.FoodStorage.GetFoodCount();

            //sets education
            List<Degree> degrees = CurrentPlayer.Educations.GetDegrees();
            // The last finished degree in list order wins, so with degrees A (finished), B
            // (finished), C (in progress) the window shows B; with none finished the term stays
            // empty.
            string education = "";
            foreach (Degree degree in degrees)
            {
                if (degree.Finished)
                {
                    education = degree.Education.Name;
                }
            }

            //sets stress
            InformationWindow.StressValue.text = "" + CurrentPlayer.Stress.Level;
            // The arrow points down while stress is going down and up in every other case,
            // including when stress is unchanged.
            if (CurrentPlayer.Stress.StressReducing())
            {
                InformationWindow.StressArrow.sprite = InformationWindow.DecreasingStressArrow;
            }
            else
            {
                InformationWindow.StressArrow.sprite = InformationWindow.IncreasingStressArrow;
            }

            InformationWindow.StressArrow.SetNativeSize();

            InformationWindow.EducationValue.Term = education;
            // Picks the singular key only for exactly 1; 0 and 2 or more take the plural key.
            InformationWindow.FridgeValue.text = fridge + " " + LocalizationManager.GetTranslation(fridge == 1 ? "k_ui_week_worth" : "k_ui_weeks_worth");
            InformationWindow.WorkXpValue.text = "" + CurrentPlayer.JobExperience.Xp;

            // Owning the phone switches the window to its screen style; every other player sees
            // the paper style.
            if (CurrentPlayer.Inventory.CurrentPhone == VexPhoneType.VexPhone)
            {
                InformationWindow.SetAsScreen();
            }
            else
            {
                InformationWindow.SetAsPaper();
            }
        }

        /// <summary>
        /// Uses the same tween guard as ShowInformationWindow. Only the local player's close is
        /// reported through ActionReceiver, so in an online game the other clients can close their
        /// view of the window.
        /// </summary>
        public void HideInformationWindow()
        {
            if (_infoTweener != null && _infoTweener.IsActive())
            {
                return;
            }
            
            if(CurrentPlayer.IsMe)
                _levelManager.EventManager.ActionReceiver.HidePlayerInfo();
            _levelManager.InputOverlord.SetGameMode(InputGameMode.Board);
            _levelManager.MapManager.BlackWhiteOverlay.color = new Color(1, 1, 1, 1);
            _levelManager.MapManager.BlackWhiteOverlay.DOColor(new Color(1, 1, 1, 0), 0.5f);
            Vector3 pos = InformationWindow.RectTransform.anchoredPosition;
            // The window snaps to FirstPosition before easing out, so the slide always starts from
            // the resting spot.
            InformationWindow.RectTransform.anchoredPosition = InformationWindow.FirstPosition;
            _infoTweener = InformationWindow.RectTransform.DOAnchorPos(new Vector3(InformationWindow.OffscreenXPosition, pos.y, pos.z), 0.5f).SetEase(Ease.InBack);
            ClosePlayerWidget();
            // The window is turned off only after the slide ends, so it stays visible while it
            // moves.
            _infoTweener.OnComplete(delegate { InformationWindow.gameObject.SetActive(false); });
        }

        /// <summary>
        /// Assigns widget slot i to the player i places before the current one, wrapping around.
        /// Example with 3 players and current Order 1: i=0 gives player 1, i=1 gives player 0, i=2
        /// gives -1+3 = player 2. Each player's token moves to that slot's cached layout, either
        /// tweened over one second or set at once.
        /// </summary>
        public void PairPlayersWithWidgets(bool animate = true)
        {
            List<Player> players = _levelManager.Game.PlayerShepherd.GetPlayers();
            int playerCount = players.Count;
            // With one player or none there is no rotation to show, so the animation is turned
            // off.
            if (playerCount <= 1)
            {
                animate = false;
            }

            // Order is used as the starting index into the list, so each player's Order has to
            // equal its position in GetPlayers().
            int playerNum = CurrentPlayer.Order;
            _widgetByPlayerOrder.Clear();

            for (int i = 0; i < playerCount; i++)
            {
                int playerIndex = playerNum - i;
                if (playerIndex < 0)
                {
                    playerIndex = playerCount + playerIndex;
                }

                if (playerIndex < playerCount)
                {
                    Player player = players[playerIndex];
                    if (animate)
                    {
                        Tokens[playerIndex].rectTransform.DOAnchorMin(_tokenOriginalAnchorMin[i], 1).SetEase(Ease.InOutBack);
                        Tokens[playerIndex].rectTransform.DOAnchorMax(_tokenOriginalAnchorMax[i], 1).SetEase(Ease.InOutBack);
                        _tokenTweener = Tokens[playerIndex].rectTransform.DOAnchorPos3D(_tokenOriginalPositions[i], 1).SetEase(Ease.InOutBack);
                    }
                    else
                    {
                        // Stops any token tween still running so it cannot overwrite the positions
                        // set directly below.
                        _tokenTweener.Kill();
                        Tokens[playerIndex].rectTransform.anchorMin = _tokenOriginalAnchorMin[i];
                        Tokens[playerIndex].rectTransform.anchorMax = _tokenOriginalAnchorMax[i];
                        Tokens[playerIndex].rectTransform.anchoredPosition3D = _tokenOriginalPositions[i];
                    }

                    // The key is the player's index; the helpers that take a Player look the
                    // widget up with player.Order, which relies on the two being equal.
                    _widgetByPlayerOrder.Add(playerIndex, _playerWidgets[i]);
                    _playerWidgets[i].SetPlayer(player, animate);
                }
            }
        }

        /// <summary>
        /// Ends the current turn: freezes input, clears UI left over from the turn, then walks the
        /// avatar home before switching. A disconnected player's avatar is hidden and the switch
        /// happens at once, with no walk.
        /// </summary>
        public void SetNextPlayer(string id = "", bool disconnected = false, bool isLastPlayer = false)
        {
            _levelManager.InputOverlord.SetGameMode(InputGameMode.Freeze);
            _playerWidgets[0].CloseTalkBubble();
            _levelManager.MapManager.ClockManager.StopRealtimeClock();
            EmojiCanvas.Instance.Hide();

            _levelManager.BuildingManager.DeHighlightBuildings();
            if (disconnected)
            {
                if (CurrentPlayer != null)
                {
                    // The avatar is looked up only when CurrentPlayer exists, since a disconnect
                    // can come while no current player is set.
                    MapAvatar mapAvatar = _levelManager.MapManager.Avatars[CurrentPlayer.AvatarType];
                    if (mapAvatar != null)
                    {
                        mapAvatar.gameObject.SetActive(false);
                    }
                }

                SwitchPlayers(id, true, isLastPlayer);
                return;
            }

            MapAvatar currentPlayerMapAvatar = _levelManager.MapManager.Avatars[CurrentPlayer.AvatarType];
            BuildingSquare apartmentBuilding = _levelManager.BuildingManager.GetBuilding(CurrentPlayer.CurrentApartment.BuildingType);
            // SwitchPlayers runs in the tween's OnComplete, so the turn changes only after the
            // 0.5-second walk to the apartment exit has finished.
            currentPlayerMapAvatar.gameObject.transform.DOMove(apartmentBuilding.Exit.transform.position, 0.5f).SetEase(Ease.InOutQuint).OnComplete(delegate
            {
                SwitchPlayers(id);
            });
        }

        /// <summary>
        /// Closes out the outgoing player's round, picks the next index, then either starts the
        /// next player's round or ends the week.
        /// </summary>
        void SwitchPlayers(string id, bool disconnected = false, bool isLastPlayer = false)
        {
            if (!disconnected)
            {
                // For a normal turn end the outgoing player is placed at home, their bank deposit
                // is offered to the weekly richest-saver mission, and WeekManager is told the
                // round ended.
                SetPlayerLocation(CurrentPlayer.CurrentApartment.BuildingType);
                AddToMission(MissionType.MostBankCashInWeek, CurrentPlayer.BankDeposit);
                _levelManager.WeekManager.RoundEnded(CurrentPlayer);
            }

            List<Player> players = _levelManager.Game.PlayerShepherd.GetPlayers();

            // A non-empty id moves the turn to the player after the one with that id; if no player
            // has that id, the code falls back to a plain increment.
            if (id != "")
            {
                bool found = false;
                for (int i = 0; i < players.Count; i++)
                {
                    if (players[i].Id == id)
                    {
                        // i + 1 can equal players.Count; the wrap check below turns that into 0.
                        _currentPlayerNum = i + 1;
                        found = true;
                        break;
                    }
                }

                if (!found)
                {
                    id = "";
                }
            }

            if (id == "")
            {
                _currentPlayerNum++;
            }

            // Wrap example: with 3 players and index 2, the increment gives 3, which is reset to
            // 0; the week-end check below then fires.
            if (_currentPlayerNum >= players.Count)
            {
                _currentPlayerNum = 0;
            }

            // Runs before CurrentPlayer is reassigned, so the sync data sent is the outgoing
            // player's, and only the client that owns that player sends it.
            if (GameManager.IsOnline && CurrentPlayer.IsMe && !disconnected)
            {
                EventManager.Instance.PlayerSendSyncData(CurrentPlayer);
            }

            CurrentPlayer = players[_currentPlayerNum];
            PairPlayersWithWidgets();
            _levelManager.MapManager.ClockManager.ResetClocks();

            // A week ends when the normal turn order wraps back to index 0, or when a disconnect
            // removes the last player in the order; every other case starts the next player's
            // round.
            if (disconnected && isLastPlayer || _currentPlayerNum == 0 && !disconnected)
            {
                _levelManager.WeekManager.WeekEnded();
            }
            else
            {
                _levelManager.WeekManager.RoundStart(CurrentPlayer);
            }
        }

        /// <summary>
        /// Setting the index to the last player makes the next increment wrap to 0, so
        /// SwitchPlayers ends the week at once.
        /// </summary>
        public void JumpToNextWeekForDebugging()
        {
            List<Player> players = _levelManager.Game.PlayerShepherd.GetPlayers();
            _currentPlayerNum = players.Count - 1;
            SetNextPlayer();
        }

        /// <summary>
        /// Checked in priority order: a crime wave starting next week or ending this week only
        /// produces a notice. Only during a running wave does the player risk a mugging and a
        /// burglary, which are checked on their own and can both happen in one week.
        /// </summary>
        public void CheckForCrime(Player player)
        {
            if (_levelManager.CrimeManager.CrimeWaveStartsNextWeek())
            {
                _levelManager.ActivityManager.PushActivity(player, ActivityType.CrimeWaveStarted);
            }
            else if (_levelManager.CrimeManager.CrimeWaveEndedThisWeek())
            {
                _levelManager.ActivityManager.PushActivity(player, ActivityType.CrimeWaveEnded);
            }
            else if (_levelManager.CrimeManager.HasCrimeWave)
            {
                if (_levelManager.CrimeManager.CheckPlayerForMugging(player))
                {
                    // A pet gives a PetManager.PetMuggerStopChance chance (as a fraction from 0 to
                    // 1) of replacing the mugging with the pet chasing the mugger off.
                    if (player.CurrentPet.HasPet() && Random.Range(0f, 1f) < PetManager.PetMuggerStopChance)
                    {
                        _levelManager.ActivityManager.PushActivity(player, ActivityType.PetStopMugger);
                    }
                    else
                    {
                        _levelManager.ActivityManager.PushActivity(player, ActivityType.Mugged);
                    }
                }

                if (_levelManager.CrimeManager.CheckPlayerForBurglary(player))
                {
                    _levelManager.ActivityManager.PushActivity(player, ActivityType.Burglarized);
                }
            }
        }

        public void CheckForRent(Player player)
        {
            // The rent tracker gets the week number one ahead of WeekCount. Every player's rent
            // advances, but only the current player gets the due notice.
            player.Rent.OnNewWeekStarted(player.CurrentApartment, _levelManager.WeekManager.WeekCount + 1);
            if (player == CurrentPlayer && player.Rent.IsDue())
            {
                _levelManager.ActivityManager.PushActivity(player, ActivityType.RentIsDue);
            }
        }

        /// <summary>
        /// Only the current player gets the sickness notice, but every player's sickness state is
        /// reset.
        /// </summary>
        public void CheckForSickness(Player player)
        {
            if (CurrentPlayer == player && player.Sickness.IsSick())
            {
                _levelManager.ActivityManager.PushActivity(player, ActivityType.IsSick);
            }

            player.Sickness.Reset();
        }

        public void CheckForWork(Player player)
        {
            // Working, or having no job, clears the counter; a week without work while employed
            // adds one. Example: three weeks in a row of skipped work bring the count to 3, which
            // is over 2, so LostJob is pushed and the count starts again from 0.
            player.SkippedWorkCount = player.WorkedThisRound || player.CurrentJob.Type == JobType.None ? 0 : player.SkippedWorkCount + 1;
            player.WorkedThisRound = false;

            if (player.SkippedWorkCount > 2)
            {
                _levelManager.ActivityManager.PushActivity(player, ActivityType.LostJob);
                player.SkippedWorkCount = 0;
            }
        }

        /// <summary>
        /// Acts only when stress has been aggravated. Level 10 and up counts as high, 6 to 9 as
        /// medium, 4 to 5 as low, and 3 or lower gives no notice; every level that gives a notice
        /// also marks the player as stressed for the sickness checks.
        /// </summary>
        public void CheckForStress(Player player)
        {
            if (player.Stress.Aggravated)
            {
                int stress = player.Stress.Level;

                if (stress > 9)
                {
                    _levelManager.ActivityManager.PushActivity(player, ActivityType.StressLevelHigh);
                    player.Sickness.IsStressed = true;
                }
                else if (stress > 5)
                {
                    _levelManager.ActivityManager.PushActivity(player, ActivityType.StressLevelMedium);
                    player.Sickness.IsStressed = true;
                }
                else if (stress > 3)
                {
                    _levelManager.ActivityManager.PushActivity(player, ActivityType.StressLevelLow);
                    player.Sickness.IsStressed = true;
                }
            }
        }

        /// <summary>
        /// Adds 5% weekly interest, cut down to a whole number and capped at Bank.MaxDeposit.
        /// Example: 1000 becomes 1050, while 15 becomes (int)15.75 = 15, so small deposits stop
        /// growing.
        /// </summary>
        public void CheckForBankDeposit(Player player)
        {
            if (player.BankDeposit > 0)
            {
                int newDeposit = (int) (player.BankDeposit * 1.05f);
                if(newDeposit > Bank.MaxDeposit)
                    newDeposit = Bank.MaxDeposit;
                
                player.BankDeposit = newDeposit; //Increase deposit
                
                AchievementManager.Instance.CheckDepositAchievements(player);
            }
        }

        /// <summary>
        /// Runs once a week for a player: spoils food, eats from storage if the player has not
        /// eaten, then reports hunger or a fries streak. HasEaten is copied to the sickness tracker
        /// and cleared so the next week starts hungry.
        /// </summary>
        public void CheckForHunger(Player player)
        {
            if (player.FoodStorage.RotFood())
            {
                _levelManager.ActivityManager.PushActivity(player, ActivityType.FoodSpoiled);
            }

            if (!player.HasEaten && player.FoodStorage.HasFood())
            {
                var food = player.FoodStorage.GetFoodFromStorage();
                // Eating from storage goes through the private overload with happiness 0 and
                // stopsHunger true, which sets HasEaten and keeps the mission counters updated
                // just like a bought meal.
                EatFoodItem(player, food.Id, food.HealthEffect, 0, true);
                player.ExtraAccumulatedHealth += food.HealthEffect;

                if (food.Id == OrganicFoodId)
                {
                    _levelManager.ActivityManager.PushActivity(player, ActivityType.AteHealthyFood);
                }
            }

            if (!player.HasEaten)
            {
                _levelManager.ActivityManager.PushActivity(player, ActivityType.ForgotToEat);
            }
            else
            {
                //check for french fries streak
                if (player.EatenItems.Count >= 3)
                {
                    int frenchFriesCounter = 0;
                    int eatCount = player.EatenItems.Count;
                    // Compares the last item with the one before it and that one with the one
                    // before it. Example: fries, fries, fries as the last three gives a counter of
                    // 2 and pushes TooManyFries; burger, fries, fries gives 1 and does not.
                    for (int i = eatCount - 1; i > eatCount - 3; i--)
                    {
                        FoodStorage.EdibleItem current = player.EatenItems[i];
                        FoodStorage.EdibleItem previous = player.EatenItems[i - 1];
                        if (current.Id == previous.Id && current.Id == _fries.Id)
                        {
                            frenchFriesCounter++;
                        }
                    }

                    if (frenchFriesCounter >= 2)
                    {
                        _levelManager.ActivityManager.PushActivity(player, ActivityType.TooManyFries);
                    }
                }
            }

            player.Sickness.HasEaten = player.HasEaten;
            player.HasEaten = false;
        }

        /// <summary>
        /// Only the current player's tickets are drawn. Each ticket wins on its own with a 6%
        /// chance, and the first win stops the draw, so at most one win a week; three tickets give
        /// about 1 - 0.94^3, roughly 17%. Tickets are always used up, and the streak counter grows
        /// or resets depending on whether any were held.
        /// </summary>
        public void CheckForLottery(Player player)
        {
            if (player == CurrentPlayer)
            {
                for (int i = 0; i < player.LotteryTickets; i++)
                {
                    if (Random.Range(0f, 1f) <= 0.06f)
                    {
                        _levelManager.ActivityManager.PushActivity(player, ActivityType.WonTheLottery);
                        break;
                    }
                }

                if (player.LotteryTickets > 0)
                {
                    player.ExtraData.LotteryTicketsWeeksInRow++;
                }
                else
                {
                    player.ExtraData.LotteryTicketsWeeksInRow = 0;
                }

                player.LotteryTickets = 0;
            }
        }

        public void CheckForClothes(Player player)
        {
            // The target is the job's required tier, or Tier1 when the job needs none; the
            // threshold is that item's price plus 50.
            ClothesType clothesNeeded = player.CurrentJob.RequiredClothes == ClothesType.None ? ClothesType.Tier1 : player.CurrentJob.RequiredClothes;
            int clothesPrice = _levelManager.ItemManager.GetClothesItem(clothesNeeded).Price + 50;
            // A player who cannot afford clothes and has already gone a week or more without them
            // is asked for money at once.
            if (player.Wallet.Funds < clothesPrice && player.Clothes.WeeksNaked > 0)
            {
                _levelManager.ActivityManager.PushMoneyForClothesActivity(player, clothesPrice);
            }
            else if (player.Wallet.Funds < clothesPrice)
            {
                // A player who owns clothes below the needed tier and cannot cover the threshold
                // even with the bank deposit gets the money notice only on every second such week:
                // the first one sets WrongClothes, the next pushes the notice and clears it.
                if (player.Clothes.Current < clothesNeeded && player.Clothes.Current != ClothesType.None && (player.Wallet.Funds + player.BankDeposit) < clothesPrice)
                {
                    if (player.Clothes.WrongClothes)
                    {
                        _levelManager.ActivityManager.PushMoneyForClothesActivity(player, clothesPrice);
                        player.Clothes.WrongClothes = false;
                    }
                    else
                    {
                        player.Clothes.WrongClothes = true;
                    }
                }
            }

            if (player.Clothes.PlayerNeedsNewClothes())
            {
                _levelManager.ActivityManager.PushActivity(player, ActivityType.NeedNewClothes);
            }
        }

        /// <summary>
        /// Asks you to pay the loan every 4 weeks if you have an active loan
        /// </summary>
        /// <param name="player">The player</param>
        public void CheckForLoan(Player player)
        {
            // The week number used is WeekCount + 1, so the notice comes when WeekCount is 3, 7,
            // 11 and so on.
            if (player.LoanDept > 0 && (_levelManager.WeekManager.WeekCount + 1) % 4 == 0)
            {
                _levelManager.ActivityManager.PushActivity(player, ActivityType.LoanDeptIncreased);
            }
        }

        //return true if player can buy the culture
        public GameEvent CanBuyCulture()
        {
            return CanBuyCulture(CurrentPlayer);
        }

        /// <summary>
        /// A player may hold only one culture item at a time.
        /// </summary>
        static GameEvent CanBuyCulture(Player player)
        {
            if (player.CurrentCulture != null)
            {
                return new GameEvent(false, GameEventType.AlreadyHasCulture);
            }

            return new GameEvent(true);
        }

        public GameEvent HasInvestment(InvestmentItem item)
        {
            if (CurrentPlayer.PlayerInvestments.HasInvestment(item.Id))
            {
                return new GameEvent(false, GameEventType.AlreadyHasInvestment);
            }

            return new GameEvent(true);
        }

        //return true if player can buy the time
        public GameEvent HasTimeForEvent()
        {
            return HasTimeForEvent(CurrentPlayer);
        }

        /// <summary>
        /// Zero or negative time left fails and also shows an angry emotion on the player's avatar.
        /// </summary>
        static GameEvent HasTimeForEvent(Player player)
        {
            if (player.TimePiece.TimeLeft <= 0)
            {
                EventManager.Instance.ShowEmotionForPlayer(EmotionType.Angry);
                return new GameEvent(false, GameEventType.NotEnoughTime);
            }

            return new GameEvent(true);
        }

        //pay for the event
        public void SpendTimeOnEvent(int duration)
        {
            SpendTimeOnEvent(CurrentPlayer, duration);
        }

        /// <summary>
        /// Time is taken from the given player's TimePiece, but the shared board clock moves as
        /// well; running out is reported only when TimeLeft lands exactly on 0.
        /// </summary>
        public void SpendTimeOnEvent(Player player, int duration)
        {
            player.TimePiece.SpendTime(duration);
            _levelManager.MapManager.ClockManager.IncrementClock(duration);
            if (player.TimePiece.TimeLeft == 0)
            {
                _levelManager.EventManager.PlayerRanOutOfTime(player);
            }
        }

        //return true if player can pay for the item
        public GameEvent CanPayForHexItem(HexItem item)
        {
            //check if player has bought too many hexes
            if (CurrentPlayer.HexBoughtCount > 1)
            {
                return new GameEvent(false, GameEventType.TooManyHexes);
            }

            //check price
            if (item.Price > 0 && CurrentPlayer.Wallet.Funds < item.Price)
            {
                TriggerPlayerEmotion(EmotionType.Sad);
                return new GameEvent(false, GameEventType.NotEnoughFunds);
            }

            //check health
            int hexHealthDifficulty = (_levelManager.WeekManager.WeekCount / 10 + 1);
            int HealthDifficulty = hexHealthDifficulty * item.HealthPrice;
            if (item.HealthPrice != 0 && CurrentPlayer.Health.Score < -HealthDifficulty)
            {
                return new GameEvent(false, GameEventType.NotEnoughHealth);
            }

            //check happiness
            int HappinessDifficulty = hexHealthDifficulty * item.HappinessPrice;
            if (item.HappinessPrice != 0 && CurrentPlayer.Happiness.Score < -HappinessDifficulty)
            {
                return new GameEvent(false, GameEventType.NotEnoughHappiness);
            }

            return new GameEvent(true);
        }

        /// <summary>
        /// Transport works as a ladder: a bus pass is refused when the player has any transport, a
        /// scooter is refused when they already have a scooter or the electric car, and the car is
        /// refused only when they already have it. A phone is refused if any phone is owned, and an
        /// unknown id is reported as not available.
        /// </summary>
        public GameEvent CanBuyStartupItem(int itemId)
        {
            GameEvent gameEvent = null;
            switch (itemId)
            {
                case BusPassId:
                    if (CurrentPlayer.Inventory.CurrentTransport == TransportationType.Bus)
                    {
                        gameEvent = new GameEvent(false, GameEventType.AlreadyHasItem);
                    }
                    else if (CurrentPlayer.Inventory.CurrentTransport != TransportationType.None)
                    {
                        gameEvent = new GameEvent(false, GameEventType.HasBetterTransport);
                    }

                    break;

                case ElectricScooterId:

                    if (CurrentPlayer.Inventory.CurrentTransport == TransportationType.Scooter)
                    {
                        gameEvent = new GameEvent(false, GameEventType.AlreadyHasItem);
                    }
                    else if (CurrentPlayer.Inventory.CurrentTransport == TransportationType.ElectricCar)
                    {
                        gameEvent = new GameEvent(false, GameEventType.HasBetterTransport);
                    }

                    break;

                case ElectricCarId:

                    if (CurrentPlayer.Inventory.CurrentTransport == TransportationType.ElectricCar && CurrentPlayer.Inventory.CurrentTransport == TransportationType.ElectricCar)
                    {
                        gameEvent = new GameEvent(false, GameEventType.AlreadyHasItem);
                    }

                    break;

                case VexPhoneId:

                    if (CurrentPlayer.Inventory.CurrentPhone != VexPhoneType.None)
                    {
                        gameEvent = new GameEvent(false, GameEventType.AlreadyHasItem);
                    }

                    break;

                default:
                    gameEvent = new GameEvent(false, GameEventType.NotAvailable);
                    break;
            }

            // A null result means no rule rejected the item, so success is returned.
            return gameEvent ?? new GameEvent(true);
        }

        /// <summary>
        /// With a phone the bank deposit adds to spendable money. Funds must also be above zero, so
        /// a player with nothing cannot take even a free item here.
        /// </summary>
        public GameEvent CanPayForItem(int price)
        {
            int funds = CurrentPlayer.Wallet.Funds;
            if (CurrentPlayer.Inventory.CurrentPhone != VexPhoneType.None)
            {
                funds += CurrentPlayer.BankDeposit;
            }

            if (funds > 0 && funds >= price)
            {
                return new GameEvent(true);
            }

            var gameEvent = new GameEvent(false, GameEventType.NotEnoughFunds);
            TriggerPlayerEmotion(EmotionType.Sad);
            return gameEvent;
        }

        //pay for the item
        public void PayForItem(int price, bool payingRent = false)
        {
            if (CurrentPlayer.Inventory.CurrentPhone != VexPhoneType.None || payingRent)
            {
                int diff = price - CurrentPlayer.Wallet.Funds;
                if (diff > 0)
                {
                    diff = Mathf.Clamp(diff, 1, CurrentPlayer.BankDeposit);
                    CurrentPlayer.BankDeposit = CurrentPlayer.BankDeposit - diff;
                    CurrentPlayer.Wallet.RemoveAllFunds();
                }
                else
                {
                    CurrentPlayer.Wallet.RemoveFunds(price);
                }
            }
            else
            {
                CurrentPlayer.Wallet.RemoveFunds(price);
            }
        }

        /// <summary>
        /// An already finished degree is refused; otherwise finishing either the main prerequisite
        /// or a set alternative one is enough.
        /// </summary>
        public GameEvent CanGetTheEducation(Education education)
        {
            if (CurrentPlayer.Educations.HasFinished(education.Type))
            {
                return new GameEvent(false, GameEventType.AlreadyFinishedDegree);
            }

            bool prerequisit = education.AltPrerequisit != EducationType.None && CurrentPlayer.Educations.HasFinished(education.AltPrerequisit);

            if (CurrentPlayer.Educations.HasFinished(education.Prerequisit) || prerequisit)
            {
                return new GameEvent(true);
            }

            return new GameEvent(false, GameEventType.RequirementEducationNotMet);
        }

        public void AddEducation(Education education)
        {
            AddEducation(CurrentPlayer, education);
        }

        /// <summary>
        /// Adds an unstarted degree only if the player has no degree of that type, so calling it
        /// twice is harmless.
        /// </summary>
        public void AddEducation(Player player, Education education)
        {
            if (!player.Educations.HasDegree(education.Type))
            {
                Degree degree = new Degree(education);
                player.Educations.Add(degree);
            }
        }

        public void Study(Education education)
        {
            Study(CurrentPlayer, education);
        }

        /// <summary>
        /// Each call adds one step of progress, creating the degree first if needed, and marks it
        /// finished once progress reaches MaxLevel. Example: with MaxLevel 3 the third call
        /// finishes it.
        /// </summary>
        public void Study(Player player, Education education)
        {
            if (!player.Educations.HasDegree(education.Type))
            {
                player.Educations.Add(new Degree(education));
            }

            player.Educations.AddToProgress(education.Type);

            if (player.Educations.GetProgress(education.Type) >= education.MaxLevel)
            {
                player.Educations.SetFinished(education.Type);
            }
        }

        /// <summary>
        /// Checks run in a fixed order and the first failing one decides the message: same job,
        /// then education, then experience, then jobs barred for this player.
        /// </summary>
        public GameEvent CanGetTheJob(Job job)
        {
            if (CurrentPlayer.CurrentJob == job)
            {
                return new GameEvent(false, "k_message_already_have_job", GameEventType.AlreadyHaveJob);
            }

            if (!CurrentPlayer.Educations.HasFinished(job.RequiredEducation))
            {
                return new GameEvent(false, "k_message_not_enough_education", GameEventType.RequirementEducationNotMet);
            }

            if (!HasXpForJob(job))
            {
                return new GameEvent(false, "k_message_not_enough_experience", GameEventType.NotEnoughExperience);
            }

            if (CurrentPlayer.UnavailableJobIds.Contains(job.Id))
            {
                return new GameEvent(false, "k_message_job_not_available", GameEventType.JobNotAvailable);
            }

            return new GameEvent(true, "k_message_got_the_job", GameEventType.None);
        }

        public bool HasXpForJob(Job job)
        {
            return CurrentPlayer.JobExperience.HasExperience(job.JobRequirementField.Level);
        }

        public void AddTheJob(Job job)
        {
            AddTheJob(CurrentPlayer, job);
        }

        public void AddTheJob(Player player, Job job)
        {
            player.CurrentJob = job;
        }

        public void EatFoodItem(int id, int health, int happy, bool stopsHunger)
        {
            EatFoodItem(CurrentPlayer, id, health, happy, stopsHunger);
        }

        /// <summary>
        /// Food that stops hunger marks the player as fed and records it for the fries-streak
        /// check. Eating anything other than the combo or the fries adds -1 to the matching
        /// only-eat missions. Food that does not stop hunger counts as medicine for stress instead.
        /// </summary>
        void EatFoodItem(Player player, int id, int health, int happy, bool stopsHunger)
        {
            if (stopsHunger)
            {
                player.HasEaten = true;
                player.EatenItems.Add(new FoodStorage.EdibleItem(id, health));

                if (id != ItemIds.CluckerBearCombo)
                {
                    _levelManager.PlayerManager.AddToMission(player, MissionType.OnlyEatBearCombos, -1);
                }

                if (id != ItemIds.CluckerFries)
                {
                    _levelManager.PlayerManager.AddToMission(player, MissionType.OnlyEatFries, -1);
                }
            }
            else
            {
                player.Stress.Medicated = true;
            }

            // The healthiest-eating mission gets the health value with no item filter, while the
            // eat-X mission gets 1 only when its ItemId matches this id.
            AddToMission(player, MissionType.AteTheHealthiest, health, -1);
            AddToMission(player, MissionType.EatXOfItem, 1, id);
            AddToHealth(player, health);
            AddToHappiness(player, happy);
        }

        //Move player
        public void SetPlayerLocation(BuildingType buildingType)
        {
            SetPlayerLocation(CurrentPlayer, buildingType);
        }

        public void SetPlayerLocation(Player player, BuildingType buildingType)
        {
            player.CurrentLocation = buildingType;
        }

        public void AnimateToBuilding(BuildingType target, int timeCost)
        {
            AnimateToBuilding(CurrentPlayer, target, timeCost);
        }

        /// <summary>
        /// When the player is already at the target, the move costs time but has no walk, and the
        /// building menu opens at once. Otherwise the avatar walks a planned path and the clock is
        /// moved forward over the same length of time as the walk.
        /// </summary>
        public void AnimateToBuilding(Player player, BuildingType target, int timeCost)
        {
            if (player.CurrentLocation == target) //no need to jump if on same building
            {
                //jump time
                _levelManager.PlayerManager.SpendTimeOnEvent(timeCost);
                _levelManager.BuildingManager.ShowBuildingMenu(target);
                _levelManager.EventManager.ActionReceiver.PlayerOpenBuilding(target);
                return;
            }

            DirectionType direction = _levelManager.MapManager.GetPathToBuilding(player.CurrentLocation, target);
            Journey journey = _levelManager.MapManager.CreateJourney(player.AvatarType, player.CurrentLocation, target, direction);
            _levelManager.MapManager.Avatars[player.AvatarType].SetAnimation(true);
            _levelManager.MapManager.AnimateAvatarToBuilding(journey, player, timeCost);

            //jump clock
            float LearpTime = journey.TotalDistance * MapManager.AvatarMapSpeed;
            _levelManager.MapManager.ClockManager.IncrementClock(timeCost, LearpTime);
        }

        /// <summary>
        /// The player can work only in clothes that satisfy the job's requirement.
        /// </summary>
        public GameEvent CanPerformWork(BuildingType buildingType)
        {
            if (!CurrentPlayer.Clothes.CompareClothes(CurrentPlayer.CurrentJob.RequiredClothes))
            {
                return new GameEvent(false, GameEventType.HasNoClothes);
            }

            return new GameEvent(true);
        }

        //add money from your job
        public void AddFundsFromWork(int money)
        {
            AddFundsFromWork(CurrentPlayer, money);
        }

        /// <summary>
        /// Unpaid rent is taken out of pay before it reaches the wallet, and slot 0's avatar shows
        /// the deducted amount with a sad face. Example: with 40 deducted from 100 pay, 60 reaches
        /// the wallet.
        /// </summary>
        public void AddFundsFromWork(Player player, int money)
        {
            if (player.Rent.OwesRent())
            {
                int deductible = player.Rent.GetRentDeductible(money);
                player.Rent.PayOwedRent(deductible);
                money -= deductible;
                _playerWidgets[0].ShowTalkBubble("k_message_bank_deducted_salary", "" + deductible);
                _playerWidgets[0].TriggerAvatarAnimation(EmotionType.Sad);
            }

            AddFunds(player, money);
        }

        public void AddFunds(int money)
        {
            AddFunds(CurrentPlayer, money);
        }

        public void AddFunds(Player player, int money)
        {
            player.Wallet.AddFunds(money);
        }

        public void AddToHealth(int value)
        {
            AddToHealth(CurrentPlayer, value);
        }

        public static void AddToHealth(Player player, int value)
        {
            player.Health.AddScore(value);
        }

        public void AddToHappiness(int value)
        {
            AddToHappiness(CurrentPlayer, value);
        }

        public static void AddToHappiness(Player player, int value)
        {
            player.Happiness.AddScore(value);
        }

        public void AddXp()
        {
            AddXp(CurrentPlayer);
        }

        public void AddXp(Player player)
        {
            player.JobExperience.IncreaseXp(player.CurrentJob);
        }

        public GameEvent CanBuyAppliance(ApartmentItem apartmentItem)
        {
            //check if player already owns this appliance
            GameEvent gameEvent;
            if (!CurrentPlayer.Appliances.HasAppliance(apartmentItem.Id))
            {
                gameEvent = new GameEvent(true);
            }
            else
            {
                gameEvent = new GameEvent(false, GameEventType.AlreadyHasItem);
            }

            return gameEvent;
        }

        public void AddAppliance(ApartmentItem apartmentItem)
        {
            AddAppliance(CurrentPlayer, apartmentItem);
        }

        /// <summary>
        /// Besides storing the item, its happiness and health effects are applied once, and buying
        /// the refrigerator turns on food storage features through HasFridge.
        /// </summary>
        public void AddAppliance(Player player, ApartmentItem apartmentItem)
        {
            player.Appliances.Add(apartmentItem);
            AddToHappiness(player, apartmentItem.Happiness);
            AddToHealth(player, apartmentItem.HealthEffect);

            if (apartmentItem.Id == ItemManager.RefrigeratorId)
            {
                player.FoodStorage.HasFridge = true;
            }
        }

        //in game event
        public void SetClothes(ClothesItem clothes)
        {
            SetClothes(CurrentPlayer, clothes);
        }

        /// <summary>
        /// Updates both the player's data and slot 0's avatar, shown in street clothes.
        /// </summary>
        public void SetClothes(Player player, ClothesItem clothes)
        {
            player.Clothes.ChangeClothes(clothes);
            _playerWidgets[0].ChangeClothes(clothes.Type, BuildingType.None);
        }

        //just change the avatar
        public void UpdateAvatarClothes(BuildingType buildingType = BuildingType.None)
        {
            _playerWidgets[0].UpdateAvatar(CurrentPlayer, buildingType);
        }

        public void AddToBankDeposit(int money)
        {
            AddToBankDeposit(CurrentPlayer, money);
        }

        /// <summary>
        /// Every deposit change can unlock a savings achievement, so the check runs after each
        /// addition.
        /// </summary>
        public static void AddToBankDeposit(Player player, int money)
        {
            player.BankDeposit += money;
            AchievementManager.Instance.CheckDepositAchievements(player);
        }

        /// <summary>
        /// Withdrawals must be positive and no larger than the deposit.
        /// </summary>
        public GameEvent CanRemoveFromBankDeposit(int money)
        {
            if (money > 0 && CurrentPlayer.BankDeposit >= money)
            {
                return new GameEvent(true);
            }

            return new GameEvent(false, GameEventType.NotEnoughFunds);
        }

        public void RemoveFromBankDeposit(int money)
        {
            RemoveFromBankDeposit(CurrentPlayer, money);
        }

        public static void RemoveFromBankDeposit(Player player, int money)
        {
            // Math.Abs makes a negative amount subtract as well, so this call can only lower the
            // deposit.
            player.BankDeposit = player.BankDeposit - Math.Abs(money);
        }

        /// <summary>
        /// Only one loan at a time, and the amount must be at least 1.
        /// </summary>
        public GameEvent CanGetLoan(int amount)
        {
            if (CurrentPlayer.LoanDept > 0)
            {
                return new GameEvent(false, GameEventType.AlreadyHasLoan);
            }

            if (amount < 1)
            {
                return new GameEvent(false, GameEventType.NotEnoughFunds);
            }

            return new GameEvent(true);
        }

        public void AddToBankLoanDept(int amount)
        {
            AddToBankLoanDept(CurrentPlayer, amount);
        }

        public static void AddToBankLoanDept(Player player, int amount)
        {
            player.LoanDept += amount;
        }

        public GameEvent HasLoan()
        {
            if (CurrentPlayer.LoanDept > 0)
            {
                return new GameEvent(true);
            }

            return new GameEvent(false, GameEventType.DontHaveLoan);
        }

        public GameEvent CanPayLoan(int amount)
        {
            if (CurrentPlayer.Wallet.Funds >= amount)
            {
                return new GameEvent(true);
            }

            return new GameEvent(false, GameEventType.NotEnoughFunds);
        }

        /// <summary>
        /// Rent may use the wallet and the deposit even without a phone; PayForItem with payingRent
        /// true draws on the deposit the same way.
        /// </summary>
        public GameEvent CanPayRent(int amount)
        {
            if (CurrentPlayer.Wallet.Funds + CurrentPlayer.BankDeposit >= amount)
            {
                return new GameEvent(true);
            }

            return new GameEvent(false, GameEventType.NotEnoughFunds);
        }

        public void RemoveFromBankLoanDept(int amount)
        {
            RemoveFromBankLoanDept(CurrentPlayer, amount);
        }

        public static void RemoveFromBankLoanDept(Player player, int amount)
        {
            player.LoanDept -= amount;
        }
        
        public void Relax()
        {
            Relax(CurrentPlayer);
        }
        
        /// <summary>
        /// Relaxing adds the apartment's base happiness plus points for each appliance by price: up
        /// to 200 adds 1, up to 500 adds 2, above that adds 3. FancyHousing first adds one point
        /// per appliance. Example: FancyHousing with items priced 150 and 600 gives 2 + 1 + 3 = 6
        /// on top of the base.
        /// </summary>
        public void Relax(Player player)
        {
            var appliances = player.Appliances.GetAll();
            int notFreeApplianceCounter = player.CurrentApartment.BuildingType == BuildingType.FancyHousing ? player.Appliances.GetApplianceCount() : 0;
            foreach (ApartmentItem appliance in appliances)
            {
                if (appliance.Price <= 200)
                {
                    notFreeApplianceCounter++;
                }
                else if (appliance.Price <= 500)
                {
                    notFreeApplianceCounter += 2;
                }
                else
                {
                    notFreeApplianceCounter += 3;
                }
            }
            
            int addition = player.CurrentApartment.Happiness + notFreeApplianceCounter;
            AddToHappiness(player, addition);
            
            // The mission update goes through the one-argument overload, which credits
            // CurrentPlayer rather than the player passed in.
            AddToMission(MissionType.MostHappinessFromRelaxing, addition);

            _playerWidgets[0].TriggerAvatarAnimation(EmotionType.Happy);
        }
        
        public GameEvent CanStoreFood(RefrigeratorFoodItem item)
        {
            // Refused when the storage would go over FoodStorage.MaxStorage after adding the whole
            // quantity; a partial fill is not offered.
            if (CurrentPlayer.FoodStorage.GetFoodCount() + item.Quantity > FoodStorage.MaxStorage)
            {
                return new GameEvent(false, null, GameEventType.FullFoodStorage);
            }

            return new GameEvent(true);
        }

        public void AddFoodToStorage(int id, int quantity, int healthEffect)
        {
            AddFoodToStorage(CurrentPlayer, id, quantity, healthEffect);
        }

        public void AddFoodToStorage(Player player, int id, int quantity, int healthEffect)
        {
            player.FoodStorage.AddMany(quantity, id, healthEffect);
        }

        public void AddToLotteryTickets()
        {
            AddToLotteryTickets(CurrentPlayer);
        }

        /// <summary>
        /// The current week is recorded in BoughtLottoInWeek only the first time, so buying several
        /// tickets in one week adds one entry.
        /// </summary>
        public void AddToLotteryTickets(Player player)
        {
            player.LotteryTickets++;
            player.ExtraData.TotalLotteryTicketsBought++;

            if (!player.ExtraData.BoughtLottoInWeek.Contains(_levelManager.WeekManager.WeekCount))
            {
                player.ExtraData.BoughtLottoInWeek.Add(_levelManager.WeekManager.WeekCount);
            }
        }

        public void DoWorkout(int value)
        {
            DoWorkout(CurrentPlayer, value);
        }

        public void DoWorkout(Player player, int value)
        {
            AddToHealth(player, value);
            TriggerPlayerEmotion(player, EmotionType.Happy);
            player.WorkoutCount++;
        }

        public void PayDueRent()
        {
            PayDueRent(CurrentPlayer);
        }

        public static void PayDueRent(Player player)
        {
            player.Rent.PayRent();
        }

        public GameEvent HasClothesForStudying()
        {
            if(CurrentPlayer.Clothes.IsNaked())
            {
                return new GameEvent(false, GameEventType.HasClothesForStudying);
            }
            
            return new GameEvent(true);
        }

        public void TriggerPlayerEmotion(EmotionType emotionType)
        {
            TriggerPlayerEmotion(CurrentPlayer, emotionType);
        }

        /// <summary>
        /// The avatar plays the emotion only if the player is paired with a widget; otherwise
        /// nothing happens.
        /// </summary>
        public void TriggerPlayerEmotion(Player player, EmotionType emotionType)
        {
            if (_widgetByPlayerOrder.ContainsKey(player.Order))
            {
                _widgetByPlayerOrder[player.Order].TriggerAvatarAnimation(emotionType);
            }
        }

        //used when players leave the game
        public void ShowWidgetNumber(int number, bool show)
        {
            _playerWidgets[number].gameObject.SetActive(show);
        }

        public void OpenPlayerWidget()
        {
            _playerWidgets[0].OpenWidget();
        }

        /// <summary>
        /// Closing also hides the current player's pet widget, which ShowInformationWindow had
        /// shown.
        /// </summary>
        public void ClosePlayerWidget()
        {
            _playerWidgets[0].CloseWidget();
            ShowPetWidget(CurrentPlayer, false);
        }

        public void TriggerPlayerTalkBubble(string term)
        {
            TriggerPlayerTalkBubble(CurrentPlayer, term);
        }

        public void TriggerPlayerTalkBubble(Player player, string term)
        {
            if (_widgetByPlayerOrder.ContainsKey(player.Order))
            {
                _widgetByPlayerOrder[player.Order].ShowTalkBubble(term);
            }
        }

        public void PlayerWidgetConnectionGood(Player player)
        {
            if (_widgetByPlayerOrder.ContainsKey(player.Order))
            {
                _widgetByPlayerOrder[player.Order].ConnectionGood();
            }
        }

        public void PlayerWidgetConnectionNeutral(Player player)
        {
            if (_widgetByPlayerOrder.ContainsKey(player.Order))
            {
                _widgetByPlayerOrder[player.Order].ConnectionNeutral();
            }
        }

        public void PlayerWidgetConnectionBad(Player player)
        {
            if (_widgetByPlayerOrder.ContainsKey(player.Order))
            {
                _widgetByPlayerOrder[player.Order].ConnectionBad();
            }
        }

        /// <summary>
        /// If the sender's origin does not match where this client has the player, the local
        /// location wins and the time cost is worked out again for that route. A move to the
        /// building the player is already in spends time and reports the action finished, since no
        /// walk animation will finish it.
        /// </summary>
        public void AnimateToBuildingOnline(Player player, BuildingType origin, BuildingType target, int timeCost)
        {
            if (origin != player.CurrentLocation)
            {
                origin = player.CurrentLocation;
                timeCost = EventManager.Instance.CalculateMovementTimeCost(origin, target);
            }

            if (player.CurrentLocation == target) //no need to jump if on same building
            {
                //jump time
                _levelManager.PlayerManager.SpendTimeOnEvent(timeCost);
                NetworkManager.Instance.FinishedAction();
            }
            else
            {
                DirectionType direction = _levelManager.MapManager.GetPathToBuilding(origin, target);
                Journey journey = _levelManager.MapManager.CreateJourney(player.AvatarType, origin, target, direction);
                _levelManager.MapManager.Avatars[player.AvatarType].SetAnimation(true);
                _levelManager.MapManager.AnimateAvatarToBuilding(journey, player, timeCost);

                //jump clock
                float learpTime = journey.TotalDistance * MapManager.AvatarMapSpeed;
                _levelManager.MapManager.ClockManager.IncrementClock(timeCost, learpTime);
            }
        }

        public void MarkPlayerReady(string id)
        {
            _levelManager.Game.PlayerShepherd.GetPlayer(id).IsReady = true;
        }

        /// <summary>
        /// True only when every player is ready; an empty player list also gives true.
        /// </summary>
        public bool CheckIfReadyForMultiplayerGame()
        {
            List<Player> players = _levelManager.Game.PlayerShepherd.GetPlayers();
            foreach (Player player in players)
            {
                if (!player.IsReady)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Picks this week's sale items: 0 to 2 random appliances and then 0 to 2 random furniture
        /// items, since the integer Random.Range excludes its top value. A repeated pick is
        /// skipped, so fewer items can result, and last week's list is cleared first.
        /// </summary>
        public void CheckApplianceSales(Player player)
        {
            //get da lists
            List<ApartmentItem> appliances = _levelManager.ItemManager.ApartmentItems;
            List<ApartmentItem> furnitures = _levelManager.ItemManager.FurnitureItems;
            int appCount = appliances.Count;
            int furCount = furnitures.Count;

            //DETERMINE AMOUNT
            int amount = Random.Range(0, 3); //0 - 2

            player.Sales.Clear();
            for (int i = 0; i < amount; i++)
            {
                ApartmentItem apartment = appliances[Random.Range(0, appCount)];
                if (!player.Sales.Contains(apartment.Id))
                {
                    player.Sales.Add(apartment.Id);
                }
            }

            amount = Random.Range(0, 3); //0 - 2
            for (int i = 0; i < amount; i++)
            {
                ApartmentItem furniture = furnitures[Random.Range(0, furCount)];
                if (!player.Sales.Contains(furniture.Id))
                {
                    player.Sales.Add(furniture.Id);
                }
            }
        }

        /// <summary>
        /// Ignored once the end screen is up. The widget at the new player count, the last slot in
        /// use, is hidden. If the leaving player held the turn, the index is lowered by one so the
        /// increment in SwitchPlayers lands on the player who moved into the removed index.
        /// </summary>
        public void RemovePlayer(string playerId)
        {
            if (_levelManager.EndScreenController.IsVisible)
            {
                return;
            }

            _levelManager.Game.PlayerShepherd.RemovePlayer(playerId);
            _levelManager.Game.PlayerCount--;

            _playerWidgets[_levelManager.Game.PlayerCount].gameObject.SetActive(false);

            if (CurrentPlayer.Id == playerId)
            {
                // The removed player was last in order when their index equals the new count;
                // example: 3 players, index 2 leaves, count becomes 2, so isLastPlayer is true and
                // the week ends.
                bool isLastPlayer = _levelManager.Game.PlayerCount == _currentPlayerNum;
                _currentPlayerNum--;
                SetNextPlayer("", true, isLastPlayer);
            }

            RegisterTokens();
            PairPlayersWithWidgets(false);
        }

        /// <summary>
        /// Takes the player's Order as the turn index, which only matches the list when Order
        /// equals list position.
        /// </summary>
        public void SetCurrentPlayer(string playerId)
        {
            CurrentPlayer = _levelManager.Game.PlayerShepherd.GetPlayer(playerId);
            _currentPlayerNum = CurrentPlayer.Order;
        }

        /// <summary>
        /// Only the shown avatar changes: the current clothes tier is drawn in that building's work
        /// outfit, and the player's data stays the same.
        /// </summary>
        public void ChangeToWorkClothes(BuildingType type)
        {
            _playerWidgets[0].ChangeClothes(CurrentPlayer.Clothes.Current, type);
        }

        public void ChangeToStreetClothes()
        {
            _playerWidgets[0].ChangeClothes(CurrentPlayer.Clothes.Current, BuildingType.None);
        }

        public GameEvent CanBuyPet(PetItem item)
        {
            if (CurrentPlayer.CurrentPet.Info.Type == PetType.None)
            {
                return new GameEvent(true);
            }

            return new GameEvent(false, GameEventType.AlreadyHasPet);
        }

        public void SetPet(PetItem item)
        {
            // The pet's data comes from PetManager.PetInfos, indexed by the item's PetId.
            CurrentPlayer.CurrentPet.BoughtPet(_levelManager.PetManager.PetInfos[item.PetId]);
        }

        /// <summary>
        /// Requires a pet and fewer food units than PetManager.MaxPetFoodCount.
        /// </summary>
        public GameEvent CanBuyPetFood()
        {
            if (!CurrentPlayer.CurrentPet.HasPet())
            {
                return new GameEvent(false, GameEventType.DontHavePet);
            }

            if (CurrentPlayer.CurrentPet.FoodCount < PetManager.MaxPetFoodCount)
            {
                return new GameEvent(true);
            }

            return new GameEvent(false, GameEventType.FullPetFoodStorage);
        }

        public void BoughtPetFood(Item item)
        {
            // The flag tells the pet that the ultra pet food was bought, as opposed to the regular
            // food.
            CurrentPlayer.CurrentPet.BoughtPetFood(item.Id == ItemIds.MallUltraPetFood);
        }

        /// <summary>
        /// The pet panel is shown for a living pet, or for a player whose pet was killed.
        /// </summary>
        public void ShowPetWidget(Player player, bool value)
        {
            if (player.CurrentPet.Info.Type != PetType.None || player.CurrentPet.HasKilledPet)
            {
                _widgetByPlayerOrder[player.Order].PetWidget.ShowPet(player, value);
            }
        }

        void TestRandomScores(Player player)
        {
        }

        public void AddToMission(MissionType missionType, int value = 1, int itemId = -1)
        {
            AddToMission(CurrentPlayer, missionType, value, itemId);
        }

        /// <summary>
        /// Updates only the first mission of the given type, since the loop stops after it; for
        /// EatXOfItem, missions for other items are skipped until one matches the id. Best-balance
        /// and lowest-stress missions keep the largest value, fastest-finish and mugged-value
        /// missions keep the smallest, and all others add up.
        /// </summary>
        public void AddToMission(Player player, MissionType missionType, int value = 1, int itemId = -1)
        {
            foreach (PlayerMission playerMission in player.Missions.Values)
            {
                GameMission mission = _levelManager.MissionManager.MissionStorage.GetItem(playerMission.Id);
                if (mission.Type == missionType)
                {
                    switch (missionType)
                    {
                        case MissionType.EatXOfItem:
                            if (mission.ItemId != itemId)
                            {
                                continue;
                            }

                            playerMission.Value += value;
                            break;

                        case MissionType.LowestStress:
                        case MissionType.MostBankCashInWeek:
                            playerMission.Value = Math.Max(playerMission.Value, value);
                            break;
                            
                        case MissionType.FastestToFinishTheRound:
                        case MissionType.MuggedTheMostValue:
                            playerMission.Value = Math.Min(playerMission.Value, value);
                            break;
                            
                        default:
                            playerMission.Value += value;
                            break;
                    }

                    break;
                }
            }
        }

        /// <summary>
        /// Applies a purchase already cleared by CanBuyStartupItem: a transport replaces the
        /// current one, and unknown ids change nothing.
        /// </summary>
        public void BuyingStartupItem(int itemId)
        {
            switch (itemId)
            {
                case BusPassId:
                    CurrentPlayer.Inventory.CurrentTransport = TransportationType.Bus;
                    break;

                case ElectricScooterId:
                    CurrentPlayer.Inventory.CurrentTransport = TransportationType.Scooter;
                    break;

                case ElectricCarId:
                    CurrentPlayer.Inventory.CurrentTransport = TransportationType.ElectricCar;
                    break;

                case VexPhoneId:
                    CurrentPlayer.Inventory.CurrentPhone = VexPhoneType.VexPhone;
                    break;
            }
        }
    }
}
