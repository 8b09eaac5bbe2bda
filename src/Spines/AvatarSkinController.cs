/*
 * Shows a UI avatar on either a male or a female Spine skeleton and dresses it by adding a clothes
 * skin's attachments into the body skin. SetAvatarType has to run before SetAvatarClothes, because
 * clothes are skipped while no body skin has been captured. Each dressing first removes the
 * attachments of the outfit the overlord recorded for this avatar type. For four named outfits it
 * then restores the saved body attachments. Finally it adds the new outfit and records it in the
 * overlord.
 */
using Spine.Unity;
using Spine.Unity.Modules.AttachmentTools;
using Types;
using UnityEngine;
using Utils;

namespace Spines
{
	public class AvatarSkinController : MonoBehaviour
	{
		[SerializeField] SkeletonGraphic MaleSkeletonGraphic;
		[SerializeField] SkeletonGraphic FemaleSkeletonGraphic;
		[SerializeField] AvatarOverlord AvatarOverlord;

		SkeletonGraphic _currentSkeletonGraphic;
		Spine.Skin _baseSkin;
		AvatarType _currentAvatar;
		/// <summary>
		/// Starts as None, so a first call with any other gender enables one skeleton and sets
		/// _currentSkeletonGraphic.
		/// </summary>
		GenderType _gender = GenderType.None;
		[HideInInspector] public ClothesType CurrentClothesType;
		[HideInInspector] public BuildingType CurrentBuildingType;
		public SkeletonGraphic SkeletonGraphic => _currentSkeletonGraphic;

		public float GetAnimationLength(string animationName)
		{
			// Reads the male skeleton's data even while the female skeleton is shown.
			return MaleSkeletonGraphic.SkeletonData.FindAnimation(animationName).Duration;
		}

		public void UpdateAvatar(AvatarType avatarType, ClothesType type, BuildingType buildingType = BuildingType.None)
		{
			SetAvatarType(avatarType);
			SetAvatarClothes(type, buildingType);
		}

		public void SetAvatarType(AvatarType avatarType)
		{
			_currentAvatar = avatarType;
			var newGender = AvatarUtils.GetGender(avatarType);
			// Skeletons are toggled only when the gender changes, but the body skin below is
			// reapplied on every call.
			if (newGender != _gender)
			{
				if (newGender == GenderType.Female)
				{
					FemaleSkeletonGraphic.enabled = true;
					MaleSkeletonGraphic.enabled = false;
					_currentSkeletonGraphic = FemaleSkeletonGraphic;
				}
				else
				{
					FemaleSkeletonGraphic.enabled = false;
					MaleSkeletonGraphic.enabled = true;
					_currentSkeletonGraphic = MaleSkeletonGraphic;
				}
			}

			var bodyName = AvatarUtils.GetSpineBodyName(avatarType);
			_currentSkeletonGraphic.Skeleton.SetSkin(bodyName);
			_currentSkeletonGraphic.Initialize(false);
			_currentSkeletonGraphic.Skeleton.SetSlotsToSetupPose();
			// Captured after the reset; clothes are later added into this same skin object, so it
			// also holds the worn outfit's attachments.
			_baseSkin = _currentSkeletonGraphic.Skeleton.Skin;
			_gender = newGender;
		}

