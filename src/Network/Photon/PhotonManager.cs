/*
 * Drives the Photon side of multiplayer: connecting under the user's id, creating or joining rooms
 * that serve as lobbies, keeping the lobby browser list current, and moving game packets between
 * players. Photon calls the overridden callbacks, which update shared static state on
 * NetworkManager (IsHost, HostId, OtherPlayers) and raise the static delegates that menus assign.
 * Outgoing packets go through SendEvent as serialized bytes addressed by user id, and incoming
 * ones arrive at OnEvent, where they are deserialized, stamped with the sender's user id and
 * handed to NetworkManager. Joining a room also creates a Steam lobby through
 * SteamHookupForPhoton, so the room can be reached from Steam.
 */
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Game;
using Menus;
using Photon.Pun;
using Photon.Realtime;
using Steamworks.NET;
using Types;
using UnityEngine;
using UnityEngine.SceneManagement;
using Utils;
using Network.Menus;
using Debug = UnityEngine.Debug;

namespace Network.Photon
{
    public class PhotonManager : MonoBehaviourPunCallbacks, IOnEventCallback
    {
        public delegate void OnMasterConnected();

        public delegate void OnLobbyCreatedCallback(NetworkPlayer host);

        public delegate void OnLobbyJoinedCallback(List<NetworkPlayer> players);

        public delegate void OnLobbiesFoundCallback(List<LobbyData> lobbies);

        public delegate void OnPlayerJoinedLobby(NetworkPlayer networkPlayer);

        public delegate void OnPlayerLeftLobby(string id, string name);

        public delegate void OnUnableToJoinLobby();

        public const int DefaultEventCode = 1;
        /// <summary>
        /// Lobby browser cache, patched in place by OnRoomListUpdate and shared by every instance
        /// because it is static.
        /// </summary>
        public static List<LobbyData> LobbyInfos = new List<LobbyData>();
        private GameManager _gameManager;
        /// <summary>
        /// Set by OnConnectedToMaster and cleared by OnDisconnected.
        /// </summary>
        public static bool ConnectedToMaster;
        public static bool CancelEnteringLobby;
        /// <summary>
        /// Read by CreateLobby as the room's visibility, so it must be set before that call.
        /// </summary>
        public static bool IsPublicLobby;
        public static string LobbyId;

        /// <summary>
        /// One-shot: OnConnectedToMaster invokes it once and then clears it. OnDisconnected treats
        /// a non-null value as a sign that a connect attempt was still pending.
        /// </summary>
        public static OnMasterConnected OnMasterConnectedCallback;
        public static OnLobbyCreatedCallback LobbyCreated;
        public static OnLobbyJoinedCallback LobbyJoined;
        public static OnPlayerJoinedLobby PlayerJoinedLobby;
        public static OnPlayerLeftLobby PlayerLeftLobby;
        public static OnUnableToJoinLobby UnableToJoinLobby;

        private IOnEventCallback _onEventCallbackImplementation;

        private void Awake()
        {
            _gameManager = GetComponent<GameManager>();
        }

        /// <summary>
        /// Passing the user id as the authentication value makes it the Photon UserId. OnJoinedRoom
        /// and SendEvent compare that UserId with CurrentUserId and with stored player ids. The
        /// outcome arrives later through OnConnectedToMaster or OnDisconnected.
        /// </summary>
        public static void Connect(string userId, string username)
        {
            NetworkManager.CurrentUserId = userId;
            PhotonNetwork.NickName = username;
            PhotonNetwork.AuthValues = new AuthenticationValues(userId);
            PhotonNetwork.ConnectUsingSettings();
        }

