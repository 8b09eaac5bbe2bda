/*
 * Serializable pair of a sprite and a 2D position, set in the inspector.
 */
using UnityEngine;

namespace Buildings.Items
{
    [System.Serializable]
    public class IconAndPosition
    {
        public Sprite Icon;
        public Vector2 Position;
    }
}
