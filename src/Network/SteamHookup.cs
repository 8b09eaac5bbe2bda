/*
 * Connects the game's multiplayer layer to Steam lobbies and Steam peer-to-peer networking.
 * Initialize registers the Steam callbacks and call results. Requests such as CreateLobby,
 * JoinLobby, FindAvailableGames and JoinLobbyWithInviteCode start asynchronous Steam calls whose
 * handlers later fill shared state: SteamLobbyId, NetworkManager.IsHost, HostId and OtherPlayers.
 * The handlers then tell listeners through the public delegates or queue message keys on
 * MessageQueue. Lobby metadata written by the host in OnSteamLobbyCreated is the same data that
 * joiners check when listing, entering or validating a lobby. Update drains incoming P2P packets
 * every frame and forwards them to NetworkManager.
 */
using System.Collections.Generic;
using Game;
using Steamworks;
using Menus;
using Network.Menus;
using Steamworks.NET;
using Types;
using UnityEngine;
using UnityEngine.SceneManagement;
using Utils;

namespace Network {
    public class SteamHookup: MonoBehaviour {
	    
	    public delegate void OnLobbyCreatedCallback(NetworkPlayer host);
	    
	    public delegate void OnLobbyJoinedCallback(List<NetworkPlayer> players);

	    public delegate void OnLobbiesFoundCallback(List<LobbyData> lobbies);

	    public delegate void OnPlayerJoinedLobby(NetworkPlayer networkPlayer);

	    public delegate void OnPlayerLeftLobby(string steamId, string name);

	    public delegate void UnableToJoinLobby();

	    /// <summary>
	    /// Set in Awake from a component on the same GameObject; Update and the lobby handlers read
	    /// its Initialized flag and its Game settings.
	    /// </summary>
	    [HideInInspector] public SteamManager SteamManager = null;
	    
	    /// <summary>
	    /// Call results handle one pending Steam request each: every Set call binds the result of
	    /// the most recent request to the handler chosen in Initialize.
	    /// </summary>
	    private CallResult<LobbyMatchList_t> _lobbyListCallResult;
	    private CallResult<LobbyMatchList_t> _getLobbyByInviteCodeCallResult;
	    private CallResult<LobbyEnter_t> _lobbyEnterCallResult;
	    private CallResult<LobbyCreated_t> _lobbyCreatedCallResult;
	    private CallResult<NumberOfCurrentPlayers_t> _getNumberOfCurrentPlayersCallResult;

	    /// <summary>
	    /// Callbacks fire for Steam events that were not requested by this class, such as lobby
	    /// member changes, P2P session requests, invite joins and server disconnects.
	    /// </summary>
	    private Callback<LobbyChatUpdate_t> _lobbyChatUpdate;
	    private Callback<P2PSessionRequest_t> _p2PSessionRequestCallback;
	    private Callback<GameLobbyJoinRequested_t> _gameLobbyJoined;
	    private Callback<UserStatsReceived_t> _userStatsReceived;
	    private Callback<SteamServersDisconnected_t> _steamServersDisconnected;

	    /// <summary>
	    /// Listeners set by the menus; LobbyCreated, LobbiesFound and LobbyJoined are invoked
	    /// without a null check, so they must be assigned before the matching request is started.
	    /// </summary>
	    public OnLobbyCreatedCallback LobbyCreated = null;
	    public OnLobbiesFoundCallback LobbiesFound = null;
	    public OnLobbyJoinedCallback LobbyJoined = null;
	    public UnableToJoinLobby unableToJoinLobby = null;
	    public OnPlayerJoinedLobby PlayerJoinedLobby = null;
	    public OnPlayerLeftLobby PlayerLeftLobby = null;
	    
	    [HideInInspector] public ELobbyType LobbyType;
	    /// <summary>
	    /// Zero means no current lobby; it is set on create, on successful enter and on an invite,
	    /// and reset to zero by LeaveLobby.
	    /// </summary>
	    [HideInInspector] public ulong SteamLobbyId = 0;
	    /// <summary>
	    /// Checked when the create result arrives, so a lobby that is finished after the user
	    /// cancels is left at once; LeaveLobby sets it back to false.
	    /// </summary>
	    [HideInInspector] public bool CancelEnteringLobby = false;

	    /// <summary>
	    /// Saved by CreateLobby and read later in OnSteamLobbyCreated, because the privacy choice
	    /// is not part of the Steam create call.
	    /// </summary>
	    private bool _publicGame;
	    
