using UnityEngine;

namespace Buildings.Items
{
    [SerializeField]
    public class IconAndPosition
    {
        public Sprite Icon;
        public Vector2 Position;
    }
}
