/*
 * Applies one GameSkin across the skinner components listed on this object. It first refreshes the
 * avatars, then swaps sprites on SpriteRenderers and UI Images, then shows or hides Spine
 * skeletons and sets their skins. Sprites and skeleton skins use the requested skin's entry when
 * it exists. Otherwise they use the Default entry. When neither exists, the target is hidden.
 */
using System.Collections.Generic;
using Game;
using Sirenix.OdinInspector;
using Spines;
using Types;
using UnityEngine;

namespace Settings
{
    public class SceneSkinManager : SerializedMonoBehaviour
    {
        public List<ImageSkinner> ImageSkinners = new List<ImageSkinner>();
        public List<SpriteSkinner> SpriteSkinners = new List<SpriteSkinner>();
        public List<SpineSkelSkinner> SpineSkelSkinners = new List<SpineSkelSkinner>();
        public List<AvatarSkinController> AvatarSkinControllers = new List<AvatarSkinController>();

        /// <summary>
        /// When updateAvatars is false, the avatar refresh is skipped. Avatars do not receive
        /// gameSkin. They reapply their own current clothes and building types.
        /// </summary>
        public void SetSkin(GameSkin gameSkin, GameMode gameMode, bool updateAvatars = true)
        {
            if (updateAvatars)
            {
                foreach (var avatarSkinController in AvatarSkinControllers)
                {
                    avatarSkinController.SetAvatarClothes(avatarSkinController.CurrentClothesType,
                        avatarSkinController.CurrentBuildingType);
                }
            }

            // Example: when the skin is Halloween and Sprites holds only Default, the Default
            // sprite is shown. When it holds neither, the renderer is disabled. The renderer is
            // re-enabled on a later call whose skin has a sprite, so a hidden renderer can
            // reappear.
            foreach (var skinner in SpriteSkinners)
            {
                GameSkin gs;
                if (skinner.Sprites.ContainsKey(gameSkin))
                {
                    gs = gameSkin;
                }
                else if (skinner.Sprites.ContainsKey(GameSkin.Default))
                {
                    gs = GameSkin.Default;
                }
                else
                {
                    skinner.SpriteRenderer.enabled = false;
                    continue;
                }

                skinner.SpriteRenderer.enabled = true;

                skinner.SpriteRenderer.sprite = skinner.Sprites[gs];
            }

            // Same fallback as the sprite loop above, but it toggles the UI Image's enabled flag
            // instead.
            foreach (var skinner in ImageSkinners)
            {
                GameSkin gs;
                if (skinner.Sprites.ContainsKey(gameSkin))
                {
                    gs = gameSkin;
                }
                else if (skinner.Sprites.ContainsKey(GameSkin.Default))
                {
                    gs = GameSkin.Default;
                }
                else
                {
                    skinner.Image.enabled = false;
                    continue;
                }

                skinner.Image.enabled = true;

                skinner.Image.sprite = skinner.Sprites[gs];
            }

            foreach (var spineSkelSkinner in SpineSkelSkinners)
            {
                // An empty filter set places no restriction. Example: ShowIf holding only
                // Christmas with Halloween active leaves the object inactive, whatever the game
                // mode.
                var showOnSkin = spineSkelSkinner.ShowIf.Count == 0 || spineSkelSkinner.ShowIf.Contains(gameSkin);
                var showOnGameMode = spineSkelSkinner.ShowIfGameMode.Count == 0 ||
                                     spineSkelSkinner.ShowIfGameMode.Contains(gameMode);
                var active = showOnSkin && showOnGameMode;
                spineSkelSkinner.gameObject.SetActive(active);
                // The active state is already set above, so a missing SpineSkin map only logs an
                // error and skips setting the skin.
                if (spineSkelSkinner.SpineSkin == null)
                {
                    Debug.LogError("Unity can't find SpineSkin on GameObject: '" +
                                   spineSkelSkinner.gameObject.name);
                }
                else
                {
                    // Inactive objects and empty maps keep whatever skeleton skin they had before.
                    if (!active || spineSkelSkinner.SpineSkin.Count <= 0)
                    {
                        continue;
                    }

                    // SkeletonAnimation is preferred. SkeletonGraphic is used only when no
                    // SkeletonAnimation is assigned.
                    Spine.Skeleton skeleton = null;
                    if (spineSkelSkinner.SkeletonAnimation != null)
                    {
                        skeleton = spineSkelSkinner.SkeletonAnimation.Skeleton;
                    }
                    else if (spineSkelSkinner.SkeletonGraphic != null)
                    {
                        skeleton = spineSkelSkinner.SkeletonGraphic.Skeleton;
                    }

                    if (skeleton == null)
                        Debug.LogWarning(
                            "Unity Editor thinks the skeleton is not available on GameObject: " +
                            spineSkelSkinner.gameObject.name + " !? ");
                    else
                    {
                        if (spineSkelSkinner.SpineSkin.ContainsKey(gameSkin))
                        {
                            skeleton.SetSkin(spineSkelSkinner.SpineSkin[gameSkin]);
                            // Resetting to the setup pose after SetSkin makes the skeleton show
                            // the new skin's attachments rather than leftovers from the previous
                            // skin.
                            skeleton.SetToSetupPose();
                        }
                        else if (spineSkelSkinner.SpineSkin.ContainsKey(GameSkin.Default))
                        {
                            skeleton.SetSkin(spineSkelSkinner.SpineSkin[GameSkin.Default]);
                            skeleton.SetToSetupPose();
                        }
                        else
                        {
                            // Turn off skeleton because Default is missing
                            spineSkelSkinner.gameObject.SetActive(false);
                        }
                    }
                }
            }
        }
    }
}