	    private void Awake() {
		    SteamManager = GetComponent<SteamManager>();
	    }
	    
	    /// <summary>
	    /// Reads every queued packet in a loop, so all packets that arrived since the last frame
	    /// are handled within one frame. Nothing is read until SteamManager reports that Steam is
	    /// initialized.
	    /// </summary>
	    private void Update() {
		    uint size;
		    if(SteamManager.Initialized) {
			    while(SteamNetworking.IsP2PPacketAvailable(out size)) {
				    byte[] buffer = new byte[size];
				    // The byte count out-value is discarded; the buffer is already sized from
				    // IsP2PPacketAvailable.
				    if(SteamNetworking.ReadP2PPacket(buffer, size, out _, out CSteamID remoteId)) {
					    QuaderiaData packet = ByteSerializor.ByteArrayToObject<QuaderiaData>(buffer);
					    // Sender is overwritten with the Steam ID reported by the transport, so
					    // whatever value came in the serialized packet is replaced before
					    // NetworkManager sees it.
					    packet.Sender = remoteId.m_SteamID.ToString();
					    NetworkManager.Instance.OnPacketReceived(packet);
				    }
			    }
		    }
	    }

	    /// <summary>
	    /// The call-result fields stay null until this runs, so it must be called before any
	    /// request method that calls Set on them. Each handle is kept in a field so it stays
	    /// referenced after this method returns.
	    /// </summary>
	    public void Initialize() {
		    _gameLobbyJoined = Callback<GameLobbyJoinRequested_t>.Create(GameLobbyJoinedRequested);
		    _lobbyChatUpdate = Callback<LobbyChatUpdate_t>.Create(LobbyChatUpdate);
		    _p2PSessionRequestCallback = Callback<P2PSessionRequest_t>.Create(OnP2PSessionRequest);
		    _getLobbyByInviteCodeCallResult = CallResult<LobbyMatchList_t>.Create(OnCodeInviteListReturned);
		    _lobbyListCallResult = CallResult<LobbyMatchList_t>.Create(OnLobbyListReturned);
		    _lobbyEnterCallResult = CallResult<LobbyEnter_t>.Create(OnLobbyEnter);
		    _lobbyCreatedCallResult = CallResult<LobbyCreated_t>.Create(OnLobbyCreated);
		    _steamServersDisconnected = Callback<SteamServersDisconnected_t>.Create(OnSteamServersDisconnected);
		    SteamUserStats.RequestCurrentStats();
	    }

	    private void OnSteamServersDisconnected(SteamServersDisconnected_t param) {
		    Debug.Log("SteamHookup Disconnected");
		    NetworkManager.Instance.OnDisconnected();
	    }
	    
	    private void OnP2PSessionRequest(P2PSessionRequest_t request) {
		    var clientId = request.m_steamIDRemote;
		    // Only members of the lobby in SteamLobbyId are accepted; others are logged and the
		    // request is left unanswered.
		    if(ExpectingClient(clientId.m_SteamID)) {
			    // accept connections from clients
			    SteamNetworking.AcceptP2PSessionWithUser(clientId);
		    }
		    else {
			    Debug.LogWarning("Unexpected session request from " + clientId);
		    }
	    }

	    /// <summary>
	    /// Scans the current lobby's member list in order and stops at the first Steam ID that
	    /// matches. With no members it returns false.
	    /// </summary>
	    private bool ExpectingClient(ulong clientId) {
		    CSteamID lobbyId = new CSteamID(SteamLobbyId);
		    int memberCount = SteamMatchmaking.GetNumLobbyMembers(lobbyId);
		    for (int i = 0; i < memberCount; i++) {
			    CSteamID memberSteamId = SteamMatchmaking.GetLobbyMemberByIndex(lobbyId, i);
			    if (clientId == memberSteamId.m_SteamID) return true;
		    }

		    return false;
	    }

	    public void CreateLobby(int maxPlayers, DifficultyType gameLength, bool publicGame, GameMode gameMode, TimeLimitType timeLimit) {
		    // Values below two fall back to four players; for example 1 or 0 becomes 4, while 3
		    // stays 3.
		    if (maxPlayers < 2) maxPlayers = 4;
		    _publicGame = publicGame;
		    GameManager.Difficulty = gameLength;
		    SteamManager.Game.GameMode = gameMode;
		    SteamManager.Game.TimeLimit = timeLimit;
		    // The Steam lobby is always created as public; privacy is stored afterwards as the
		    // privacy_key lobby data, which OnLobbyListReturned uses to hide private lobbies.
		    SteamAPICall_t apiCall = SteamMatchmaking.CreateLobby(ELobbyType.k_ELobbyTypePublic, maxPlayers);
		    _lobbyCreatedCallResult.Set(apiCall);
	    }

