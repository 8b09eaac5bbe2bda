// Stand-in for Photon PUN 2 (Photon.Pun): PhotonNetwork, MonoBehaviourPun and MonoBehaviourPunCallbacks,
// over an in-process loop-back server. Operations answer on a later frame (StandIn's ticker) through the
// callback targets registered with AddCallbackTarget; MonoBehaviourPunCallbacks registers itself in
// OnEnable. The other players of a room are peers played through PhotonStandIn (stand-in-only).
// StandIn.Reset starts a fresh server and a disconnected client.
using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using Photon.Realtime;
using UnityEngine;

namespace Photon.Pun
{
    /// <summary>
    /// Imitates PUN's client over a Session held in S that is made anew after each reset. Each
    /// request checks that state at once and returns false when it cannot be sent; otherwise it
    /// queues its answer with Later. Dispatch runs that queue on StandIn's ticker. Call hands each
    /// answer to every registered target that implements the matching callback interface.
    /// PhotonStandIn plays the other peers against the same Session's rooms.
    /// </summary>
    public class MonoBehaviourPun : MonoBehaviour { }

    public class MonoBehaviourPunCallbacks : MonoBehaviourPun, IConnectionCallbacks, IMatchmakingCallbacks,
        IInRoomCallbacks, ILobbyCallbacks, IWebRpcCallback, IErrorInfoCallback
    {
        public virtual void OnEnable() => PhotonNetwork.AddCallbackTarget(this);
        public virtual void OnDisable() => PhotonNetwork.RemoveCallbackTarget(this);

        public virtual void OnConnected() { }
        public virtual void OnConnectedToMaster() { }
        public virtual void OnDisconnected(DisconnectCause cause) { }
        public virtual void OnRegionListReceived(RegionHandler regionHandler) { }
        public virtual void OnCreatedRoom() { }
        public virtual void OnCreateRoomFailed(short returnCode, string message) { }
        public virtual void OnJoinedRoom() { }
        public virtual void OnJoinRoomFailed(short returnCode, string message) { }
        public virtual void OnPlayerEnteredRoom(Player newPlayer) { }
        public virtual void OnPlayerLeftRoom(Player otherPlayer) { }
        public virtual void OnRoomListUpdate(List<RoomInfo> roomList) { }
    }

    public static class PhotonNetwork
    {
        internal const short GameIdAlreadyExists = 32766;
        internal const short GameFull = 32765;
        internal const short GameClosed = 32764;
        internal const short GameDoesNotExist = 32758;

        /// <summary>One client and the server it talks to; made anew after each StandIn.Reset.</summary>
        internal class Session
        {
            internal readonly List<object> Targets = new List<object>();
            internal readonly Queue<Action> Pending = new Queue<Action>();
            internal readonly List<Room> Rooms = new List<Room>();
            internal readonly List<(Player Target, EventData Event)> SentToPeers = new List<(Player, EventData)>();
            internal bool ServerReachable = true;
            internal bool Connecting;
            internal bool Connected;
            internal bool Busy;
            internal bool InLobby;
            internal Player LocalPlayer;
            internal Room Room;
            internal string NickName = "";
            internal AuthenticationValues AuthValues;
        }

        private static Session _session;
        private static int _resets = -1;

        internal static Session S
        {
            get
            {
                if (_session != null && _resets == StandIn.Resets) return _session;
                _resets = StandIn.Resets;
                _session = new Session();
                StandIn.AddTicker(_ => Dispatch());
                return _session;
            }
        }

        public static string NickName
        {
            get => S.NickName;
            set
            {
                S.NickName = value;
                if (S.LocalPlayer != null) S.LocalPlayer.NickName = value;
            }
        }

        public static AuthenticationValues AuthValues { get => S.AuthValues; set => S.AuthValues = value; }
        public static bool IsConnected => S.Connected;
        public static bool InRoom => S.Room != null;
        public static Room CurrentRoom => S.Room;

        public static void AddCallbackTarget(object target)
        {
            if (!S.Targets.Contains(target)) S.Targets.Add(target);
        }

        public static void RemoveCallbackTarget(object target) => S.Targets.Remove(target);

        public static bool ConnectUsingSettings()
        {
            var s = S;
            if (s.Connected || s.Connecting) return false;
            s.Connecting = true;
            Later(() =>
            {
                s.Connecting = false;
                if (!s.ServerReachable)
                {
                    Call<IConnectionCallbacks>(c => c.OnDisconnected(DisconnectCause.ExceptionOnConnect));
                    return;
                }
                s.Connected = true;
                s.LocalPlayer = new Player(-1, s.AuthValues?.UserId ?? Guid.NewGuid().ToString(), s.NickName, true);
                Call<IConnectionCallbacks>(c => c.OnConnected());
                Call<IConnectionCallbacks>(c => c.OnConnectedToMaster());
            });
            return true;
        }

