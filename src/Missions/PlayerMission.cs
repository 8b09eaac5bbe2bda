/*
 * Holds a serializable per-player copy of a GameMission's Id and Value; the empty constructor
 * leaves Id at 0.
 */
using System;
using Level;

namespace Missions
{
    [Serializable]
    public class PlayerMission
    {
        public readonly int Id;
        public int Value;

        public PlayerMission(GameMission mission)
        {
            Id = mission.Id;
            Value = mission.Value;
        }

        public PlayerMission()
        {
        }
    }
}
