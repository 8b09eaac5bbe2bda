// Stand-in for Steamworks.NET's value types: CSteamID and the other handles, the enums and the
// callback structs (*_t) the game reads, with only the fields it reads.
using System;
using System.Text;

namespace Steamworks
{
    public struct CSteamID : IEquatable<CSteamID>, IComparable<CSteamID>
    {
        public static readonly CSteamID Nil = new CSteamID(0);
        public ulong m_SteamID;

        public CSteamID(ulong ulSteamID) => m_SteamID = ulSteamID;

        /// <summary>
        /// Only tests for a nonzero ID; Steamworks.NET's IsValid also checks the account type,
        /// universe and instance bits.
        /// </summary>
        public bool IsValid() => m_SteamID != 0;
        public override string ToString() => m_SteamID.ToString();
        public bool Equals(CSteamID other) => m_SteamID == other.m_SteamID;
        public override bool Equals(object other) => other is CSteamID id && Equals(id);
        public override int GetHashCode() => m_SteamID.GetHashCode();
        public int CompareTo(CSteamID other) => m_SteamID.CompareTo(other.m_SteamID);
        public static bool operator ==(CSteamID x, CSteamID y) => x.m_SteamID == y.m_SteamID;
        public static bool operator !=(CSteamID x, CSteamID y) => !(x == y);
    }

    public struct AppId_t : IEquatable<AppId_t>
    {
        public uint m_AppId;
        public AppId_t(uint value) => m_AppId = value;
        public bool Equals(AppId_t other) => m_AppId == other.m_AppId;
    }

    public struct SteamAPICall_t
    {
        public ulong m_SteamAPICall;
        public SteamAPICall_t(ulong value) => m_SteamAPICall = value;
    }

    public struct HAuthTicket
    {
        public uint m_HAuthTicket;
        public HAuthTicket(uint value) => m_HAuthTicket = value;
    }

    public delegate void SteamAPIWarningMessageHook_t(int nSeverity, StringBuilder pchDebugText);

    public enum EResult
    {
        k_EResultOK = 1,
        k_EResultFail = 2,
        k_EResultNoConnection = 3,
        k_EResultAccessDenied = 15,
        k_EResultTimeout = 16
    }

    public enum ELobbyType
    {
        k_ELobbyTypePrivate = 0,
        k_ELobbyTypeFriendsOnly = 1,
        k_ELobbyTypePublic = 2
    }

    public enum ELobbyComparison
    {
        k_ELobbyComparisonEqual = 0
    }

    public enum EChatRoomEnterResponse
    {
        k_EChatRoomEnterResponseSuccess = 1,
        k_EChatRoomEnterResponseDoesntExist = 2,
        k_EChatRoomEnterResponseNotAllowed = 3,
        k_EChatRoomEnterResponseFull = 4,
        k_EChatRoomEnterResponseError = 5,
        k_EChatRoomEnterResponseBanned = 6,
        k_EChatRoomEnterResponseLimited = 7,
        k_EChatRoomEnterResponseClanDisabled = 8,
        k_EChatRoomEnterResponseCommunityBan = 9,
        k_EChatRoomEnterResponseMemberBlockedYou = 10,
        k_EChatRoomEnterResponseYouBlockedMember = 11
    }

    [Flags]
    public enum EChatMemberStateChange
    {
        k_EChatMemberStateChangeEntered = 0x0001,
        k_EChatMemberStateChangeLeft = 0x0002,
        k_EChatMemberStateChangeDisconnected = 0x0004,
        k_EChatMemberStateChangeKicked = 0x0008,
        k_EChatMemberStateChangeBanned = 0x0010
    }

    [Flags]
    public enum EFriendFlags
    {
        k_EFriendFlagAll = 0xFFFF
    }

    public enum EP2PSend
    {
        k_EP2PSendReliable = 2
    }

    public struct LobbyCreated_t
    {
        public EResult m_eResult;
        public ulong m_ulSteamIDLobby;
    }

    public struct LobbyEnter_t
    {
        public ulong m_ulSteamIDLobby;
        public bool m_bLocked;
        public uint m_EChatRoomEnterResponse;
    }

    public struct LobbyMatchList_t
    {
        public uint m_nLobbiesMatching;
    }

    public struct LobbyChatUpdate_t
    {
        public ulong m_ulSteamIDLobby;
        public ulong m_ulSteamIDUserChanged;
        public uint m_rgfChatMemberStateChange;
    }

    public struct P2PSessionRequest_t
    {
        public CSteamID m_steamIDRemote;
    }

    public struct GameLobbyJoinRequested_t
    {
        public CSteamID m_steamIDLobby;
    }

    public struct SteamServersDisconnected_t
    {
        public EResult m_eResult;
    }

    public struct UserStatsReceived_t
    {
        public EResult m_eResult;
    }

    public struct NumberOfCurrentPlayers_t
    {
        public int m_cPlayers;
    }
}
