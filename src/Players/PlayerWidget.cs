/*
 * Drives one player's on-screen panel: four progress arcs, a cash label, the avatar and pet, a
 * talk bubble and an online connection indicator. Awake caches the inspector colors and gives each
 * arc line its own material copy. Start reads the difficulty's victory condition and empties the
 * arcs. Update then polls the bound player every frame and redraws only the values that changed.
 * The player is bound through SetPlayer or UpdateAvatar, and this must happen before Update reads
 * it. The other members are commands called from elsewhere: arc redraws, height tweens, emotion
 * animations, timed speech and connection state.
 */
using System.Collections;
using DG.Tweening;
using Game;
using static Game.Difficulty;
using I2.Loc;
using Level;
using Pets;
using Spines;
using TMPro;
using Types;
using UnityEngine;
using UnityEngine.UI;
namespace Players
{
    public class PlayerWidget : MonoBehaviour
    {
        /// <summary>
        /// Value of the arc shader's _Angle float that draws an empty arc. RotateLine scales it by
        /// the missing progress, so full progress gives 0.
        /// </summary>
        private const float LowValue = -1.4f;
        /// <summary>
        /// Widget heights (sizeDelta.y) used by CloseWidget and OpenWidget. The width is left as it
        /// is.
        /// </summary>
        private const float ClosedHeight = 286f;
        private const float OpenHeight = 650f;
        /// <summary>
        /// GetPlayerName cuts online nicknames to this many characters.
        /// </summary>
        private const int PlayerNameMaxLength = 15;

        [SerializeField]
        private AvatarSkinController _avatarController;

        [SerializeField]
        private Image _circleTop;

        [SerializeField]
        private Image _circleLeft;

        [SerializeField]
        private Image _circleRight;

        [SerializeField]
        private Image _circleBottom;

        [SerializeField]
        private Image _circleLineTop;

        [SerializeField]
        private Image _circleLineLeft;

        [SerializeField]
        private Image _circleLineRight;

        [SerializeField]
        private Image _circleLineBottom;

        /// <summary>
        /// Color for an arc and its circle while the tracked value is exactly 0.
        /// </summary>
        [SerializeField]
        private Color _zeroGrayColor;

        /// <summary>
        /// Color for an arc and its circle once the value reaches its victory target.
        /// </summary>
        [SerializeField]
        private Color _finishedColor;

        [SerializeField]
        private TextMeshProUGUI _cashUiText;

        [SerializeField]
        private GameObject _talkBubble;

        [SerializeField]
        private LocalizationParamsManager _localizationParams;

        [SerializeField]
        private Text _playerName;

        public ParticleSystem HealthParticleSystem;
        public ParticleSystem WealthParticleSystem;
        public ParticleSystem EducationParticleSystem;
        public ParticleSystem HappinessParticleSystem;

        public Image ConnectionIndicator;
        public Image ConnectionPistonUpper;
        public Image ConnectionPistonLower;
        public Vector2 ConnectionPistonUpperOffPosition;
        public Vector2 ConnectionPistonLowerOffPosition;

        public PetWidget PetWidget;

        public RectTransform RectTransform;
        private Vector2 _avatarFirstPosition;
        /// <summary>
        /// The player that Update reads every frame. Only UpdateAvatar assigns it.
        /// </summary>
        private Player _player;

        #region  Colors
        /// <summary>
        /// Inspector colors captured in Awake, so RotateLine can restore them after an arc was
        /// tinted finished or gray.
        /// </summary>
        private Color _circleColorTop;
        private Color _circleLineColorTop;
        private Color _circleColorLeft;
        private Color _circleLineColorLeft;
        private Color _circleColorRight;
        private Color _circleLineColorRight;
        private Color _circleColorBottom;
        private Color _circleLineColorBottom;
        #endregion  Colors

        private LevelManager _levelManager;
        /// <summary>
        /// Targets that each arc measures against. RotateLine divides by these.
        /// </summary>
        private Condition _victoryCondition;

