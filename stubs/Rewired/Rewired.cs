// Stand-in for Rewired: players whose buttons and axes the host sets (stand-in-only Press and
// SetAxis calls); no input device is read. Its UI input module passes player 0's navigation and
// submit to the selected UI element, and a left click to the pointed one (UnityEngine.Input.Point) unless
// its graphic is no raycast target.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Rewired
{
    public enum ControllerType { Keyboard, Mouse, Joystick, Custom }

    public class ActionElementMap
    {
        /// <summary>Action ids of the mouse buttons; they differ from the game's other action ids.</summary>
        public enum MouseBindings { LeftClick = 20, RightClick = 21 }
    }

    public class Player
    {
        private readonly Dictionary<int, float> _axes = new Dictionary<int, float>();
        // The frame a pressed button is down in; it is up the frame after.
        private readonly Dictionary<int, int> _downFrames = new Dictionary<int, int>();
        private ControllerType _lastSource = ControllerType.Keyboard;

        public int id { get; internal set; }

        public float GetAxis(int actionId) => _axes.TryGetValue(actionId, out var v) ? v : 0f;
        public Vector2 GetAxis2D(int xAxisActionId, int yAxisActionId) => new Vector2(GetAxis(xAxisActionId), GetAxis(yAxisActionId));
        public Vector2 GetAxis2DRaw(int xAxisActionId, int yAxisActionId) => GetAxis2D(xAxisActionId, yAxisActionId);

        public bool GetButtonDown(int actionId) => _downFrames.TryGetValue(actionId, out var f) && f == StandIn.Frame;
        public bool GetButtonUp(int actionId) => _downFrames.TryGetValue(actionId, out var f) && f + 1 == StandIn.Frame;
        /// <summary>Any button down this frame, or any axis held to its positive side.</summary>
        public bool GetAnyButton() => _downFrames.Values.Any(f => f == StandIn.Frame) || _axes.Values.Any(v => v > 0f);
        /// <summary>Any axis held to its negative side.</summary>
        public bool GetAnyNegativeButton() => _axes.Values.Any(v => v < 0f);

        /// <summary>True when the controller that gave the player's last input (at first the keyboard) is of this type.</summary>
        public bool IsCurrentInputSource(int actionId, ControllerType controllerType) => _lastSource == controllerType;

        /// <summary>Stand-in-only: the value an axis action reads until set again.</summary>
        public void SetAxis(int actionId, float value, ControllerType source = ControllerType.Keyboard)
        {
            _axes[actionId] = value;
            _lastSource = source;
        }

        /// <summary>Stand-in-only: the button goes down during the next frame, and up in the frame after.</summary>
        public void Press(int actionId, ControllerType source = ControllerType.Keyboard)
        {
            _downFrames[actionId] = StandIn.Frame + 1;
            _lastSource = source;
        }
    }

    public static class ReInput
    {
        public sealed class PlayerHelper
        {
            private readonly Dictionary<int, Player> _players = new Dictionary<int, Player>();
            private int _resets;

            /// <summary>A fresh start of the player (StandIn.Reset) gives fresh players.</summary>
            public Player GetPlayer(int playerId)
            {
                if (_resets != StandIn.Resets) _players.Clear();
                _resets = StandIn.Resets;
                return _players.TryGetValue(playerId, out var p) ? p : _players[playerId] = new Player { id = playerId };
            }
        }

        public static PlayerHelper players { get; } = new PlayerHelper();
    }
}

namespace Rewired.Integration.UnityUI
{
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;

    public class RewiredStandaloneInputModule : PointerInputModule
    {
        public bool allowMouseInput { get; set; } = true;
        /// <summary>Action ids of the UI axes and the submit button, as the input map names them (-1: none).</summary>
        public int horizontalAxis { get; set; } = -1;
        public int verticalAxis { get; set; } = -1;
        public int submitButton { get; set; } = -1;

        private bool _moving;

        private void Update()
        {
            var player = ReInput.players.GetPlayer(0);
            var eventSystem = EventSystem.current;
            if (eventSystem == null) return;
            var selected = eventSystem.currentSelectedGameObject;
            float x = player.GetAxis(horizontalAxis), y = player.GetAxis(verticalAxis);
            var move = x != 0f || y != 0f;
            if (move && !_moving && selected != null && selected.GetComponent<Selectable>() is Selectable from)
            {
                var next = System.Math.Abs(x) > System.Math.Abs(y)
                    ? x > 0 ? from.FindSelectableOnRight() : from.FindSelectableOnLeft()
                    : y > 0 ? from.FindSelectableOnUp() : from.FindSelectableOnDown();
                if (next != null) eventSystem.SetSelectedGameObject(next.gameObject);
            }
            _moving = move;
            if (selected != null && player.GetButtonDown(submitButton))
                foreach (var handler in selected.GetComponents<ISubmitHandler>()) handler.OnSubmit(new BaseEventData(eventSystem));
            if (allowMouseInput && Input.Pointed != null && Input.Pointed.GetComponent<Graphic>()?.raycastTarget != false &&
                player.GetButtonDown((int)ActionElementMap.MouseBindings.LeftClick))
            {
                var clicked = Input.Pointed.GetComponentInParent<IPointerClickHandler>();
                clicked?.OnPointerClick(new PointerEventData(eventSystem) { pointerEnter = Input.Pointed });
            }
        }
    }
}
