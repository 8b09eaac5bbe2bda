/*
 * Groups seven byte constants with distinct values from 1 to 7, so no two names share a value and
 * none uses 0.
 */
namespace Network.Menus
{
    public class RtDataIndex
    {
        public const byte AvatarInfo = 1;
        public const byte GameReady = 2;
        public const byte IsHost = 3;
        public const byte AvatarIndex = 4;
        public const byte PeerId = 5;
        public const byte Allow = 6;
        public const byte Countdown = 7;
    }
}
