/*
 * Pairs a SpriteRenderer with one sprite per GameSkin, which SceneSkinManager.SetSkin reads to
 * swap sprites.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using Types;
using UnityEngine;

namespace Settings
{
    [RequireComponent(typeof(SpriteRenderer))]
    public class SpriteSkinner : SerializedMonoBehaviour
    {
        public SpriteRenderer SpriteRenderer;
        public Dictionary<GameSkin, Sprite> Sprites;
    }
}
