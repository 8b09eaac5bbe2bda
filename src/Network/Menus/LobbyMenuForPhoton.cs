/*
 * Runs the Photon lobby flow on top of the LobbyMenu component on the same GameObject, which holds
 * all shared state. Start wires button listeners and registers callbacks on NetworkManager, and
 * OnDestroy clears them. The host enters through InitializeForHost and joiners through
 * InitializeForPlayer; PlayerJoinedLobby, PlayerLeftLobby and UpdateLobby then keep widgets, the
 * invite button and the countdown in step. The host arbitrates avatar requests, runs the countdown
 * and the force-start handshake, and StartGame fills in unchosen avatars, shuffles seating in
 * Competitive mode and sends the player data. CloseLobby leaves the Steam lobby on hide or game
 * start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DarkTonic.MasterAudio;
using DG.Tweening;
using Game;
using I2.Loc;
using Network.Photon;
using Network.NetworkData;
using Photon.Pun;
using Photon.Realtime;
using Steamworks.NET;
using UnityEngine;
using UnityEngine.UI;
using Utils;
using Types;

namespace Network.Menus {
	public class LobbyMenuForPhoton : MonoBehaviour {
		private LobbyMenu _data;

		/// <summary>
		/// Requires a LobbyMenu on the same GameObject; every other method goes through this
		/// reference.
		/// </summary>
		private void Awake() {
			_data = GetComponent<LobbyMenu>();
		}

		public void Show() {
			_data.InternalShow();

			_data.PrivacyText.Term = PhotonNetwork.CurrentRoom.IsVisible ? "k_mp_public" : "k_mp_private";
			// The room must carry "length", "mode" and "turn_limit" custom properties boxed as
			// these enum types; a missing key or another boxed type makes the unboxing cast throw.
			_data.DifficultyText.Term = DifficultyUtils.GetDifficultyTerm((DifficultyType)PhotonNetwork.CurrentRoom.CustomProperties["length"]);
			// The term is built by appending the room size, e.g. a 4-player room gives
			// "k_menu_main_players4".
			_data.MaxPlayerCountText.Term = "k_menu_main_players" + PhotonNetwork.CurrentRoom.MaxPlayers;
			_data.GameModeText.Term = GameModeUtils.GetGameModeTerm((GameMode)PhotonNetwork.CurrentRoom.CustomProperties["mode"]);

			_data.InviteCode.text = PhotonNetwork.CurrentRoom.Name;

			TimeLimitType time = (TimeLimitType)PhotonNetwork.CurrentRoom.CustomProperties["turn_limit"];
			var num = TimeLimitUtils.GetTimeLimitNumber(time);
			var term = TimeLimitUtils.GetTimeLimitString(time);
			_data.TimeLimitText.Term = term;
			// The TIME parameter is only filled in when the limit has a positive number attached.
			if (num > 0) {
				_data.TimeLimitParams.SetParameterValue("TIME", num.ToString(), true);
			}

			// ResetMenu clears ChosenAvatars, which Start creates, so Show must not run before
			// Start.
			ResetMenu();

			// Inviting stays off until Steam reports lobby entry; even then
			// SetInviteButtonInteractable still checks that the room has space.
			_data.CanInvitePlayer = false;
			SteamManager.Instance.HookupForPhoton.EnterLobbyCallback = () => {
				_data.CanInvitePlayer = true;
				SetInviteButtonInteractable(true);
			};
		}

		public void Hide() {
			_data.InternalHide();
			CloseLobby();
		}

		protected void Start() {
			for (var i = 0; i < _data.Avatars.Length; i++) {
				// Copying i gives each listener its own index; capturing the shared loop variable
				// would make every button report the final value.
				int index = i;
				_data.Avatars[i].onClick.AddListener(() => OnAvatarButtonClicked(index));
			}
			_data.InvitePlayer.onClick.AddListener(OnInvitePlayerButtonClicked);
			_data.LeaveLobby.onClick.AddListener(OnLeaveLobbyButtonClicked);
			_data.ForceStart.onClick.AddListener(OnForceStartButtonClicked);

			_data.ChosenAvatars = new Dictionary<string, AvatarType>(LobbyMenu.AvatarCount);

			// The loading spinner turns 180 degrees per second, forever, adding to its rotation on
			// each loop.
			_data.AvatarsLoadingImage
				.DORotate(new Vector3(0f, 0f, 180f), 1f)
				.SetLoops(-1, LoopType.Incremental)
				.SetEase(Ease.Linear)
				.Play();

			var networkManager = NetworkManager.Instance;
			// Every delegate registered here is cleared again in OnDestroy.
			networkManager.leaveLobbyDelegate = OnLeaveLobbyButtonClicked;
			networkManager.gameStartingDelegate = GameStarting;
			networkManager.setPlayerReadinessDelegate = SetPlayerReadiness;
			networkManager.updateAvatarForPlayer = UpdateAvatarForPlayer;
			networkManager.playerRequestedAvatarSelection = PlayerRequestedAvatarSelection;
			networkManager.updateAvatarStateOnEnter = UpdateAvatarStateOnEnter;
			networkManager.updateCountdown = UpdateCountdown;
			networkManager.handshakeFinished = HandshakeFinished;
			networkManager.GetAvatarData = GetPlayersAvatarInfo;
			networkManager.GotForceStartFromHost = GotForceStartFromHost;
			networkManager.GotAcceptToForceStartByClient = GotAcceptForceStartFromClient;
			networkManager.GotForceStartFailed = GotForceStartFailedFromHost;
		}

		private void HandshakeFinished(string id) {
			foreach (var widget in _data.Widgets) {
				if (widget.Id == id) {
					break;
				}
			}
			SetForceStartState();
		}

		/// <summary>
		/// Only the host changes the button. With fewer than 2 players it is disabled. Otherwise it
		/// is enabled only when every player has handshaked; if any has not, the method returns and
		/// leaves the button as it was, which is disabled after PlayerJoinedLobby.
		/// </summary>
		private void SetForceStartState() {
			if (NetworkManager.IsHost) {
				if (_data.NetworkPlayers.Count < 2) {
					_data.ForceStart.interactable = false;
				} else {
					foreach (var player in _data.NetworkPlayers) {
						if (!player.HasHandshaked) {
							return;
						}
					}
					_data.ForceStart.interactable = true;
				}
			}
		}

		private void SetInviteButtonInteractable(bool value) {
			// E.g. in a 4-player room with 3 players, the button is enabled only if value is true
			// and Steam has reported lobby entry; with 4 players it is always off.
			_data.InvitePlayer.interactable = value && _data.CanInvitePlayer && _data.NetworkPlayers.Count < PhotonNetwork.CurrentRoom.MaxPlayers;
		}

		/// <summary>
		/// The spinner shows while avatar state is still loading, and avatar buttons work only once
		/// it has loaded.
		/// </summary>
		private void AvatarsDoneLoading(bool value) {
			_data.AvatarsLoadingImage.gameObject.SetActive(!value);
			AvatarsInteractable(value);
		}

		private void AvatarsInteractable(bool value) {
			foreach (var avatar in _data.Avatars) {
				avatar.interactable = value;
			}
		}

		/// <summary>
		/// The host takes widget 0, hides the rest and counts as handshaked for SetForceStartState.
		/// Its avatars are usable at once because it already holds the avatar state.
		/// </summary>
		public void InitializeForHost(NetworkPlayer host) {
			_data.MyWidgetIndex = 0;
			_data.ForceStart.gameObject.SetActive(true);
			_data.ForceStart.interactable = false;
			host.HasHandshaked = true;

			for (var i = 1; i < LobbyMenu.MaxPlayers; i++) {
				_data.Widgets[i].gameObject.SetActive(false);
			}

			_data.NetworkPlayers = new List<NetworkPlayer>();
			_data.NetworkPlayers.Add(host);

			AvatarsDoneLoading(true);

			UpdateWidget(_data.Widgets[0], host, 0);
		}

		/// <summary>
		/// Joiners hide Force Start and keep avatar buttons locked behind the spinner until
		/// UpdateAvatarStateOnEnter delivers the current picks.
		/// </summary>
		public void InitializeForPlayer(List<NetworkPlayer> otherPlayers) {
			_data.ForceStart.gameObject.SetActive(false);

			_data.NetworkPlayers = new List<NetworkPlayer>(otherPlayers);

			var id = NetworkManager.CurrentUserId;
			// Moves the local player's entry to the end so it takes the last widget, e.g. [Me, A,
			// B] becomes [A, B, Me] and Me shows as P3.
			for (var i = 0; i < _data.NetworkPlayers.Count; i++) {
				var player = _data.NetworkPlayers[i];
				if (player.Id == id) {
					player.HasHandshaked = true;
					_data.NetworkPlayers.RemoveAt(i);
					_data.NetworkPlayers.Add(player);
					break;
				}
			}

			AvatarsDoneLoading(false);

			UpdateLobby();
		}

		/// <summary>
		/// Host only. It holds the full CountdownLength for 5 seconds, then each second decrements
		/// the timer, updates locally and broadcasts it; from 10 the game starts after 15 seconds.
		/// </summary>
		private IEnumerator CountdownRoutine() {
			yield return new WaitForSeconds(5f);
			var oneSec = new WaitForSeconds(1f);
			while (_data.CountdownTimer > 0) {
				yield return oneSec;
				_data.CountdownTimer--;
				UpdateCountdown(_data.CountdownTimer);
				var data = new QuaderiaData();
				data.Set(RtDataIndex.Countdown, _data.CountdownTimer);
				NetworkManager.SendData(OpCode.LobbyCountdown, data);
			}

			StartGame();
		}

		/// <summary>
		/// Widgets follow NetworkPlayers order, and a player's list index is its rank.
		/// </summary>
		private void UpdateLobby() {
			var count = _data.NetworkPlayers.Count;
			for (var i = 0; i < count; i++) {
				var widget = _data.Widgets[i];
				widget.gameObject.SetActive(true);

				var player = _data.NetworkPlayers[i];
				if (player.Id == NetworkManager.CurrentUserId) {
					_data.MyWidgetIndex = i;
				}

				UpdateWidget(widget, player, i);
			}

			// Hides widgets past the player count, except widget 0.
			for (var i = count; i < LobbyMenu.MaxPlayers; i++) {
				if (i != 0) {
					_data.Widgets[i].gameObject.SetActive(false);
				}
			}

			var isHost = NetworkManager.IsHost;
			if (isHost) {
				SetForceStartState();
			}

			// A full room switches to the countdown display, and the host starts the routine if
			// none is running. A room that stops being full, e.g. when a player leaves
			// mid-countdown, stops the routine and returns to the waiting label.
			if (count >= PhotonNetwork.CurrentRoom.MaxPlayers) {
				SetInviteButtonInteractable(false);
				_data.WaitingLabel.gameObject.SetActive(false);
				_data.CountdownLabel.gameObject.SetActive(true);
				_data.CountdownShadow.gameObject.SetActive(true);
				_data.Countdown.text = LobbyMenu.CountdownLength.ToString();
				_data.CountdownShadow.text = LobbyMenu.CountdownLength.ToString();

				if (isHost && _data.CountDownRoutine == null) {
					_data.CountdownTimer = LobbyMenu.CountdownLength;
					_data.CountDownRoutine = StartCoroutine(CountdownRoutine());
				}
			} else {
				SetInviteButtonInteractable(true);
				_data.LeaveLobby.interactable = true;
				if (_data.CountDownRoutine != null) {
					StopCoroutine(_data.CountDownRoutine);
					_data.CountDownRoutine = null;
				}
				_data.WaitingLabel.gameObject.SetActive(true);
				_data.CountdownLabel.gameObject.SetActive(false);
				_data.CountdownShadow.gameObject.SetActive(false);
			}
		}

		private void ResetMenu() {
			_data.Countdown.text = "";
			_data.CountdownShadow.text = "";
			_data.MyWidgetIndex = -1;
			_data.CurrentAvatar = -1;
			_data.ChosenAvatars.Clear();
			_data.CountdownTimer = LobbyMenu.CountdownLength;
			_data.LeaveLobby.interactable = true;

			foreach (var widget in _data.Widgets) {
				widget.ReadyMark.gameObject.SetActive(false);
			}

			foreach (var avatar in _data.Avatars) {
				avatar.interactable = true;
				avatar.GetComponent<Image>().color = Color.white;
			}

			_data.WaitingLabel.gameObject.SetActive(true);
			_data.CountdownLabel.gameObject.SetActive(false);
			_data.CountdownShadow.gameObject.SetActive(false);
		}

		/// <summary>
		/// Ranks 0 to 3 show as P1 to P4. The label is hidden for rank 0 and in Competitive mode.
		/// </summary>
		private void UpdateWidget(LobbyMenuPlayerWidget widget, NetworkPlayer player, int rank) {
			switch (rank) {
			      case 0:
				      widget.Rank.text = "P1";
				      break;
			      case 1:
				      widget.Rank.text = "P2";
				      break;
			      case 2:
				      widget.Rank.text = "P3";
				      break;
			      case 3:
				      widget.Rank.text = "P4";
				      break;
			}

			widget.Rank.gameObject.SetActive(rank != 0 && _data.NetworkMenuData.Game.GameMode != GameMode.Competitive);

			// Adds a None entry for unseen players so the lookup below cannot miss.
			if (!_data.ChosenAvatars.ContainsKey(player.Id)) {
				_data.ChosenAvatars.Add(player.Id, AvatarType.None);
			}

			widget.Name.text = player.DisplayName;
			var avatar = _data.ChosenAvatars[player.Id];
			var spriteIndex = (int)avatar;
			// The sprite is only replaced when the avatar value indexes into AvatarSprites.
			if (spriteIndex >= 0 && spriteIndex < _data.AvatarSprites.Length) {
				widget.AvatarImage.sprite = _data.AvatarSprites[spriteIndex];
			}
			widget.Id = player.Id;
		}

		private bool IsAvatarIndexInRange(int index) {
			return index >= 0 && index < _data.Avatars.Length;
		}

		/// <summary>
		/// The first click selects an avatar. Clicking the selected one again deselects it and
		/// sends AvatarCount as the "none" index. Clicking another moves the highlight to it.
		/// </summary>
		private void OnAvatarButtonClicked(int index) {
			if (_data.CurrentAvatar == -1) {
				_data.CurrentAvatar = index;
				_data.Avatars[index].GetComponent<Image>().color = _data.ChosenColor;
			} else {
				_data.Avatars[_data.CurrentAvatar].GetComponent<Image>().color = Color.white;

				if (index == _data.CurrentAvatar) {
					_data.CurrentAvatar = -1;
					index = LobbyMenu.AvatarCount; //Set a "none" avatar
				} else {
					_data.Avatars[index].GetComponent<Image>().color = _data.ChosenColor;
					_data.CurrentAvatar = index;
				}
			}

			// Needs MyWidgetIndex already set and an AvatarSprites entry at AvatarCount for the
			// deselect case.
			_data.Widgets[_data.MyWidgetIndex].AvatarImage.sprite = _data.AvatarSprites[index];

			var isHost = NetworkManager.IsHost;
			// Only the host records its own pick here. For either role the choice then goes to
			// PlayerChoseAvatar with the host flag.
			if (isHost) {
				_data.ChosenAvatars[NetworkManager.CurrentUserId] = (AvatarType)index;
			}

			NetworkManager.Instance.PlayerChoseAvatar(index, isHost);
		}

		/// <summary>
		/// Host-side arbitration. None is accepted only while the lobby is the current menu. A real
		/// avatar is rejected if it has no button or any player already holds it, including the
		/// requester. On rejection the requester's current pick is sent back; it stays -1 if none
		/// was found, e.g. a requester holding 2 who asks for 2 is refused and told 2.
		/// </summary>
		private void PlayerRequestedAvatarSelection(string id, AvatarType avatar) {
			var valid = true;
			var oldAvatarIndex = -1;
			if (avatar == AvatarType.None) {
				if(_data.NetworkMenuData.CurrentMenu != NetworkMenuType.Lobby) {
					valid = false;
				}
			} else {
				if (!IsAvatarIndexInRange((int)avatar)) {
					valid = false;
				}
				foreach (var networkPlayer in _data.NetworkPlayers) {
					if (!_data.ChosenAvatars.ContainsKey(networkPlayer.Id)) {
						continue;
					}
					if (_data.ChosenAvatars[networkPlayer.Id] == avatar) {
						valid = false;
					}
					if (networkPlayer.Id == id) {
						oldAvatarIndex = (int)_data.ChosenAvatars[networkPlayer.Id];
					}
				}
			}

			if (valid) {
				NetworkManager.Instance.AvatarChange(id, (int)avatar, true);
				UpdateAvatarForPlayer(id, avatar);
			} else {
				NetworkManager.Instance.AvatarChange(id, oldAvatarIndex, false);
			}
		}

		private static void OnInvitePlayerButtonClicked() {
			SteamManager.OpenInviteDialog();
		}

		/// <summary>
		/// Clears all lobby state and stops the countdown before returning to the host/join menu
		/// and leaving the Photon match.
		/// </summary>
		private void OnLeaveLobbyButtonClicked() {
			_data.NetworkPlayers.Clear();
			_data.ChosenAvatars.Clear();
			_data.MyWidgetIndex = -1;
			_data.CurrentAvatar = -1;
			_data.CountdownTimer = LobbyMenu.CountdownLength;
			_data.AvatarsLoadingImage.gameObject.SetActive(false);

			if (_data.CountDownRoutine != null) {
				StopCoroutine(_data.CountDownRoutine);
				_data.CountDownRoutine = null;
			}

			Hide();
			_data.NetworkMenuData.HostJoinMenuForPhoton.Show();
			PhotonManager.LeaveMatch();
		}

		/// <summary>
		/// Client side: locks the lobby and acknowledges the host's force start.
		/// </summary>
		public void GotForceStartFromHost() {
			LockLobby(true);
			NetworkManager.SendData(OpCode.AcceptForceStart, null);
			MasterAudio.PlaySound("Xylo_Pos_02");
		}

		/// <summary>
		/// Host side: the count starts at 1 for the host, e.g. with 3 players, two acknowledgements
		/// reach 3. The game starts only if the safety timeout is still pending; acknowledgements
		/// after it fired do nothing.
		/// </summary>
		public void GotAcceptForceStartFromClient() {
			_data.PlayersReadyFromForceStart++;
			if (_data.PlayerCountOnForceStart == _data.PlayersReadyFromForceStart) {
				if (_data.ForceStartSafetyRoutine != null) {
					if (_data.CountDownRoutine != null) {
						StopCoroutine(_data.CountDownRoutine);
						_data.CountDownRoutine = null;
					}
					StopCoroutine(_data.ForceStartSafetyRoutine);
					_data.ForceStartSafetyRoutine = null;
					StartGame();
				}
			}
		}

		public void GotForceStartFailedFromHost() {
			LockLobby(false);

		}

		/// <summary>
		/// If not every acknowledgement arrives within 3 seconds, clients are told force start
		/// failed and the host unlocks.
		/// </summary>
		private IEnumerator ForceStartSafetyRoutine() {
			yield return new WaitForSeconds(3f);
			_data.ForceStartSafetyRoutine = null;
			NetworkManager.SendData(OpCode.ForceStartFailed, null);
			LockLobby(false);
		}

		private void OnForceStartButtonClicked() {
			_data.PlayersReadyFromForceStart = 1;
			_data.PlayerCountOnForceStart = _data.NetworkPlayers.Count;
			NetworkManager.SendData(OpCode.AskToForceStart, null);

			// Restarting the timeout keeps at most one running per force-start attempt.
			if (_data.ForceStartSafetyRoutine != null) {
				StopCoroutine(_data.ForceStartSafetyRoutine);
			}

			_data.ForceStartSafetyRoutine = StartCoroutine(ForceStartSafetyRoutine());
			LockLobby(true);
		}

		/// <summary>
		/// Avatars must be assigned before seating is shuffled and the player data sent, and the
		/// Steam lobby closes last.
		/// </summary>
		private void StartGame() {
			LockLobby(true);
			PrepareGame();
			if (_data.NetworkMenuData.Game.GameMode == GameMode.Competitive) {
				Extensions.Shuffle<NetworkPlayer>(_data.NetworkPlayers);
			}
			NetworkManager.Instance.SendPlayerData(_data.NetworkPlayers);
			_data.NetworkMenuData.Game.CreateOnlinePlayers(_data.NetworkPlayers);
			CloseLobby();
		}

		private void CloseLobby() {
			SteamManager.Instance.HookupForPhoton.EnterLobbyCallback = null;
			SteamManager.Instance.HookupForPhoton.LeaveLobby();
		}

		/// <summary>
		/// The host closes the room to new joins. Players still on None receive the Avatar1 to
		/// Avatar4 values nobody chose, in HashSet enumeration order; e.g. if one player took
		/// Avatar2, two unpicked players get two of Avatar1, Avatar3 and Avatar4.
		/// </summary>
		private void PrepareGame() {
			if (NetworkManager.IsHost) {
				PhotonNetwork.CurrentRoom.IsOpen = false;

				var availableAvatars = new HashSet<AvatarType>();
				availableAvatars.Add(AvatarType.Avatar1);
				availableAvatars.Add(AvatarType.Avatar2);
				availableAvatars.Add(AvatarType.Avatar3);
				availableAvatars.Add(AvatarType.Avatar4);

				foreach (var pair in _data.ChosenAvatars) {
					var av = pair.Value;
					if (av != AvatarType.None) {
						availableAvatars.Remove(av);
					}
				}

				var list = availableAvatars.ToList<AvatarType>();

				var i = 0;
				foreach (var player in _data.NetworkPlayers) {
					if (_data.ChosenAvatars[player.Id] == AvatarType.None) {
						player.Avatar = (int)list[i];
						++i;
					} else {
						player.Avatar = (int)_data.ChosenAvatars[player.Id];
					}
				}

				// The host calls GameStarting locally to show its own ready marks.
				GameStarting(_data.NetworkPlayers);
			}

			MasterAudio.PlaySound("Xylo_Pos_02");
		}

		/// <summary>
		/// Non-hosts close the Steam lobby here; only the host's and the local player's ready marks
		/// are turned on.
		/// </summary>
		private void GameStarting(List<NetworkPlayer> networkPlayers) {
			if (!NetworkManager.IsHost) {
				CloseLobby();
			}
			foreach (var player in networkPlayers) {
				if (player.IsHost || player.Id == NetworkManager.CurrentUserId) {
					SetPlayerReadiness(player.Id, true);
				}
			}
		}

		private void SetPlayerReadiness(string senderPeerId, bool isReady) {
			foreach (var widget in _data.Widgets) {
				if (widget.Id == senderPeerId) {
					widget.ReadyMark.gameObject.SetActive(isReady);
				}
			}
		}

		/// <summary>
		/// Another player's pick disables that avatar button, but the local player's own pick
		/// leaves its button enabled. The player's previous avatar is re-enabled before the new one
		/// is stored, and NetworkPlayers indices match widget indices.
		/// </summary>
		private void UpdateAvatarForPlayer(string id, AvatarType avatar) {
			int avatarIndex = (int)avatar;
			if ((avatar != AvatarType.None) && IsAvatarIndexInRange(avatarIndex) && (_data.Widgets[_data.MyWidgetIndex].Id != id)) {
				_data.Avatars[avatarIndex].interactable = false;
			}
			
			for (var i = 0; i < _data.NetworkPlayers.Count; i++) {
				var player = _data.NetworkPlayers[i];
				if (player.Id == id) {
					if (_data.ChosenAvatars.ContainsKey(player.Id)) {
						if (_data.ChosenAvatars[player.Id] != AvatarType.None && IsAvatarIndexInRange((int)_data.ChosenAvatars[player.Id])) {
							_data.Avatars[(int)_data.ChosenAvatars[player.Id]].interactable = true;
						}

						_data.ChosenAvatars[player.Id] = avatar;
						player.Avatar = avatarIndex;
					}

					UpdateWidget(_data.Widgets[i], player, i);
				}
			}
		}

		private void UpdateAvatarStateOnEnter(List<AvatarInfo> infos) {
			AvatarsDoneLoading(true);
			foreach (var info in infos) {
				_data.ChosenAvatars[info.Id] = (AvatarType)info.Avatar;
				// The bounds check skips the "none" value AvatarCount and any index without a
				// button.
				if (info.Avatar >= 0 && info.Avatar < LobbyMenu.AvatarCount && info.Avatar < _data.Avatars.Length) {
					_data.Avatars[info.Avatar].interactable = false;
				}
			}

			var widgetCount = _data.Widgets.Length;
			var numPlayers = _data.NetworkPlayers.Count;
			for (var i = 0; i < _data.NetworkPlayers.Count; i++) {
				if (i < widgetCount && i < numPlayers) {
					var player = _data.NetworkPlayers[i];
					UpdateWidget(_data.Widgets[i], player, i);
				}
			}
		}

		/// <summary>
		/// Ignored while the menu is inactive. At 1, leaving and force starting are disabled; at 0,
		/// avatar buttons lock.
		/// </summary>
		private void UpdateCountdown(int countdown) {
			if (!gameObject.activeInHierarchy) {
				return;
			}

			if (countdown == 1) {
				_data.LeaveLobby.interactable = false;
				_data.ForceStart.interactable = false;
			} else if (countdown ==0) {
				AvatarsInteractable(false);
				MasterAudio.PlaySound("Xylo_Pos_02");
			}

			var str = countdown + "";
			_data.Countdown.text = str;
			_data.CountdownShadow.text = str;
		}

		/// <summary>
		/// Unlocking still leaves the invite button subject to the room-size and Steam-lobby
		/// checks.
		/// </summary>
		private void LockLobby(bool value) {
			AvatarsInteractable(!value);
			_data.LeaveLobby.interactable = !value;
			SetInviteButtonInteractable(!value);
			_data.ForceStart.interactable = !value;
		}

		public List<AvatarInfo> GetPlayersAvatarInfo() {
			var infos = new List<AvatarInfo>(_data.NetworkPlayers.Count);
			foreach (var networkPlayer in _data.NetworkPlayers) {
				// Players without an entry are reported with AvatarCount, the "none" index.
				var avatar = _data.ChosenAvatars.ContainsKey(networkPlayer.Id) ? (int)_data.ChosenAvatars[networkPlayer.Id] : LobbyMenu.AvatarCount; //Set a "none" avatar
				infos.Add(new AvatarInfo(networkPlayer.Id, avatar));
			}

			return infos;
		}

		public void PlayerJoinedLobby(NetworkPlayer networkPlayer) {
			// Force Start stays disabled until the new player's handshake lets SetForceStartState
			// enable it.
			_data.ForceStart.interactable = false;
			_data.NetworkPlayers.Add(networkPlayer);
			UpdateLobby();

			// Stopping the sound first keeps rapid joins from stacking copies of it.
			MasterAudio.StopAllOfSound("Xylo_Pos_16");
			MasterAudio.PlaySound("Xylo_Pos_16");
		}

		/// <summary>
		/// If the host leaves, the lobby is torn down to the host/join menu. Another player's
		/// departure frees their avatar and entry. The break matters because the list is modified
		/// inside the foreach, and continuing would throw. UpdateLobby still runs in both cases.
		/// </summary>
		public void PlayerLeftLobby(string id, string playerName) {
			foreach (var networkPlayer in _data.NetworkPlayers) {
				if (networkPlayer.Id == id) {
					if (networkPlayer.IsHost) {
						_data.NetworkPlayers.Clear();
						PhotonManager.LeaveMatch();
						Hide();
						_data.NetworkMenuData.HostJoinMenuForPhoton.Show();
						
						MessageQueue.Instance.AddMessage("k_mp_host_left");
						break;
					} else {
						UpdateAvatarForPlayer(id, AvatarType.None);
						_data.ChosenAvatars.Remove(id);
						_data.NetworkPlayers.Remove(networkPlayer);
						MessageQueue.Instance.AddMessage("k_mp_player_left");
						break;
					}
				}
			}

			UpdateLobby();
		}

		private void OnDestroy() {
			var networkManager = NetworkManager.Instance;
			// The callbacks are only cleared while the NetworkManager instance still exists.
			if (networkManager != null) {
				networkManager.leaveLobbyDelegate = null;
				networkManager.gameStartingDelegate = null;
				networkManager.setPlayerReadinessDelegate = null;
				networkManager.updateAvatarForPlayer = null;
				networkManager.playerRequestedAvatarSelection = null;
				networkManager.updateAvatarStateOnEnter = null;
				networkManager.updateCountdown = null;
				networkManager.handshakeFinished = null;
				networkManager.GetAvatarData = null;
				networkManager.GotForceStartFromHost = null;
				networkManager.GotAcceptToForceStartByClient = null;
				networkManager.GotForceStartFailed = null;
			}
		}
	}
}
