/*
 * Records, per avatar type, the clothes skin last put on, and saves copies of body-skin
 * attachments keyed by skin name. AvatarSkinController reads both before it dresses an avatar, so
 * it can remove the old clothes and restore body parts.
 */
using System.Collections.Generic;
using Game;
using Types;
using UnityEngine;

namespace Spines
{
    public class AvatarOverlord : MonoBehaviour
    {
        [HideInInspector] public GameManager Game;
        /// <summary>
        /// Static, so every AvatarOverlord instance and every controller using any of them shares
        /// one record per avatar type.
        /// </summary>
        private static Dictionary<AvatarType, Spine.Skin> _currentSkins = new Dictionary<AvatarType, Spine.Skin>();

        public static Dictionary<string, Dictionary<Spine.Skin.AttachmentKeyTuple, Spine.Attachment>> BaseSkinSaves = new Dictionary<string, Dictionary<Spine.Skin.AttachmentKeyTuple, Spine.Attachment>>();

        private void Awake() {
            Game = GameObject.FindGameObjectWithTag("Game").GetComponent<GameManager>();
        }

        public void SetClothesForAvatar(AvatarType avatarType, Spine.Skin clothes) {
            _currentSkins[avatarType] = clothes;
        }

        public bool HasClothesForAvatar(AvatarType avatarType) {
            return _currentSkins.ContainsKey(avatarType);
        }

        public Spine.Skin GetClothesForAvatar(AvatarType avatarType) {
            return _currentSkins.ContainsKey(avatarType) ? _currentSkins[avatarType] : null;
        }
    }
}
