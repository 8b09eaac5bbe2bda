/*
 * Holds the host-options screen's layout references, the selected option indices and the slide-in
 * and slide-out animation, shared by the Photon and Steam wrappers that fetch it with
 * GetComponent. Awake records each element's resting local position. InternalShow snaps every
 * element off screen and tweens it back to that position, and InternalHide tweens the elements out
 * again. The five Current fields are indices into the matching Image arrays; the wrappers' click
 * handlers write them and read them when a lobby is created.
 */
using DG.Tweening;
using UnityEngine;

namespace Network.Menus
{
    public class HostOptionsMenu : BaseOnlineMenu
    {
        public GameObject Header;
        public GameObject PrivacyContainer;
        public GameObject GameLengthContainer;
        public GameObject PlayerCountContainer;
        public GameObject GameModeContainer;
        public GameObject TimeLimitContainer;
        /// <summary>
        /// Each group's Image components also carry Buttons: the wrappers fetch the Button for
        /// click events and swap the Image sprite between ButtonOn and ButtonOff to mark the
        /// selected option.
        /// </summary>
        public UnityEngine.UI.Image[] Privacy;
        public UnityEngine.UI.Image[] GameLength;
        public UnityEngine.UI.Image[] PlayerCount;
        public UnityEngine.UI.Image[] GameMode;
        public UnityEngine.UI.Image[] TimeLimit;
        public UnityEngine.UI.Button BackButton;
        public UnityEngine.UI.Button SubmitButton;
        public Sprite ButtonOn;
        public Sprite ButtonOff;
        /// <summary>
        /// Selected index into Privacy; the wrappers compare it with HostOptions.Public to decide
        /// the lobby's visibility. It is hidden from the inspector, as are the other Current fields
        /// below.
        /// </summary>
        [HideInInspector]
        public int CurrentPrivacy;
        [HideInInspector]
        public int CurrentGameLength;
        [HideInInspector]
        public int CurrentPlayerCount;
        [HideInInspector]
        public int CurrentGameMode;
        [HideInInspector]
        public int CurrentTimeLimit;
        /// <summary>
        /// Resting positions captured in Awake. Every show tween returns to them, and they supply
        /// the axis that stays fixed in each off-screen position.
        /// </summary>
        private Vector3 _headerOriginalPosition;
        private Vector3 _privacyOriginalPosition;
        private Vector3 _gameLengthOriginalPosition;
        private Vector3 _playerCountOriginalPosition;
        private Vector3 _gameModeOriginalPosition;
        private Vector3 _timeLimitOriginalPosition;
        private Vector3 _backButtonOriginalPosition;
        private Vector3 _submitButtonOriginalPosition;

        /// <summary>
        /// Must run before the first InternalShow or InternalHide; until then these vectors are
        /// zero, and the tweens would target the local origin.
        /// </summary>
        private void Awake()
        {
            _headerOriginalPosition = Header.transform.localPosition;
            _privacyOriginalPosition = PrivacyContainer.transform.localPosition;
            _gameLengthOriginalPosition = GameLengthContainer.transform.localPosition;
            _playerCountOriginalPosition = PlayerCountContainer.transform.localPosition;
            _gameModeOriginalPosition = GameModeContainer.transform.localPosition;
            _timeLimitOriginalPosition = TimeLimitContainer.transform.localPosition;
            _backButtonOriginalPosition = BackButton.transform.localPosition;
            _submitButtonOriginalPosition = SubmitButton.transform.localPosition;
        }