	    /// <summary>
	    /// Leaves the lobby first, then returns the menu from the status screen to the host/join
	    /// screen. If no MenuController-tagged object exists, as in a game scene, it loads the Menu
	    /// scene instead.
	    /// </summary>
	    public void HideMenuOnNetworkError() {
		    GameObject menuController = GameObject.FindGameObjectWithTag("MenuController");
		    LeaveMatch();
		    if(menuController != null) {
			    MenuController menuControllerScript = menuController.GetComponent<MenuController>();
			    if(menuControllerScript != null) {
				    menuControllerScript.NetworkMenuData.DisplayStatusMenuForSteam.Hide();
				    menuControllerScript.NetworkMenuData.HostJoinMenuForSteam.Show();
			    }
		    }
		    else {
			    SceneManager.LoadScene("Menu");
		    }
	    }

	    public void LeaveMatch() {
		    LeaveCurrentLobby();
	    }

	    /// <summary>
	    /// Writes the lobby metadata that joiners read back. type and version are checked by
	    /// CheckLobbyVersionAndBranch, the other fields are parsed in OnLobbyListReturned and
	    /// OnLobbyEnter, and only the presence of using_steam_realtime_network is checked on entry.
	    /// Enums are stored as their integer values in text form.
	    /// </summary>
	    public void OnSteamLobbyCreated(ulong lobbyId, DifficultyType gameLength, GameMode gameMode) {
		    CSteamID id = new (lobbyId);
		    CSteamID local = SteamUser.GetSteamID();
		    NetworkPlayer host = new NetworkPlayer {Id = local.m_SteamID.ToString(), IsHost = true, DisplayName = SteamFriends.GetPersonaName()};
		    int lengthInt = (int) gameLength;
		    int branch = (int) SteamManager.Game.GameBranch;
		    int gameModeInt = (int) gameMode;
		    int timeLimit = (int) SteamManager.Game.TimeLimit;
		    
		    SteamMatchmaking.SetLobbyData(id, "host_name", host.DisplayName);
		    SteamMatchmaking.SetLobbyData(id, "length", lengthInt.ToString());
		    SteamMatchmaking.SetLobbyData(id, "type", branch.ToString());
		    SteamMatchmaking.SetLobbyData(id, "version", NetworkManager.BuildVersion.ToString());
		    SteamMatchmaking.SetLobbyData(id, "privacy_key", _publicGame ? "k_mp_public" : "k_mp_private");
		    SteamMatchmaking.SetLobbyData(id, "game_mode", gameModeInt.ToString());
		    SteamMatchmaking.SetLobbyData(id, "turn_limit", timeLimit.ToString());
		    SteamMatchmaking.SetLobbyData(id, "invite_code", NetworkManager.Instance.CreateInviteCode());
			SteamMatchmaking.SetLobbyData(id, "using_steam_realtime_network", "true");
		    LobbyCreated(host);
	    }

	    /// <summary>
	    /// IsHost starts false and only becomes true on a successful create with a nonzero lobby
	    /// ID. A pending cancel is checked before the failure check, so a cancelled create is left
	    /// without any error message.
	    /// </summary>
	    private void OnLobbyCreated(LobbyCreated_t param, bool ioFailure) {
		    NetworkManager.IsHost = false;
		    if(CancelEnteringLobby) {
			    // Uses the lobby ID from the result, since SteamLobbyId has not been set for this
			    // lobby yet.
			    LeaveLobby(new CSteamID(param.m_ulSteamIDLobby));
			    return;
		    }

		    if(ioFailure) {
			    MessageQueue.Instance.AddMessage("k_mp_io_steam_error");
			    HideMenuOnNetworkError();
			    return;
		    }

		    if(param.m_eResult == EResult.k_EResultOK && param.m_ulSteamIDLobby != 0) {
			    SteamLobbyId = param.m_ulSteamIDLobby;
			    NetworkManager.IsHost = true;
			    OnSteamLobbyCreated(SteamLobbyId, GameManager.Difficulty, SteamManager.Game.GameMode);
		    }
		    else {
			    // Get more info by reading https://partner.steamgames.com/doc/api/steam_api#EResult
			    switch (param.m_eResult) {
				    case EResult.k_EResultNoConnection:
					    MessageQueue.Instance.AddMessage("k_mp_steam_no_connection");
					    break;
				    case EResult.k_EResultAccessDenied:
					    MessageQueue.Instance.AddMessage("k_mp_steam_access_denied");
					    break;
				    case EResult.k_EResultTimeout:
					    MessageQueue.Instance.AddMessage("k_mp_steam_timed_out");
					    break;
				    default:
					    MessageQueue.Instance.AddMessage("k_mp_unknown_steam_error");
					    break;
			    }

			    HideMenuOnNetworkError();
		    }
	    }

