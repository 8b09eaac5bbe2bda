/*
 * Ties a Photon room to a Steam friends-only lobby so friends can join from Steam. When a room is
 * joined, CreateLobby makes the Steam lobby, and OnLobbyCreated stores the room name in it as
 * photonLobbyId. A friend's join request reloads the Menu scene with the lobby id recorded.
 * JoinLobby then enters the Steam lobby, and OnLobbyEnter reads photonLobbyId, joins that Photon
 * room and leaves the Steam lobby. Initialize must run before any of this, because it registers
 * the Steam callbacks that deliver each result.
 */
using System;
using System.Text;
using Game;
using Photon.Pun;
using Photon.Realtime;
using Steamworks;
using UnityEngine;
using UnityEngine.SceneManagement;
using Dbg = System.Diagnostics.Debug;
using Debug = UnityEngine.Debug;

namespace Network
{
    public class SteamHookupForPhoton : MonoBehaviour
    {
        [HideInInspector] public Steamworks.NET.SteamManager SteamManager;

        private CallResult<LobbyCreated_t> _lobbyCreatedCallResult;
        private CallResult<LobbyEnter_t> _lobbyEnterCallResult;
        private Callback<GameLobbyJoinRequested_t> _gameLobbyJoined;

        /// <summary>
        /// Steam id of the lobby this client currently owns; zero means none.
        /// </summary>
        private ulong LobbyId;

        /// <summary>
        /// Invoked once a Steam lobby exists and carries the room name.
        /// </summary>
        public Action EnterLobbyCallback;

        public static HAuthTicket AuthTicket;

        private void Awake()
        {
            SteamManager = GetComponent<Steamworks.NET.SteamManager>();
        }
        
        /// <summary>
        /// Must run before CreateLobby or JoinLobby, because the call results used by both are
        /// created here.
        /// </summary>
        public void Initialize()
        {
            _gameLobbyJoined = Callback<GameLobbyJoinRequested_t>.Create(GameLobbyJoinedRequested);
            _lobbyEnterCallResult = CallResult<LobbyEnter_t>.Create(OnLobbyEnter);
            _lobbyCreatedCallResult = CallResult<LobbyCreated_t>.Create(OnLobbyCreated);
        }

        /// <summary>
        /// Asks Steam for a session ticket into a 1024-byte buffer, trims the buffer to the size
        /// Steam reports, and hex-encodes it two lowercase digits per byte, so a 4-byte ticket
        /// becomes 8 characters. The handle comes back through the out parameter.
        /// </summary>
        string GetSteamAuthTicket(out HAuthTicket hAuthTicket)
        {
            int bufferSize = 1024;   // Provide a buffer of 1K
            byte[] blob = new byte[bufferSize];

            uint ticketSize;
            hAuthTicket = SteamUser.GetAuthSessionTicket(blob, blob.Length, out ticketSize);

            Array.Resize(ref blob, (int)ticketSize);

            var sb = new StringBuilder();
            for (var i = 0; i < ticketSize; i++)
            {
                sb.AppendFormat("{0:x2}", blob[i]);
            }

            return sb.ToString();
        }

        public void CreateLobby(int maxPlayers)
        {
            // Leaves any lobby already held, so each client owns at most one Steam lobby.
            if (LobbyId != 0)
            {
                LeaveLobby();
            }

            var result = SteamMatchmaking.CreateLobby(ELobbyType.k_ELobbyTypeFriendsOnly, maxPlayers);
            _lobbyCreatedCallResult.Set(result);
        }

        public void LeaveLobby()
        {
            SteamMatchmaking.LeaveLobby(new CSteamID(LobbyId));
            LobbyId = 0;
        }

