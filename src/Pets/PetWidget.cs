/*
 * Shows the current pet's health on the top gauge and its happiness on the bottom gauge by driving
 * an "_Angle" float on each line's material. LowValue is the empty position and 0 is full. ShowPet
 * slides the widget in or out and turns on only the spine that matches the pet's type. Update
 * polls the pet every frame and redraws a gauge only when its value has changed. SetPlayer or
 * ShowPet must assign _player before Update runs, because Update reads _player.CurrentPet with no
 * null check.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Level;
using Players;
using Sirenix.OdinInspector;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace Pets
{
    public class PetWidget : SerializedMonoBehaviour
    {
        public RectTransform RectTransform;
        public SkeletonGraphic PetUrn;
        [SerializeField] private Image _circleTop;
        [SerializeField] private Image _circleBottom;
        [SerializeField] private Image _circleLineTop;
        [SerializeField] private Image _circleLineBottom;
        [SerializeField] private Color _defaultColor;
        [SerializeField] private Color _zeroGrayColor;
        [SerializeField] private Color _finishedColor;
        public ParticleSystem HealthParticleSystem;
        public ParticleSystem HappinessParticleSystem;
        
        /// <summary>
        /// Keyed by pet type; ShowPet activates only the entry whose key matches the current pet's
        /// type and hides the rest.
        /// </summary>
        public Dictionary<Types.PetType, SkeletonGraphic> PetSpines = new Dictionary<Types.PetType, SkeletonGraphic>();
        public Vector2 FirstPosition;
        /// <summary>
        /// Picks the slide-in side: positions 0 and 2 enter from x = 200, and all others from x =
        /// -200.
        /// </summary>
        [HideInInspector] public int Position;
        
        private Player _player;
        private LevelManager _levelManager;
        private Tweener _widgetTweener;
        
        /// <summary>
        /// Start at -1, below any clamped stat value, so the first Update sees a change and redraws
        /// both gauges.
        /// </summary>
        private int _lastHealth = -1;
        private int _lastHappy = -1;
        
        /// <summary>
        /// Gauge angle for an empty bar. A fraction f maps to (1 - f) * -3, so f = 1 gives 0.
        /// </summary>
        private const float LowValue = -3f;
        private const float RotationMax = 165f;
        
        private const float ZeroRotationTop = 352;
        private const float ZeroRotationBottom = 172;

        public enum Axis
        {
            Top,
            Bottom
        }

        private void Awake()
        {
            // Needs an object tagged "Level" that carries a LevelManager; without it this line
            // throws.
            _levelManager = GameObject.FindGameObjectWithTag("Level").GetComponent<LevelManager>();
            _circleLineTop.rectTransform.localRotation = Quaternion.Euler(0, 0, ZeroRotationTop);
            _circleLineBottom.rectTransform.localRotation = Quaternion.Euler(0, 0, ZeroRotationBottom);
            HealthParticleSystem.Stop();
            HappinessParticleSystem.Stop();

            // Each line gets its own copy of its material, so setting "_Angle" here does not
            // change other images that share the original material.
            _circleLineTop.material = new Material(_circleLineTop.material);
            _circleLineBottom.material = new Material(_circleLineBottom.material);

            _circleLineTop.material.SetFloat("_Angle", LowValue);
            _circleLineBottom.material.SetFloat("_Angle", LowValue);
        }

        private void Update()
        {
            // Gauges stay frozen while the input menu mode is the score screen.
            if (_levelManager.InputOverlord.GetMenuMode() == Types.InputMenuMode.ScoreScreen) return;
            var currentHealth = _player.CurrentPet.CurrentHealth;
            var currentHappiness = _player.CurrentPet.CurrentHappiness;
            if (_lastHealth != currentHealth) RotateLine(currentHealth, _player.CurrentPet.MaxHealth, Axis.Top);
            if (_lastHappy != currentHappiness) RotateLine(currentHappiness, _player.CurrentPet.MaxHappiness, Axis.Bottom);
            _lastHealth = currentHealth;
            _lastHappy = currentHappiness;
        }

        public void SetPlayer(Player player)
        {
            _player = player;
            // useTweener is false, so the gauges jump straight to the new player's values with no
            // 1 s tween.
            RotateLine(_player.CurrentPet.CurrentHealth, _player.CurrentPet.MaxHealth, Axis.Top, false);
            RotateLine(_player.CurrentPet.CurrentHappiness, _player.CurrentPet.MaxHappiness, Axis.Bottom, false);
        }

        public void ShowPet(Player player, bool value)
        {
            var xPos = Position == 0 || Position == 2 ? 200 : -200;
            // Stops any running slide first, so a hide that starts mid-show does not fight the
            // earlier tween.
            _widgetTweener.Kill();
            if (value)
            {
                _player = player;
                gameObject.SetActive(true);
                RectTransform.anchoredPosition = new Vector2(xPos, FirstPosition.y);
                _widgetTweener = RectTransform.DOAnchorPosX(FirstPosition.x, 0.5f).SetEase(Ease.OutBack);
                // The urn shows only when the player has no pet type and HasKilledPet is set.
                PetUrn.gameObject.SetActive(_player.CurrentPet.Info.Type == Types.PetType.None && _player.CurrentPet.HasKilledPet);
                foreach (var t in PetSpines)
                {
                    if (_player.CurrentPet.Info.Type != t.Key)
                    {
                        t.Value.gameObject.SetActive(false);
                        continue;
                    }

                    var spine = t.Value;
                    spine.Skeleton.SetSkin(_player.CurrentPet.Info.SkinName);
                    // After the skin change the spine is re-initialized and reset to its setup
                    // pose, so its slots take the new skin's attachments.
                    spine.Initialize(false);
                    spine.Skeleton.SetSlotsToSetupPose();
                    // Random.Range(0, 2) returns 0 or 1, so each mood picks one of its two idle
                    // animations with even odds.
                    var animationName =
                        _player.CurrentPet.GetCurrentEmotion() == Types.EmotionType.Happy
                            ? (UnityEngine.Random.Range(0, 2) == 0 ? "Idle_Happy" : "Idle_Happy2")
                            : (UnityEngine.Random.Range(0, 2) == 0 ? "Idle_Sad" : "Idle_Sad2");
                    spine.AnimationState.SetAnimation(0, animationName, true);

                    t.Value.gameObject.SetActive(true);
                }
            }
            else
            {
                // Slides back to the side it entered from, then deactivates the object when the
                // tween completes; _player keeps its old value.
                _widgetTweener = RectTransform.DOAnchorPosX(xPos, 0.5f).SetEase(Ease.InBack)
                    .OnComplete(() => gameObject.SetActive(false));
            }
        }

        /// <summary>
        /// Turns a stat into a gauge fraction. For example, current 250 of 1000 gives 0.25, and
        /// _Angle tweens over 1 s to 0.75 * -3 = -2.25. The colour is then gray, finished or
        /// default.
        /// </summary>
        public void RotateLine(int currentValue, int victoryValue, Axis axis, bool useTweener = true)
        {
            var value = Mathf.Clamp((float) Math.Abs(currentValue) / victoryValue, 0, 1);
            var material = _circleLineTop.material;

            var line = _circleLineTop;
            var circle = _circleTop;
            var lineColor = _defaultColor;
            var circleColor = _defaultColor;

            // Both branches set the same default colours; only the images and material differ
            // between the axes.
            if (axis == Axis.Bottom)
            {
                material = _circleLineBottom.material;
                line = _circleLineBottom;
                circle = _circleBottom;
                lineColor = _defaultColor;
                circleColor = _defaultColor;
            }
 
            var targetValue = (1f - value) * LowValue;

            if (useTweener)
            {
                material.DOFloat(targetValue, "_Angle", 1f);
            }
            else
            {
                material.SetFloat("_Angle", targetValue);
            }


            // Checked before the finished case, so a value of zero or below shows gray even when
            // Math.Abs makes the fraction full, for example -2000 of 1000.
            if (currentValue <= 0)
            {
                line.color = _zeroGrayColor;
                circle.color = _zeroGrayColor;
                return;
            }

            if (value >= 1)
            {
                line.color = _finishedColor;
                circle.color = _finishedColor;
                return;
            }

            line.color = lineColor;
            circle.color = circleColor;
        }
    }
}
