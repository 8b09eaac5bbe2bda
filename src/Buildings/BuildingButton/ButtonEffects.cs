/*
 * Adds feedback to a Unity UI Button: a hover sound and optional text recolor on selection, a
 * small shrink and click sound on press, and a timed click animation that code can trigger.
 * Pointer enter and exit drive EventSystem selection, so mouse hover and controller navigation
 * share the OnSelect and OnDeselect path. OnEnable snapshots the button's ColorBlock and builds a
 * hover variant with normal and highlighted swapped; TriggerSelectEffect and TriggerDeselectEffect
 * switch between the two. OnDisable undoes any scale, color or text change still in progress.
 */
using Buildings.BuildingButton;
using DarkTonic.MasterAudio;
using Sirenix.OdinInspector;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Buildings.BuildingButton
{
    [RequireComponent(typeof(Button))]
    public class ButtonEffects : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler, IPointerDownHandler, IPointerUpHandler, ISubmitHandler
    {
        /// <summary>
        /// When set, every child Text turns _hoverTextColor while selected. Awake reads the resting
        /// color from the first child Text only if this is true at that moment.
        /// </summary>
        [SerializeField] private bool _textColorOnHover;
        [SerializeField][ShowIf("_textColorOnHover", true)] private Color _hoverTextColor = Color.black;
        [SerializeField] private bool _downScaleOnClick = true;

        /// <summary>
        /// Changes only the flag. The resting text color was captured in Awake only if the flag was
        /// already true then.
        /// </summary>
        public bool TextColorOnHover
        {
            set { _textColorOnHover = value;}
        }

        /// <summary>
        /// Resting text color, restored on deselect, pointer exit, ResetTextColor and disable.
        /// </summary>
        private Color _textColor;
        private Button _button;
        private Text[] _texts;
        /// <summary>
        /// Lets OnDeselect leave the hover text color in place while the pointer is still over the
        /// button.
        /// </summary>
        private bool _pointerOver;
        private ColorBlock _defaultColorBlock;
        private ColorBlock _hoverColorBlock;
        /// <summary>
        /// True while the ButtonEffect coroutine runs. It stops TriggerClickEffect from
        /// re-snapshotting colors while the hover block is showing, since that would store the
        /// hover colors as the default.
        /// </summary>
        private bool _clickEffectInProgress;

        private Vector3 _originalScale;
        private Vector3 _downScale;

        private void Awake()
        {
            _button = GetComponent<Button>();
            _texts = GetComponentsInChildren<Text>();
            if (_textColorOnHover)
            {
                _textColor = _texts[0].color;
            }
            _originalScale = _button.transform.localScale;
            // Shrinks by 3%: a scale of (1,1,1) becomes (0.97,0.97,0.97) while pressed.
            _downScale = _originalScale * 0.97f;
        }

        private static void HoverSound()
        {
            // Stopping first keeps rapid hovers from stacking overlapping copies of the sound.
            MasterAudio.StopAllOfSound("UI_Click_Cut_mono");
            MasterAudio.PlaySound("UI_Click_Cut_mono");
        }

        /// <summary>
        /// Both effect triggers do nothing on an inactive object.
        /// </summary>
        public void TriggerSelectEffect()
        {
            if(gameObject.activeInHierarchy)
            {
                _button.colors = _hoverColorBlock;
            }
        }

        public void TriggerDeselectEffect()
        {
            if(gameObject.activeInHierarchy)
            {
                _button.colors = _defaultColorBlock;
            }
        }

        /// <summary>
        /// Plays a 0.2 s press: hover colors and shrink, then default colors and full scale. The
        /// scale reset and color snapshot happen only when no effect is already running. A call
        /// during a running effect starts a second coroutine, and the restore runs again when it
        /// ends.
        /// </summary>
        public void TriggerClickEffect()
        {
            if(gameObject.activeInHierarchy)
            {
                if(!_clickEffectInProgress)
                {
                    ButtonUp();
                    _defaultColorBlock = _button.colors;
                }
                StartCoroutine(ButtonEffect(0.2f));
            }
        }

        private IEnumerator ButtonEffect(float delay)
        {
            _clickEffectInProgress = true;
            TriggerSelectEffect();
            ButtonDown();
            yield return new WaitForSeconds(delay);
            _clickEffectInProgress = false;
            TriggerDeselectEffect();
            ButtonUp();
        }

        private void ButtonDown()
        {
            if(_downScaleOnClick)
            {
                _button.transform.localScale = _downScale;
            }
            MasterAudio.StopAllOfSound("button_click1");
            MasterAudio.PlaySound("button_click1");
        }

        private void ButtonUp()
        {
            if(_downScaleOnClick)
            {
                _button.transform.localScale = _originalScale;
            }
        }

        #region interface methods

        public void OnSelect(BaseEventData eventData)
        {
            if(_button.interactable)
            {
                HoverSound();
                if(_textColorOnHover)
                {
                    ChangeTextColor(_hoverTextColor);
                }
            }
        }

        public void OnDeselect(BaseEventData eventData)
        {
            if(!_pointerOver && _textColorOnHover)
            {
                ChangeTextColor(_textColor);
            }
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            if(_button.interactable)
            {
                // Selecting on hover routes the mouse through OnSelect, so sound and text color
                // are handled in one place.
                EventSystem.current.SetSelectedGameObject(gameObject);
            }
            _pointerOver = true;
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if(_button.interactable)
            {
                // Clearing the selection fires OnDeselect while _pointerOver is still true, so
                // that call leaves the text alone. The explicit recolor below restores it instead.
                EventSystem.current.SetSelectedGameObject(null);
            }
            _pointerOver = false;
            if(_textColorOnHover)
            {
                ChangeTextColor(_textColor);
            }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            ButtonDown();
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            ButtonUp();
        }

        public void OnSubmit(BaseEventData eventData)
        {
            // Submit has no matching release event, so the scale comes back after 0.25 s. A
            // coroutine cannot start on an inactive object, so in that case the scale is restored
            // at once.
            ButtonDown();
            if(gameObject.activeInHierarchy)
            {
                StartCoroutine(ButtonUpLate());
            }
            else
            {
                ButtonUp();
            }
        }

        #endregion

        public void ResetTextColor()
        {
            if(_textColorOnHover)
            {
                ChangeTextColor(_textColor);
            }
        }

        /// <summary>
        /// Rebuilt on every enable, so color changes made to the button while it was disabled are
        /// picked up. Swapping normal and highlighted makes the hover block look highlighted even
        /// when not hovered.
        /// </summary>
        private void OnEnable()
        {
            _defaultColorBlock = _button.colors;
            _hoverColorBlock = new ColorBlock()
            {
                normalColor = _defaultColorBlock.highlightedColor,
                highlightedColor = _defaultColorBlock.normalColor,
                colorMultiplier = _defaultColorBlock.colorMultiplier,
                disabledColor = _defaultColorBlock.disabledColor,
                fadeDuration = _defaultColorBlock.fadeDuration,
                pressedColor = _defaultColorBlock.pressedColor,
                selectedColor = _defaultColorBlock.selectedColor
            };
        }

        /// <summary>
        /// Deactivating the GameObject stops running coroutines, so an interrupted click effect
        /// would leave the hover colors and shrunk scale. These are undone here.
        /// </summary>
        private void OnDisable()
        {
            if(_textColorOnHover)
            {
                ChangeTextColor(_textColor);
            }
            if(_clickEffectInProgress)
            {
                _button.colors = _defaultColorBlock;
            }
            ButtonUp();
            _pointerOver = false;
        }

        private IEnumerator ButtonUpLate()
        {
            yield return new WaitForSeconds(0.25f);
            ButtonUp();
        }

        /// <summary>
        /// Null entries are skipped in case child Texts were destroyed after Awake cached the
        /// array.
        /// </summary>
        private void ChangeTextColor(Color color)
        {
            foreach (var text in _texts)
            {
                if(text != null)
                {
                    text.color = color;
                }
            }
        }
    }
}