        /// <summary>
        /// The room name is written only if the client is still in a Photon room when Steam
        /// answers, and EnterLobbyCallback fires only in that case. A failed creation queues a
        /// message keyed to the Steam result.
        /// </summary>
        public void OnLobbyCreated(LobbyCreated_t param, bool ioFailure)
        {
            if (ioFailure)
            {
                MessageQueue.Instance.AddMessage("k_mp_io_steam_error");
                return;
            }

            if (param.m_eResult == EResult.k_EResultOK && param.m_ulSteamIDLobby != 0)
            {
                LobbyId = param.m_ulSteamIDLobby;

                if (PhotonNetwork.InRoom)
                {
                    SteamMatchmaking.SetLobbyData(new CSteamID(LobbyId), "photonLobbyId", PhotonNetwork.CurrentRoom.Name);
                    EnterLobbyCallback?.Invoke();
                }
            }
            else
            {
                switch (param.m_eResult)
                {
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
            }
        }

        /// <summary>
        /// Leaves any current match and records the requested lobby on the game object before
        /// reloading the Menu scene. A zero lobby id is rejected with the unknown-error message.
        /// </summary>
        public void GameLobbyJoinedRequested(GameLobbyJoinRequested_t param)
        {
            var lobby = param.m_steamIDLobby.m_SteamID;

            if (lobby == 0)
            {
                MessageQueue.Instance.AddMessage("k_mp_unknown_steam_error");
                return;
            }

            if (PhotonNetwork.InRoom)
            {
                Network.Photon.PhotonManager.LeaveMatch();
            }

            SteamManager.Game.ExternalLobbyParams = lobby;
            SceneManager.LoadScene("Menu");
        }

        public void JoinLobby(CSteamID steamId)
        {
            var result = SteamMatchmaking.JoinLobby(steamId);
            _lobbyEnterCallResult.Set(result);
        }

        /// <summary>
        /// The Steam lobby is used only to find the Photon room name. After a successful enter, the
        /// Steam lobby is left whether or not the Photon join starts.
        /// </summary>
        public void OnLobbyEnter(LobbyEnter_t param, bool ioFailure)
        {
            if (ioFailure)
            {
                MessageQueue.Instance.AddMessage("k_mp_io_steam_error");
                return;
            }

            var response = (EChatRoomEnterResponse) param.m_EChatRoomEnterResponse;
            switch (response)
            {
                case EChatRoomEnterResponse.k_EChatRoomEnterResponseSuccess:
                    var lobbyId = new CSteamID(param.m_ulSteamIDLobby);

                    // JoinRoom returning false means the join could not be sent. A lobby flagged
                    // using_steam_realtime_network is then reported as an incompatible region, and
                    // any other lobby as a missing game.
                    if (!PhotonNetwork.JoinRoom(SteamMatchmaking.GetLobbyData(lobbyId, "photonLobbyId")))
                    {
                        var network = SteamMatchmaking.GetLobbyData(lobbyId, "using_steam_realtime_network");
                        if (network == "true")
                        {
                            MessageQueue.Instance.AddMessage("k_mp_incompatible_region");
                        }
                        else
                        {
                            MessageQueue.Instance.AddMessage("k_mp_game_does_not_exist");
                        }
                        Network.Photon.PhotonManager.UnableToJoinLobby?.Invoke();
                    }

                    SteamMatchmaking.LeaveLobby(lobbyId);
                    
                    break;
                case EChatRoomEnterResponse.k_EChatRoomEnterResponseDoesntExist:
                    MessageQueue.Instance.AddMessage("k_mp_steam_game_no_longer_exists");
                    break;
                case EChatRoomEnterResponse.k_EChatRoomEnterResponseNotAllowed:
                    var locked = param.m_bLocked;
                    
                    MessageQueue.Instance.AddMessage(locked ? "k_mp_steam_lobby_not_allowed_private" : "k_mp_steam_lobby_not_allowed");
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

            // Every non-success response queues its specific message followed by this generic one.
            if (response != EChatRoomEnterResponse.k_EChatRoomEnterResponseSuccess)
            {
                MessageQueue.Instance.AddMessage("k_mp_steam_lobby_unknown_error");
            }
        }

        public void SetEnterLobbyCallback(Action action)
        {
            EnterLobbyCallback = action;
        }
    }
}
