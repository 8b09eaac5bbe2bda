/*
 * Holds the shared layout of the host/join screen and animates it in and out with DOTween. Awake
 * records each element's resting local position. InternalShow snaps every element off screen and
 * tweens it back to that position. InternalHide tweens the elements out to the same off-screen
 * spots and turns the buttons off. The Photon and Steam front ends call these two methods and read
 * the public fields to wire up their own handlers.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Network.Menus
{
	public class HostJoinMenu : BaseOnlineMenu
	{
		public global::Menus.MainMenu MainMenu;
		public GameObject Header;
		public GameObject Subtitle;
		public Button HostButton;
		public Button FindButton;
		public Button JoinButton;
		public Button BackButton;
		public GameObject InviteWrapper;
		public TMP_InputField InviteCode;

		/// <summary>
		/// Resting positions recorded in Awake. The show tween returns each element here, and each
		/// off-screen target keeps one axis from these values. They are stored as Vector2, so z is
		/// dropped and later position writes use z = 0.
		/// </summary>
		Vector2 _headerOriginalPosition;
		Vector2 _subtitleOriginalPosition;
		Vector2 _hostButtonOriginalPosition;
		Vector2 _findButtonOriginalPosition;
		Vector2 _inviteOriginalPosition;
		Vector2 _backButtonOriginalPosition;

		void Awake()
		{
			_headerOriginalPosition = Header.transform.localPosition;
			_subtitleOriginalPosition = Subtitle.transform.localPosition;
			_hostButtonOriginalPosition = HostButton.transform.localPosition;
			_findButtonOriginalPosition = FindButton.transform.localPosition;
			_inviteOriginalPosition = InviteWrapper.transform.localPosition;
			_backButtonOriginalPosition = BackButton.transform.localPosition;
		}

		public void InternalShow()
		{
			base.InternalShow();

			HostButton.interactable = true;
			FindButton.interactable = true;
			JoinButton.interactable = true;
			BackButton.interactable = true;

			// Each element starts off screen along one axis (header above, back button below, the
			// others left or right) and slides back. The durations of 0.45 to 0.49 s make the
			// elements arrive at slightly different moments.
			Header.transform.localPosition = new Vector3(_headerOriginalPosition.x, 1000);
			Header.transform.DOLocalMove(_headerOriginalPosition, 0.49f).SetEase(Ease.InOutBack);

			Subtitle.transform.localPosition = new Vector3(2000, _subtitleOriginalPosition.y);
			Subtitle.transform.DOLocalMove(_subtitleOriginalPosition, 0.48f).SetEase(Ease.InOutBack);

			HostButton.transform.localPosition = new Vector3(-2100, _hostButtonOriginalPosition.y);
			HostButton.transform.DOLocalMove(_hostButtonOriginalPosition, 0.47f).SetEase(Ease.InOutBack);

			FindButton.transform.localPosition = new Vector3(2100, _findButtonOriginalPosition.y);
			FindButton.transform.DOLocalMove(_findButtonOriginalPosition, 0.46f).SetEase(Ease.InOutBack);

			InviteWrapper.transform.localPosition = new Vector3(-2100, _inviteOriginalPosition.y);
			InviteWrapper.transform.DOLocalMove(_inviteOriginalPosition, 0.47f).SetEase(Ease.InOutBack);

			BackButton.transform.localPosition = new Vector3(_backButtonOriginalPosition.x, -1000);
			BackButton.transform.DOLocalMove(_backButtonOriginalPosition, 0.45f).SetEase(Ease.InOutBack);
		}

		public void InternalHide()
		{
			base.InternalHide();

			// Buttons are disabled before the exit tweens start, so a click during the 0.5 s
			// slide-out does nothing.
			HostButton.interactable = false;
			FindButton.interactable = false;
			JoinButton.interactable = false;
			BackButton.interactable = false;

			Header.transform.DOLocalMove(new Vector3(_headerOriginalPosition.x, 1000), 0.50f).SetEase(Ease.InOutBack);
			Subtitle.transform.DOLocalMove(new Vector3(2000, _subtitleOriginalPosition.y), 0.50f).SetEase(Ease.InOutBack);
			HostButton.transform.DOLocalMove(new Vector3(-2100, _hostButtonOriginalPosition.y), 0.50f).SetEase(Ease.InOutBack);
			FindButton.transform.DOLocalMove(new Vector3(2100, _findButtonOriginalPosition.y), 0.50f).SetEase(Ease.InOutBack);
			InviteWrapper.transform.DOLocalMove(new Vector3(-2100, _inviteOriginalPosition.y), 0.50f).SetEase(Ease.InOutBack);
			BackButton.transform.DOLocalMove(new Vector3(_backButtonOriginalPosition.x, -1000), 0.50f).SetEase(Ease.InOutBack);
		}
	}
}
