/*
 * Runs the end-of-game score screen, from slide-in to the final ranked podiums. Show activates the
 * wrapper and calls Initialize, which builds one PlayerContainer per player with capped category
 * scores and mission bonuses, then slides the background and clouds in. When the clouds land,
 * LetTheGamesBeginCor plays the timeline: the five stat categories are animated for all players,
 * then each mission's winners one at a time, and finally the podiums are refilled from _players
 * sorted by TotalScore. TotalScore grows only inside IncreaseScore as each bar's counter finishes.
 * _players, _winners, _winningCondition, _difficultyScalar and _playerCount are set in Initialize
 * and read by every animation method, so Initialize must run before any of them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using DG.Tweening;
using Game;
using I2.Loc;
using Items;
using Players;
using Sirenix.OdinInspector;
using TMPro;
using Types;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Utils;
using Mathf = UnityEngine.Mathf;
using Random = UnityEngine.Random;

namespace Level
{
    public class EndScreenController : MonoBehaviour
    {
        /// <summary>
        /// Y targets used by AnimateOutAvatars to drop each pedestal, avatar area and score group
        /// below the screen.
        /// </summary>
        private const float LowestPedestalPosition = -1447f;
        private const float LowestAvatarPosition = -590f;
        private const float LowestScorePosition = -648f;
        
        /// <summary>
        /// Y targets used by AnimateInAvatars; bars then raise the score group and pedestal from
        /// these values.
        /// </summary>
        private const float StartingPedestalPosition = -800f;
        private const float StartingAvatarPosition = 58f;
        private const float StartingScorePosition = 0f;
        
        /// <summary>
        /// Resting Y of the two clouds once Show's one-second slide ends.
        /// </summary>
        private const float LeftCloudEndPosition = -280f;
        private const float RightCloudEndPosition = -221f;
        
        /// <summary>
        /// Y positions the score group and pedestal rise to over four seconds after the podiums are
        /// re-sorted.
        /// </summary>
        private const float FinalScorePosition = 464f;
        private const float FinalPedestalPosition = -336f;
        
        /// <summary>
        /// Y of the mission label panel when shown. ShowMenuAfterDelay also uses this value as its
        /// wait, in seconds, before forcing the menu button in.
        /// </summary>
        private const float MissionContainerPosition = 60;
        /// <summary>
        /// Y the mission panel slides to when hidden between missions and after the last one.
        /// </summary>
        private const float MissionContainerHiddenPosition = 300;
        private const float MainMenuButtonPosition = 177f;
        
        /// <summary>
        /// Bar height for a score equal to _difficultyScalar. A score of half that scalar gives a
        /// 39-unit bar.
        /// </summary>
        private const float MaxScoreBarSize = 78f;
        
        /// <summary>
        /// Seconds a full-size bar takes to grow; smaller bars scale down, so a quarter bar takes
        /// 0.25 s.
        /// </summary>
        private const float ScoreBarAnimationTime = 1f;
        /// <summary>
        /// With four players the last podium starts after 3 × 0.25 s and ends at 1.2 s, which is
        /// the wait the coroutine computes.
        /// </summary>
        private const float PodiumAnimationTime = 0.45f;
        private const float PodiumAnimationDelay = 0.25f;
        
        /// <summary>
        /// Also reused as a plain pause in several waits of the timeline, not only as the avatar
        /// tween length.
        /// </summary>
        private const float AvatarAnimationTime = 1.5f;
        private const float AvatarAnimationDelay = 0.25f;
        
        public GameObject Wrapper;
        public RectTransform Background;
        public RectTransform LeftCloud;
        public RectTransform RightCloud;
        public RectTransform Machine;

        /// <summary>
        /// Moved between MissionContainerPosition and MissionContainerHiddenPosition to show or
        /// hide the current mission text.
        /// </summary>
        public RectTransform MissionContainer;
        public TextMeshProUGUI MissionLabelTMP;
        public Localize MissionLabel;
        public LocalizationParamsManager MissionParamsManager;

        public Button MainMenuButton;

        public ScoreMachineController ScoreMachineController;
        
        public MissionManager MissionManager;
        public GameObject ParticleContainer;
        /// <summary>
        /// Indexed by slot. Initialize touches indices 0 to 3, so four entries are needed even with
        /// fewer players.
        /// </summary>
        public List<AvatarPodium> Podiums;

        /// <summary>
        /// Both token lists are indexed by Player.Order, not by slot.
        /// </summary>
        public List<Sprite> InnerTokenSprites;
        public List<Sprite> OuterTokenSprites;

        /// <summary>
        /// Both avatar sprite lists are indexed by (int)AvatarType.
        /// </summary>
        public List<Sprite> VictoryAvatarSprites;
        public List<Sprite> LoserAvatarSprites;

        /// <summary>
        /// Deactivated at the start of LetTheGamesBeginCor.
        /// </summary>
        public List<GameObject> ObjectsToHide;

        public bool IsVisible;

        /// <summary>
        /// Replaced by the real count in Initialize. Podium, token and score loops run up to this
        /// value.
        /// </summary>
        private int _playerCount = 4;
        private int _scoreIndex;
        /// <summary>
        /// Set to the win condition's Health goal. Every score is divided by it to get a bar
        /// fraction, so scores in other categories are scaled against the same health goal.
        /// </summary>
        private float _difficultyScalar;
        public LevelManager LevelManager;

        /// <summary>
        /// Score record for one player. Scores holds one entry per ScoreType value. TotalScore
        /// starts at zero and is built up by IncreaseScore during the animation. CompareTo orders
        /// by TotalScore, highest first.
        /// </summary>
        private class PlayerContainer : IComparable<PlayerContainer>
        {
            public readonly Player Player;
            public readonly int[] Scores;
            public int TotalScore;
            public bool IsVictorious;

            public PlayerContainer(Player player, Game.Difficulty.Condition winCondition, List<List<string>> missions, Game.Difficulty difficulty)
            {
                Player = player;
                // Eight slots, matching ScoreType from Health to Mission3.
                Scores = new int[8];

                // The pet category sums pet happiness and pet health, then is capped at the Health
                // goal below.
                var petScore = Player.CurrentPet.CurrentHappiness + Player.CurrentPet.CurrentHealth;
                // Scales the mission reward by the health goal: a goal of 1000 makes each won
                // mission worth 250, and a goal of 600 makes it worth 150.
                var value = winCondition.Health / 1000f;

                // Capping each category at its goal means overshooting adds nothing. It also makes
                // the later star check (score equals goal) true whenever the goal was reached.
                // Education is taken as returned, without a cap.
                Scores[0] = Mathf.Clamp(Player.Health.Score, 0, winCondition.Health);
                Scores[1] = difficulty.GetEducationScoreForPlayer(player, GameManager.Difficulty);
                Scores[2] = Mathf.Clamp(Player.Happiness.Score, 0, winCondition.Happiness);
                Scores[3] = Mathf.Clamp(Player.Wealth, 0, winCondition.Wealth);
                Scores[4] = Mathf.Clamp(petScore, 0, winCondition.Health);
                // Mission slots stay zero unless the loop below finds this player among that
                // mission's winners.
                Scores[5] = 0;
                Scores[6] = 0;
                Scores[7] = 0;

                TotalScore = 0;
                IsVictorious = false;

                // Entry i of missions is the winner id list for mission i and fills slot 5 + i, so
                // at most three lists fit in the eight-slot array.
                for (int i = 0; i < missions.Count; i++)
                {
                    foreach (var winner in missions[i])
                    {
                        // A repeated id in one winner list only rewrites the same value, so a
                        // mission is never counted twice.
                        if (winner == player.Id)
                        {
                            Scores[5 + i] = (int) (250 * value);
                        }
                    }
                }
            }

            /// <summary>
            /// Sorts in descending order: a higher total sorts earlier. Equal totals return 0, and
            /// List.Sort is not stable, so tied players may end up in either order.
            /// </summary>
            public int CompareTo(PlayerContainer other)
            {
                if (other == null) {
                    return 1;
                }
			
                if (other.TotalScore > TotalScore) {
                    return 1;
                }
                if (this.TotalScore > other.TotalScore) {
                    return -1;
                }
                return 0;
            }
        }

        /// <summary>
        /// Values double as indices into PlayerContainer.Scores. LetTheGamesBeginCor casts 0 to 4
        /// to reach the first five categories.
        /// </summary>
        public enum ScoreType
        {
            Health,
            Education,
            Happiness,
            Wealth,
            Pet,
            Mission1,
            Mission2,
            Mission3
        }

        private List<PlayerContainer> _players;
        private Difficulty.Condition _winningCondition;
        /// <summary>
        /// One list of winning player ids per mission, parallel to MissionManager.CurrentMissions.
        /// </summary>
        private List<List<string>> _winners;

        /// <summary>
        /// The main menu button leaves the level through LevelManager.QuitToMenu.
        /// </summary>
        private void Start()
        {
            MainMenuButton.onClick.AddListener(LevelManager.QuitToMenu);
        }

        /// <summary>
        /// Sets score-screen input mode, activates the UI and builds the data, then slides it in.
        /// LetTheGamesBeginCor starts only when the right cloud's one-second tween completes.
        /// ShowMenuAfterDelay starts at once and runs alongside it.
        /// </summary>
        public void Show()
        {
            LevelManager.InputOverlord.SetMenuMode(InputMenuMode.ScoreScreen);

            Wrapper.SetActive(true);

            Initialize();

            IsVisible = true;

            Background.DOAnchorPosY(0f, 1f);
            LeftCloud.DOAnchorPosY(LeftCloudEndPosition, 1f);
            RightCloud.DOAnchorPosY(RightCloudEndPosition, 1f).OnComplete(() =>
            {
                StartCoroutine(LetTheGamesBeginCor());
            });

            StartCoroutine(ShowMenuAfterDelay());
        }

        public void Initialize()
        {
            // Until the sort in LetTheGamesBeginCor, players[i], _players[i] and Podiums[i] all
            // refer to the same slot, because _players is filled in this order.
            var players = LevelManager.Game.PlayerShepherd.GetPlayers();
            _playerCount = players.Count;

            _players = new List<PlayerContainer>(_playerCount);
            _winningCondition = LevelManager.Difficulty.GetVictoryCondition(GameManager.Difficulty);
            // Winners must be known before the containers are built, because each constructor
            // reads them for the mission bonus.
            _winners = MissionManager.GetWinners(players);

            _difficultyScalar = _winningCondition.Health;

            ScoreMachineController.SetMissionData(MissionManager.CurrentMissions);

            AchievementManager.Instance.CheckEndGameAchievements(players);

            foreach (var player in players)
            {
                var container = new PlayerContainer(player, _winningCondition, _winners, LevelManager.Difficulty);
                _players.Add(container);
            }

            // Hides the slots beyond the player count; with two players, slots 2 and 3 are turned
            // off.
            for (int i = _playerCount; i < 4; i++)
            {
                Podiums[i].gameObject.SetActive(false);
            }

            for (int i = 0; i < _playerCount; i++)
            {
                var player = players[i];
                var podium = Podiums[i];

                // Offline the name label is hidden here. The name text is still written for every
                // slot after the sort.
                if (GameManager.IsOnline)
                {
                    podium.NameLabel.text = player.Name;
                }
                else
                {
                    podium.NameLabel.gameObject.SetActive(false);
                }

                // The avatar refresh waits 0.5 s. The Halloween skin forces Tier1 clothes and no
                // building instead of the player's own clothes and job location.
                StartCoroutine(Utils.Extensions.DoLate(() =>
                {
                    if (LevelManager.Game.GameSkin == GameSkin.Halloween)
                    {
                        podium.Avatar.UpdateAvatar(player.AvatarType, ClothesType.Tier1, BuildingType.None);
                    }
                    else
                    {
                        podium.Avatar.UpdateAvatar(player.AvatarType, player.Clothes.Current,
                            player.CurrentJob.Location);
                    }
                }, new WaitForSeconds(0.5f)));

                // Enables only the pet that matches the type, with its skin, and resets its slots
                // to setup pose. No pet shows an urn only if the pet was killed; any other value
                // throws.
                switch (player.CurrentPet.Info.Type)
                {
                    case PetType.Cat:
                        podium.Cat.gameObject.SetActive(true);
                        podium.Cat.Skeleton.SetSkin(player.CurrentPet.Info.SkinName);
                        podium.Cat.Initialize(false);
                        podium.Cat.Skeleton.SetSlotsToSetupPose();
                        break;
                    case PetType.Dog:
                        podium.Dog.gameObject.SetActive(true);
                        podium.Dog.Skeleton.SetSkin(player.CurrentPet.Info.SkinName);
                        podium.Dog.Initialize(false);
                        podium.Dog.Skeleton.SetSlotsToSetupPose();
                        break;
                    case PetType.Pig:
                        podium.Pig.gameObject.SetActive(true);
                        podium.Pig.Skeleton.SetSkin(player.CurrentPet.Info.SkinName);
                        podium.Pig.Initialize(false);
                        podium.Pig.Skeleton.SetSlotsToSetupPose();
                        break;
                    case PetType.Chicken:
                        podium.Chicken.gameObject.SetActive(true);
                        podium.Chicken.Skeleton.SetSkin(player.CurrentPet.Info.SkinName);
                        podium.Chicken.Initialize(false);
                        podium.Chicken.Skeleton.SetSlotsToSetupPose();
                        break;
                    case PetType.None:
                        if (player.CurrentPet.HasKilledPet)
                        {
                            podium.Urn.gameObject.SetActive(true);
                        }
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            // Runs after _players is filled, because it reads each container's player.
            RegisterTokens();
        }

        [Button(ButtonSizes.Large)]
        public void ToggleTimescale()
        {
            // Any time scale below 2 becomes 3; otherwise it goes back to 1.
            Time.timeScale = Time.timeScale < 2f ? 3f : 1f;
        }

        /// <summary>
        /// Gives each slot the tokens of the player in _players at that slot, with the inner token
        /// tinted by avatar color. It is called again after sorting so the tokens follow players to
        /// their new podiums.
        /// </summary>
        private void RegisterTokens()
        {
            for (int i = 0; i < _playerCount; i++)
            {
                var playerIndex = _players[i].Player.Order;
                Podiums[i].InnerToken.sprite = InnerTokenSprites[playerIndex];
                Podiums[i].OuterToken.sprite = OuterTokenSprites[playerIndex];
                Podiums[i].InnerToken.color = LevelManager.PlayerManager.AvatarColors[(int)_players[i].Player.AvatarType];
            }
        }

        /// <summary>
        /// Main timeline. Each wait is sized to the tweens started just before it, so changing a
        /// tween length means changing the matching wait.
        /// </summary>
        public IEnumerator LetTheGamesBeginCor()
        {
            foreach (var obj in ObjectsToHide)
            {
                obj.SetActive(false);
            }

            yield return new WaitForSeconds(0.33f);

            // The 1.5 s wait covers the machine's 1.25 s slide.
            Machine.DOAnchorPosY(-123f, 1.25f).SetEase(Ease.OutQuint);
            yield return new WaitForSeconds(AvatarAnimationTime);
            AnimateInPodiums();

            // With four players this is 0.45 + 0.25 × 3 = 1.2 s, when the last podium lands.
            var podiumAnimationTime = PodiumAnimationTime + PodiumAnimationDelay * (_playerCount - 1);
            yield return new WaitForSeconds(podiumAnimationTime);
            AnimateInAvatars();

            // With four players this is 1.5 + 0.25 × 4 = 2.5 s, one stagger beyond the last
            // avatar's delay.
            var avatarTime = AvatarAnimationTime + AvatarAnimationDelay * _playerCount;
            yield return new WaitForSeconds(avatarTime);

            var basicWait = new WaitForSeconds(1.2f);
            
            ScoreMachineController.OpenScoreDoors();
            yield return basicWait;

            // Plays Health through Pet. Each pass waits for the returned total, so every player's
            // bar for one category finishes before the next category begins.
            for (int i = 0; i < 5; i++)
            {
                ScoreMachineController.MoveItems();
                yield return basicWait;

                var animationTime = AnimateAllPlayerScore((ScoreType) i);
                yield return new WaitForSeconds(animationTime);
            }

            ScoreMachineController.StopIdleAnimation();

            // At least three missions are expected, matching _winners[0] to _winners[2].
            var missions = MissionManager.CurrentMissions;

            // HideAndShowMission runs on its own. The fixed four-second wait covers its 1.25 s
            // here and its 2.75 s for later missions.
            StartCoroutine(HideAndShowMission(missions[0], true, 1));
            var fourSeconds = new WaitForSeconds(4f);
            var threeQuarts = new WaitForSeconds(0.75f);
            yield return fourSeconds;

            // Width is kept and height is set to zero, so a mission bar the player did not win is
            // collapsed.
            var emptySize = new Vector2(280.2f, 0);
            // Show mission 1
            foreach (var container in _players)
            {
                var loser = true;
                // For each win the machine shows the winner's avatar, pauses 0.75 s, grows the
                // bar, then waits for the bar plus 1.5 s so IncreaseScore has finished before the
                // next winner.
                foreach (var winner in _winners[0])
                {
                    if (winner == container.Player.Id)
                    {
                        loser = false;
                        ScoreMachineController.SetNextPlayer(container.Player.AvatarType);
                        yield return threeQuarts;
                        // Player.Order is used as the index into _players and Podiums, so each
                        // player's Order must equal its position in the GetPlayers list.
                        var missionAnimationTime = AnimatePlayerScore(container.Player.Order, ScoreType.Mission1);
                        yield return new WaitForSeconds(missionAnimationTime + AvatarAnimationTime);
                    }
                }

                if (loser)
                {
                    // Indexed by Order, as for the winners above.
                    Podiums[container.Player.Order].Mission1.sizeDelta = emptySize;
                }
            }

            // Show mission 2
            StartCoroutine(HideAndShowMission(missions[1], false, 2));
            // Same pattern as mission 1, using the second winner list and the Mission2 bar.
            yield return fourSeconds;

            foreach (var container in _players)
            {
                var loser = true;
                foreach (var winner in _winners[1])
                {
                    if (winner == container.Player.Id)
                    {
                        loser = false;
                        ScoreMachineController.SetNextPlayer(container.Player.AvatarType);
                        yield return threeQuarts;
                        var missionAnimationTime = AnimatePlayerScore(container.Player.Order, ScoreType.Mission2);
                        yield return new WaitForSeconds(missionAnimationTime + AvatarAnimationTime);
                    }
                }

                if (loser)
                {
                    Podiums[container.Player.Order].Mission2.sizeDelta = emptySize;
                }
            }

            // Show mission 3
            StartCoroutine(HideAndShowMission(missions[2], false, 3));
            // Same pattern for the third mission and its bar.
            yield return fourSeconds;

            foreach (var container in _players)
            {
                var loser = true;
                foreach (var winner in _winners[2])
                {
                    if (winner == container.Player.Id)
                    {
                        loser = false;
                        ScoreMachineController.SetNextPlayer(container.Player.AvatarType);
                        yield return threeQuarts;

                        var missionAnimationTime = AnimatePlayerScore(container.Player.Order, ScoreType.Mission3);
                        yield return new WaitForSeconds(missionAnimationTime + AvatarAnimationTime);
                    }
                }

                if (loser)
                {
                    Podiums[container.Player.Order].Mission3.sizeDelta = emptySize;
                }
            }

            ScoreMachineController.CloseAvatarDoors();
            ScoreMachineController.CloseScoreDoors();
            // Animate out mission win

            MissionContainer.DOAnchorPosY(MissionContainerHiddenPosition, 0.5f);
            // Drops the avatar areas of every podium, not only the active ones.
            AnimateOutAvatars();
            yield return basicWait;

            AnimateOutPodiums();

            // Starting at -1 lets any total, including zero, become the maximum. The labels here
            // are written before the sort, in the original slot order.
            var maxScore = -1;
            for (int i = 0; i < _playerCount; i++)
            {
                var container = _players[i];
                Podiums[i].ScoreLabel.text = container.TotalScore.ToString();
                maxScore = Math.Max(maxScore, container.TotalScore);
            }

            // The machine slides off screen while the podiums drop; the wait matches the podium
            // stagger computed earlier.
            Machine.DOAnchorPosY(-1300f, 1.25f);
            podiumAnimationTime = PodiumAnimationTime + PodiumAnimationDelay * (_playerCount - 1);
            yield return new WaitForSeconds(podiumAnimationTime);

            // After this, slot 0 holds the highest total and slot indices no longer match
            // Player.Order.
            _players.Sort();

            RegisterTokens();

            for (int i = 0; i < _playerCount; i++)
            {
                var container = _players[i];
                Podiums[i].NameLabel.text = container.Player.Name;

                // Every player tied with the highest total is marked victorious and checked for
                // winner achievements.
                if (container.TotalScore == maxScore)
                {
                    container.IsVictorious = true;
                    AchievementManager.Instance.CheckWinnerAchievements(container.Player);
                }
            }

            for (int i = 0; i < _playerCount; i++)
            {
                var currentPodium = Podiums[i];
                var container = _players[i];
                currentPodium.ScoreLabel.text = container.TotalScore.ToString();

                // Replaces the live avatar and pet with one static sprite chosen by victory.
                currentPodium.Avatar.gameObject.SetActive(false);
                currentPodium.Cat.gameObject.SetActive(false);
                currentPodium.Dog.gameObject.SetActive(false);
                currentPodium.Pig.gameObject.SetActive(false);
                currentPodium.Chicken.gameObject.SetActive(false);
                currentPodium.Urn.gameObject.SetActive(false);

                currentPodium.VictoryAvatar.gameObject.SetActive(true);

                // A star shows when the capped category score equals its goal, which means the
                // goal was reached. The education star is compared against the Health goal.
                currentPodium.StarIcons[0].SetActive(container.Scores[0] == _winningCondition.Health);
                currentPodium.StarIcons[1].SetActive(container.Scores[1] == _winningCondition.Health);
                currentPodium.StarIcons[2].SetActive(container.Scores[2] == _winningCondition.Happiness);
                currentPodium.StarIcons[3].SetActive(container.Scores[3] == _winningCondition.Wealth);
                currentPodium.StarIcons[4].SetActive(container.Scores[4] == _winningCondition.Health);

                if (container.IsVictorious)
                {
                    currentPodium.VictoryAvatar.sprite = VictoryAvatarSprites[(int)container.Player.AvatarType];
                }
                else
                {
                    currentPodium.VictoryAvatar.sprite = LoserAvatarSprites[(int)container.Player.AvatarType];
                }

                // Sizes the Image to the chosen sprite, because victory and loser sprites are set
                // on the same component.
                currentPodium.VictoryAvatar.SetNativeSize();
            }

            AnimateInPodiums();
            ParticleContainer.SetActive(true);
            yield return new WaitForSeconds(podiumAnimationTime);

            for (int i = 0; i < _playerCount; i++)
            {
                var podium = Podiums[i];
                // Sets up each podium's final bars from the sorted container's full score array.
                podium.SetupBarsForScores(_players[i].Scores);

                podium.ScoreGroup.DOAnchorPosY(FinalScorePosition, 4f).SetEase(Ease.InOutSine);
                podium.PedestalRectTransform.DOAnchorPosY(FinalPedestalPosition, 4f).SetEase(Ease.InOutSine);
                // Every podium's completion calls ShowMainMenuButton. The first call brings the
                // button in; later calls find it active and only reselect it. The avatar then bobs
                // in place.
                podium.VictoryAvatar.rectTransform.DOAnchorPosY(569f, 4f).SetEase(Ease.InOutSine).OnComplete(() =>
                {
                    ShowMainMenuButton();
                    YoYoVictorAvatar(podium.VictoryAvatar.rectTransform);
                });
                // Staggers the podiums by 0.35 s each.
                yield return new WaitForSeconds(0.35f);
            }
        }

        /// <summary>
        /// Shows the menu button after a fixed delay even if the timeline has not reached the end
        /// yet.
        /// </summary>
        public IEnumerator ShowMenuAfterDelay()
        {
            yield return new WaitForSeconds(MissionContainerPosition);

            if (!MainMenuButton.gameObject.activeInHierarchy)
            {
                ShowMainMenuButton();
            }
        }

        /// <summary>
        /// Either refocuses the active button or slides it in and selects it when the slide ends,
        /// so controller navigation lands on it.
        /// </summary>
        private void ShowMainMenuButton()
        {
            if (MainMenuButton.gameObject.activeInHierarchy)
            {
                EventSystem.current.SetSelectedGameObject(MainMenuButton.gameObject);
            }
            else
            {
                MainMenuButton.gameObject.SetActive(true);
                MainMenuButton.GetComponent<RectTransform>().DOAnchorPosY(MainMenuButtonPosition, PodiumAnimationTime)
                    .SetEase(Ease.OutBack).OnComplete(() =>
                    {
                        EventSystem.current.SetSelectedGameObject(MainMenuButton.gameObject);
                    });
            }
        }

        /// <summary>
        /// Sets the localization term and, when missionId is not -1, fills the ITEM parameter with
        /// that item's name. It then reads the label text and prefixes it with the localized
        /// mission number, for example "#2: ".
        /// </summary>
        private void UpdateMissionText(string missionText, int missionId, int index)
        {
            MissionLabel.Term = missionText;
            
            if (missionId != -1)
            {
                var item = LevelManager.ItemManager.ItemStorage.GetItem(missionId);
                MissionParamsManager.SetParameterValue("ITEM", item.Name);
            }
            
            var missionNumber = LocalizationManager.GetTranslation("k_ui_mission") + $" #{index}: ";
            
            MissionLabelTMP.text = missionNumber + MissionLabelTMP.text;
        }

        /// <summary>
        /// Loops forever between the current Y and 525, one second each way.
        /// </summary>
        private static void YoYoVictorAvatar(RectTransform rectTransform)
        {
            rectTransform.DOAnchorPosY(525f, 1f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutQuad);
        }

        /// <summary>
        /// For missions after the first, closes the avatar doors, hides the panel and waits 1.5 s.
        /// It then advances the machine, clears the shown player, sets the text, slides the panel
        /// in and opens the avatar doors 1.25 s later.
        /// </summary>
        private IEnumerator HideAndShowMission(GameMission mission, bool firstMission, int index)
        {
            if (!firstMission)
            {
                ScoreMachineController.CloseAvatarDoors();
                MissionContainer.DOAnchorPosY(MissionContainerHiddenPosition, 0.5f);
                yield return new WaitForSeconds(AvatarAnimationTime);
            }

            ScoreMachineController.MoveItems();
            ScoreMachineController.SetNextPlayer(AvatarType.None);

            UpdateMissionText(mission.TranslationKey, mission.ItemId, index);
            MissionContainer.DOAnchorPosY(MissionContainerPosition, 0.5f);
            yield return new WaitForSeconds(1.25f);
            ScoreMachineController.OpenAvatarDoors();
        }

        /// <summary>
        /// Loops over every podium in the list, not just _playerCount, and staggers each by 0.25 s.
        /// </summary>
        [Button(ButtonSizes.Large)]
        public void AnimateInAvatars()
        {
            for (int i = 0; i < Podiums.Count; i++)
            {
                Podiums[i].ScoreGroup.DOAnchorPosY(StartingScorePosition, AvatarAnimationTime).SetEase(Ease.OutQuint).SetDelay(i * AvatarAnimationDelay);
                Podiums[i].PedestalRectTransform.DOAnchorPosY(StartingPedestalPosition, AvatarAnimationTime).SetEase(Ease.OutQuint).SetDelay(i * AvatarAnimationDelay);
            }
        }

        /// <summary>
        /// All podiums fall together over one second, with no stagger.
        /// </summary>
        private void AnimateOutAvatars()
        {
            foreach (var podium in Podiums)
            {
                podium.ScoreGroup.DOAnchorPosY(LowestScorePosition, 1f).SetEase(Ease.InBack);
                podium.PedestalRectTransform.DOAnchorPosY(LowestPedestalPosition, 1f).SetEase(Ease.InBack);
            }
        }

        [Button(ButtonSizes.Large)]
        public void AnimateInBackground()
        {
            Background.DOLocalMoveY(0f, 0.75f).SetEase(Ease.OutCubic);
        }

        [Button(ButtonSizes.Large)]
        public void AnimateInPodiums()
        {
            for (int i = 0; i < _playerCount; i++)
            {
                Podiums[i].PodiumRectTransform.DOAnchorPosY(110f, PodiumAnimationTime).SetEase(Ease.OutBack).SetDelay(i * PodiumAnimationDelay);
            }
        }

        /// <summary>
        /// Lowers only active slots, with the same stagger as AnimateInPodiums.
        /// </summary>
        private void AnimateOutPodiums()
        {
            for (int i = 0; i < _playerCount; i++)
            {
                Podiums[i].PodiumRectTransform.DOAnchorPosY(-173.5f, PodiumAnimationTime).SetEase(Ease.InBack).SetDelay(i * PodiumAnimationDelay);
            }
        }

        /// <summary>
        /// Counts down on the machine display in steps of 53. Step time is time divided by
        /// score/53, so a score of 530 over 1 s shows 530, 477, and so on down to 0, 0.1 s apart.
        /// </summary>
        public IEnumerator AnimateScoreValueToZeroCor(int score, float time)
        {
            var timeResult = time / (score / 53f);
            var wfs = new WaitForSeconds(timeResult);
            for (int i = score; i >= 0; i -= 53)
            {
                ScoreMachineController.UpdateNumber(i);
                yield return wfs;
            }
            ScoreMachineController.UpdateNumber(0);
        }
        
        /// <summary>
        /// Single-player version of AnimateAllPlayerScore with no delay. The bar width is taken
        /// from slot 0, so all podiums are taken to share one width.
        /// </summary>
        private float AnimatePlayerScore(int playerIndex, ScoreType scoreType)
        {
            var fullBarSize = Podiums[0].ScoreGroup.sizeDelta.x;

            // Example: a 250-point mission score with a scalar of 1000 gives 0.25, a 19.5-unit bar
            // and a 0.25 s animation.
            var value = _players[playerIndex].Scores[(int)scoreType] / _difficultyScalar;
            var addScoreSize = value * MaxScoreBarSize;
            // The score group and pedestal both rise by the bar's height, so successive bars stack
            // and lift the avatar cumulatively.
            var newScorePosition = Podiums[playerIndex].ScoreGroup.anchoredPosition.y + addScoreSize;
            var newPedestalPosition = Podiums[playerIndex].PedestalRectTransform.anchoredPosition.y + addScoreSize;
            var animationTime = value * ScoreBarAnimationTime;

            Podiums[playerIndex].ScoreGroup.DOAnchorPosY(newScorePosition, animationTime).SetEase(Ease.InOutSine);
            Podiums[playerIndex].PedestalRectTransform.DOAnchorPosY(newPedestalPosition, animationTime).SetEase(Ease.InOutSine);

            switch (scoreType)
            {
                case ScoreType.Health:
                    Podiums[playerIndex].Health.DOSizeDelta(new Vector2(fullBarSize, addScoreSize), animationTime).SetEase(Ease.InOutSine);
                    break;
                case ScoreType.Education:
                    Podiums[playerIndex].Education.DOSizeDelta(new Vector2(fullBarSize, addScoreSize), animationTime).SetEase(Ease.InOutSine);
                    break;
                case ScoreType.Happiness:
                    Podiums[playerIndex].Happiness.DOSizeDelta(new Vector2(fullBarSize, addScoreSize), animationTime).SetEase(Ease.InOutSine);
                    break;
                case ScoreType.Wealth:
                    Podiums[playerIndex].Wealth.DOSizeDelta(new Vector2(fullBarSize, addScoreSize), animationTime).SetEase(Ease.InOutSine);
                    break;
                case ScoreType.Pet:
                    Podiums[playerIndex].Pet.DOSizeDelta(new Vector2(fullBarSize, addScoreSize), animationTime).SetEase(Ease.InOutSine);
                    break;
                case ScoreType.Mission1:
                    Podiums[playerIndex].Mission1.DOSizeDelta(new Vector2(fullBarSize, addScoreSize), animationTime).SetEase(Ease.InOutSine);
                    break;
                case ScoreType.Mission2:
                    Podiums[playerIndex].Mission2.DOSizeDelta(new Vector2(fullBarSize, addScoreSize), animationTime).SetEase(Ease.InOutSine);
                    break;
                case ScoreType.Mission3:
                    Podiums[playerIndex].Mission3.DOSizeDelta(new Vector2(fullBarSize, addScoreSize), animationTime).SetEase(Ease.InOutSine);
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(scoreType), scoreType, null);
            }

            StartCoroutine(IncreaseScore(playerIndex, scoreType, animationTime, 0f));

            return animationTime;
        }

        /// <summary>
        /// Animates one category for each player in turn. Each player's tweens and counter are
        /// delayed by the time of everyone before them plus 0.2 s. For fractions 0.5 and 0.3, the
        /// delays are 0 and 0.7 and it returns 1.2, including a trailing 0.2.
        /// </summary>
        [Button(ButtonSizes.Large)]
        public float AnimateAllPlayerScore(ScoreType scoreType)
        {
            var totalDelay = 0f;
            var fullBarSize = Podiums[0].ScoreGroup.sizeDelta.x;

            for (var i = 0; i < _playerCount; i++)
            {
                var value = _players[i].Scores[(int) scoreType] / _difficultyScalar;
                var addScoreSize = value * MaxScoreBarSize;
                var newScorePosition = Podiums[i].ScoreGroup.anchoredPosition.y + addScoreSize;
                var newPedestalPosition = Podiums[i].PedestalRectTransform.anchoredPosition.y + addScoreSize;
                var animationTime = value * ScoreBarAnimationTime;
                
                Podiums[i].ScoreGroup.DOAnchorPosY(newScorePosition, animationTime).SetEase(Ease.InOutSine).SetDelay(totalDelay);
                Podiums[i].PedestalRectTransform.DOAnchorPosY(newPedestalPosition, animationTime).SetEase(Ease.InOutSine).SetDelay(totalDelay);

                switch (scoreType)
                {
                    case ScoreType.Health:
                        Podiums[i].Health.DOSizeDelta(new Vector2(fullBarSize, addScoreSize), animationTime)
                            .SetEase(Ease.InOutSine).SetDelay(totalDelay);
                        break;
                    case ScoreType.Education:
                        Podiums[i].Education.DOSizeDelta(new Vector2(fullBarSize, addScoreSize), animationTime)
                            .SetEase(Ease.InOutSine).SetDelay(totalDelay);
                        break;
                    case ScoreType.Happiness:
                        Podiums[i].Happiness.DOSizeDelta(new Vector2(fullBarSize, addScoreSize), animationTime)
                            .SetEase(Ease.InOutSine).SetDelay(totalDelay);
                        break;
                    case ScoreType.Wealth:
                        Podiums[i].Wealth.DOSizeDelta(new Vector2(fullBarSize, addScoreSize), animationTime)
                            .SetEase(Ease.InOutSine).SetDelay(totalDelay);
                        break;
                    case ScoreType.Pet:
                        Podiums[i].Pet.DOSizeDelta(new Vector2(fullBarSize, addScoreSize), animationTime)
                            .SetEase(Ease.InOutSine).SetDelay(totalDelay);
                        break;
                    case ScoreType.Mission1:
                        Podiums[i].Mission1.DOSizeDelta(new Vector2(fullBarSize, addScoreSize), animationTime)
                            .SetEase(Ease.InOutSine).SetDelay(totalDelay);
                        break;
                    case ScoreType.Mission2:
                        Podiums[i].Mission2.DOSizeDelta(new Vector2(fullBarSize, addScoreSize), animationTime)
                            .SetEase(Ease.InOutSine).SetDelay(totalDelay);
                        break;
                    case ScoreType.Mission3:
                        Podiums[i].Mission3.DOSizeDelta(new Vector2(fullBarSize, addScoreSize), animationTime)
                            .SetEase(Ease.InOutSine).SetDelay(totalDelay);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException(nameof(scoreType), scoreType, null);
                }

                StartCoroutine(IncreaseScore(i, scoreType, animationTime, totalDelay));

                totalDelay += animationTime + 0.2f;
            }

            return totalDelay;
        }

        /// <summary>
        /// Counts the score label down without changing TotalScore. Step time is time divided by
        /// the step count (at least 1), so 1000 with steps of 300 takes four steps: 700, 400, 100,
        /// 0.
        /// </summary>
        public IEnumerator AnimateScoreToZero(int player, float time, int maxIncrement)
        {
            var currentScore = _players[player].TotalScore;
            var result = time / Mathf.Max(1, Mathf.Ceil((float) currentScore / maxIncrement));
            var wfs = new WaitForSeconds(result);

            while (currentScore > 0)
            {
                currentScore = Math.Max(0, currentScore - maxIncrement);
                Podiums[player].ScoreLabel.text = currentScore.ToString();
                yield return wfs;
            }
        }

        /// <summary>
        /// The delay lines the counter up with its staggered bar. Each step adds Health goal / 1000
        /// × 89, so with a goal of 1000 a 250-point score shows 89, 178 and 250 over three steps of
        /// time/3.
        /// </summary>
        private IEnumerator IncreaseScore(int player, ScoreType scoreType, float time, float delay)
        {
            yield return new WaitForSeconds(delay);

            var scoreToAdd = _players[player].Scores[(int)scoreType];
            var currentScore = _players[player].TotalScore;
            var targetScore = currentScore + scoreToAdd;

            var increment = _winningCondition.Health / 1000f * 89;

            // A zero score exits before the sound plays and leaves TotalScore unchanged.
            if (scoreToAdd == 0)
            {
                yield break;
            }

            var steps = Mathf.Ceil(scoreToAdd / increment);
            var updateTime = time / steps;
            var wfs = new WaitForSeconds(updateTime);

            MasterAudio.PlaySound("score-fill1");

            while (currentScore < targetScore)
            {
                // Math.Min stops the last step exactly on the target instead of overshooting it.
                currentScore = Math.Min(targetScore, (int)(currentScore + increment));
                Podiums[player].ScoreLabel.text = currentScore.ToString();
                yield return wfs;
            }

            MasterAudio.FadeOutAllOfSound("score-fill1", 0.2f);
            // TotalScore is only written once counting ends, so reading it earlier returns the
            // previous total.
            _players[player].TotalScore = currentScore;
        }

        /// <summary>
        /// Returns focus to the menu button; does nothing until the button has been shown.
        /// </summary>
        public void SetFirstSelectableElement()
        {
            if (MainMenuButton.gameObject.activeInHierarchy)
            {
                EventSystem.current.SetSelectedGameObject(MainMenuButton.gameObject);
            }
        }
    }
}