        /// <summary>
        /// The current height tween. It is killed before a new one starts, so open and close never
        /// run together.
        /// </summary>
        private Tweener _widgetTweener;
        /// <summary>
        /// Handle of the pending auto-close, kept so that a new bubble or CloseTalkBubble can
        /// cancel it.
        /// </summary>
        private Coroutine _closeTalkBubble;
        private Localize _talkBubbleText;

        /// <summary>
        /// Selects the arc that RotateLine draws. Update maps Health to Top, Wealth to Left,
        /// education to Right and Happiness to Bottom.
        /// </summary>
        public enum Axis
        {
            Top,
            Left,
            Right,
            Bottom
        }

        private void Awake()
        {
            // Needs an object tagged Level that carries a LevelManager. Without one, this line
            // throws.
            _levelManager = GameObject.FindGameObjectWithTag("Level").GetComponent<LevelManager>();

            _circleColorTop = _circleTop.color;
            _circleLineColorTop = _circleLineTop.color;
            _circleColorLeft = _circleLeft.color;
            _circleLineColorLeft = _circleLineLeft.color;
            _circleColorRight = _circleRight.color;
            _circleLineColorRight = _circleLineRight.color;
            _circleColorBottom = _circleBottom.color;
            _circleLineColorBottom = _circleLineBottom.color;
            // The particle systems start stopped, and nothing in this class plays them.
            HealthParticleSystem.Stop();
            WealthParticleSystem.Stop();
            EducationParticleSystem.Stop();
            HappinessParticleSystem.Stop();

            _avatarRectTransform = _avatarController.GetComponent<RectTransform>();
            // Resting avatar position. SetPlayer's animation returns the avatar here after
            // dropping it.
            _avatarFirstPosition = _avatarRectTransform.anchoredPosition;

            // The indicator exists only in online games. SetPlayer later hides it for the local
            // player.
            ConnectionIndicator.gameObject.SetActive(GameManager.IsOnline);
            // Resting piston positions, which ConnectionGood restores after Neutral or Bad moved
            // the pistons.
            _connectionPistonUpperFirstPosition = ConnectionPistonUpper.rectTransform.anchoredPosition;
            _connectionPistonLowerFirstPosition = ConnectionPistonLower.rectTransform.anchoredPosition;

            // Each line gets its own material copy, so setting _Angle on one arc does not move the
            // other arcs that shared the original material.
            _circleLineTop.material = new Material(_circleLineTop.material);
            _circleLineLeft.material = new Material(_circleLineLeft.material);
            _circleLineRight.material = new Material(_circleLineRight.material);
            _circleLineBottom.material = new Material(_circleLineBottom.material);
        }

        private void Start()
        {
            // The victory condition depends on the chosen difficulty and is read once, here.
            _victoryCondition = _levelManager.Difficulty.GetVictoryCondition(GameManager.Difficulty);
            _talkBubbleText = _talkBubble.GetComponentInChildren<Localize>();

            _playerName.gameObject.SetActive(GameManager.IsOnline);

            // All arcs begin empty. Update's first pass then tweens them to the player's values.
            _circleLineTop.material.SetFloat("_Angle", LowValue);
            _circleLineLeft.material.SetFloat("_Angle", LowValue);
            _circleLineRight.material.SetFloat("_Angle", LowValue);
            _circleLineBottom.material.SetFloat("_Angle", LowValue);
        }

        /// <summary>
        /// Last drawn values. Starting at -1 makes the first Update draw each value, unless that
        /// value is itself -1.
        /// </summary>
        private int _lastWealth = -1;
        private int _lastCash = -1;
        private int _lastHealth = -1;
        private int _lastHappy = -1;
        private int _lastEducationCount = -1;