        public static void CreateLobby()
        {
            var roomOptions = new RoomOptions();
            roomOptions.IsVisible = IsPublicLobby;
            // MaxPlayers is narrowed to a byte, so values above 255 wrap, for example 256 becomes
            // 0.
            roomOptions.MaxPlayers = (byte) MaxPlayers;

            var host = PhotonNetwork.NickName;

            // The settings a joining client needs. OnJoinedRoom reads mode, length, turn_limit,
            // version and branch back from these keys, and OnRoomListUpdate reads all six, so keys
            // and value types must stay in step with those casts.
            var customRoomProperty = new Hashtable
            {
                {"mode", NetworkManager.Instance.Game.GameMode},
                {"length", Game.GameManager.Difficulty},
                {"branch", NetworkManager.Instance.Game.GameBranch},
                {"host", host},
                {"version", NetworkManager.BuildVersion},
                {"turn_limit", NetworkManager.Instance.Game.TimeLimit}
            };

            // Publishing user ids lets every client see the others' UserId, which the player list
            // in OnJoinedRoom and the actor lookup in SendEvent rely on.
            roomOptions.PublishUserId = true;
            roomOptions.CustomRoomProperties = customRoomProperty;
            // Only the properties named here are visible to clients still browsing the lobby,
            // which is where OnRoomListUpdate gets them.
            roomOptions.CustomRoomPropertiesForLobby =
                new[] {"mode", "length", "branch", "host", "version", "turn_limit"};

            // The room name is the invite code, and that name is what joiners store as LobbyId and
            // what the Steam lobby carries as photonLobbyId.
            PhotonNetwork.CreateRoom(NetworkManager.Instance.CreateInviteCode(), roomOptions, null);
        }

        public override void OnConnected()
        {
        }

        public override void OnRegionListReceived(RegionHandler regionHandler)
        {
            Debug.Log(" :: Photon OnRegionListReceived");
            Debug.Log(regionHandler.GetResults());
        }

        public override void OnConnectedToMaster()
        {
            ConnectedToMaster = true;

            if (OnMasterConnectedCallback != null)
            {
                OnMasterConnectedCallback();
                OnMasterConnectedCallback = null;
            }
        }

        /// <summary>
        /// Any other disconnect is left to NetworkManager.
        /// </summary>
        public override void OnDisconnected(DisconnectCause cause)
        {
            ConnectedToMaster = false;
            // A failed connect leaves the connecting status for the main menu.
            if (OnMasterConnectedCallback != null)
            {
                MessageQueue.Instance.AddMessage("k_menu_main_error");
                GameObject.FindGameObjectWithTag("NetworkMenuController").GetComponent<NetworkMenuSystemForPhoton>().BackToMainMenu();
                return;
            }
            NetworkManager.Instance.OnDisconnected();
        }

        /// <summary>
        /// Photon raises this before OnJoinedRoom for the client that created the room, so
        /// OnJoinedRoom takes the host branch.
        /// </summary>
        public override void OnCreatedRoom()
        {
            NetworkManager.IsHost = true;
        }

        public override void OnCreateRoomFailed(short returnCode, string message)
        {
            DisplayErrorMessage(returnCode);
            HideMenuOnNetworkError();
        }

        /// <summary>
        /// The room is always left first. With a menu controller in the scene, the status screen is
        /// swapped for the host/join screen; without one, the Menu scene is loaded instead.
        /// </summary>
        public static void HideMenuOnNetworkError()
        {
            var menuController = GameObject.FindGameObjectWithTag("MenuController");
            PhotonNetwork.LeaveRoom();
            if (menuController != null)
            {
                var menuControllerScript = menuController.GetComponent<MenuController>();
                if (menuControllerScript != null)
                {
                    menuControllerScript.NetworkMenuData.DisplayStatusMenuForPhoton.Hide();
                    menuControllerScript.NetworkMenuData.HostJoinMenuForPhoton.Show();
                }
            }
            else
            {
                SceneManager.LoadScene("Menu");
            }
        }