	    /// <summary>
	    /// Runs when the user accepts a Steam invite. A zero lobby ID and the lobby already joined
	    /// are rejected first.
	    /// </summary>
	    private void GameLobbyJoinedRequested(GameLobbyJoinRequested_t param) {
		    ulong id = param.m_steamIDLobby.m_SteamID;
		    if(id == 0) {
			    MessageQueue.Instance.AddMessage("k_mp_unknown_steam_error");
			    return;
		    }
		    if(SteamLobbyId == id) { 
			    MessageQueue.Instance.AddMessage("k_mp_you_are_already_in_this_lobby");
			    return;
		    }
		    // LeaveCurrentLobby resets SteamLobbyId to zero, so the new ID has to be assigned
		    // after it and not before.
		    LeaveCurrentLobby();
		    SteamLobbyId = id;
		    
		    // Since we need to join a game I'll just override whatever scene we are on and
		    // pass the id to the new one. It will be converted to a JoinFoundGameParams after
		    // all data is read correctly
		    SteamManager.Game.ExternalLobbyParams = SteamLobbyId;
		    SceneManager.LoadScene("Menu");
	    }

	    /// <summary>
	    /// Returns true only when the lobby's type and version fields are both present, both parse
	    /// as integers, type equals the local GameBranch and version equals BuildVersion. For
	    /// example, with a local BuildVersion of 13, a lobby version of 12 queues the older-version
	    /// message and 14 queues the newer-version message. Each failure queues a message and
	    /// returns false.
	    /// </summary>
	    private bool CheckLobbyVersionAndBranch(CSteamID lobbyId) {
		    string branchStr = SteamMatchmaking.GetLobbyData(lobbyId, "type");
		    string lobbyVersion = SteamMatchmaking.GetLobbyData(lobbyId, "version");
		    if(string.IsNullOrEmpty(branchStr) || string.IsNullOrEmpty(lobbyVersion)) {
			    MessageQueue.Instance.AddMessage("k_mp_steam_invite_data_wrong");
			    return false;
		    }

		    int versionInt = 0;
		    int branchInt;
		    if(!int.TryParse(branchStr, out branchInt) || !int.TryParse(lobbyVersion, out versionInt)) {
			    MessageQueue.Instance.AddMessage("k_mp_steam_invite_data_wrong");
			    return false;
		    }
		    if(branchInt != (int)SteamManager.Game.GameBranch) {
			    MessageQueue.Instance.AddMessage("k_mp_steam_wrong_branch");
			    return false;
		    }
		    if(versionInt < NetworkManager.BuildVersion) {
			    MessageQueue.Instance.AddMessage("k_mp_steam_older_version");
			    return false;
		    }else if(versionInt > NetworkManager.BuildVersion) {
			    MessageQueue.Instance.AddMessage("k_mp_steam_newer_version");
			    return false;
		    }
		    return true;
	    }
	    
	    /// <summary>
	    /// The string filter is added right before RequestLobbyList so it applies to that request,
	    /// which should then return only lobbies whose invite_code equals the given code.
	    /// </summary>
	    public void JoinLobbyWithInviteCode(string inviteCode) {
		    ELobbyComparison comparison = ELobbyComparison.k_ELobbyComparisonEqual;
		    SteamMatchmaking.AddRequestLobbyListStringFilter("invite_code", inviteCode, comparison);
		    SteamAPICall_t apiCall = SteamMatchmaking.RequestLobbyList();
		    _getLobbyByInviteCodeCallResult.Set(apiCall);
	    }
	    
