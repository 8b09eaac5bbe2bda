/*
 * Mutable action record; numeric fields start at zero and Success at false.
 */
namespace Network
{
    public class NetworkAction
    {
        public Types.OpCode OpCode;
        public int Cash = 0;
        public int TimeCost = 0;
        public bool Success = false;
        public Types.GameEventType EventType;
        public int Extra = 0;
    }
}