        /// <summary>
        /// Both host and guest create a Steam lobby sized to the room. The host only announces
        /// itself through LobbyCreated. A guest checks compatibility, copies the room's settings
        /// into the game, builds the player list and then sends a handshake.
        /// </summary>
        public override void OnJoinedRoom()
        {
            Steamworks.NET.SteamManager.Instance.HookupForPhoton.CreateLobby(PhotonNetwork.CurrentRoom.MaxPlayers);
            if (NetworkManager.IsHost)
            {
                var host = new NetworkPlayer
                {
                    Id = NetworkManager.CurrentUserId,
                    IsHost = true,
                    DisplayName = PhotonNetwork.NickName,
                };
                LobbyCreated(host);
            }
            else
            {
                // Kept so other code can tell which room this guest is in.
                LobbyId = PhotonNetwork.CurrentRoom.Name;
                
                // The casts assume the value types written by CreateLobby; a room created with
                // other types throws here.
                var version = (int)PhotonNetwork.CurrentRoom.CustomProperties["version"];
                var branchType = (OnlineType)PhotonNetwork.CurrentRoom.CustomProperties["branch"];

                // On a version or branch mismatch the guest leaves at once and the status menu is
                // forced back. None of the room's settings are applied.
                if(!NetworkManager.Instance.CheckLobbyVersionAndBranch(branchType, version))
                {
                    Debug.Log("In the dreaded if!");
                    LeaveMatch();
                    var netSystemOBJ = GameObject.FindGameObjectWithTag("NetworkMenuController");
                    if (netSystemOBJ != null)
                    {
                        var MenuSystem = netSystemOBJ.GetComponent<NetworkMenuSystem>();
                        MenuSystem.DisplayStatusMenuForPhoton.ForcePlayerBack();
                    }
                    return;
                }

                // Mode, length and turn limit come from the host's room properties, so every guest
                // plays with the host's settings.
                _gameManager.GameMode = (GameMode) PhotonNetwork.CurrentRoom.CustomProperties["mode"];
                GameManager.Difficulty = (DifficultyType) PhotonNetwork.CurrentRoom.CustomProperties["length"];
                _gameManager.TimeLimit = (TimeLimitType) PhotonNetwork.CurrentRoom.CustomProperties["turn_limit"];

                var lobbyPlayers = new List<NetworkPlayer>();

                // Players are keyed by actor number; each is converted to a NetworkPlayer with the
                // user id published by the room.
                foreach (var playerKey in PhotonNetwork.CurrentRoom.Players.Keys)
                {
                    var photonPlayer = PhotonNetwork.CurrentRoom.Players[playerKey];

                    var player = new NetworkPlayer
                    {
                        Id = photonPlayer.UserId,
                        DisplayName = photonPlayer.NickName
                    };

                    // The master client is treated as host, and its id becomes
                    // NetworkManager.HostId.
                    if (photonPlayer.IsMasterClient)
                    {
                        player.IsHost = true;
                        NetworkManager.HostId = photonPlayer.UserId;
                    }

                    // The local player appears in the list passed to LobbyJoined but never in
                    // OtherPlayers.
                    if (photonPlayer.UserId != NetworkManager.CurrentUserId)
                        NetworkManager.OtherPlayers.Add(player);

                    lobbyPlayers.Add(player);
                }

                LobbyJoined(lobbyPlayers);
                // The handshake goes only to OtherPlayers, so it reaches everyone in the room
                // except this client.
                NetworkManager.Instance.SendData(OpCode.Handshake, NetworkManager.OtherPlayers);
            }
        }

        public override void OnJoinRoomFailed(short returnCode, string message)
        {
            Debug.Log(" :: Photon OnJoinRoomFailed: " + message);
            DisplayErrorMessage(returnCode);
            UnableToJoinLobby?.Invoke();
        }

        /// <summary>
        /// Only remote players trigger this, so OtherPlayers grows by one each time and the joiner
        /// is never marked as host.
        /// </summary>
        public override void OnPlayerEnteredRoom(Player newPlayer)
        {
            var player = new NetworkPlayer
            {
                Id = newPlayer.UserId,
                IsHost = false,
                DisplayName = newPlayer.NickName
            };

            NetworkManager.OtherPlayers.Add(player);
            PlayerJoinedLobby?.Invoke(player);
        }

        /// <summary>
        /// Removes at most one entry, the first whose id matches the leaving UserId. The
        /// PlayerLeftLobby notice is sent even when no entry matched.
        /// </summary>
        public override void OnPlayerLeftRoom(Player otherPlayer)
        {
            for (var i = 0; i < NetworkManager.OtherPlayers.Count; i++)
            {
                if (NetworkManager.OtherPlayers[i].Id != otherPlayer.UserId) continue;
                NetworkManager.OtherPlayers.RemoveAt(i);
                break;
            }

            PlayerLeftLobby?.Invoke(otherPlayer.UserId, otherPlayer.NickName);
        }

