using Types;

namespace Utils
{
	/// <summary>
	/// Maps avatars and outfits to the skeleton and the Spine skin names they use.
	/// </summary>
	public static class AvatarUtils
	{
		/// <summary>
		/// Avatar1 to Avatar3 use the female skeleton, every other avatar the male one.
		/// </summary>
		public static GenderType GetGender(AvatarType avatarType)
		{
			return avatarType <= AvatarType.Avatar3 ? GenderType.Female : GenderType.Male;
		}

		/// <summary>
		/// For example "Body_Avatar1".
		/// </summary>
		public static string GetSpineBodyName(AvatarType avatarType)
		{
			return "Body_" + avatarType;
		}

		/// <summary>
		/// For example "Outfit_Female_Tier2".
		/// </summary>
		public static string GetClothesName(ClothesType clothesType, GenderType gender)
		{
			return "Outfit_" + gender + "_" + clothesType;
		}

		/// <summary>
		/// The work uniform for a workplace, for example "Outfit_Male_Bank_Tier3".
		/// </summary>
		public static string GetClothesNameForJob(BuildingType buildingType, ClothesType clothesType, GenderType gender)
		{
			return "Outfit_" + gender + "_" + buildingType + "_" + clothesType;
		}
	}
}
