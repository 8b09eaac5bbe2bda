/*
 * Hover effect: on pointer enter the button moves 5 units down over 0.2 s, and back on exit. The
 * rest y is stored once in Start; both tweens target absolute values, so a rest y of 40 always
 * moves to 35 and back, with no drift.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Menus
{
    public class InGameMenuButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        private RectTransform _rectTransform;
        private float _y;

        private void Awake()
        {
            _rectTransform = GetComponent<RectTransform>();
        }

        private void Start()
        {
            _y = _rectTransform.anchoredPosition.y;
        }

        public void AnimateIn()
        {
            _rectTransform.DOAnchorPosY(_y - 5, 0.2f);
        }

        public void AnimateOut()
        {
            _rectTransform.DOAnchorPosY(_y, 0.2f);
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
