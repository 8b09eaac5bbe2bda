/*
 * Carries the outcome of a game action: whether it succeeded, an optional message and an event
 * type, all fixed at construction, plus a Value field that callers may set later.
 */
using Types;

namespace Events
{
    public class GameEvent
    {
        public readonly bool Successful;
        public readonly string Message;
        public readonly GameEventType Type;

        public int Value;
        
        /// <summary>
        /// Leaves Message null and sets Type to None.
        /// </summary>
        public GameEvent(bool successful)
        {
            Successful = successful;
            Type = GameEventType.None;
        }
        
        public GameEvent(bool successful, GameEventType type)
        {
            Successful = successful;
            Type = type;
        }

        public GameEvent(bool successful, string message, GameEventType type)
        {
            Successful = successful;
            Message = message;
            Type = type;
        }

        /// <summary>
        /// A failed event built without a message prints nothing after the fixed text.
        /// </summary>
        public override string ToString()
        {
            if (Successful)
            {
                return ("Event was successful");
                
            }
            else
            {
                return ("Event failed with message " + Message);
            }
        }
    }
}
