/*
 * Gives a Button feedback: a click sound and a slight shrink when pressed, a hover sound when it
 * is selected, and an optional text colour on hover for every Text and TextMeshPro child. A
 * pointer hover selects the button through the EventSystem, so pointer and controller use the same
 * OnSelect and OnDeselect paths. OnEnable builds a hover colour block by swapping the normal and
 * highlighted colours, and TriggerClickEffect uses it to flash the button for 0.2 seconds from
 * code.
 */
using System.Collections;
using DarkTonic.MasterAudio;
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Menus
{
    public class TextMeshProButtonEffects : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler, IPointerDownHandler, IPointerUpHandler, ISubmitHandler
    {
        [SerializeField] [ShowIf("_textColorOnHover", true)] private Color _hoverTextColor = Color.black;
        [SerializeField] private bool _downScaleOnClick = true;
        [SerializeField] private bool _textColorOnHover;
        
        
        /// <summary>
        /// Read in Awake from the first TextMeshPro child, or else the first Text child, and put
        /// back when hovering ends.
        /// </summary>
        private Color _textColor;
        
        private Button _button;
        private TextMeshProUGUI[] _textMeshProTexts;
        private Text[] _texts;
        
        /// <summary>
        /// Set while the pointer is over the button, so losing selection then leaves the hover text
        /// colour in place.
        /// </summary>
        private bool _pointerOver;
        private ColorBlock _defaultColorBlock;
        private ColorBlock _hoverColorBlock;
        
        /// <summary>
        /// True during a flash, so a second click does not save the hover colours as the defaults,
        /// and so OnDisable knows to put the defaults back.
        /// </summary>
        private bool _clickEffectInProgress;

        private Vector3 _originalScale;
        private Vector3 _downScale;

        public bool TextColorOnHover
        {
            set => _textColorOnHover = value;
        }

        private void Awake()
        {
            _button = GetComponent<Button>();
            _textMeshProTexts = GetComponentsInChildren<TextMeshProUGUI>();
            _texts = GetComponentsInChildren<Text>();
            if (_textColorOnHover)
            {
                if (_textMeshProTexts.Length > 0)
                {
                    _textColor = _textMeshProTexts[0].color;
                }
                else if(_texts.Length > 0)
                {
                    _textColor = _texts[0].color;
                }
            }
            
            _originalScale = _button.transform.localScale;
            // The pressed scale is 97% of the starting scale, e.g. 1 becomes 0.97 on each axis.
            _downScale = _originalScale * .97f;
        }

        private static void HoverSound()
        {
            // Stopping any playing instance first makes rapid selection changes restart the sound
            // instead of layering it.
            MasterAudio.StopAllOfSound("UI_Click_Cut_mono");
            MasterAudio.PlaySound("UI_Click_Cut_mono");
        }

        public void TriggerSelectEffect()
        {
            if (gameObject.activeInHierarchy)
            {
                _button.colors = _hoverColorBlock;
            }
        }
    
        public void TriggerDeselectEffect()
        {
            if (gameObject.activeInHierarchy)
            {
                _button.colors = _defaultColorBlock;
            }
        }

        public void TriggerClickEffect()
        {
            if (gameObject.activeInHierarchy)
            {
                // With no flash running, the button first goes back to full scale and its current
                // colours are saved as the defaults to restore afterwards.
                if (!_clickEffectInProgress)
                {
                    ButtonUp();
                    _defaultColorBlock = _button.colors;
                }
                StartCoroutine(ButtonEffect());
            }
        }
    
        /// <summary>
        /// Shows the hover colours and the press scale with the click sound, then after the delay,
        /// 0.2 seconds by default, restores the default colours and full scale.
        /// </summary>
        private IEnumerator ButtonEffect(float delay = .2f)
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
            if (_downScaleOnClick)
            {
                _button.transform.localScale = _downScale;
            }
            MasterAudio.StopAllOfSound("button_click1");
            MasterAudio.PlaySound("button_click1");
        }

        private void ButtonUp()
        {
            if (_downScaleOnClick)
            {
                _button.transform.localScale = _originalScale;
            }
        }

        public void OnSelect(BaseEventData eventData)
        {
            if (_button.interactable)
            {
                HoverSound();
                if (_textColorOnHover)
                {
                    ChangeTextColor(_hoverTextColor);
                }
            }
        }

        public void OnDeselect(BaseEventData eventData)
        {
            // While the pointer is still over the button, the hover text colour is kept;
            // OnPointerExit resets it instead.
            if (!_pointerOver)
            {
                if (_textColorOnHover)
                {
                    ChangeTextColor(_textColor);
                }
            }
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            if (_button.interactable)
            {
                // Selecting through the EventSystem fires OnSelect, so a pointer hover gets the
                // same sound and text colour as controller selection.
                EventSystem.current.SetSelectedGameObject(gameObject);
            }
            _pointerOver = true;
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (_button.interactable)
            {
                EventSystem.current.SetSelectedGameObject(null);
            }
            _pointerOver = false;
            if (_textColorOnHover)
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
            ButtonDown();
            
            // The delayed release needs an active object to run its coroutine, so when the object
            // is inactive the scale goes back at once.
            if(gameObject.activeInHierarchy)
            {
                StartCoroutine(ButtonUpLate());
            }
            else
            {
                ButtonUp();
            }
        }

        public void ResetTextColor()
        {   
            if(_textColorOnHover)
            {
                ChangeTextColor(_textColor);
            }
        }

        private void OnEnable()
        {
            // Rebuilt on every enable so it follows the button's current colours; only normal and
            // highlighted are swapped, and the rest is copied.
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

        private void OnDisable()
        {
            if (_textColorOnHover)
            {
                ChangeTextColor(_textColor);
            }
            // Deactivating the object stops a running flash before it can restore anything, so the
            // saved default colours are put back here.
            if(_clickEffectInProgress)
            {
                _button.colors = _defaultColorBlock;
            }
            ButtonUp();
            _pointerOver = false;
        }

        private IEnumerator ButtonUpLate()
        {
            yield return new WaitForSeconds(.25f);
            ButtonUp();
        }

        private void ChangeTextColor(Color color)
        {
            // The child lists come from Awake, so texts added later are not recoloured; destroyed
            // TextMeshPro entries compare equal to null and are skipped.
            if (_textMeshProTexts != null)
            {
                foreach(var text in _textMeshProTexts)
                {
                    if (text != null)
                    {
                        text.color = color;
                    }
                }
            }

            if (_texts != null)
            {
                foreach (var text in _texts)
                {
                    text.color = color;
                }
            }
        }
    }
}