        private void Update()
        {
            // While the score screen is shown, the arcs and the cash label stay at their last
            // values.
            if (_levelManager.InputOverlord.GetMenuMode() == InputMenuMode.ScoreScreen)
            {
                return;
            }

            var wealth = _player.Wealth;
            var cash = _player.Wallet.Funds;
            var health = _player.Health.Score;
            var happy = _player.Happiness.Score;
            // Education progress comes from the difficulty, using the condition's type, and is not
            // read from the player.
            var educationCount = _levelManager.Difficulty.GetEducationProgressForPlayer(_player, _victoryCondition.Type);

            // Only changed values are redrawn, so RotateLine's one-second tweens are not restarted
            // every frame.
            if (_lastWealth != wealth)
            {
                RotateLine(wealth, _victoryCondition.Wealth, Axis.Left);
            }

            if (_lastCash != cash)
            {
                // Shows the raw funds, e.g. "$ 250". A negative balance shows as "$ -20".
                _cashUiText.text = "$ " + _player.Wallet.Funds;
            }

            if (_lastHealth != health)
            {
                RotateLine(health, _victoryCondition.Health, Axis.Top);
            }

            if (_lastHappy != happy)
            {
                RotateLine(happy, _victoryCondition.Happiness, Axis.Bottom);
            }

            if (_lastEducationCount != educationCount)
            {
                RotateLine(educationCount, _victoryCondition.Education, Axis.Right);
            }

            // Stored after drawing, so the next frame compares against what is now on screen.
            _lastWealth = wealth;
            _lastCash = cash;
            _lastHealth = health;
            _lastHappy = happy;
            _lastEducationCount = educationCount;
        }

        public void SetPlayer(Player player, bool animate = true)
        {
            // Online, the indicator shows only for other players. Offline, it is hidden if still
            // visible.
            if (GameManager.IsOnline)
            {
                ConnectionIndicator.gameObject.SetActive(!player.IsMe);
            }
            else if (ConnectionIndicator.gameObject.activeInHierarchy)
            {
                ConnectionIndicator.gameObject.SetActive(false);
            }

            if (animate)
            {
                // Animated swap: the avatar drops to y -800 over 0.5 s, the new look, name and pet
                // are applied only once it is off screen, and then it rises back over 0.75 s.
                // Until the callback runs, _player still refers to the previous player.
                _avatarRectTransform.DOAnchorPos(new Vector2(0, -800), 0.5f).SetEase(Ease.InBack).OnComplete(() =>
                {
                    UpdateAvatar(player);
                    _avatarController.SkeletonGraphic.AnimationState.SetAnimation(0, "Idle", true);

                    if (GameManager.IsOnline)
                    {
                        // Scrambles the trimmed nickname into place over 0.75 s, with rich text
                        // enabled.
                        _playerName.DOText(GetPlayerName(player.NickName), 0.75f, true, ScrambleMode.All);
                    }
                    else if (_playerName.gameObject.activeInHierarchy)
                    {
                        _playerName.gameObject.SetActive(false);
                    }

                    _avatarRectTransform.DOAnchorPos(_avatarFirstPosition, 0.75f).SetEase(Ease.OutCubic);

                    if (PetWidget != null)
                    {
                        PetWidget.SetPlayer(player);
                    }
                });
            }
            else
            {
                // Immediate path: the same updates as the callback above, but without motion and
                // without the Idle reset.
                UpdateAvatar(player);

                if (GameManager.IsOnline)
                {
                    _playerName.text = GetPlayerName(player.NickName);
                }
                else if (_playerName.gameObject.activeInHierarchy)
                {
                    _playerName.gameObject.SetActive(false);
                }

                if (PetWidget != null)
                {
                    PetWidget.SetPlayer(player);
                }
            }
        }

        private static string GetPlayerName(string playerName)
        {
            // Example: a 20-character nickname keeps its first 15 characters. Shorter names pass
            // unchanged.
            if (playerName.Length > PlayerNameMaxLength)
            {
                playerName = playerName.Substring(0, PlayerNameMaxLength);
            }

            return playerName;
        }

        public void UpdateAvatar(Player player, BuildingType currentBuilding = BuildingType.None)
        {
            // Update reads this field, so binding a player here also retargets the arcs and the
            // cash label.
            _player = player;
            // When a building is given, it is passed to the avatar controller along with the
            // player's current clothes.
            _avatarController.UpdateAvatar(player.AvatarType, player.Clothes.Current, currentBuilding);
        }