        /// <summary>
        /// Rooms with no custom properties are skipped, so only rooms made by CreateLobby reach the
        /// list. For example, an update naming a room "X" that is now full replaces X's old entry
        /// with one holding the new player count.
        /// </summary>
        public override void OnRoomListUpdate(List<RoomInfo> roomList)
        {
            // An update lists only the rooms that changed: each replaces its entry, or drops it
            // when no longer listed.
            foreach (var room in roomList)
            {
                LobbyInfos.RemoveAll(lobby => lobby.Id == room.Name);
                if (room.RemovedFromList || room.CustomProperties.Count == 0) continue;

                var lobby = new LobbyData
                {
                    Id = room.Name,
                    IsOpen = room.IsOpen,
                    IsPublic = room.IsVisible,
                    CurrPlayers = room.PlayerCount,
                    MaxPlayers = room.MaxPlayers,
                    GameLength = (DifficultyType) room.CustomProperties["length"],
                    GameMode = (GameMode) room.CustomProperties["mode"],
                    TimeLimit = (TimeLimitType)room.CustomProperties["turn_limit"],
                    HostName = (string) room.CustomProperties["host"],
                    Version = (int) room.CustomProperties["version"],
                    OnlineType = (OnlineType) room.CustomProperties["branch"]
                };
                LobbyInfos.Add(lobby);
            }
        }

        /// <summary>
        /// Safe to call in any state. NetworkManager data is reset only when an instance exists,
        /// and the room is left only while connected. The host flag, the lobby-cancel flag and
        /// OtherPlayers are reset every time.
        /// </summary>
        public static void LeaveMatch()
        {
            Debug.Log("Leaving Match!!");
            if (NetworkManager.Instance != null)
            {
                NetworkManager.Instance.ResetData();
            }

            if (PhotonNetwork.IsConnected)
            {
                Debug.Log("Leave the room");
                PhotonNetwork.LeaveRoom();
            }

            NetworkManager.IsHost = false;
            CancelEnteringLobby = false;
            NetworkManager.OtherPlayers.Clear();
        }

        /// <summary>
        /// Turns user ids into Photon actor numbers and sends the bytes to only those actors,
        /// reliably and with event code 1. For example, players {1:"a", 2:"b", 3:"c"} with ids
        /// ["b","c"] give TargetActors [2,3].
        /// </summary>
        public static void SendEvent(byte[] bytes, List<string> playerIds)
        {
            // Nothing is sent outside a room or when this client is alone in it.
            if (!PhotonNetwork.InRoom || PhotonNetwork.CurrentRoom.PlayerCount < 2) return;

            var actors = new List<int>();
            foreach (var actorKey in PhotonNetwork.CurrentRoom.Players.Keys)
            {
                // Each id that matches adds the actor again, so an id repeated in playerIds adds
                // the same actor twice.
                foreach (var playerId in playerIds)
                {
                    if (PhotonNetwork.CurrentRoom.Players[actorKey].UserId != playerId) continue;
                    actors.Add(actorKey);
                }
            }

            // An empty target list here would not mean "nobody", so the send is skipped when no id
            // matched.
            if (actors.Count == 0) return;
            var options = new RaiseEventOptions
            {
                TargetActors = actors.ToArray()
            };

            PhotonNetwork.RaiseEvent(DefaultEventCode, bytes, options, SendOptions.SendReliable);
        }

