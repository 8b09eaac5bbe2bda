/*
 * Raises the button 20 units with a 0.2-second tween while it is selected or hovered, and lowers
 * it back on deselect or pointer exit. Awake records the resting anchored position. OnEnable kills
 * any running tween and snaps back, so a button hidden mid-tween reappears at rest. Each animation
 * kills the previous tween first, so at most one runs at a time.
 */
using Buildings.BuildingButton;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

using Level;

namespace Buildings
{
    [RequireComponent(typeof(ButtonEffects))]
    public class PayRentButton : MonoBehaviour, ISelectHandler, IDeselectHandler, IPointerEnterHandler, IPointerExitHandler
    {
        private RectTransform _rectTransform;

        private Vector3 _originalPosition;
        private Tweener _tweener;
        
        void Awake()
        {
            _rectTransform = GetComponent<RectTransform>();
            _originalPosition = _rectTransform.anchoredPosition;
        }

        void OnEnable()
        {
            _tweener.Kill();
            _rectTransform.anchoredPosition = _originalPosition;
        }

        private void AnimateIn()
        {
            _tweener.Kill();
            _tweener = _rectTransform.DOAnchorPos(new Vector2(_originalPosition.x, _originalPosition.y + 20), 0.2f);
        }

        private void AnimateOut()
        {
            _tweener.Kill();
            _tweener = _rectTransform.DOAnchorPos(new Vector2(_originalPosition.x, _originalPosition.y), 0.2f);
        }

        public void OnSelect(BaseEventData eventData)
        {
            AnimateIn();
        }

        public void OnDeselect(BaseEventData eventData)
        {
            AnimateOut();
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            AnimateIn();
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            AnimateOut();
        }
    }
}