        public void ChangeClothes(ClothesType type, BuildingType buildingType = BuildingType.None)
        {
            // Changes only the displayed clothes. The player's stored clothes are not touched
            // here.
            _avatarController.SetAvatarClothes(type, buildingType);
        }

        public void RotateLine(int currentValue, int victoryValue, Axis axis, bool useTweener = true)
        {
            // Progress as a 0..1 fraction: 30 of a 120 target is 0.25, and 150 of 120 clamps to 1.
            // The cast to float keeps the division from truncating.
            var value = Mathf.Clamp((float)currentValue / victoryValue, 0, 1);

            // Top is the default, and the switch below overrides it for the other axes.
            var circleLine = _circleLineTop;
            var circle = _circleTop;
            var circleLineColor = _circleLineColorTop;
            var circleColor = _circleColorTop;
            var material = _circleLineTop.material;

            switch (axis)
            {
                case Axis.Left:
                    circleLine = _circleLineLeft;
                    circle = _circleLeft;
                    circleLineColor = _circleLineColorLeft;
                    circleColor = _circleColorLeft;
                    material = _circleLineLeft.material;
                    break;
                case Axis.Right:
                    circleLine = _circleLineRight;
                    circle = _circleRight;
                    circleLineColor = _circleLineColorRight;
                    circleColor = _circleColorRight;
                    material = _circleLineRight.material;
                    break;
                case Axis.Bottom:
                    circleLine = _circleLineBottom;
                    circle = _circleBottom;
                    circleLineColor = _circleLineColorBottom;
                    circleColor = _circleColorBottom;
                    material = _circleLineBottom.material;
                    break;
            }

            // Maps progress to the shader angle: 0.25 gives 0.75 * -1.4 = -1.05, full progress
            // gives 0 and no progress gives -1.4.
            var materialValue = (1 - value) * LowValue;

            if (useTweener)
            {
                // Tweens over one second. The immediate path is for when the arc must show its
                // value at once.
                material.DOFloat(materialValue, "_Angle", 1);
            }
            else
            {
                material.SetFloat("_Angle", materialValue);
            }

            // The finished color takes precedence over gray. Gray applies only to an exact 0, so a
            // negative value draws an empty arc in its normal colors.
            if (value >= 1)
            {
                circleLine.color = _finishedColor;
                circle.color = _finishedColor;
            }
            else if (currentValue == 0)
            {
                circleLine.color = _zeroGrayColor;
                circle.color = _zeroGrayColor;
            }
            else
            {
                circleLine.color = circleLineColor;
                circle.color = circleColor;
            }
        }

        public void OpenWidget()
        {
            // Stops any running open or close, so the new tween starts from the current height.
            _widgetTweener.Kill();
            _widgetTweener = RectTransform.DOSizeDelta(new Vector2(RectTransform.sizeDelta.x, OpenHeight), 1f);
            _widgetTweener.SetEase(Ease.OutBounce);
        }

        public void CloseWidget()
        {
            _widgetTweener.Kill();
            _widgetTweener = RectTransform.DOSizeDelta(new Vector2(RectTransform.sizeDelta.x, ClosedHeight), 0.5f);
            _widgetTweener.SetEase(Ease.InBack);
        }

