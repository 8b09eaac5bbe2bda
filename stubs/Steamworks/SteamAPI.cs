// Stand-in for Steamworks.NET (namespace Steamworks): SteamAPI, Callback<T>/CallResult<T> and the
// Steam interfaces the game calls, over an in-process Steam client. There is no Steam client on this
// machine, so SteamAPI.Init returns false unless SteamStandIn.ClientRunning (stand-in-only) says one
// runs. Lobbies, P2P packets, stats and achievements live in this process; callbacks and call results
// are delivered by SteamAPI.RunCallbacks, a call's result no sooner than the next frame. Other Steam
// users are peers played through SteamStandIn. StandIn.Reset starts a fresh client.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Steamworks
{
    internal interface ISteamCallback
    {
        Type Type { get; }
        void Dispatch(object param);
    }

    internal interface ISteamCallResult
    {
        ulong Call { get; }
        void Dispatch(object result);
    }

    internal class SteamLobby
    {
        internal readonly ulong Id;
        internal readonly ELobbyType Type;
        internal readonly int MaxMembers;
        internal readonly List<CSteamID> Members = new List<CSteamID>();
        internal readonly Dictionary<string, string> Data = new Dictionary<string, string>();
        internal CSteamID Owner;
        internal bool Joinable = true;

        internal SteamLobby(ulong id, ELobbyType type, int maxMembers, CSteamID owner)
        {
            Id = id;
            Type = type;
            MaxMembers = maxMembers;
            Owner = owner;
            Members.Add(owner);
        }

        internal void Remove(CSteamID member)
        {
            Members.Remove(member);
            if (Owner == member && Members.Count > 0) Owner = Members[0];
        }
    }

    /// <summary>The Steam client of this process and the Steam back end it reaches; made anew after each StandIn.Reset.</summary>
    internal class SteamSession
    {
        internal const ulong FirstLobbyId = 109775240917000000UL;

        internal bool ClientRunning;
        internal bool Initialized;
        internal string IPCountry = "US";
        internal string PersonaName = "Player";
        internal readonly CSteamID LocalUser = new CSteamID(76561198000000001UL);
        internal ulong NextPeer = 76561198000000002UL;
        internal ulong NextLobby = FirstLobbyId;
        internal ulong NextCall = 1;
        internal SteamAPIWarningMessageHook_t WarningHook;

        internal readonly List<ISteamCallback> Callbacks = new List<ISteamCallback>();
        internal readonly List<ISteamCallResult> CallResults = new List<ISteamCallResult>();
        internal readonly List<(Type Type, object Param)> QueuedCallbacks = new List<(Type, object)>();
        internal readonly List<(ulong Call, object Result, int Frame)> QueuedResults = new List<(ulong, object, int)>();

        internal readonly Dictionary<ulong, string> Names = new Dictionary<ulong, string>();
        internal readonly Dictionary<ulong, SteamLobby> Lobbies = new Dictionary<ulong, SteamLobby>();
        internal readonly List<(string Key, string Value)> Filters = new List<(string, string)>();
        internal List<CSteamID> LobbyList = new List<CSteamID>();

        internal readonly Queue<(CSteamID From, byte[] Data)> Inbox = new Queue<(CSteamID, byte[])>();
        internal readonly List<(CSteamID Target, byte[] Data)> SentP2P = new List<(CSteamID, byte[])>();
        internal readonly HashSet<CSteamID> Sessions = new HashSet<CSteamID>();

        internal readonly Dictionary<string, int> IntStats = new Dictionary<string, int>();
        internal readonly Dictionary<string, float> FloatStats = new Dictionary<string, float>();
        internal readonly HashSet<string> Achievements = new HashSet<string>();

        private static SteamSession _current;
        private static int _resets = -1;

        internal static SteamSession S
        {
            get
            {
                if (_current == null || _resets != StandIn.Resets)
                {
                    _resets = StandIn.Resets;
                    _current = new SteamSession();
                }
                return _current;
            }
        }

        internal void Queue<T>(T param) => QueuedCallbacks.Add((typeof(T), param));

        internal SteamAPICall_t Answer<T>(T result)
        {
            var call = NextCall++;
            QueuedResults.Add((call, result, UnityEngine.StandIn.Frame));
            return new SteamAPICall_t(call);
        }

        internal SteamLobby Lobby(CSteamID id) => Lobbies.TryGetValue(id.m_SteamID, out var lobby) ? lobby : null;

        internal CSteamID NewLobby(CSteamID owner, ELobbyType type, int maxMembers)
        {
            var lobby = new SteamLobby(NextLobby++, type, maxMembers, owner);
            Lobbies[lobby.Id] = lobby;
            return new CSteamID(lobby.Id);
        }

        /// <summary>A member leaves; an empty lobby is gone. The local user hears of it if still inside.</summary>
        internal void Leave(SteamLobby lobby, CSteamID member)
        {
            if (!lobby.Members.Contains(member)) return;
            lobby.Remove(member);
            if (lobby.Members.Count == 0) Lobbies.Remove(lobby.Id);
            else if (lobby.Members.Contains(LocalUser)) Queue(new LobbyChatUpdate_t
            {
                m_ulSteamIDLobby = lobby.Id,
                m_ulSteamIDUserChanged = member.m_SteamID,
                m_rgfChatMemberStateChange = (uint)EChatMemberStateChange.k_EChatMemberStateChangeLeft
            });
        }
    }

    public sealed class Callback<T> : ISteamCallback, IDisposable
    {
        public delegate void DispatchDelegate(T param);

        private readonly DispatchDelegate _func;

        private Callback(DispatchDelegate func) => _func = func;

        public static Callback<T> Create(DispatchDelegate func)
        {
            var callback = new Callback<T>(func);
            SteamSession.S.Callbacks.Add(callback);
            return callback;
        }

        Type ISteamCallback.Type => typeof(T);

        public void Dispatch(object param) => _func((T)param);

        public void Dispose() => SteamSession.S.Callbacks.Remove(this);
    }

    public sealed class CallResult<T> : ISteamCallResult, IDisposable
    {
        public delegate void APIDispatchDelegate(T param, bool bIOFailure);

        private APIDispatchDelegate _func;
        private ulong _call;

        private CallResult(APIDispatchDelegate func) => _func = func;

        public static CallResult<T> Create(APIDispatchDelegate func = null) => new CallResult<T>(func);

        ulong ISteamCallResult.Call => _call;

        /// <summary>Waits for the given call; a later Set replaces it.</summary>
        public void Set(SteamAPICall_t hAPICall, APIDispatchDelegate func = null)
        {
            if (func != null) _func = func;
            _call = hAPICall.m_SteamAPICall;
            if (!SteamSession.S.CallResults.Contains(this)) SteamSession.S.CallResults.Add(this);
        }

        public void Dispatch(object result)
        {
            _call = 0;
            SteamSession.S.CallResults.Remove(this);
            // bIOFailure is always false in this stub; Steamworks passes true when the request
            // failed on the way.
            _func?.Invoke((T)result, false);
        }

        public void Dispose() => SteamSession.S.CallResults.Remove(this);
    }

    public static class SteamAPI
    {
        /// <summary>
        /// Always false here; Steamworks.NET's returns true when the game was not started through
        /// Steam and should quit so that Steam can relaunch it.
        /// </summary>
        public static bool RestartAppIfNecessary(AppId_t unOwnAppID) => false;

        public static bool Init() => SteamSession.S.Initialized = SteamSession.S.ClientRunning;

        public static void Shutdown() => SteamSession.S.Initialized = false;

        /// <summary>Delivers the callbacks that came in since the last run and the call results of earlier frames.</summary>
        public static void RunCallbacks()
        {
            var s = SteamSession.S;
            var callbacks = s.QueuedCallbacks.ToArray();
            s.QueuedCallbacks.Clear();
            foreach (var (type, param) in callbacks)
                foreach (var callback in s.Callbacks.ToArray())
                    if (callback.Type == type) callback.Dispatch(param);

            var results = s.QueuedResults.Where(r => r.Frame < UnityEngine.StandIn.Frame).ToArray();
            s.QueuedResults.RemoveAll(r => r.Frame < UnityEngine.StandIn.Frame);
            foreach (var (call, result, _) in results)
                s.CallResults.FirstOrDefault(r => r.Call == call)?.Dispatch(result);
        }
    }

    public static class Packsize
    {
        /// <summary>
        /// Always true here; Steamworks.NET's checks its struct packing against the native library.
        /// </summary>
        public static bool Test() => true;
    }

    public static class DllCheck
    {
        public static bool Test() => true;
    }

    public static class SteamClient
    {
        /// <summary>
        /// The hook is only stored; nothing in this stub ever calls it with a warning.
        /// </summary>
        public static void SetWarningMessageHook(SteamAPIWarningMessageHook_t pFunction) => SteamSession.S.WarningHook = pFunction;
    }

    public static class SteamUtils
    {
        public static string GetIPCountry() => SteamSession.S.IPCountry;
    }

    public static class SteamUser
    {
        public static CSteamID GetSteamID() => SteamSession.S.LocalUser;

        /// <summary>The stand-in's ticket is empty.</summary>
        public static HAuthTicket GetAuthSessionTicket(byte[] pTicket, int cbMaxTicket, out uint pcbTicket)
        {
            // Nothing is written to pTicket and every call returns handle 1, whereas Steam fills
            // the buffer with ticket bytes and gives each ticket its own handle.
            pcbTicket = 0;
            return new HAuthTicket(1);
        }
    }

    public static class SteamFriends
    {
        public static string GetPersonaName() => SteamSession.S.PersonaName;

        public static string GetFriendPersonaName(CSteamID steamIDFriend)
        {
            var s = SteamSession.S;
            if (steamIDFriend == s.LocalUser) return s.PersonaName;
            return s.Names.TryGetValue(steamIDFriend.m_SteamID, out var name) ? name : "";
        }

        /// <summary>
        /// The flags are ignored: every peer added through SteamStandIn counts, whatever kind of
        /// friend was asked for.
        /// </summary>
        public static int GetFriendCount(EFriendFlags iFriendFlags) => SteamSession.S.Names.Count;

        public static void ActivateGameOverlay(string pchDialog) => Debug.Log("Steam overlay: " + pchDialog);
    }

    public static class SteamMatchmaking
    {
        public static SteamAPICall_t CreateLobby(ELobbyType eLobbyType, int cMaxMembers)
        {
            var s = SteamSession.S;
            // The lobby exists at once and creation always succeeds; no LobbyEnter_t callback
            // follows, though Steam also posts one after creating a lobby.
            var lobby = s.NewLobby(s.LocalUser, eLobbyType, cMaxMembers);
            return s.Answer(new LobbyCreated_t { m_eResult = EResult.k_EResultOK, m_ulSteamIDLobby = lobby.m_SteamID });
        }

        public static SteamAPICall_t JoinLobby(CSteamID steamIDLobby)
        {
            var s = SteamSession.S;
            var lobby = s.Lobby(steamIDLobby);
            var response = EChatRoomEnterResponse.k_EChatRoomEnterResponseSuccess;
            // The lobby type is not checked, so a private lobby can be joined by its ID. Joining a
            // lobby the local user is already in still answers Success. The answer arrives only as
            // a call result, not also as a LobbyEnter_t callback.
            if (lobby == null) response = EChatRoomEnterResponse.k_EChatRoomEnterResponseDoesntExist;
            else if (lobby.Members.Contains(s.LocalUser)) { }
            else if (!lobby.Joinable) response = EChatRoomEnterResponse.k_EChatRoomEnterResponseNotAllowed;
            else if (lobby.Members.Count >= lobby.MaxMembers) response = EChatRoomEnterResponse.k_EChatRoomEnterResponseFull;
            else lobby.Members.Add(s.LocalUser);
            return s.Answer(new LobbyEnter_t { m_ulSteamIDLobby = steamIDLobby.m_SteamID, m_EChatRoomEnterResponse = (uint)response });
        }

        public static void LeaveLobby(CSteamID steamIDLobby)
        {
            var s = SteamSession.S;
            var lobby = s.Lobby(steamIDLobby);
            if (lobby != null) s.Leave(lobby, s.LocalUser);
        }

        /// <summary>Only the owner may set lobby data.</summary>
        public static bool SetLobbyData(CSteamID steamIDLobby, string pchKey, string pchValue)
        {
            var lobby = SteamSession.S.Lobby(steamIDLobby);
            if (lobby == null || lobby.Owner != SteamSession.S.LocalUser) return false;
            lobby.Data[pchKey] = pchValue;
            return true;
        }

        public static string GetLobbyData(CSteamID steamIDLobby, string pchKey)
        {
            var lobby = SteamSession.S.Lobby(steamIDLobby);
            return lobby != null && lobby.Data.TryGetValue(pchKey, out var value) ? value : "";
        }

        public static bool SetLobbyJoinable(CSteamID steamIDLobby, bool bLobbyJoinable)
        {
            var lobby = SteamSession.S.Lobby(steamIDLobby);
            if (lobby == null || lobby.Owner != SteamSession.S.LocalUser) return false;
            lobby.Joinable = bLobbyJoinable;
            return true;
        }

        public static int GetLobbyMemberLimit(CSteamID steamIDLobby) => SteamSession.S.Lobby(steamIDLobby)?.MaxMembers ?? 0;

        public static int GetNumLobbyMembers(CSteamID steamIDLobby) => SteamSession.S.Lobby(steamIDLobby)?.Members.Count ?? 0;

        public static CSteamID GetLobbyMemberByIndex(CSteamID steamIDLobby, int iMember)
        {
            var lobby = SteamSession.S.Lobby(steamIDLobby);
            return lobby != null && iMember >= 0 && iMember < lobby.Members.Count ? lobby.Members[iMember] : CSteamID.Nil;
        }

        public static CSteamID GetLobbyOwner(CSteamID steamIDLobby) => SteamSession.S.Lobby(steamIDLobby)?.Owner ?? CSteamID.Nil;

        /// <summary>Applies to the next RequestLobbyList only.</summary>
        public static void AddRequestLobbyListStringFilter(string pchKeyToMatch, string pchValueToMatch, ELobbyComparison eComparisonType) =>
            SteamSession.S.Filters.Add((pchKeyToMatch, pchValueToMatch));

        /// <summary>Finds the public, joinable lobbies whose data match the filters added since the last request.</summary>
        public static SteamAPICall_t RequestLobbyList()
        {
            var s = SteamSession.S;
            var filters = s.Filters.ToArray();
            s.Filters.Clear();
            s.LobbyList = s.Lobbies.Values
                .Where(l => l.Type == ELobbyType.k_ELobbyTypePublic && l.Joinable)
                .Where(l => filters.All(f => l.Data.TryGetValue(f.Key, out var value) && value == f.Value))
                .Select(l => new CSteamID(l.Id)).ToList();
            return s.Answer(new LobbyMatchList_t { m_nLobbiesMatching = (uint)s.LobbyList.Count });
        }

        public static CSteamID GetLobbyByIndex(int iLobby)
        {
            var list = SteamSession.S.LobbyList;
            return iLobby >= 0 && iLobby < list.Count ? list[iLobby] : CSteamID.Nil;
        }
    }

    public static class SteamNetworking
    {
        /// <summary>A packet to the local user comes back to its own inbox; one to a peer goes to SteamStandIn.SentP2P.</summary>
        public static bool SendP2PPacket(CSteamID steamIDRemote, byte[] pubData, uint cubData, EP2PSend eP2PSendType, int nChannel = 0)
        {
            var s = SteamSession.S;
            // eP2PSendType and nChannel are ignored here, so packets on all channels land in one
            // inbox. IsP2PPacketAvailable and ReadP2PPacket also ignore their channel and read
            // from that inbox in order.
            var data = pubData.Take((int)cubData).ToArray();
            if (steamIDRemote == s.LocalUser) s.Inbox.Enqueue((s.LocalUser, data));
            else s.SentP2P.Add((steamIDRemote, data));
            return true;
        }

        public static bool IsP2PPacketAvailable(out uint pcubMsgSize, int nChannel = 0)
        {
            var inbox = SteamSession.S.Inbox;
            pcubMsgSize = inbox.Count > 0 ? (uint)inbox.Peek().Data.Length : 0;
            return inbox.Count > 0;
        }

        public static bool ReadP2PPacket(byte[] pubDest, uint cubDest, out uint pcubMsgSize, out CSteamID psteamIDRemote, int nChannel = 0)
        {
            var inbox = SteamSession.S.Inbox;
            pcubMsgSize = 0;
            psteamIDRemote = CSteamID.Nil;
            if (inbox.Count == 0) return false;
            var (from, data) = inbox.Dequeue();
            pcubMsgSize = (uint)Math.Min(data.Length, cubDest);
            Array.Copy(data, pubDest, pcubMsgSize);
            psteamIDRemote = from;
            return true;
        }

        public static bool AcceptP2PSessionWithUser(CSteamID steamIDRemote)
        {
            SteamSession.S.Sessions.Add(steamIDRemote);
            return true;
        }

        public static bool CloseP2PSessionWithUser(CSteamID steamIDRemote) => SteamSession.S.Sessions.Remove(steamIDRemote);
    }

    /// <summary>Every stat exists and starts at 0; StoreStats keeps them for this run only.</summary>
    public static class SteamUserStats
    {
        public static bool RequestCurrentStats()
        {
            SteamSession.S.Queue(new UserStatsReceived_t { m_eResult = EResult.k_EResultOK });
            return true;
        }

        public static bool GetStat(string pchName, out int pData)
        {
            // Returns true even before UserStatsReceived_t has come and for any name; Steamworks
            // returns false in both cases.
            SteamSession.S.IntStats.TryGetValue(pchName, out pData);
            return true;
        }

        public static bool GetStat(string pchName, out float pData)
        {
            SteamSession.S.FloatStats.TryGetValue(pchName, out pData);
            return true;
        }

        public static bool SetStat(string pchName, int nData)
        {
            SteamSession.S.IntStats[pchName] = nData;
            return true;
        }

        public static bool SetStat(string pchName, float fData)
        {
            SteamSession.S.FloatStats[pchName] = fData;
            return true;
        }

        /// <summary>
        /// No UserStatsStored_t callback follows, unlike Steam, which posts one when the store
        /// finishes.
        /// </summary>
        public static bool StoreStats() => true;

        public static bool SetAchievement(string pchName)
        {
            SteamSession.S.Achievements.Add(pchName);
            return true;
        }

        public static bool GetAchievement(string pchName, out bool pbAchieved)
        {
            pbAchieved = SteamSession.S.Achievements.Contains(pchName);
            return true;
        }
    }

    /// <summary>
    /// Stand-in-only: switches for the Steam client of this process, and the other Steam users (peers)
    /// that hosts and tests play. What peers do reaches the local user at the next SteamAPI.RunCallbacks.
    /// </summary>
    public static class SteamStandIn
    {
        /// <summary>Whether a Steam client runs, so that SteamAPI.Init succeeds. Off by default.</summary>
        public static bool ClientRunning { get => SteamSession.S.ClientRunning; set => SteamSession.S.ClientRunning = value; }

        public static string IPCountry { get => SteamSession.S.IPCountry; set => SteamSession.S.IPCountry = value; }

        public static IReadOnlyCollection<string> Achievements => SteamSession.S.Achievements;

        /// <summary>Packets the local user sent to peers, in order.</summary>
        public static IReadOnlyList<(CSteamID Target, byte[] Data)> SentP2P => SteamSession.S.SentP2P;

        public static CSteamID AddPeer(string personaName)
        {
            var s = SteamSession.S;
            var peer = new CSteamID(s.NextPeer++);
            s.Names[peer.m_SteamID] = personaName;
            return peer;
        }

        public static CSteamID PeerHostsLobby(CSteamID peer, ELobbyType type, int maxMembers, IDictionary<string, string> data = null)
        {
            var s = SteamSession.S;
            var id = s.NewLobby(peer, type, maxMembers);
            if (data != null)
                foreach (var pair in data) s.Lobby(id).Data[pair.Key] = pair.Value;
            return id;
        }

        public static void PeerJoinsLobby(CSteamID peer, CSteamID lobbyId)
        {
            var s = SteamSession.S;
            var lobby = s.Lobby(lobbyId);
            lobby.Members.Add(peer);
            if (lobby.Members.Contains(s.LocalUser)) s.Queue(new LobbyChatUpdate_t
            {
                m_ulSteamIDLobby = lobby.Id,
                m_ulSteamIDUserChanged = peer.m_SteamID,
                m_rgfChatMemberStateChange = (uint)EChatMemberStateChange.k_EChatMemberStateChangeEntered
            });
        }

        public static void PeerLeavesLobby(CSteamID peer, CSteamID lobbyId)
        {
            var s = SteamSession.S;
            var lobby = s.Lobby(lobbyId);
            if (lobby != null) s.Leave(lobby, peer);
        }

        /// <summary>A peer's packet to the local user; the first one without a session asks for one.</summary>
        public static void PeerSendsP2P(CSteamID peer, byte[] data)
        {
            var s = SteamSession.S;
            if (!s.Sessions.Contains(peer)) s.Queue(new P2PSessionRequest_t { m_steamIDRemote = peer });
            s.Inbox.Enqueue((peer, data));
        }

        /// <summary>The local user accepts an invitation to a lobby through the Steam overlay.</summary>
        public static void InviteAccepted(CSteamID lobbyId) => SteamSession.S.Queue(new GameLobbyJoinRequested_t { m_steamIDLobby = lobbyId });
    }
}