        /// <summary>
        /// Handles only event code 1. A sender must still be in the current room; otherwise the
        /// packet is dropped.
        /// </summary>
        public void OnEvent(EventData photonEvent)
        {
            switch (photonEvent.Code)
            {
                case DefaultEventCode:
                {
                    var actorNumber = photonEvent.Sender;

                    if (PhotonNetwork.CurrentRoom?.Players?.Count > 0)
                    {
                        if (!PhotonNetwork.CurrentRoom.Players.ContainsKey(actorNumber)) return;

                        byte[] bytes;
                        try
                        {
                            // A payload that is not a byte array is logged and the exception is
                            // rethrown, so it reaches Photon's event dispatch.
                            bytes = (byte[]) photonEvent.CustomData;
                        }
                        catch (InvalidCastException e)
                        {
                            Console.WriteLine(e);
                            throw;
                        }

                        var param = ByteSerializor.ByteArrayToObject<QuaderiaData>(bytes);
                        // Sender is always overwritten with the UserId that Photon reports for the
                        // sending actor, whatever the payload held.
                        param.Sender = PhotonNetwork.CurrentRoom.Players[actorNumber].UserId;
                        NetworkManager.Instance.OnPacketReceived(param);
                    }
                }
                    break;
            }
        }

        /// <summary>
        /// Maps a Photon return code to a message key for MessageQueue. Codes not listed fall back
        /// to the generic main-menu error.
        /// </summary>
        private void DisplayErrorMessage(short returnCode)
        {
            switch (returnCode)
            {
                case OperationNotAllowedInCurrentState:
                    MessageQueue.Instance.AddMessage("k_mp_operation_not_allowed_in_current_state");
                    break;
                case InvalidOperationCode:
                    MessageQueue.Instance.AddMessage("k_mp_invalid_operation_code");
                    break;
                case InternalServerError:
                    MessageQueue.Instance.AddMessage("k_mp_internal_server_error");
                    break;
                case InvalidAuthentication:
                    MessageQueue.Instance.AddMessage("k_mp_invalid_authentication");
                    break;
                case GameIdAlreadyExists:
                    MessageQueue.Instance.AddMessage("k_mp_game_id_already_exists");
                    break;
                case GameFull:
                    MessageQueue.Instance.AddMessage("k_mp_game_is_full");
                    break;
                case GameClosed:
                    MessageQueue.Instance.AddMessage("k_mp_game_closed");
                    break;
                case ServerFull:
                    MessageQueue.Instance.AddMessage("k_mp_server_full");
                    break;
                case UserBlocked:
                    MessageQueue.Instance.AddMessage("k_mp_user_blocked");
                    break;
                case NoRandomMatchFound:
                    MessageQueue.Instance.AddMessage("k_mp_no_random_match_found");
                    break;
                case GameDoesNotExist:
                    MessageQueue.Instance.AddMessage("k_mp_game_does_not_exist");
                    break;
                case MaxCcuReached:
                    MessageQueue.Instance.AddMessage("k_mp_max_ccu_reached");
                    break;
                case InvalidRegion:
                    MessageQueue.Instance.AddMessage("k_mp_invalid_region");
                    break;
                case CustomAuthenticationFailed:
                    MessageQueue.Instance.AddMessage("k_mp_custom_authentication_failed");
                    break;
                default:
                    MessageQueue.Instance.AddMessage("k_menu_main_error");
                    break;
            }
        }

        private const int Ok = 0;
        private const int OperationNotAllowedInCurrentState = -3;
        private const int InvalidOperationCode = -2;
        private const int InternalServerError = -1;
        private const int InvalidAuthentication = 0x7FFF; // 32767
        private const int GameIdAlreadyExists = 0x7FFE; // 32766
        private const int GameFull = 0x7FFD; // 32765
        private const int GameClosed = 0x7FFC; // 32764
        private const int ServerFull = 0x7FFA; // 32762
        private const int UserBlocked = 0x7FF9; // 32761
        private const int NoRandomMatchFound = 0x7FF8; // 32760
        private const int GameDoesNotExist = 0x7FF6; // 32758
        private const int MaxCcuReached = 0x7FF5; // 32757
        private const int InvalidRegion = 0x7FF4; // 32756
        private const int CustomAuthenticationFailed = 0x7FF3; // 32755

        /// <summary>
        /// Must be set before CreateLobby; it is used for both the Photon room and, through
        /// OnJoinedRoom, the Steam lobby.
        /// </summary>
        public static int MaxPlayers;
    }
}
