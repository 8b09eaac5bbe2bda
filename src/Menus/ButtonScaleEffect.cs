/*
 * Scales a UI button with DOTween in response to pointer and selection events. Pointer hover grows
 * it to HoverScale, a press shrinks it to ClickScale, and release or exit returns it to unit size.
 * A selection that doesn't come from the pointer instead starts an endless yoyo pulse, which is
 * held in _tweener; while that pulse is active, the hover grow and shrink are skipped. Deselection
 * kills the pulse and restores the size. _pointerOver ties a pointer entry to the selection event
 * that follows it.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Menus
{
    public class ButtonScaleEffect : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler,
        ISelectHandler, IDeselectHandler, IPointerUpHandler
    {
        [Range(0.05f, 2f)]
        public float HoverTime = 0.2f;
        [Range(0f, 2f)]
        public float HoverScale = 1.2f;
        [Range(0.05f, 2f)]
        public float ClickTime = 0.05f;
        [Range(0f, 2f)]
        public float ClickScale = 0.95f;

        private RectTransform _rectTransform;
        private Tweener _tweener;
        private bool _pointerOver;

        private void Awake()
        {
            _rectTransform = GetComponent<RectTransform>();
        }

        private void OnEnable()
        {
            // Every enable starts from unit scale, which drops any scale left over from an
            // unfinished tween.
            _rectTransform.localScale = Vector3.one;
        }

        private void OnDisable()
        {
            _tweener.Kill();
            _rectTransform.DOScale(Vector3.one, HoverTime);
        }

        private void Enter()
        {
            // Only the pulse is stored in _tweener, so a running pulse takes priority over hover
            // effects.
            if (_tweener == null || _tweener.IsActive() == false)
            {
                _rectTransform.DOScale(HoverScale, HoverTime);
            }
        }

        private void Exit()
        {
            if (_tweener == null || _tweener.IsActive() == false)
            {
                _rectTransform.DOScale(Vector3.one, HoverTime);
            }
        }

        private void Click()
        {
            _rectTransform.DOScale(ClickScale, ClickTime);
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            _pointerOver = true;
            Enter();
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            _pointerOver = false;
            Exit();
        }

        public void OnSelect(BaseEventData eventData)
        {
            // Pointer entry sets _pointerOver, so a selection caused by the pointer uses the hover effect
            // and does not start the looping pulse.
            if (_pointerOver)
            {
                // The flag is used up here, so a later selection from keyboard or controller still
                // pulses.
                _pointerOver = false;
                return;
            }

            if (_tweener == null || _tweener.IsActive() == false)
            {
                // Using -1 loops with Yoyo makes the button scale back and forth between its
                // current size and HoverScale until the tween is killed.
                _tweener = _rectTransform.DOScale(HoverScale, HoverTime).SetLoops(-1, LoopType.Yoyo);
            }
        }

        public void OnDeselect(BaseEventData eventData)
        {
            if ((_tweener != null) && _tweener.IsActive())
            {
                _tweener.Kill();
                _tweener = null;
            }

            _rectTransform.DOScale(Vector3.one, HoverTime);
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            Click();
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            // Release reuses Exit, so the button returns to unit scale even if the pointer is
            // still over it.
            Exit();
        }
    }
}
