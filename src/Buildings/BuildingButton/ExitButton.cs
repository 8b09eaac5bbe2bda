/*
 * Enlarges the object by 5% when it is selected or hovered, and shrinks it back on deselect or
 * pointer exit, each over 0.05 s. Each new tween kills the previous one so focus and blur never
 * overlap. Disabling snaps the object back to the scale captured in Awake.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;

namespace Buildings.BuildingButton
{
    public class ExitButton : MonoBehaviour, ISelectHandler, IDeselectHandler, IPointerEnterHandler, IPointerExitHandler
    {
        private Vector3 _originalScale;
        private Vector3 _focusedScale;

        private Tweener _tweener;

        private void Awake()
        {
            _originalScale = transform.localScale;
            // For example, (1,1,1) becomes (1.05,1.05,1.05).
            _focusedScale = _originalScale * 1.05f;
        }

        private void OnDisable()
        {
            _tweener?.Kill();
            transform.localScale = _originalScale;
        }

        private void Focus()
        {
            _tweener?.Kill();
            _tweener = transform.DOScale(_focusedScale, 0.05f);
        }

        private void Blur()
        {
            _tweener?.Kill();
            _tweener = transform.DOScale(_originalScale, 0.05f);
        }

        public void OnSelect(BaseEventData eventData)
        {
            Focus();
        }

        public void OnDeselect(BaseEventData eventData)
        {
            Blur();
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            Focus();
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            Blur();
        }
    }
}
