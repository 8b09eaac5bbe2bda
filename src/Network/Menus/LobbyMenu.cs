/*
 * Holds the lobby screen's shared state and widget references and slides the screen in and out;
 * LobbyMenuForPhoton on the same GameObject reads and writes these public fields to run the lobby.
 * Showing snaps the header to y = 1000 and the content to y = -1500, then tweens both back over
 * 0.5 seconds to the positions captured in Awake; hiding tweens them back out. When the network
 * manager reports the match ready, the menu hides, waits the menu system's animation time, then
 * shows the loading screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using DG.Tweening;
using Game;
using I2.Loc;
using Network.NetworkData;
using Network.Photon;
using Photon.Pun;
using Photon.Realtime;
using Steamworks.NET;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Utils;
using Object = UnityEngine.Object;
using Types;

namespace Network.Menus {
	public class LobbyMenu : BaseOnlineMenu {
		/// <summary>
		/// AvatarCount also serves as the "none" avatar index, so AvatarSprites needs an entry at
		/// that index as well; CountdownLength is the number of seconds the full-lobby countdown
		/// starts from.
		/// </summary>
		public const int MaxPlayers = 4;
		public const int AvatarCount = 7;
		public const int CountdownLength = 10;

		public GameObject Header;
		public GameObject Content;

		public LobbyMenuPlayerWidget[] Widgets;
		public Button[] Avatars;

		public Sprite[] AvatarSprites;

		public Localize PrivacyText;
		public Localize MaxPlayerCountText;
		public Localize DifficultyText;
		public Localize GameModeText;
		public Localize TimeLimitText;
		public LocalizationParamsManager TimeLimitParams;

		public Button InvitePlayer;
		public Button LeaveLobby;
		public Button ForceStart;

		public Localize WaitingLabel;
		public Localize CountdownLabel;
		public TextMeshProUGUI Countdown;

		public List<NetworkPlayer> NetworkPlayers;

		[HideInInspector]
		public int MyWidgetIndex = -1;
		[HideInInspector]
		public int CurrentAvatar = -1;
		[HideInInspector]
		public int CountdownTimer = CountdownLength;
		public Color ChosenColor = new Color(0.66f, 0.66f, 0.66f);
		/// <summary>
		/// Keyed by player id; an entry of AvatarType.None means no pick yet.
		/// </summary>
		public Dictionary<string, AvatarType> ChosenAvatars;

		public RectTransform AvatarsLoadingImage;
		[HideInInspector]
		public TextMeshProUGUI CountdownShadow;
		/// <summary>
		/// Stays non-null while the host countdown runs, so UpdateLobby does not start a second
		/// one.
		/// </summary>
		public Coroutine CountDownRoutine;

		[HideInInspector]
		public int PlayerCountOnForceStart;
		[HideInInspector]
		public int PlayersReadyFromForceStart;
		public Coroutine ForceStartSafetyRoutine;

		[HideInInspector]
		public bool CanInvitePlayer;

		public GameObject InviteCodeWrapper;
		public TextMeshProUGUI InviteCode;

		/// <summary>
		/// Captured in Awake so every show and hide tweens back to the layout positions.
		/// </summary>
		private Vector3 _headerOriginalPosition;
		private Vector3 _contentOriginalPosition;

		protected void Awake() {
			_headerOriginalPosition = Header.transform.localPosition;
			_contentOriginalPosition = Content.transform.localPosition;
			// The shadow text is the TextMeshPro component on Countdown's parent.
			CountdownShadow = Countdown.transform.parent.GetComponent<TextMeshProUGUI>();
		}

		protected void Start() {
			// Replaces any handler already assigned to OnMatchReady.
			NetworkManager.Instance.OnMatchReady = OnMatchReady;
		}

		/// <summary>
		/// Declared with new, so a call made through a BaseOnlineMenu reference runs only the base
		/// version.
		/// </summary>
		public new void InternalShow() {
			base.InternalShow();
			LeaveLobby.interactable = true;
			ForceStart.interactable = true;

			// Snapping offscreen first makes each show start from the same place, whatever state
			// the previous hide tween left.
			Header.transform.localPosition = new Vector3(_headerOriginalPosition.x, 1000f, 0f);
			Header.transform.DOLocalMove(_headerOriginalPosition, 0.5f)
				.SetEase(Ease.InOutBack);
			Content.transform.localPosition = new Vector3(_contentOriginalPosition.x, -1500f, 0f);
			Content.transform.DOLocalMove(_contentOriginalPosition, 0.5f)
				.SetEase(Ease.InOutBack);

			// The invite button stays off until LobbyMenuForPhoton enables it once the Steam lobby
			// has been entered.
			InvitePlayer.interactable = false;
		}

		public new void InternalHide() {
			base.InternalHide();
			LeaveLobby.interactable = false;
			ForceStart.interactable = false;

			Header.transform.DOLocalMove(new Vector3(_headerOriginalPosition.x, 1000f, 0f), 0.5f)
				.SetEase(Ease.InOutBack);
			Content.transform.DOLocalMove(new Vector3(_contentOriginalPosition.x, -1500f, 0f), 0.5f)
				.SetEase(Ease.InOutBack);
		}

		private void OnMatchReady() {
			StartCoroutine(LoadSceneWithDelay());
		}

		/// <summary>
		/// The delay gives the hide tweens started by InternalHide time to play before the loading
		/// screen appears.
		/// </summary>
		private IEnumerator LoadSceneWithDelay() {
			InternalHide();
			yield return new WaitForSeconds(NetworkMenuSystem.AnimationTime);

			NetworkMenuData.MenuController.ShowLoadingScreen();
		}
	}
}
