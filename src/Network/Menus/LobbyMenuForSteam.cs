/*
 * Drives the Steam version of the multiplayer lobby screen, keeping all UI references and lobby
 * state in the sibling LobbyMenu component. Show reads the lobby's settings from Steam lobby
 * metadata. Start wires the buttons and hands a set of callbacks to NetworkManager, so network
 * events reach this menu; OnDestroy clears them. The host starts with itself in widget 0, while a
 * joining client gets the full player list, and UpdateLobby re-lays out widgets whenever the
 * player list changes. The game starts when a full lobby's host countdown reaches zero, or when
 * every player accepts a host force start. Either path ends in StartGame.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using Steamworks;
using DarkTonic.MasterAudio;
using DG.Tweening;
using Game;
using UnityEngine;
using UnityEngine.UI;
using Types;
using Utils;
using Network.NetworkData;
using Steamworks.NET;

namespace Network.Menus {
    public class LobbyMenuForSteam : MonoBehaviour {

        /// <summary>
        /// LobbyMenu on the same GameObject, fetched in Awake; every other method reads and writes
        /// lobby state through it, so Awake must run before Start or Show.
        /// </summary>
        private LobbyMenu _data;

        private void Awake() {
            this._data = this.GetComponent<LobbyMenu>();
        }

        /// <summary>
        /// int.Parse on the game_mode and turn_limit metadata throws if the lobby lacks those keys
        /// or holds non-numeric text. ResetMenu runs last, so any earlier selection or countdown
        /// state is wiped each time the menu opens.
        /// </summary>
        public void Show() {
            this._data.InternalShow();
            var steamIdLobby = new CSteamID(SteamManager.Instance.HookupForSteam.SteamLobbyId);
            this._data.DifficultyText.Term = DifficultyUtils.GetDifficultyTerm(GameManager.Difficulty);
            // The term key gets the member limit appended, so a limit of 4 yields
            // "k_menu_main_players4".
            this._data.MaxPlayerCountText.Term = "k_menu_main_players" + (SteamMatchmaking.GetLobbyMemberLimit(steamIdLobby));
            this._data.PrivacyText.Term = SteamMatchmaking.GetLobbyData(steamIdLobby, "privacy_key");
            this._data.GameModeText.Term =
                GameModeUtils.GetGameModeTerm((GameMode)int.Parse(SteamMatchmaking.GetLobbyData(steamIdLobby, "game_mode")));
            this._data.InviteCode.text = SteamMatchmaking.GetLobbyData(steamIdLobby, "invite_code");
            var timeLimitType = (TimeLimitType)int.Parse(SteamMatchmaking.GetLobbyData(steamIdLobby, "turn_limit"));
            var number = TimeLimitUtils.GetTimeLimitNumber(timeLimitType);
            var term = TimeLimitUtils.GetTimeLimitString(timeLimitType);
            this._data.TimeLimitText.Term = term;
            // The TIME parameter is only filled for limits that carry a number; limits reporting 0
            // or less leave it untouched.
            if (number > 0) {
                this._data.TimeLimitParams.SetParameterValue("TIME", number.ToString(), true);
            }
            this._data.InviteCodeWrapper.SetActive(false);
            this.ResetMenu();
        }
        public void Hide() {
            this._data.InternalHide();
        }

        private void Start() {
            for (var i = 0; i < this._data.Avatars.Length; i++) {
                // Copying the loop variable gives each lambda its own index; a C# for-loop shares
                // one variable, so without the copy every button would report Avatars.Length.
                var index = i;
                this._data.Avatars[i].onClick.AddListener(() => this.OnAvatarButtonClicked(index));
            }
            this._data.InvitePlayer.onClick.AddListener(OnInvitePlayerButtonClicked);
            this._data.LeaveLobby.onClick.AddListener(this.OnLeaveLobbyButtonClicked);
            this._data.ForceStart.onClick.AddListener(this.OnForceStartButtonClicked);
            this._data.ChosenAvatars = new Dictionary<string, AvatarType>(LobbyMenu.AvatarCount);
            // Spins the loading icon 180 degrees per second forever; Incremental loops keep adding
            // rotation instead of snapping back.
            this._data.AvatarsLoadingImage.DORotate(new Vector3(0f, 0f, 180f), 1f, RotateMode.Fast)
                .SetLoops(-1, LoopType.Incremental).SetEase(Ease.Linear).Play();
            var networkManager = NetworkManager.Instance;
            // These callbacks route network events into this menu; OnDestroy clears them.
            networkManager.leaveLobbyDelegate = this.OnLeaveLobbyButtonClicked;
            networkManager.gameStartingDelegate = this.GameStarting;
            networkManager.setPlayerReadinessDelegate = this.SetPlayerReadiness;
            networkManager.updateAvatarForPlayer = this.UpdateAvatarForPlayer;
            networkManager.playerRequestedAvatarSelection = this.PlayerRequestedAvatarSelection;
            networkManager.updateAvatarStateOnEnter = this.UpdateAvatarStateOnEnter;
            networkManager.updateCountdown = this.UpdateCountdown;
            networkManager.handshakeFinished = this.HandshakeFinished;
            networkManager.GetAvatarData = this.GetPlayersAvatarInfo;
            networkManager.GotForceStartFromHost = this.GotForceStartFromHost;
            networkManager.GotAcceptToForceStartByClient = this.GotAcceptForceStartFromClient;
            networkManager.GotForceStartFailed = this.GotForceStartFailedFromHost;
        }

        /// <summary>
        /// The handshaking player's id is not needed; any finished handshake just re-evaluates
        /// whether force start is allowed.
        /// </summary>
        private void HandshakeFinished(string id) {
            this.SetForceStartState();
        }

        /// <summary>
        /// Host only. Force start needs at least two players and every one of them handshaked. If
        /// any player is still pending, the method returns without touching the button, which stays
        /// disabled because PlayerJoinedLobby turns it off before calling UpdateLobby.
        /// </summary>
        private void SetForceStartState() {
            if (NetworkManager.IsHost) {
                if (this._data.NetworkPlayers.Count < 2) {
                    this._data.ForceStart.interactable = false;
                    return;
                }
                foreach (var networkPlayer in this._data.NetworkPlayers) {
                    if (!networkPlayer.HasHandshaked) {
                        return;
                    }
                }
                this._data.ForceStart.interactable = true;
            }
        }

        /// <summary>
        /// true hides the spinner and enables the avatar buttons; false shows the spinner and
        /// disables them.
        /// </summary>
        private void AvatarsDoneLoading(bool value) {
            this._data.AvatarsLoadingImage.gameObject.SetActive(!value);
            this.AvatarsInteractable(value);
        }

        private void AvatarsInteractable(bool value) {
            foreach (var button in this._data.Avatars) {
                button.interactable = value;
            }
        }

        /// <summary>
        /// The host always occupies widget 0 and counts as handshaked with itself. Force start is
        /// shown but stays disabled until SetForceStartState sees a second handshaked player.
        /// </summary>
        public void InitializeForHost(NetworkPlayer host) {
            this._data.MyWidgetIndex = 0;

            this._data.ForceStart.gameObject.SetActive(true);
            this._data.ForceStart.interactable = false;

            host.HasHandshaked = true;

            for (var i = 1; i < LobbyMenu.MaxPlayers; i++) {
                this._data.Widgets[i].gameObject.SetActive(false);
            }
            this._data.NetworkPlayers = new List<NetworkPlayer>();
            this._data.NetworkPlayers.Add(host);
            this.AvatarsDoneLoading(true);
            this.UpdateWidget(this._data.Widgets[0], host, 0);
        }

        /// <summary>
        /// Copies the host's list and moves the local player's entry to the end, e.g. [host, me,
        /// other] becomes [host, other, me]; UpdateLobby then finds the local widget at the last
        /// index. Avatar buttons stay locked until UpdateAvatarStateOnEnter delivers the current
        /// choices.
        /// </summary>
        public void InitializeForPlayer(List<NetworkPlayer> otherPlayers) {
            this._data.ForceStart.gameObject.SetActive(false);
            this._data.NetworkPlayers = new List<NetworkPlayer>(otherPlayers);
            var myId = SteamUser.GetSteamID().m_SteamID.ToString();
            for (var i = 0; i < this._data.NetworkPlayers.Count; i++) {
                var player = this._data.NetworkPlayers[i];
                if (player.Id == myId) {
                    player.HasHandshaked = true;
                    this._data.NetworkPlayers.RemoveAt(i);
                    this._data.NetworkPlayers.Add(player);
                    break;
                }
            }
            this.AvatarsDoneLoading(false);
            this.UpdateLobby();
        }

        /// <summary>
        /// Started only by the host. After a 5 second grace period it counts down once per second,
        /// updating its own display and broadcasting each value through a pooled data object that
        /// is released after sending. With CountdownLength N, the game starts about 5 + N seconds
        /// after the lobby fills.
        /// </summary>
        private IEnumerator CountdownRoutine() {
            yield return new WaitForSeconds(5f);
            var oneSec = new WaitForSeconds(1f);
            while (this._data.CountdownTimer > 0) {
                yield return oneSec;
                this._data.CountdownTimer -= 1;
                this.UpdateCountdown(this._data.CountdownTimer);
                var data = NetworkManager.Instance.DataPool.Get();
                data.Set(RtDataIndex.Countdown, this._data.CountdownTimer);
                NetworkManager.SendData(OpCode.LobbyCountdown, data);
                NetworkManager.Instance.DataPool.Release(data);
            }
            this.StartGame();
        }

        /// <summary>
        /// Widgets follow NetworkPlayers order, so widget i always shows player i, and the Widgets
        /// array must be at least as long as the list. A lobby at or above the Steam member limit
        /// switches to countdown display. Dropping below the limit cancels any running countdown
        /// and restores the waiting label.
        /// </summary>
        private void UpdateLobby() {
            var networkPlayerCount = this._data.NetworkPlayers.Count;
            for (var i = 0; i < networkPlayerCount; i++) {
                var widget = this._data.Widgets[i];
                widget.gameObject.SetActive(true);
                var networkPlayer = this._data.NetworkPlayers[i];
                if (networkPlayer.Id == SteamUser.GetSteamID().m_SteamID.ToString()) {
                    this._data.MyWidgetIndex = i;
                }
                this.UpdateWidget(widget, networkPlayer, i);
            }
            for (var i = networkPlayerCount; i < LobbyMenu.MaxPlayers; i++) {
                // Widget 0 is never hidden here, which only matters when the list is empty, such
                // as after the host leaves.
                if (i == 0) {
                    continue;
                }
                this._data.Widgets[i].gameObject.SetActive(false);
            }
            var isHost = NetworkManager.IsHost;
            if (isHost) {
                this.SetForceStartState();
            }
            var memberLimit = SteamManager.Instance.HookupForSteam.GetCurrentLobbyMemberLimit();
            if (networkPlayerCount >= memberLimit) {
                this._data.InvitePlayer.interactable = false;
                this._data.WaitingLabel.gameObject.SetActive(false);
                this._data.CountdownLabel.gameObject.SetActive(true);
                this._data.Countdown.gameObject.SetActive(true);
                this._data.Countdown.text = LobbyMenu.CountdownLength.ToString();
                this._data.CountdownShadow.text = LobbyMenu.CountdownLength.ToString();
                // The null check keeps repeated UpdateLobby calls on a full lobby from starting a
                // second countdown; clients never start one and follow the host through
                // UpdateCountdown.
                if (isHost && this._data.CountDownRoutine == null) {
                    this._data.CountdownTimer = LobbyMenu.CountdownLength;
                    this._data.CountDownRoutine = this.StartCoroutine(this.CountdownRoutine());
                }
            }
            else {
                this._data.InvitePlayer.interactable = true;
                this._data.LeaveLobby.interactable = true;
                // On clients CountDownRoutine is always null, so only the host's countdown is
                // actually stopped here.
                if (this._data.CountDownRoutine != null) {
                    this.StopCoroutine(this._data.CountDownRoutine);
                    this._data.CountDownRoutine = null;
                }
                this._data.WaitingLabel.gameObject.SetActive(true);
                this._data.CountdownLabel.gameObject.SetActive(false);
                this._data.Countdown.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// MyWidgetIndex and CurrentAvatar use -1 for "not yet known" and "nothing selected"; the
        /// Initialize methods and UpdateLobby fill the widget index back in.
        /// </summary>
        private void ResetMenu() {
            this._data.Countdown.text = "";
            this._data.CountdownShadow.text = "";
            this._data.MyWidgetIndex = -1;
            this._data.CurrentAvatar = -1;
            this._data.ChosenAvatars.Clear();
            this._data.CountdownTimer = LobbyMenu.CountdownLength;
            this._data.LeaveLobby.interactable = true;
            this._data.InvitePlayer.interactable = true;
            foreach (var widget in this._data.Widgets) {
                widget.ReadyMark.gameObject.SetActive(false);
            }
            foreach (var button in this._data.Avatars) {
                button.interactable = true;
                button.GetComponent<Image>().color = Color.white;
            }
            this._data.WaitingLabel.gameObject.SetActive(true);
            this._data.CountdownLabel.gameObject.SetActive(false);
            this._data.Countdown.gameObject.SetActive(false);
        }

        /// <summary>
        /// Ranks 0 to 3 map to P1 to P4; any other rank keeps the label's previous text. The rank
        /// label is hidden for the first player and in Competitive mode. A player without an entry
        /// gets AvatarType.None, and the sprite is looked up by the avatar's integer value, so
        /// AvatarSprites needs a slot for None as well.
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
            widget.Rank.gameObject.SetActive(rank != 0 && this._data.NetworkMenuData.Game.GameMode != GameMode.Competitive);

            if (!this._data.ChosenAvatars.ContainsKey(player.Id)) {
                this._data.ChosenAvatars.Add(player.Id, AvatarType.None);
            }
            widget.Name.text = player.DisplayName;
            var avatar = (int) this._data.ChosenAvatars[player.Id];
            widget.AvatarImage.sprite = this._data.AvatarSprites[avatar];
            widget.Id = player.Id;
        }

        /// <summary>
        /// Toggle logic traced: with nothing selected, clicking 2 highlights button 2. Clicking 2
        /// again clears the highlight and sends None. Clicking 1 while 2 is selected moves the
        /// highlight to 1. The local widget updates at once, but only the host writes its own
        /// choice into ChosenAvatars here.
        /// </summary>
        private void OnAvatarButtonClicked(int index) {
            if (this._data.CurrentAvatar == -1) {
                this._data.CurrentAvatar = index;
                this._data.Avatars[index].GetComponent<Image>().color = this._data.ChosenColor;
            }
            else {
                this._data.Avatars[this._data.CurrentAvatar].GetComponent<Image>().color = Color.white;
                if (index == this._data.CurrentAvatar) {
                    this._data.CurrentAvatar = -1;
                    index = (int) AvatarType.None;
                }
                else {
                    this._data.Avatars[index].GetComponent<Image>().color = this._data.ChosenColor;
                    this._data.CurrentAvatar = index;
                }
            }
            this._data.Widgets[this._data.MyWidgetIndex].AvatarImage.sprite = this._data.AvatarSprites[index];
            var isHost = NetworkManager.IsHost;
            if (isHost) {
                this._data.ChosenAvatars[SteamUser.GetSteamID().m_SteamID.ToString()] = (AvatarType) index;
            }
            NetworkManager.Instance.PlayerChoseAvatar(index, isHost);
        }

        /// <summary>
        /// Called with another player's request. Clearing to None is granted only while the Lobby
        /// menu is current. A concrete avatar is refused if any player already holds it, the
        /// requester included. On refusal the requester's current choice is sent back so they can
        /// revert; it is -1 if they have no entry or the request was None.
        /// </summary>
        private void PlayerRequestedAvatarSelection(string id, AvatarType avatar) {
            var avatarAvailable = true;
            var previousAvatar = -1;
            if (avatar == AvatarType.None) {
                if (this._data.NetworkMenuData.CurrentMenu != NetworkMenuType.Lobby) {
                    avatarAvailable = false;
                }
            }
            else {
                foreach (var networkPlayer in this._data.NetworkPlayers) {
                    if (this._data.ChosenAvatars.ContainsKey(networkPlayer.Id)) {
                        if (this._data.ChosenAvatars[networkPlayer.Id] == avatar) {
                            avatarAvailable = false;
                        }
                        if (networkPlayer.Id == id) {
                            previousAvatar = (int) this._data.ChosenAvatars[networkPlayer.Id];
                        }
                    }
                }
            }
            if (avatarAvailable) {
                // Broadcast the grant first, then apply it locally so the host's own buttons and
                // widgets match.
                NetworkManager.Instance.AvatarChange(id, (int)avatar, true);
                this.UpdateAvatarForPlayer(id, avatar);
            }
            else {
                NetworkManager.Instance.AvatarChange(id, previousAvatar, false);
            }
        }

        /// <summary>
        /// Static because opening the Steam invite overlay needs no lobby state.
        /// </summary>
        private static void OnInvitePlayerButtonClicked() {
            SteamManager.OpenInviteDialog();
        }

        /// <summary>
        /// Also reached through NetworkManager's leaveLobbyDelegate. The countdown coroutine is
        /// stopped before hiding so it cannot start a game after the player has left.
        /// </summary>
        private void OnLeaveLobbyButtonClicked() {
            this._data.NetworkPlayers.Clear();
            this._data.ChosenAvatars.Clear();
            this._data.MyWidgetIndex = -1;
            this._data.CurrentAvatar = -1;
            this._data.CountdownTimer = LobbyMenu.CountdownLength;
            this._data.AvatarsLoadingImage.gameObject.SetActive(false);
            if (this._data.CountDownRoutine != null) {
                this.StopCoroutine(this._data.CountDownRoutine);
                this._data.CountDownRoutine = null;
            }
            this.Hide();
            this._data.NetworkMenuData.HostJoinMenuForSteam.Show();
            SteamManager.Instance.HookupForSteam.LeaveCurrentLobby();
        }

        # region Force Start

        /// <summary>
        /// Client side of force start: it locks its own controls and answers the host with
        /// AcceptForceStart.
        /// </summary>
        public void GotForceStartFromHost() {
            this.LockLobby(true);
            NetworkManager.SendData(OpCode.AcceptForceStart, null);
            MasterAudio.PlaySound("Xylo_Pos_02");
        }
        
        /// <summary>
        /// Host side. The counter starts at 1 for the host itself, so with 3 players two accepts
        /// reach 3 and start the game. A non-null safety routine means the 3 second window is still
        /// open. Accepts arriving after the timeout are counted but start nothing.
        /// </summary>
        public void GotAcceptForceStartFromClient() {
            this._data.PlayersReadyFromForceStart += 1;
            if (this._data.PlayerCountOnForceStart == this._data.PlayersReadyFromForceStart &&
                this._data.ForceStartSafetyRoutine != null) {
                if (this._data.CountDownRoutine != null) {
                    this.StopCoroutine(this._data.CountDownRoutine);
                    this._data.CountDownRoutine = null;
                }
                this.StopCoroutine(this._data.ForceStartSafetyRoutine);
                this._data.ForceStartSafetyRoutine = null;
                this.StartGame();
            }
        }

        public void GotForceStartFailedFromHost() {
            this.LockLobby(false);
        }

        /// <summary>
        /// If not every accept arrives within 3 seconds, it tells clients the attempt failed and
        /// unlocks the host; clearing the field first makes late accepts in
        /// GotAcceptForceStartFromClient do nothing.
        /// </summary>
        private IEnumerator ForceStartSafetyRoutine() {
            yield return new WaitForSeconds(3f);
            this._data.ForceStartSafetyRoutine = null;
            NetworkManager.SendData(OpCode.ForceStartFailed, null);
            this.LockLobby(false);
        }

        /// <summary>
        /// Snapshots the player count so players joining mid-attempt are not expected to accept.
        /// Any earlier safety timer is stopped so only one timeout is pending.
        /// </summary>
        private void OnForceStartButtonClicked() {
            this._data.PlayersReadyFromForceStart = 1;
            this._data.PlayerCountOnForceStart = this._data.NetworkPlayers.Count;
            NetworkManager.SendData(OpCode.AskToForceStart, null);
            if (this._data.ForceStartSafetyRoutine != null) {
                this.StopCoroutine(this._data.ForceStartSafetyRoutine);
            }
            this._data.ForceStartSafetyRoutine = this.StartCoroutine(this.ForceStartSafetyRoutine());
            this.LockLobby(true);
        }

        #endregion

        /// <summary>
        /// PrepareGame assigns avatars before the Competitive shuffle, so avatars follow players,
        /// not seats. The final order is then sent to clients and used to create the online
        /// players.
        /// </summary>
        private void StartGame() {
            this.LockLobby(true);
            this.PrepareGame();
            if (this._data.NetworkMenuData.Game.GameMode == GameMode.Competitive) {
                this._data.NetworkPlayers.Shuffle();
            }
            NetworkManager.Instance.SendPlayerData(this._data.NetworkPlayers);
            this._data.NetworkMenuData.Game.CreateOnlinePlayers(this._data.NetworkPlayers);
        }

        /// <summary>
        /// Host only. The lobby is closed to new joins, then every player without a choice gets one
        /// of the avatars nobody picked, taken in list order. For example, with {A: Avatar2, B:
        /// None, C: None}, B and C receive the first two of Avatar1, Avatar3 and Avatar4 in the
        /// set's enumeration order. Every player needs a ChosenAvatars entry, and no more players
        /// may lack an avatar than there are free ones.
        /// </summary>
        private void PrepareGame() {
            var isHost = NetworkManager.IsHost;
            if (isHost) {
                SteamMatchmaking.SetLobbyJoinable(new CSteamID(SteamManager.Instance.HookupForSteam.SteamLobbyId), false);
                var availableAvatars = new HashSet<AvatarType>();
                availableAvatars.Add(AvatarType.Avatar1);
                availableAvatars.Add(AvatarType.Avatar2);
                availableAvatars.Add(AvatarType.Avatar3);
                availableAvatars.Add(AvatarType.Avatar4);
                foreach (var avatar in this._data.ChosenAvatars.Values) {
                    if (avatar != AvatarType.None) {
                        availableAvatars.Remove(avatar);
                    }
                }
                var avatars = availableAvatars.ToList();
                var index = 0;
                foreach (var networkPlayer in this._data.NetworkPlayers) {
                    if (this._data.ChosenAvatars[networkPlayer.Id] == AvatarType.None) {
                        networkPlayer.Avatar = (int) avatars[index];
                        index += 1;
                    }
                    else {
                        networkPlayer.Avatar = (int) this._data.ChosenAvatars[networkPlayer.Id];
                    }
                }
                // The host marks its ready indicators directly; clients do the same when the
                // network invokes gameStartingDelegate.
                this.GameStarting(this._data.NetworkPlayers);
            }
            MasterAudio.PlaySound("Xylo_Pos_02");
        }

        /// <summary>
        /// Only the host's entry and the local player's entry get a ready mark on each machine.
        /// </summary>
        private void GameStarting(List<NetworkPlayer> networkPlayers) {
            foreach (var networkPlayer in networkPlayers) {
                if (networkPlayer.IsHost || networkPlayer.Id == SteamUser.GetSteamID().m_SteamID.ToString()) {
                    this.SetPlayerReadiness(networkPlayer.Id, true);
                }
            }
        }

        /// <summary>
        /// Matches widgets by the Id UpdateWidget stored, not by list position.
        /// </summary>
        private void SetPlayerReadiness(string senderPeerId, bool isReady) {
            foreach (var widget in this._data.Widgets) {
                if (widget.Id == senderPeerId) {
                    widget.ReadyMark.gameObject.SetActive(isReady);
                }
            }
        }

        /// <summary>
        /// The new avatar's button is disabled for everyone except the player who chose it, so that
        /// player can still click it to deselect. The player's previous avatar button is re-enabled
        /// before the new choice is recorded. A player with no ChosenAvatars entry still gets a
        /// refreshed widget, which adds them with None.
        /// </summary>
        private void UpdateAvatarForPlayer(string id, AvatarType avatar) {
            var avatarId = (int) avatar;
            if (avatar != AvatarType.None && this._data.Widgets[this._data.MyWidgetIndex].Id != id) {
                this._data.Avatars[avatarId].interactable = false;
            }
            for (var i = 0; i < this._data.NetworkPlayers.Count; i++) {
                var networkPlayer = this._data.NetworkPlayers[i];
                if (networkPlayer.Id == id) {
                    if (this._data.ChosenAvatars.ContainsKey(networkPlayer.Id)) {
                        if (this._data.ChosenAvatars[networkPlayer.Id] != AvatarType.None) {
                            this._data.Avatars[(int) this._data.ChosenAvatars[networkPlayer.Id]].interactable = true;
                        }
                        this._data.ChosenAvatars[networkPlayer.Id] = avatar;
                        networkPlayer.Avatar = avatarId;
                    }
                    this.UpdateWidget(this._data.Widgets[i], networkPlayer, i);
                }
            }
        }

        /// <summary>
        /// Initial sync for a joining client: unlocks the avatar buttons, then records every
        /// reported choice. Only values below None and within the button array disable a button, so
        /// None and out-of-range values lock nothing.
        /// </summary>
        private void UpdateAvatarStateOnEnter(List<AvatarInfo> infos) {
            this.AvatarsDoneLoading(true);
            foreach (var avatarInfo in infos) {
                this._data.ChosenAvatars[avatarInfo.Id] = (AvatarType) avatarInfo.Avatar;
                if (avatarInfo.Avatar < (int) AvatarType.None && avatarInfo.Avatar < this._data.Avatars.Length) {
                    this._data.Avatars[avatarInfo.Avatar].interactable = false;
                }
            }
            var widgetCount = this._data.Widgets.Length;
            var playerCount = this._data.NetworkPlayers.Count;
            for (var i = 0; i < this._data.NetworkPlayers.Count; i++) {
                if (i < widgetCount && i < playerCount) {
                    this.UpdateWidget(this._data.Widgets[i], this._data.NetworkPlayers[i], i);
                }
            }
        }

        /// <summary>
        /// Reached from the host's coroutine and, on clients, from NetworkManager. Updates are
        /// ignored while the menu is inactive. At 1, leaving and force start are blocked so nobody
        /// can drop out at the last second; at 0 avatar choice is frozen.
        /// </summary>
        private void UpdateCountdown(int countdown) {
            if (!this.gameObject.activeInHierarchy) {
                return;
            }
            if (countdown == 1) {
                this._data.LeaveLobby.interactable = false;
                this._data.ForceStart.interactable = false;
            }
            else if (countdown == 0) {
                this.AvatarsInteractable(false);
                MasterAudio.PlaySound("Xylo_Pos_02");
            }
            var text = countdown.ToString();
            this._data.Countdown.text = text;
            this._data.CountdownShadow.text = text;
        }

        /// <summary>
        /// true disables every lobby control; false re-enables all of them, including ForceStart
        /// regardless of handshake state.
        /// </summary>
        private void LockLobby(bool value) {
            this.AvatarsInteractable(!value);
            this._data.LeaveLobby.interactable = !value;
            this._data.InvitePlayer.interactable = !value;
            this._data.ForceStart.interactable = !value;
        }

        /// <summary>
        /// Builds a snapshot of every player's avatar, using None for players without an entry;
        /// NetworkManager reads it through GetAvatarData.
        /// </summary>
        public List<AvatarInfo> GetPlayersAvatarInfo() {
            var infos = new List<AvatarInfo>(this._data.NetworkPlayers.Count);
            foreach (var networkPlayer in this._data.NetworkPlayers) {
                int avatar;
                if (this._data.ChosenAvatars.ContainsKey(networkPlayer.Id)) {
                    avatar = (int) this._data.ChosenAvatars[networkPlayer.Id];
                }
                else {
                    avatar = (int) AvatarType.None;
                }
                infos.Add(new AvatarInfo(networkPlayer.Id, avatar));
            }
            return infos;
        }

        /// <summary>
        /// Force start is disabled until the newcomer's handshake completes and SetForceStartState
        /// re-enables it. Stopping the join sound first keeps rapid joins from stacking playbacks.
        /// </summary>
        public void PlayerJoinedLobby(NetworkPlayer networkPlayer) {
            this._data.NetworkPlayers.Add(networkPlayer);
            this._data.ForceStart.interactable = false;
            this.UpdateLobby();
            MasterAudio.StopAllOfSound("Xylo_Pos_16");
            MasterAudio.PlaySound("Xylo_Pos_16");
        }

        /// <summary>
        /// If the host left, the client leaves the Steam lobby and returns to the host/join menu.
        /// Otherwise the player's avatar button is released while they are still in the list, then
        /// their entries are removed. The break right after Remove is required, since continuing a
        /// foreach over a modified list throws.
        /// </summary>
        public void PlayerLeftLobby(string id, string playerName) {
            foreach (var networkPlayer in this._data.NetworkPlayers) {
                if (networkPlayer.Id == id) {
                    if (networkPlayer.IsHost) {
                        this._data.NetworkPlayers.Clear();
                        SteamManager.Instance.HookupForSteam.LeaveCurrentLobby();
                        this.Hide();
                        this._data.NetworkMenuData.HostJoinMenuForSteam.Show();
                        MessageQueue.Instance.AddMessage("k_mp_host_left", false);
                    }
                    else {
                        this.UpdateAvatarForPlayer(id, AvatarType.None);
                        this._data.ChosenAvatars.Remove(id);
                        this._data.NetworkPlayers.Remove(networkPlayer);
                        MessageQueue.Instance.AddMessage("k_mp_player_left", false);
                    }
                    break;
                }
            }
            // Runs in both cases, re-laying out widgets and cancelling the countdown if the lobby
            // is no longer full.
            this.UpdateLobby();
        }

        /// <summary>
        /// Clears every callback set in Start so NetworkManager cannot call into a destroyed menu;
        /// the null check covers the case where no NetworkManager instance exists at teardown.
        /// </summary>
        private void OnDestroy() {
            var networkManager = NetworkManager.Instance;
            if (networkManager == null) {
                return;
            }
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
