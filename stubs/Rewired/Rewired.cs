// Stand-in for Rewired: players whose axes and buttons the host sets (stand-in-only Set calls);
// no input device is read.
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    public class Player
    {
        private readonly Dictionary<int, float> _axes = new Dictionary<int, float>();

        public int id { get; internal set; }

        public float GetAxis(int actionId) => _axes.TryGetValue(actionId, out var v) ? v : 0f;
        public Vector2 GetAxis2D(int xAxisActionId, int yAxisActionId) => new Vector2(GetAxis(xAxisActionId), GetAxis(yAxisActionId));

        /// <summary>Stand-in-only: the value an axis action reads until set again.</summary>
        public void SetAxis(int actionId, float value) => _axes[actionId] = value;
    }

    public static class ReInput
    {
        public sealed class PlayerHelper
        {
            private readonly Dictionary<int, Player> _players = new Dictionary<int, Player>();

            public Player GetPlayer(int playerId) =>
                _players.TryGetValue(playerId, out var p) ? p : _players[playerId] = new Player { id = playerId };
        }

        public static PlayerHelper players { get; } = new PlayerHelper();
    }
}

namespace Rewired.Integration.UnityUI
{
    public class RewiredStandaloneInputModule : UnityEngine.EventSystems.PointerInputModule
    {
        public bool allowMouseInput { get; set; } = true;
    }
}