        /// <summary>
        /// Each element is first placed at its off-screen spot, so the slide-in always starts
        /// there, even if a hide tween was still running. Durations fall from 0.49 s for the header
        /// to 0.43 s for Submit, so later-listed elements settle slightly sooner.
        /// </summary>
        public void InternalShow()
        {
            base.InternalShow();
            // The buttons are enabled at the start of the slide-in, not when the tweens finish, so
            // they can be clicked while still moving.
            BackButton.interactable = true;
            SubmitButton.interactable = true;
            // The header enters from y 1000 above and the two buttons from y -1000 below, each
            // keeping its own x. The containers alternate from the right (x 2000 or 2100) and the
            // left (x -2100), keeping their own y. The off-screen z is 0, and the tween restores
            // the stored z.
            Header.transform.localPosition = new Vector3(_headerOriginalPosition.x, 1000, 0);
            Header.transform.DOLocalMove(_headerOriginalPosition, 0.49f).SetEase(Ease.InOutBack);
            PrivacyContainer.transform.localPosition = new Vector3(2000, _privacyOriginalPosition.y, 0);
            PrivacyContainer.transform.DOLocalMove(_privacyOriginalPosition, 0.48f).SetEase(Ease.InOutBack);
            GameLengthContainer.transform.localPosition = new Vector3(-2100, _gameLengthOriginalPosition.y, 0);
            GameLengthContainer.transform.DOLocalMove(_gameLengthOriginalPosition, 0.47f).SetEase(Ease.InOutBack);
            PlayerCountContainer.transform.localPosition = new Vector3(2100, _playerCountOriginalPosition.y, 0);
            PlayerCountContainer.transform.DOLocalMove(_playerCountOriginalPosition, 0.46f).SetEase(Ease.InOutBack);
            GameModeContainer.transform.localPosition = new Vector3(-2100, _gameModeOriginalPosition.y, 0);
            GameModeContainer.transform.DOLocalMove(_gameModeOriginalPosition, 0.45f).SetEase(Ease.InOutBack);
            TimeLimitContainer.transform.localPosition = new Vector3(2100, _timeLimitOriginalPosition.y, 0);
            // Game mode and time limit both use 0.45 s, the only two tweens with equal length.
            TimeLimitContainer.transform.DOLocalMove(_timeLimitOriginalPosition, 0.45f).SetEase(Ease.InOutBack);
            BackButton.transform.localPosition = new Vector3(_backButtonOriginalPosition.x, -1000, 0);
            BackButton.transform.DOLocalMove(_backButtonOriginalPosition, 0.44f).SetEase(Ease.InOutBack);
            SubmitButton.transform.localPosition = new Vector3(_submitButtonOriginalPosition.x, -1000, 0);
            SubmitButton.transform.DOLocalMove(_submitButtonOriginalPosition, 0.43f).SetEase(Ease.InOutBack);
        }

        public void InternalHide()
        {
            base.InternalHide();
            // Disabled before the slide-out so Back or Submit cannot fire again while the menu
            // leaves.
            BackButton.interactable = false;
            SubmitButton.interactable = false;
            // Each element heads to the same off-screen spot that InternalShow starts from, all
            // over 0.5 s with no stagger.
            Header.transform.DOLocalMove(new Vector3(_headerOriginalPosition.x, 1000, 0), 0.5f).SetEase(Ease.InOutBack);
            PrivacyContainer.transform.DOLocalMove(new Vector3(2000, _privacyOriginalPosition.y, 0), 0.5f).SetEase(Ease.InOutBack);
            GameLengthContainer.transform.DOLocalMove(new Vector3(-2100, _gameLengthOriginalPosition.y, 0), 0.5f).SetEase(Ease.InOutBack);
            PlayerCountContainer.transform.DOLocalMove(new Vector3(2100, _playerCountOriginalPosition.y, 0), 0.5f).SetEase(Ease.InOutBack);
            GameModeContainer.transform.DOLocalMove(new Vector3(-2100, _gameModeOriginalPosition.y, 0), 0.5f).SetEase(Ease.InOutBack);
            TimeLimitContainer.transform.DOLocalMove(new Vector3(2100, _timeLimitOriginalPosition.y, 0), 0.5f).SetEase(Ease.InOutBack);
            BackButton.transform.DOLocalMove(new Vector3(_backButtonOriginalPosition.x, -1000, 0), 0.5f).SetEase(Ease.InOutBack);
            SubmitButton.transform.DOLocalMove(new Vector3(_submitButtonOriginalPosition.x, -1000, 0), 0.5f).SetEase(Ease.InOutBack);
        }
    }
}
