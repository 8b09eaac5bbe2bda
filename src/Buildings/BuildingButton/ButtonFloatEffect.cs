/*
 * Makes a selected button bob. While selected, its anchored Y tweens 5 units down and back in an
 * endless 0.5 s yoyo; on deselect, it eases back to the resting Y over 0.25 s. Submit, click and
 * disable all kill the tween and snap back to the resting position. Each new tween kills the
 * previous one, so only one runs at a time.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;

namespace Buildings.BuildingButton
{
    [RequireComponent(typeof(Button))]
    public class ButtonFloatEffect : MonoBehaviour, ISelectHandler, IDeselectHandler, ISubmitHandler, IPointerClickHandler
    {
        private RectTransform _rectTransform;
        private Vector3 _originalPosition;
        private Tweener _tweener;

        private void Awake()
        {
            _rectTransform = GetComponent<RectTransform>();
            // Every tween returns to this resting position, captured once at Awake.
            _originalPosition = _rectTransform.anchoredPosition;
        }

        private void Reset()
        {
            // Unity also calls Reset in the editor, before any Awake.
            if (_rectTransform == null) return;
            _tweener.Kill();
            _rectTransform.anchoredPosition = _originalPosition;
        }

        private void Inside()
        {
            _tweener.Kill();
            // A loop count of -1 repeats forever, and Yoyo reverses each cycle, so the button
            // swings between its resting Y and 5 units below it.
            _tweener =
                _rectTransform.DOAnchorPosY(_originalPosition.y - 5f, 0.5f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutQuad);
        }

        private void Outside()
        {
            _tweener.Kill();
            _tweener = _rectTransform.DOAnchorPosY(_originalPosition.y, 0.25f);
        }

        #region interface methods

        public void OnSelect(BaseEventData eventData)
        {
            Inside();
        }

        public void OnDeselect(BaseEventData eventData)
        {
            Outside();
        }

        public void OnSubmit(BaseEventData eventData)
        {
            Reset();
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            Reset();
        }

        private void OnDisable()
        {
            Reset();
        }

        #endregion
    }
}