	    /// <summary>
	    /// When several lobbies match, only the first one is tried. An IO failure and zero matches
	    /// are both reported as a game that does not exist.
	    /// </summary>
	    private void OnCodeInviteListReturned(LobbyMatchList_t param, bool ioFailure) {
		    uint lobbiesCount = param.m_nLobbiesMatching;
		    if(ioFailure || lobbiesCount == 0) {
			    MessageQueue.Instance.AddMessage("k_mp_game_does_not_exist");
			    unableToJoinLobby.Invoke();
			    return;
		    }

		    CSteamID lobbyId = SteamMatchmaking.GetLobbyByIndex(0);
		    if(!TryToJoinLobby(lobbyId)) {
			    unableToJoinLobby.Invoke();
		    }
	    }

	    /// <summary>
	    /// No filters are added here, so privacy, completeness and branch are all filtered on the
	    /// client in OnLobbyListReturned.
	    /// </summary>
	    public void FindAvailableGames() {
		    SteamAPICall_t apiCall = SteamMatchmaking.RequestLobbyList();
		    _lobbyListCallResult.Set(apiCall);
	    }

	    public void LobbyDataIsReady(List<LobbyData> lobbies) {
		    LobbiesFound.Invoke(lobbies);
	    }

	    /// <summary>
	    /// On IO failure, listeners still get an empty list so the menu can finish waiting.
	    /// </summary>
	    private void OnLobbyListReturned(LobbyMatchList_t param, bool ioFailure) {
		    if (ioFailure) {
			    MessageQueue.Instance.AddMessage("k_mp_io_steam_error");
			    LobbyDataIsReady(new List<LobbyData>(0));
			    return;
		    }

		    uint lobbiesCount = param.m_nLobbiesMatching;
		    // The capacity is the number of matches; skipped lobbies leave the final count lower.
		    List<LobbyData> lobbies = new ((int) lobbiesCount);
		    for (int i = 0; i < lobbiesCount; i++) {
			    CSteamID steamId = SteamMatchmaking.GetLobbyByIndex(i);
			    // Invalid IDs and lobbies whose privacy_key marks them private are skipped.
			    if (!steamId.IsValid() || SteamMatchmaking.GetLobbyData(steamId, "privacy_key") == "k_mp_private")
				    continue;
			    
			    string hostname = SteamMatchmaking.GetLobbyData(steamId, "host_name");
			    string lengthStr = SteamMatchmaking.GetLobbyData(steamId, "length");
			    string lobbyBranchStr = SteamMatchmaking.GetLobbyData(steamId, "type");
			    string lobbyVersionStr = SteamMatchmaking.GetLobbyData(steamId, "version");
			    string gameMode = SteamMatchmaking.GetLobbyData(steamId, "game_mode");
			    string timeLimit = SteamMatchmaking.GetLobbyData(steamId, "turn_limit");
			    int maxPlayers = SteamMatchmaking.GetLobbyMemberLimit(steamId);
			    int currPlayers = SteamMatchmaking.GetNumLobbyMembers(steamId);
			    // A lobby missing any metadata field, or reporting a member limit below two, is
			    // treated as incomplete and left out.
			    if (string.IsNullOrEmpty(hostname) || string.IsNullOrEmpty(lengthStr) || string.IsNullOrEmpty(lobbyBranchStr) ||
			        string.IsNullOrEmpty(lobbyVersionStr) || string.IsNullOrEmpty(gameMode) ||
			        string.IsNullOrEmpty(timeLimit) || maxPlayers < 2) continue;

			    // These are set before the chain because && stops at the first failed parse and
			    // the later out-values are never written. If length fails to parse, for example,
			    // lobbyBranch stays 0.
			    int lobbyBranch = 0;
			    int lobbyVersion = 0;
			    int gameModeInt = 0;
			    int timeLimitInt = 0;
			    bool ifConversionSucceed = int.TryParse(lengthStr, out int length) &&
			                               int.TryParse(lobbyBranchStr, out lobbyBranch) &&
			                               int.TryParse(lobbyVersionStr, out lobbyVersion) &&
			                               int.TryParse(gameMode, out gameModeInt) &&
			                               int.TryParse(timeLimit, out timeLimitInt);
			    // Version is not filtered here; it is only copied into LobbyData. Version is
			    // checked later by TryToJoinLobby and OnLobbyEnter.
			    if (!ifConversionSucceed || lobbyBranch != (int) SteamManager.Game.GameBranch)
				    continue;

			    LobbyData data = new LobbyData();
			    data.LobbyId = steamId.m_SteamID.ToString();
			    data.HostName = hostname;
			    data.MaxPlayers = maxPlayers;
			    data.CurrPlayers = currPlayers;
			    data.Version = lobbyVersion;
			    data.GameLength = (DifficultyType) length;
			    // Always true because private lobbies were skipped above.
			    data.IsPublic = true;
			    // Steam lists only joinable lobbies: a lobby closed with SetLobbyJoinable is not found.
			    data.IsOpen = true;
			    data.GameMode = (GameMode) gameModeInt;
			    data.TimeLimit = (TimeLimitType) timeLimitInt;
			    lobbies.Add(data);
		    }
		    LobbyDataIsReady(lobbies);
	    }

