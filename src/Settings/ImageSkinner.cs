/*
 * Holds a UI Image and one sprite per GameSkin, set in the inspector and applied by
 * SceneSkinManager.SetSkin.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using Types;
using UnityEngine;
using UnityEngine.UI;

namespace Settings
{
    [RequireComponent(typeof(Image))]
    public class ImageSkinner : SerializedMonoBehaviour
    {
        public Image Image;
        public Dictionary<GameSkin, Sprite> Sprites;
    }
}
