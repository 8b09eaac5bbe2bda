/*
 * Holds the parts of a status screen (header, status label, loading icon and cancel button) and
 * animates them in and out. Awake starts an endless spin on LoadingRect and records where each
 * part rests. InternalShow moves each part off screen and tweens it back to its resting place.
 * InternalHide pauses the spin, disables Cancel and tweens the parts off screen again. The Photon
 * and Steam wrappers on the same object call these two methods and set the label term and the
 * Cancel behaviour.
 */
using DG.Tweening;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

namespace Network.Menus
{
    /// <summary>
    /// This class contains all the data that the other display status menu classes need to function correctly.
    /// </summary>
    public class DisplayStatusMenu : BaseOnlineMenu
    {
        public GameObject Header;
        public Localize StatusLabel;
        public RectTransform LoadingRect;
        public Button CancelButton;
        
        private Tweener   _tweener;
        private Vector3 _headerOriginalPosition;
        private Vector3 _statusOriginalPosition;
        private Vector3 _loadingOriginalPosition;
        private Vector3 _cancelButtonOriginalPosition;
        
        private void Awake()
        {
            // Incremental loops add each -180° turn onto the last, so the icon keeps turning one
            // way without snapping back; -1 repeats forever.
            _tweener = LoadingRect.DORotate(new Vector3(0f, 0.0f, -180), 1).SetLoops(-1, LoopType.Incremental).SetEase(Ease.Linear);
            _tweener.Play();
            
            _headerOriginalPosition       = Header.transform.localPosition;
            // The label's parent is recorded and moved, not the label itself, so everything under
            // that parent slides with it.
            _statusOriginalPosition       = StatusLabel.transform.parent.localPosition;
            _loadingOriginalPosition      = LoadingRect.transform.localPosition;
            _cancelButtonOriginalPosition = CancelButton.transform.localPosition;
        }
        
        public void InternalShow()
        {
            base.InternalShow();

            // Reset the position of all the assets in the menu
            if (_tweener != null)
            {
                // Resumes the spin that InternalHide paused, keeping the angle it stopped at.
                if (_tweener.IsPlaying() == false) _tweener.Play();
            }
            
            CancelButton.interactable = true;
            
            // Start offsets in local units: header at y 1000, status at x 2000, loading icon at x
            // -2100 and cancel at y -1000. Durations drop by 0.01 s per part (0.49, 0.48, 0.47,
            // 0.46), so each later part lands slightly before the one above it.
            Header.transform.localPosition = new Vector3( _headerOriginalPosition.x, 1000, 0);
            Header.transform.DOLocalMove(_headerOriginalPosition, 0.5f - 0.01f, false).SetEase(Ease.InOutBack);

            var statusParent = StatusLabel.transform.parent;
            statusParent.localPosition = new Vector3(2000, _statusOriginalPosition.y, 0);
            statusParent.DOLocalMove(_statusOriginalPosition, 0.5f - 0.02f, false).SetEase(Ease.InOutBack);

            LoadingRect.transform.localPosition = new Vector3(-2100, _loadingOriginalPosition.y, 0);
            LoadingRect.transform.DOLocalMove(_loadingOriginalPosition, 0.5f - 0.03f, false).SetEase(Ease.InOutBack);

            CancelButton.transform.localPosition = new Vector3(_cancelButtonOriginalPosition.x, -1000, 0);
            CancelButton.transform.DOLocalMove(_cancelButtonOriginalPosition, 0.5f - 0.04f, false).SetEase(Ease.InOutBack);
        }

        public void InternalHide()
        {
            base.InternalHide();

            _tweener.Pause();

            // Turned off at the start of the hide so a second click can't fire during the
            // slide-out; InternalShow turns it back on.
            CancelButton.interactable = false;

            // These are the same off-screen spots that InternalShow starts from, all tweened over
            // the full 0.5 s.
            Header.transform.DOLocalMove(new Vector3(_headerOriginalPosition.x, 1000, 0), 0.5f, false).SetEase(Ease.InOutBack);
            StatusLabel.transform.parent.DOLocalMove(new Vector3(2000, _statusOriginalPosition.y, 0), 0.5f, false).SetEase(Ease.InOutBack);
            LoadingRect.transform.DOLocalMove(new Vector3(-2100, _loadingOriginalPosition.y, 0), 0.5f, false).SetEase(Ease.InOutBack);
            CancelButton.transform.DOLocalMove(new Vector3(_cancelButtonOriginalPosition.x, -1000, 0), 0.5f, false).SetEase(Ease.InOutBack);
        }
    }
}