	    /// <summary>
	    /// Starts the join only when version and branch match. The return value tells callers
	    /// whether a join request was actually sent.
	    /// </summary>
	    public bool TryToJoinLobby(CSteamID steamId) {
		    bool isSameVersionAndBranch = CheckLobbyVersionAndBranch(steamId);
		    if (isSameVersionAndBranch) JoinLobby(steamId);
		    return isSameVersionAndBranch;
	    }

	    public void JoinLobby(CSteamID steamId) {
		    SteamAPICall_t apiCall = SteamMatchmaking.JoinLobby(steamId);
		    _lobbyEnterCallResult.Set(apiCall);
	    }
	    
	    public void LeaveCurrentLobby() {
		    CSteamID id = new CSteamID(SteamLobbyId);
		    LeaveLobby(id);
	    }

	    /// <summary>
	    /// Order matters: NetworkManager data is reset and P2P sessions with OtherPlayers are
	    /// closed before the list is cleared; clearing it first would leave those sessions open.
	    /// Afterwards the lobby ID, host ID, host flag and cancel flag all return to their idle
	    /// values.
	    /// </summary>
	    private void LeaveLobby(CSteamID lobbyId) {
			// Resets data to prepare state for next game.
		    if(NetworkManager.Instance != null) NetworkManager.Instance.ResetData();
		    
		    foreach (NetworkPlayer player in NetworkManager.OtherPlayers) {
			    SteamNetworking.CloseP2PSessionWithUser(new CSteamID(SteamManager.ConvertToSteamId(player.Id)));
		    }

		    SteamMatchmaking.LeaveLobby(lobbyId);
		    SteamLobbyId = 0;
		    NetworkManager.HostId = "";
		    NetworkManager.IsHost = false;
		    CancelEnteringLobby = false;
		    NetworkManager.OtherPlayers.Clear();
	    }

	    /// <summary>
	    /// After leaving, tells the network menu to go back if it is present; without that menu
	    /// only the lobby state is reset.
	    /// </summary>
	    private void ForcePlayerOutOfLobby() {
		    LeaveCurrentLobby();
		    GameObject otherController = GameObject.FindGameObjectWithTag("NetworkMenuController");
		    if(otherController != null) {
			    otherController.GetComponent<NetworkMenuSystem>()
				    .DisplayStatusMenuForSteam.ForcePlayerBack();
		    }
	    }