        public void TriggerAvatarAnimation(EmotionType emotionType)
        {
            // Each emotion plays once on track 0 and replaces whatever is playing. An emotion with
            // no case leaves the current animation as it is.
            switch (emotionType)
            {
                case EmotionType.Happy:
                    _avatarController.SkeletonGraphic.AnimationState.SetAnimation(0, "Happy", false);
                    break;
                case EmotionType.Sad:
                    _avatarController.SkeletonGraphic.AnimationState.SetAnimation(0, "Sad", false);
                    break;
                case EmotionType.Angry:
                    _avatarController.SkeletonGraphic.AnimationState.SetAnimation(0, "Angry", false);
                    break;
                case EmotionType.Shock:
                    _avatarController.SkeletonGraphic.AnimationState.SetAnimation(0, "Shock", false);
                    break;
                case EmotionType.Puking:
                    _avatarController.SkeletonGraphic.AnimationState.SetAnimation(0, "Sick_Puke", false);
                    break;
                case EmotionType.Sick:
                    _avatarController.SkeletonGraphic.AnimationState.SetAnimation(0, "Sick", false);
                    break;
                case EmotionType.Confused:
                    _avatarController.SkeletonGraphic.AnimationState.SetAnimation(0, "Confused", false);
                    break;
                case EmotionType.Stress1:
                    _avatarController.SkeletonGraphic.AnimationState.SetAnimation(0, "Stress_1", false);
                    break;
                case EmotionType.Stress2:
                    _avatarController.SkeletonGraphic.AnimationState.SetAnimation(0, "Stress_2", false);
                    break;
                case EmotionType.Stress3:
                    _avatarController.SkeletonGraphic.AnimationState.SetAnimation(0, "Stress_3", false);
                    break;
            }

            // Queues a looping Idle after the emotion on the same track, so the avatar settles
            // back once the emotion ends.
            _avatarController.SkeletonGraphic.AnimationState.AddAnimation(0, "Idle", true, 0);
        }

        public void ShowTalkBubble(string term)
        {
            // Any pending close is stopped first, so each new line stays up for the full 3.5 s.
            if (_closeTalkBubble != null)
            {
                StopCoroutine(_closeTalkBubble);
            }

            // A coroutine cannot start on an inactive object, so an inactive widget shows nothing.
            // The old close was still stopped above.
            if (!gameObject.activeInHierarchy)
            {
                return;
            }

            _talkBubble.SetActive(true);
            _talkBubbleText.Term = term;
            _closeTalkBubble = StartCoroutine(CloseBubbleDuration());
        }

        public void ShowTalkBubble(string term, string param)
        {
            // Fills the CASH parameter of the localized text before the term is shown, e.g. param
            // 50 gives "$50".
            _localizationParams.SetParameterValue("CASH", "$" + param);
            ShowTalkBubble(term);
        }

        private IEnumerator CloseBubbleDuration()
        {
            // How long the bubble stays up after the most recent ShowTalkBubble call.
            yield return new WaitForSeconds(3.5f);
            _talkBubble.SetActive(false);
        }

        public void CloseTalkBubble()
        {
            // Cancels the timer so it cannot act later, then hides the bubble at once.
            if (_closeTalkBubble != null)
            {
                StopCoroutine(_closeTalkBubble);
            }

            _talkBubble.SetActive(false);
        }

        private RectTransform _avatarRectTransform;

        private Vector2 _connectionPistonUpperFirstPosition;
        private Vector2 _connectionPistonLowerFirstPosition;

        /// <summary>
        /// The indicator flashes white and fades to green over 0.5 s. The pistons return to the
        /// positions Awake recorded.
        /// </summary>
        public void ConnectionGood()
        {
            ConnectionIndicator.color = Color.white;
            ConnectionIndicator.DOColor(new Color(0.4f, 1, 0.5f), 0.5f);

            ConnectionPistonUpper.rectTransform.anchoredPosition = _connectionPistonUpperFirstPosition;
            ConnectionPistonLower.rectTransform.anchoredPosition = _connectionPistonLowerFirstPosition;
        }

        /// <summary>
        /// The same white flash, fading to yellow. The pistons move to the off positions set in the
        /// inspector.
        /// </summary>
        public void ConnectionNeutral()
        {
            ConnectionIndicator.color = Color.white;
            ConnectionIndicator.DOColor(Color.yellow, 0.5f);

            ConnectionPistonUpper.rectTransform.anchoredPosition = ConnectionPistonUpperOffPosition;
            ConnectionPistonLower.rectTransform.anchoredPosition = ConnectionPistonLowerOffPosition;
        }

        public void ConnectionBad()
        {
            // Red is set at once with no fade. The pistons take the same off positions as in
            // ConnectionNeutral.
            ConnectionIndicator.color = new Color(1, 0.24f, 0.24f);

            ConnectionPistonUpper.rectTransform.anchoredPosition = ConnectionPistonUpperOffPosition;
            ConnectionPistonLower.rectTransform.anchoredPosition = ConnectionPistonLowerOffPosition;
        }
    }
}
