// Stand-in for UnityEngine.Input: keys the host presses for the next frame (StandIn-only Press),
// and the object the host points at (StandIn-only Point), which the raycasts answer with.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        private static readonly HashSet<KeyCode> Down = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; set; }
        public static bool anyKeyDown => Down.Count > 0;
        public static bool GetKey(KeyCode key) => Down.Contains(key);
        public static bool GetKeyDown(KeyCode key) => Down.Contains(key);

        /// <summary>Stand-in-only: the key goes down during the next frame, and up after it.</summary>
        public static void Press(KeyCode key) => Down.Add(key);

        /// <summary>Stand-in-only: the pointer moves onto this object (null: onto nothing); the mouse
        /// position becomes its place on the screen.</summary>
        public static void Point(GameObject target)
        {
            _pointed = target;
            if (target == null) return;
            var camera = Camera.main;
            mousePosition = camera == null || target.transform is RectTransform ? target.transform.position : camera.WorldToScreenPoint(target.transform.position);
        }

        /// <summary>The pointed object while it lives.</summary>
        internal static GameObject Pointed => _pointed ? _pointed : null;

        private static GameObject _pointed;

        internal static void EndFrame() => Down.Clear();
    }

    public enum KeyCode
    {
        None, A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        KeypadPlus, KeypadMinus, LeftShift, RightShift, Space, Return, Escape
    }
}