	    /// <summary>
	    /// A successful enter is still checked for the realtime network marker and for a matching
	    /// version and branch. On either failure the player is forced out and the method returns
	    /// early, skipping the unableToJoinLobby call at the end.
	    /// </summary>
	    private void OnLobbyEnter(LobbyEnter_t param, bool ioFailure) {
		    NetworkManager.IsHost = false;
		    if(ioFailure) {
			    MessageQueue.Instance.AddMessage("k_mp_io_steam_error");
			    unableToJoinLobby?.Invoke();
			    return;
		    }

		    // Source: https://partner.steamgames.com/doc/api/ISteamMatchmaking#EChatRoomEnterResponse
		    EChatRoomEnterResponse chatRoomEnter = (EChatRoomEnterResponse) param.m_EChatRoomEnterResponse;
		    switch (chatRoomEnter) {
			    case EChatRoomEnterResponse.k_EChatRoomEnterResponseSuccess:
				    SteamLobbyId = param.m_ulSteamIDLobby;
				    CSteamID id = new CSteamID(SteamLobbyId);
				    // Lobbies whose metadata lacks this key are refused.
				    if(string.IsNullOrEmpty(SteamMatchmaking.GetLobbyData(id, "using_steam_realtime_network"))) {
					    MessageQueue.Instance.AddMessage("k_mp_incompatible_region");
					    ForcePlayerOutOfLobby();
					    return;
				    }
				    
				    // Invalid lobby or wrong branch
				    if(!CheckLobbyVersionAndBranch(id)) {
					    ForcePlayerOutOfLobby();
					    return;
				    }

				    // Every member, including the local player, becomes a NetworkPlayer, and the
				    // one that matches the lobby owner sets HostId.
				    CSteamID host = SteamMatchmaking.GetLobbyOwner(id);
				    int memberCount = SteamMatchmaking.GetNumLobbyMembers(id);
				    List<NetworkPlayer> players = new(memberCount);
				    for(int i = 0; i < memberCount; i++) {
					    NetworkPlayer pl = CreateNetworkPlayer(SteamMatchmaking.GetLobbyMemberByIndex(id, i), host.m_SteamID);
					    players.Add(pl);
					    if(pl.IsHost) NetworkManager.HostId = pl.Id;
				    }
				    
				    // Missing or unparsable settings fall back to defaults: Long difficulty,
				    // Peaceful mode and a Long time limit.
				    if(!int.TryParse(SteamMatchmaking.GetLobbyData(id, "length"), out  int convDiff)) GameManager.Difficulty = DifficultyType.Long;
				    else GameManager.Difficulty = (DifficultyType) convDiff;

				    if(!int.TryParse(SteamMatchmaking.GetLobbyData(id, "game_mode"), out int convGameMode)) SteamManager.Game.GameMode = GameMode.Peaceful;
				    else SteamManager.Game.GameMode = (GameMode) convGameMode;
				    
				    if(!int.TryParse(SteamMatchmaking.GetLobbyData(id, "turn_limit"), out int convTimeLimit)) SteamManager.Game.TimeLimit = TimeLimitType.Long;
				    else SteamManager.Game.TimeLimit = (TimeLimitType) convTimeLimit;
				    OnLobbyJoined(players);
				    break;
			    case EChatRoomEnterResponse.k_EChatRoomEnterResponseDoesntExist: 
				    MessageQueue.Instance.AddMessage("k_mp_steam_game_no_longer_exists");
				    break;
			    case EChatRoomEnterResponse.k_EChatRoomEnterResponseNotAllowed: 
				    MessageQueue.Instance.AddMessage(param.m_bLocked ? 
						    "k_mp_steam_lobby_not_allowed_private" : "k_mp_steam_lobby_not_allowed");
				    break;
			    case EChatRoomEnterResponse.k_EChatRoomEnterResponseFull: 
				    MessageQueue.Instance.AddMessage("k_mp_game_is_full");
				    break;
			    case EChatRoomEnterResponse.k_EChatRoomEnterResponseError: 
				    MessageQueue.Instance.AddMessage("k_mp_unknown_steam_error");
				    break;
			    case EChatRoomEnterResponse.k_EChatRoomEnterResponseMemberBlockedYou: 
				    MessageQueue.Instance.AddMessage("k_mp_steam_lobby_member_blocked");
				    break;
			    case EChatRoomEnterResponse.k_EChatRoomEnterResponseYouBlockedMember: 
				    MessageQueue.Instance.AddMessage("k_mp_steam_lobby_you_blocked");
				    break;
			    case EChatRoomEnterResponse.k_EChatRoomEnterResponseBanned: 
				    MessageQueue.Instance.AddMessage("k_mp_steam_lobby_banned");
				    break;
			    case EChatRoomEnterResponse.k_EChatRoomEnterResponseCommunityBan: 
				    MessageQueue.Instance.AddMessage("k_mp_steam_lobby_community_ban");
				    break;
			    case EChatRoomEnterResponse.k_EChatRoomEnterResponseLimited: 
				    MessageQueue.Instance.AddMessage("k_mp_steam_lobby_limited_user");
				    break;
			    case EChatRoomEnterResponse.k_EChatRoomEnterResponseClanDisabled: 
				    MessageQueue.Instance.AddMessage("k_mp_steam_lobby_clan_disabled");
				    break;
			    default: 
				    MessageQueue.Instance.AddMessage("k_mp_steam_lobby_unknown_error");
				    break;
		    }
		    // Every response other than success has already queued its own message above; this
		    // then tells listeners that the join failed.
		    if (chatRoomEnter != EChatRoomEnterResponse.k_EChatRoomEnterResponseSuccess) {
			    unableToJoinLobby?.Invoke();
		    }
	    }
	    
