/*
 * Inspector data for SceneSkinManager: skin and game-mode filters, where an empty set means no
 * restriction, and a map from GameSkin to Spine skin name. The required component is
 * SkeletonAnimation, although a SkeletonGraphic can be assigned too.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using Spine.Unity;
using UnityEngine;
using Types;

namespace Settings
{
    [RequireComponent(typeof(SkeletonAnimation))]
    public class SpineSkelSkinner : SerializedMonoBehaviour
    {
        public SkeletonAnimation SkeletonAnimation;
        public SkeletonGraphic SkeletonGraphic;
        public HashSet<GameSkin> ShowIf = new HashSet<GameSkin>();
        public HashSet<GameMode> ShowIfGameMode = new HashSet<GameMode>();
        public Dictionary<GameSkin, string> SpineSkin = new Dictionary<GameSkin, string>();
    }
}
