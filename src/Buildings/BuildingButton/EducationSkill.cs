/*
 * Represents one node of an education tree: its type, two prerequisite types, a button, a badge
 * with a level label, and up to two path images. Callers set its look through SetState, the badge
 * methods and ColorPath. The component itself only reacts to selection, by switching a Shadow
 * effect on and off. Awake keeps the button's inspector ColorBlock so SetState can switch between
 * a finished look and the original colors. Awake also requires a Shadow component on the same
 * object.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Types;

namespace Buildings.BuildingButton
{
    public class EducationSkill : MonoBehaviour, ISelectHandler, IDeselectHandler
    {
        [SerializeField] private EducationType _type;
        [SerializeField] private EducationType _prerequisite;
        [SerializeField] private EducationType _prerequisiteAlt;
        [SerializeField] private Button _button;
        [SerializeField] private Image _badge;
        [SerializeField] private Text _badgeLevelLabel;
        [SerializeField] private Image _pathOne;
        [SerializeField] private Image _pathTwo;
        [SerializeField] private ButtonEffects _buttonEffects;

        /// <summary>
        /// Original colors from Awake. SetState restores this block for unfinished nodes,
        /// overwriting any later color change.
        /// </summary>
        private ColorBlock _colorBlock;
        private Shadow _shadow;

        private void Awake()
        {
            _colorBlock = _button.colors;
            _shadow = GetComponent<Shadow>();
            // The shadow starts off and marks selection only.
            _shadow.enabled = false;
        }

        public EducationType Type
        {
            get { return _type; }
        }

        public EducationType Prerequisite
        {
            get { return _prerequisite; }
        }

        public Button Button
        {
            get { return _button; }
        }

        public EducationType PrerequisiteAlt
        {
            get { return _prerequisiteAlt; }
        }

        public ButtonEffects ButtonEffects
        {
            get { return _buttonEffects; }
        }

        public void SetBadgeProgress(int progress)
        {
            _badgeLevelLabel.text = progress.ToString();
        }

        /// <summary>
        /// This overload shows a badge with no number, so the level label is cleared.
        /// </summary>
        public void ShowBadge(Sprite sprite)
        {
            _badge.gameObject.SetActive(true);
            _badge.sprite = sprite;
            // Sizes the badge image to the sprite's own pixel size.
            _badge.SetNativeSize();
            _badgeLevelLabel.text = "";
        }

        public void ShowBadge(Sprite sprite, int progress)
        {
            _badge.gameObject.SetActive(true);
            _badge.sprite = sprite;
            _badge.SetNativeSize();
            _badgeLevelLabel.text = progress.ToString();
        }

        public void HideBadge()
        {
            _badge.gameObject.SetActive(false);
        }

        public void ColorPath(Color color)
        {
            // _pathTwo is colored only when _pathOne is assigned.
            if (_pathOne)
            {
                _pathOne.color = color;
                if (_pathTwo)
                {
                    _pathTwo.color = color;
                }
            }
        }

        /// <summary>
        /// A finished node gets white disabled, highlighted and pressed tints, so its image shows
        /// untinted even when it is not interactable.
        /// </summary>
        public void SetState(bool isFinished, bool interactable)
        {
            if(isFinished)
            {
                var colorblock = _button.colors;
                colorblock.disabledColor = Color.white;
                colorblock.highlightedColor = Color.white;
                colorblock.pressedColor = Color.white;
                _button.colors = colorblock;
            }
            else
            {
                _button.colors = _colorBlock;
            }
            _button.interactable = interactable;
        }

        #region interface methods

        public void OnSelect(BaseEventData eventData)
        {
            _shadow.enabled = true;
        }

        public void OnDeselect(BaseEventData eventData)
        {
            _shadow.enabled = false;
        }

        #endregion
    }
}