	    /// <summary>
	    /// Listeners get the full member list, but only the non-local members go into OtherPlayers.
	    /// OtherPlayers must be filled before the Handshake is sent, because SendData is given that
	    /// list.
	    /// </summary>
	    public void OnLobbyJoined(List<NetworkPlayer> players) {
		    ulong localId = SteamUser.GetSteamID().m_SteamID;
		    foreach (NetworkPlayer player in players) {
			    if (SteamManager.ConvertToSteamId(player.Id) != localId) {
				    NetworkManager.OtherPlayers.Add(player);
			    }
		    }

		    LobbyJoined(players);
		    NetworkManager.Instance.SendData(OpCode.Handshake, NetworkManager.OtherPlayers);
	    }

	    /// <summary>
	    /// The state change is a bit set, so one update can match more than one branch below. The
	    /// display name is looked up once and passed to each branch.
	    /// </summary>
	    private void LobbyChatUpdate(LobbyChatUpdate_t param) {
		    EChatMemberStateChange stateChange = (EChatMemberStateChange) param.m_rgfChatMemberStateChange;
		    ulong affectedId = param.m_ulSteamIDUserChanged;
		    string name = SteamFriends.GetFriendPersonaName(new CSteamID(affectedId));

		    if (stateChange.HasFlag(EChatMemberStateChange.k_EChatMemberStateChangeEntered)) {
			    OnPlayerLobbyJoined(affectedId, name);
		    }

		    if (stateChange.HasFlag(EChatMemberStateChange.k_EChatMemberStateChangeLeft) ||
		        stateChange.HasFlag(EChatMemberStateChange.k_EChatMemberStateChangeDisconnected)) {
			    OnPlayerLobbyLeft(affectedId, name);
		    }

		    // A kick or ban queues a message and is then handled like a normal leave.
		    if (stateChange.HasFlag(EChatMemberStateChange.k_EChatMemberStateChangeKicked) ||
		        stateChange.HasFlag(EChatMemberStateChange.k_EChatMemberStateChangeBanned)) {
			    MessageQueue.Instance.AddMessage("k_mp_host_dropped_unr_player");
			    OnPlayerLobbyLeft(affectedId, name);
		    }
	    }

	    /// <summary>
	    /// Reads the limit of the lobby in SteamLobbyId.
	    /// </summary>
	    public int GetCurrentLobbyMemberLimit() {
		    CSteamID id = new CSteamID(SteamLobbyId);
		    return SteamMatchmaking.GetLobbyMemberLimit(id);
	    }
	    
	    /// <summary>
	    /// The host flag is true only when this member's Steam ID equals the given owner ID.
	    /// </summary>
	    private static NetworkPlayer CreateNetworkPlayer(CSteamID steamId, ulong hostId) {
		    return new NetworkPlayer() {
			    Id = steamId.m_SteamID.ToString(),
			    IsHost = hostId == steamId.m_SteamID,
			    DisplayName = SteamFriends.GetFriendPersonaName(steamId),
		    };
	    }

	    /// <summary>
	    /// Adds the member to OtherPlayers as a non-host, then notifies listeners if any are set.
	    /// </summary>
	    public void OnPlayerLobbyJoined(ulong steamId, string playerName) {
		    NetworkPlayer player = new NetworkPlayer();
		    player.Id = steamId.ToString();
		    player.IsHost = false;
		    player.DisplayName = playerName;
		    NetworkManager.OtherPlayers.Add(player);
		    PlayerJoinedLobby?.Invoke(player);
	    }

	    /// <summary>
	    /// Compares IDs as decimal strings, the same form used when players are created. The loop
	    /// breaks right after Remove, so the list is not enumerated again after it changes.
	    /// Listeners are notified even when no matching player was found.
	    /// </summary>
	    public void OnPlayerLobbyLeft(ulong steamId, string playerName) {
		    // Remove from list
		    foreach(NetworkPlayer player in NetworkManager.OtherPlayers) {
			    if(player.Id == steamId.ToString()) {
				    SteamNetworking.CloseP2PSessionWithUser(new CSteamID(steamId));
				    NetworkManager.OtherPlayers.Remove(player);
				    break;
			    }
		    }

		    PlayerLeftLobby?.Invoke(steamId.ToString(), playerName);
	    }
	}
}
