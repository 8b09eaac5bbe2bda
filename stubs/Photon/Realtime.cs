// Stand-in for Photon Realtime and ExitGames.Client.Photon (the types PUN 2 hands to the game): rooms,
// players, options, events and the callback interfaces. The server behind them is the in-process
// loop-back server in PhotonNetwork.cs.
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;

namespace ExitGames.Client.Photon
{
    /// <summary>Photon's Hashtable: a missing key reads as null.</summary>
    public class Hashtable : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get => TryGetValue(key, out var value) ? value : null;
            set => base[key] = value;
        }
    }

    public class EventData
    {
        public byte Code;
        public int Sender { get; internal set; }
        public object CustomData { get; internal set; }
    }

    public struct SendOptions
    {
        public static readonly SendOptions SendReliable = new SendOptions { Reliability = true };
        public bool Reliability;
    }
}

namespace Photon.Realtime
{
    public enum DisconnectCause
    {
        None,
        ExceptionOnConnect,
        DisconnectByServerLogic,
        DisconnectByClientLogic
    }

    public class AuthenticationValues
    {
        public AuthenticationValues() { }
        public AuthenticationValues(string userId) => UserId = userId;
        public string UserId { get; set; }
    }

    public class TypedLobby { }

    public class RegionHandler
    {
        /// <summary>
        /// Gives an empty string in this stub, where Photon's RegionHandler sums up the regions it
        /// pinged and their ping times.
        /// </summary>
        public string GetResults() => string.Empty;
    }

    public class RaiseEventOptions
    {
        /// <summary>Actor numbers to send to; null sends to everyone else in the room.</summary>
        public int[] TargetActors;
    }

    public class RoomOptions
    {
        public bool IsVisible { get; set; } = true;
        public bool IsOpen { get; set; } = true;
        public byte MaxPlayers;
        public bool PublishUserId { get; set; }
        public Hashtable CustomRoomProperties;
        public string[] CustomRoomPropertiesForLobby;
    }

    public class Player
    {
        internal Room Room;

        internal Player(int actorNumber, string userId, string nickName, bool isLocal)
        {
            ActorNumber = actorNumber;
            UserId = userId;
            NickName = nickName;
            IsLocal = isLocal;
        }

        public int ActorNumber { get; internal set; }
        public string UserId { get; }
        public string NickName { get; set; }
        public bool IsLocal { get; }
        public bool IsMasterClient => Room != null && Room.MasterClientId == ActorNumber;
    }

    /// <summary>A room as listed in the lobby: only the properties the room lists for the lobby.</summary>
    public class RoomInfo
    {
        internal bool isOpen = true;
        internal bool isVisible = true;
        internal byte maxPlayers;

        internal RoomInfo(string name, Hashtable properties)
        {
            Name = name;
            CustomProperties = properties;
        }

        public string Name { get; }
        public Hashtable CustomProperties { get; }
        public bool IsOpen => isOpen;
        public bool IsVisible => isVisible;
        public byte MaxPlayers => maxPlayers;
        public int PlayerCount { get; internal set; }
        /// <summary>In a lobby update: the room is gone or hidden, so no longer listed.</summary>
        public bool RemovedFromList { get; internal set; }
    }

    public class Room : RoomInfo
    {
        internal int NextActor = 1;
        internal int MasterClientId;
        internal readonly string[] ListedProperties;

        internal Room(string name, RoomOptions options) : base(name, new Hashtable())
        {
            options ??= new RoomOptions();
            isOpen = options.IsOpen;
            isVisible = options.IsVisible;
            maxPlayers = options.MaxPlayers;
            if (options.CustomRoomProperties != null)
                foreach (var pair in options.CustomRoomProperties) CustomProperties[pair.Key] = pair.Value;
            ListedProperties = options.CustomRoomPropertiesForLobby ?? new string[0];
        }

        /// <summary>
        /// Setting IsOpen, IsVisible or MaxPlayers here changes only this object, whereas Photon's
        /// Room also sends the new value to the server.
        /// </summary>
        public new bool IsOpen { get => isOpen; set => isOpen = value; }
        public new bool IsVisible { get => isVisible; set => isVisible = value; }
        public new byte MaxPlayers { get => maxPlayers; set => maxPlayers = value; }
        public new int PlayerCount => Players.Count;
        public Dictionary<int, Player> Players { get; } = new Dictionary<int, Player>();

        internal bool IsFull => maxPlayers > 0 && Players.Count >= maxPlayers;

        internal void Add(Player player)
        {
            player.ActorNumber = NextActor++;
            player.Room = this;
            Players[player.ActorNumber] = player;
            if (Players.Count == 1) MasterClientId = player.ActorNumber;
        }

        /// <summary>Takes the player out; the lowest actor left becomes master if the master left.</summary>
        internal void Remove(Player player)
        {
            Players.Remove(player.ActorNumber);
            player.Room = null;
            if (MasterClientId == player.ActorNumber)
                MasterClientId = Players.Count == 0 ? 0 : Players.Keys.Min();
        }

        internal RoomInfo Listing(bool removed = false)
        {
            var listed = new Hashtable();
            foreach (var key in ListedProperties)
                if (CustomProperties.ContainsKey(key)) listed[key] = CustomProperties[key];
            return new RoomInfo(Name, listed) { isOpen = isOpen, isVisible = isVisible, maxPlayers = maxPlayers, PlayerCount = Players.Count, RemovedFromList = removed };
        }
    }

    public interface IConnectionCallbacks
    {
        void OnConnected();
        void OnConnectedToMaster();
        void OnDisconnected(DisconnectCause cause);
        void OnRegionListReceived(RegionHandler regionHandler);
    }

    public interface IMatchmakingCallbacks
    {
        void OnCreatedRoom();
        void OnCreateRoomFailed(short returnCode, string message);
        void OnJoinedRoom();
        void OnJoinRoomFailed(short returnCode, string message);
    }

    public interface IInRoomCallbacks
    {
        void OnPlayerEnteredRoom(Player newPlayer);
        void OnPlayerLeftRoom(Player otherPlayer);
    }

    public interface ILobbyCallbacks
    {
        void OnRoomListUpdate(List<RoomInfo> roomList);
    }

    public interface IWebRpcCallback { }

    public interface IErrorInfoCallback { }

    public interface IOnEventCallback
    {
        void OnEvent(EventData photonEvent);
    }
}
