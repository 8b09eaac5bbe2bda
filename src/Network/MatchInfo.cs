/*
 * Immutable match description: the constructor sets every readonly field once, and ToString
 * renders them as text.
 */
namespace Network
{
    using System.Text;

    public class MatchInfo
    {
        public readonly string Id;
        public readonly string HostId;
        public readonly string HostDisplayName;
        public readonly bool IsPrivate;
        public readonly int GameLength;
        public readonly int MaxPlayerCount;
        public readonly int CurrentPlayerCount;
        public readonly int TimeLimit;
        
        public MatchInfo(string id, string hostId, string hostDisplayName, bool isPrivate,
            int gameLength, int maxPlayerCount, int currentPlayerCount, int timeLimit)
        {
            Id = id;
            HostId = hostId;
            HostDisplayName = hostDisplayName;
            IsPrivate = isPrivate;
            GameLength = gameLength;
            MaxPlayerCount = maxPlayerCount;
            CurrentPlayerCount = currentPlayerCount;
            TimeLimit = timeLimit;
        }
        
        /// <summary>
        /// Builds one "Label value" line per field, in declaration order, and ends each line with a
        /// newline, including the last. A null string field adds nothing after its label. Booleans
        /// print as True or False, and the int fields print as raw numbers rather than option
        /// names.
        /// </summary>
        public override string ToString()
        {
            var b = new StringBuilder();
            b.Append("Id " + Id + "\n");
            b.Append("Host Id " + HostId + "\n");
            b.Append("Host Display Name " + HostDisplayName + "\n");
            b.Append($"Is Private {IsPrivate}\n");
            b.Append($"Game Length {GameLength}\n");
            b.Append($"Max Players {MaxPlayerCount}\n");
            b.Append($"Curr Players {CurrentPlayerCount}\n");
            b.Append($"Time Limit {TimeLimit}\n");
            return b.ToString();
        }
    }

}