        public static void Disconnect()
        {
            var s = S;
            if (!s.Connected) return;
            Later(() =>
            {
                if (s.Room != null) Exit(s);
                s.Connected = s.InLobby = false;
                Call<IConnectionCallbacks>(c => c.OnDisconnected(DisconnectCause.DisconnectByClientLogic));
            });
        }

        public static bool CreateRoom(string roomName, RoomOptions roomOptions = null, TypedLobby typedLobby = null, string[] expectedUsers = null)
        {
            var s = S;
            if (!s.Connected || s.Busy || s.Room != null) return false;
            s.Busy = true;
            Later(() =>
            {
                s.Busy = false;
                if (roomName != null && s.Rooms.Any(r => r.Name == roomName))
                {
                    Call<IMatchmakingCallbacks>(c => c.OnCreateRoomFailed(GameIdAlreadyExists, "A game with the specified id already exist."));
                    return;
                }
                var room = new Room(roomName ?? Guid.NewGuid().ToString(), roomOptions);
                s.Rooms.Add(room);
                Enter(s, room);
                Call<IMatchmakingCallbacks>(c => c.OnCreatedRoom());
                Call<IMatchmakingCallbacks>(c => c.OnJoinedRoom());
            });
            return true;
        }

        public static bool JoinRoom(string roomName, string[] expectedUsers = null)
        {
            var s = S;
            if (!s.Connected || s.Busy || s.Room != null || string.IsNullOrEmpty(roomName)) return false;
            s.Busy = true;
            Later(() =>
            {
                s.Busy = false;
                var room = s.Rooms.FirstOrDefault(r => r.Name == roomName);
                if (room == null) Call<IMatchmakingCallbacks>(c => c.OnJoinRoomFailed(GameDoesNotExist, "Game does not exist"));
                else if (!room.IsOpen) Call<IMatchmakingCallbacks>(c => c.OnJoinRoomFailed(GameClosed, "Game closed"));
                else if (room.IsFull) Call<IMatchmakingCallbacks>(c => c.OnJoinRoomFailed(GameFull, "Game full"));
                else
                {
                    Enter(s, room);
                    Call<IMatchmakingCallbacks>(c => c.OnJoinedRoom());
                }
            });
            return true;
        }

        /// <summary>Leaves the room, then the client is back on the master server (OnConnectedToMaster).</summary>
        public static bool LeaveRoom(bool becomeInactive = true)
        {
            var s = S;
            if (s.Room == null) return false;
            Later(() =>
            {
                if (s.Room == null) return;
                Exit(s);
                // No OnLeftRoom is sent first, unlike PUN, which calls OnLeftRoom when the room is
                // left.
                Call<IConnectionCallbacks>(c => c.OnConnectedToMaster());
            });
            return true;
        }

        public static bool JoinLobby()
        {
            var s = S;
            if (!s.Connected || s.Room != null) return false;
            Later(() =>
            {
                s.InLobby = true;
                // Only the room list is sent, unlike PUN, which first calls OnJoinedLobby.
                Call<ILobbyCallbacks>(c => c.OnRoomListUpdate(Listings(s)));
            });
            return true;
        }

        public static bool LeaveLobby()
        {
            var s = S;
            if (!s.InLobby) return false;
            // No callback follows, unlike PUN, which calls OnLeftLobby.
            Later(() => s.InLobby = false);
            return true;
        }

        /// <summary>
        /// Sends to the target actors (everyone else when none are named): the local player receives
        /// it through its IOnEventCallback targets, a peer's copy goes to PhotonStandIn.SentToPeers.
        /// </summary>
        public static bool RaiseEvent(byte eventCode, object eventContent, RaiseEventOptions raiseEventOptions, SendOptions sendOptions)
        {
            var s = S;
            if (s.Room == null) return false;
            var sender = s.LocalPlayer.ActorNumber;
            // Only TargetActors is read and Receivers is ignored, so the local player gets its own
            // event only when its actor number is among the targets.
            var targets = raiseEventOptions?.TargetActors ?? s.Room.Players.Keys.Where(a => a != sender).ToArray();
            foreach (var actor in targets)
            {
                if (!s.Room.Players.TryGetValue(actor, out var player)) continue;
                var data = new EventData { Code = eventCode, Sender = sender, CustomData = eventContent };
                if (player.IsLocal) Later(() => Call<IOnEventCallback>(c => c.OnEvent(data)));
                else s.SentToPeers.Add((player, data));
            }
            return true;
        }

