/*
 * Base for menu screens that move their content and header panels with DOTween tweens and hand
 * over to another menu when a tween ends. Going forward, AnimateOut slides the content down and
 * the header away, and its completion callback activates the new menu, runs its AnimateIn and
 * hides this one. Going back, AnimateOutBack shrinks the content and the previous menu runs
 * AnimateInBack. Buttons are disabled and the guard shown while leaving, and are restored only
 * when the incoming menu's tween completes. Subclasses must set _contentInPos, _logoInPos and
 * _logoOutPos, and Menu must be assigned before any animation, since the guarding methods use it.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Menus
{
    public abstract class GameMenu : MonoBehaviour, IGameMenu
    {
        [SerializeField] protected Button[]                _menuButtons;
        /// <summary>
        /// Indexed in step with _menuButtons, so it needs at least as many entries.
        /// </summary>
        [SerializeField] protected TextMeshProButtonEffects[]        _buttonEffects; 

        [SerializeField] protected GameObject _content;
        [SerializeField] protected GameObject _header;
        [SerializeField] protected RectTransform _contentRect;
        [SerializeField] protected RectTransform _headerRect;
        [SerializeField] protected GameObject _firstSelectedItem;

        private const float AnimationTime = .5f;

        protected Vector2 _contentInPos;
        /// <summary>
        /// Content slides to 1300 units below its anchor when a menu is left going forward.
        /// </summary>
        protected Vector2 _contentOutPos = new Vector2(0, -1300);
        protected Vector2 _logoOutPos;
        protected Vector2 _logoInPos;

        public MenuController Menu { protected get; set; }

        public void AnimateOut(IGameMenu newMenu)
        {
            ButtonGuardingOn();

            // Only the content tween has a callback; the header uses the same duration, so both
            // finish together.
            _contentRect.DOAnchorPos(_contentOutPos, AnimationTime)
                .OnComplete(() => OnAnimateOutFinished(newMenu))
                .SetEase(Ease.InOutBack);

            _headerRect.DOAnchorPos(_logoOutPos, AnimationTime)
                        .SetEase(Ease.InOutBack);
        }

        public virtual void AnimateIn()
        {
            SetMenuActive(true);

            // Content grows from zero scale while the header drops in from its out position.
            _contentRect.localScale = Vector3.zero;
            _headerRect.anchoredPosition = _logoOutPos;

            _contentRect.DOScale(Vector3.one,AnimationTime)
                .OnComplete(() =>
                {
                    ButtonGuardingOff();
                    AnimationFinished();
                })
                .SetEase(Ease.InExpo);

            _headerRect.DOAnchorPos(_logoInPos, AnimationTime)
                .SetEase(Ease.InOutBack);
        }

        public virtual void AnimateInBack()
        {
            SetMenuActive(true);

            // A menu left through AnimateOut sits at (0, -1300), so this slides it back to
            // _contentInPos.
            _contentRect.DOAnchorPos(_contentInPos, AnimationTime)
                .OnComplete(() =>
                {
                    ButtonGuardingOff();
                    AnimationFinished();
                })
                .SetEase(Ease.InOutBack);

            _headerRect.DOAnchorPos(_logoInPos, AnimationTime)
                    .SetEase(Ease.InOutBack);
        }

        public void AnimateOutBack(IGameMenu prevMenu)
        {
            ButtonGuardingOn();

            _contentRect.DOScale(Vector3.zero, AnimationTime)
                .OnComplete(() => OnAnimateOutBackFinished(prevMenu))
                .SetEase(Ease.OutExpo);

            _headerRect.DOAnchorPos(_logoOutPos, AnimationTime)
                    .SetEase(Ease.InOutBack);
        }

        public virtual void OnBackButtonClicked()
        {
            Menu.GoBackInMenu();
        }

        private void SetButtonsStates(bool interactable)
        {
            for (var i = 0; i < _menuButtons.Length; i++)
            {
                _menuButtons[i].interactable = interactable;

                if (!interactable)
                {
                    // Disabled buttons get their text colour reset.
                    _buttonEffects[i].ResetTextColor();
                }
            }
        }

        public void SetMenuActive(bool isActive)
        {
            _content.SetActive(isActive);
            _header.SetActive(isActive);
        }

        private void OnAnimateOutBackFinished(IGameMenu prevMenu)
        {
            // A null menu only hides this one. Otherwise the next menu is activated before this
            // one is hidden.
            if (prevMenu != null)
            {
                prevMenu.SetMenuActive(true);
                prevMenu.AnimateInBack();
            }

            SetMenuActive(false);
        }

        private void OnAnimateOutFinished(IGameMenu newMenu)
        {
            if (newMenu != null)
            {
                newMenu.SetMenuActive(true);
                newMenu.AnimateIn();
            }

            SetMenuActive(false);
        }
        
        protected void ButtonGuardingOn()
        {
            SetButtonsStates(false);
            Menu.AnimationGuard.Show(true);
            // Clears navigation selection while the buttons are disabled.
            EventSystem.current.SetSelectedGameObject(null);
        }
        
        protected void ButtonGuardingOff()
        {
            SetButtonsStates(true);
            Menu.AnimationGuard.Show(false);
            // Navigation selection returns to the configured first item.
            SetFirstSelectedItem();
        }

        public void SetFirstSelectedItem()
        {
            EventSystem.current.SetSelectedGameObject(_firstSelectedItem);
        }

        /// <summary>
        /// Hook that runs after the incoming tween completes and buttons are re-enabled.
        /// </summary>
        protected abstract void AnimationFinished();
    }
}
