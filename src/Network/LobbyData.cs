/*
 * Plain lobby record made only of public fields, with no logic. Its enum-typed fields use the
 * Types enums rather than int codes.
 */
namespace Network
{
    public class LobbyData
    {
        public string Id;
        public string LobbyId;
        public string HostName;
        public int MaxPlayers;
        public int CurrPlayers;
        public int Version;
        public Types.DifficultyType GameLength;
        public Types.OnlineType OnlineType;
        public Types.GameMode GameMode;
        public Types.TimeLimitType TimeLimit;
        public bool IsOpen;
        public bool IsPublic;
    }
}