        internal static void Later(Action action) => S.Pending.Enqueue(action);

        internal static void Call<T>(Action<T> call)
        {
            foreach (var target in S.Targets.ToArray())
                if (target is T callbacks) call(callbacks);
        }

        internal static List<RoomInfo> Listings(Session s) => s.Rooms.Where(r => r.IsVisible).Select(r => r.Listing()).ToList();

        /// <summary>Tells the local client, while it is in the lobby, of the room that changed (and only of it).</summary>
        internal static void ListChanged(Session s, Room room)
        {
            if (s.InLobby) Later(() => Call<ILobbyCallbacks>(c => c.OnRoomListUpdate(new List<RoomInfo> { room.Listing(!s.Rooms.Contains(room) || !room.IsVisible) })));
        }

        private static void Enter(Session s, Room room)
        {
            s.InLobby = false;
            room.Add(s.LocalPlayer);
            s.Room = room;
        }

        private static void Exit(Session s)
        {
            var room = s.Room;
            room.Remove(s.LocalPlayer);
            if (room.Players.Count == 0) s.Rooms.Remove(room);
            s.LocalPlayer.ActorNumber = -1;
            s.Room = null;
        }

        /// <summary>Runs each frame after LateUpdate: answers what was asked up to the last frame.</summary>
        private static void Dispatch()
        {
            var pending = S.Pending;
            for (var count = pending.Count; count > 0; count--) pending.Dequeue()();
        }
    }

    /// <summary>
    /// Stand-in-only: the other side of the in-process server, where hosts and tests play the other
    /// peers. Their rooms, joins, leaves and events reach the local client on the next frame.
    /// </summary>
    public static class PhotonStandIn
    {
        /// <summary>When false, ConnectUsingSettings answers OnDisconnected(ExceptionOnConnect).</summary>
        public static bool ServerReachable
        {
            get => PhotonNetwork.S.ServerReachable;
            set => PhotonNetwork.S.ServerReachable = value;
        }

        public static IReadOnlyList<Room> Rooms => PhotonNetwork.S.Rooms;

        /// <summary>What the local client sent to peers, in order.</summary>
        public static IReadOnlyList<(Player Target, EventData Event)> SentToPeers => PhotonNetwork.S.SentToPeers;

        /// <summary>A peer creates a room and is its master client.</summary>
        public static Player PeerHostsRoom(string roomName, RoomOptions options, string userId, string nickName)
        {
            var s = PhotonNetwork.S;
            var room = new Room(roomName, options);
            s.Rooms.Add(room);
            var peer = new Player(0, userId, nickName, false);
            room.Add(peer);
            PhotonNetwork.ListChanged(s, room);
            return peer;
        }

        /// <summary>A peer joins a room, whether or not it is open or full.</summary>
        public static Player PeerJoinsRoom(string roomName, string userId, string nickName)
        {
            var s = PhotonNetwork.S;
            var room = s.Rooms.First(r => r.Name == roomName);
            var peer = new Player(0, userId, nickName, false);
            room.Add(peer);
            if (s.Room == room) PhotonNetwork.Later(() => PhotonNetwork.Call<IInRoomCallbacks>(c => c.OnPlayerEnteredRoom(peer)));
            PhotonNetwork.ListChanged(s, room);
            return peer;
        }

        public static void PeerLeavesRoom(Player peer)
        {
            var s = PhotonNetwork.S;
            var room = peer.Room;
            if (room == null) return;
            room.Remove(peer);
            if (room.Players.Count == 0) s.Rooms.Remove(room);
            if (s.Room == room) PhotonNetwork.Later(() => PhotonNetwork.Call<IInRoomCallbacks>(c => c.OnPlayerLeftRoom(peer)));
            PhotonNetwork.ListChanged(s, room);
        }

        /// <summary>A peer raises an event to the local player, if both are in the same room.</summary>
        public static void PeerRaisesEvent(Player peer, byte eventCode, object eventContent)
        {
            var s = PhotonNetwork.S;
            if (s.Room == null || peer.Room != s.Room) return;
            var data = new EventData { Code = eventCode, Sender = peer.ActorNumber, CustomData = eventContent };
            PhotonNetwork.Later(() => PhotonNetwork.Call<IOnEventCallback>(c => c.OnEvent(data)));
        }
    }
}