		public void SetAvatarClothes(ClothesType type, BuildingType buildingType = BuildingType.None)
		{
			if (_baseSkin == null)
			{
				return;
			}
			Spine.Skin oldClothes = null;
			if (AvatarOverlord.HasClothesForAvatar(_currentAvatar))
			{
				oldClothes = AvatarOverlord.GetClothesForAvatar(_currentAvatar);
			}
			if (oldClothes != null)
			{
				// The record is keyed by avatar type, not by controller, so these keys may come
				// from an outfit another controller put on for the same avatar type.
				foreach (var item in oldClothes.Attachments)
				{
					_baseSkin.RemoveAttachment(item.Key);
				}
				// These four outfits are the ones whose body attachments are saved before they are
				// added. Removing their keys can strip body slots, so the saved copy is written
				// back.
				if (oldClothes.Name == "Outfit_Halloween_Alien1" ||
				oldClothes.Name == "Outfit_Halloween_Skeleton" ||
				oldClothes.Name == "Outfit_Xmas_Piparkaka" ||
				oldClothes.Name == "Outfit_Xmas_Snowman")
				{
					if (AvatarOverlord.BaseSkinSaves.ContainsKey(_baseSkin.Name))
					{
						foreach (var saved in AvatarOverlord.BaseSkinSaves[_baseSkin.Name])
						{
							var key = saved.Key;
							_baseSkin.AddAttachment(key.slotIndex, key.name, saved.Value);
						}
					}
				}
			}
			string clothesName;
			// Without a building type the outfit follows the clothes tier, and Tier1 may be
			// swapped for a seasonal outfit by avatar type. With a building type the job outfit is
			// used instead.
			if (buildingType == BuildingType.None)
			{
				clothesName = AvatarUtils.GetClothesName(type, _gender);
				if (type == ClothesType.Tier1)
				{
					if (AvatarOverlord.Game.GameSkin == GameSkin.Halloween)
					{
						switch(_currentAvatar)
						{
							case AvatarType.Avatar1:
							clothesName = "Outfit_Halloween_Alien1";
							break;
							case AvatarType.Avatar2:
							clothesName = "Outfit_Halloween_Skeleton";
							break;
							case AvatarType.Avatar3:
							clothesName = "Outfit_Halloween_Scientist";
							break;
							case AvatarType.Avatar4:
							clothesName = "Outfit_Halloween_Viking";
							break;
							case AvatarType.Avatar5:
							clothesName = "Outfit_Halloween_SupHero";
							break;
							case AvatarType.Avatar6:
							clothesName = "Outfit_Halloween_HotDog";
							break;
						}
					}
					if (AvatarOverlord.Game.GameSkin == GameSkin.Christmas)
					{
						switch(_currentAvatar)
						{
							case AvatarType.Avatar1:
							clothesName = "Outfit_Xmas_Stufur";
							break;
							case AvatarType.Avatar2:
							clothesName = "Outfit_Xmas_Jolapeysa";
							break;
							case AvatarType.Avatar3:
							clothesName = "Outfit_Xmas_Piparkaka";
							break;
							case AvatarType.Avatar4:
							clothesName = "Outfit_Xmas_Santa";
							break;
							case AvatarType.Avatar5:
							clothesName = "Outfit_Xmas_Snowman";
							break;
							case AvatarType.Avatar6:
							clothesName = "Outfit_Xmas_Elf";
							break;
						}
					}
					// Before the first of these four outfits goes onto a body skin, its whole
					// attachment map is copied under the skin name. Later calls keep that first
					// copy.
					if ((clothesName == "Outfit_Halloween_Alien1" ||
					clothesName == "Outfit_Halloween_Skeleton" ||
					clothesName == "Outfit_Xmas_Piparkaka" ||
					clothesName == "Outfit_Xmas_Snowman") && !AvatarOverlord.BaseSkinSaves.ContainsKey(_baseSkin.Name))
					{
						AvatarOverlord.BaseSkinSaves.Add(_baseSkin.Name, new System.Collections.Generic.Dictionary<Spine.Skin.AttachmentKeyTuple, Spine.Attachment>(_baseSkin.Attachments));
					}
				}
			}
			else
			{
				clothesName = AvatarUtils.GetClothesNameForJob(buildingType, type, _gender);
			}

			var clothes = _currentSkeletonGraphic.SkeletonData.FindSkin(clothesName);
			SkinUtilities.AddAttachments(_baseSkin, clothes);
			AvatarOverlord.SetClothesForAvatar(_currentAvatar, clothes);
			// Slots go back to setup pose so they pick up the new attachments, and then the
			// running animation's pose is applied on top.
			_currentSkeletonGraphic.Skeleton.SetSlotsToSetupPose();
			_currentSkeletonGraphic.AnimationState.Apply(_currentSkeletonGraphic.Skeleton);
			CurrentClothesType = type;
			CurrentBuildingType = buildingType;
		}

        /// <summary>
        /// Dressing in Tier1 here also overwrites the overlord's record for this avatar type.
        /// </summary>
        private void OnDestroy() {
            SetAvatarClothes(ClothesType.Tier1);
        }
    }
}
