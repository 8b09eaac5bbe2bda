using System;
using System.IO;
using System.Linq;
using Example;
using Spine.Unity;
using Spines;
using Types;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
	public class LooksTests
	{
		private readonly string _dataPath = Path.Combine(Path.GetTempPath(), "looks-" + Guid.NewGuid());

		private static (string body, string clothes) Look(AvatarSkinController avatar, AvatarType type) =>
			(avatar.SkeletonGraphic.Skeleton.Skin.Name, avatar.GetComponent<AvatarOverlord>().GetClothesForAvatar(type)?.Name);

		[Fact]
		public void TheSkinChosenInTheMenuReskinsTheLevelAsItLoads()
		{
			var level = LevelTests.NewGame(_dataPath, "Settings", "Gameplay", "SkinDropdown = k_ui_halloween", "Close",
				"LocalGame", "2 Players", "Avatar1", "Avatar4", "No Limit", "10 Weeks", "Peaceful", "No");
			var town = GameObject.Find("Town").transform;
			Assert.Equal("Backdrop Halloween", town.Find("Backdrop").GetComponent<SpriteRenderer>().sprite.name);
			Assert.Equal("Halloween", town.Find("Bank").GetComponent<SkeletonAnimation>().Skeleton.Skin.Name);
			Assert.False(town.Find("Hex").gameObject.activeSelf);
			Assert.Equal(GameSkin.Halloween, level.Game.GameSkin);
		}

		[Fact]
		public void AvatarsWearTheSeasonsOutfitInTheAvatarMenuAndOnTheBoard_DefaultPutsBackTheTierOutfit()
		{
			StandIn.Reset(_dataPath);
			Scenes.Hook();
			SceneManager.LoadScene("Menu");
			foreach (var line in new[] { "Settings", "Gameplay", "SkinDropdown = k_ui_christmas", "Close", "LocalGame", "2 Players", "Avatar2" })
				Assert.True(OnScreen.Do(line), line);
			var preview = GameObject.Find("Preview").GetComponent<AvatarSkinController>();
			Assert.Equal("Outfit_Xmas_Jolapeysa", Look(preview, AvatarType.Avatar2).clothes);
			Assert.Equal(("Body_Avatar1", "Outfit_Xmas_Stufur"), Look(preview, AvatarType.Avatar1));

			Assert.True(OnScreen.Do("Back") && OnScreen.Do("Back") && OnScreen.Do("Settings") && OnScreen.Do("Gameplay"));
			Assert.True(OnScreen.Do("SkinDropdown = k_ui_default") && OnScreen.Do("Close"));
			Assert.Equal(("Body_Avatar1", "Outfit_Female_Tier1"), Look(preview, AvatarType.Avatar1));

			Assert.True(OnScreen.Do("Settings") && OnScreen.Do("Gameplay") && OnScreen.Do("SkinDropdown = k_ui_christmas") && OnScreen.Do("Close"));
			foreach (var line in new[] { "LocalGame", "2 Players", "Avatar5", "Avatar2", "No Limit", "10 Weeks", "Peaceful", "No" })
				Assert.True(OnScreen.Do(line), line);
			for (var frame = 0; frame < 180 && GameObject.Find("Player Widget 1") == null; frame++) OnScreen.Step();
			OnScreen.Step();
			var widget = GameObject.Find("Player Widget 1").GetComponentInChildren<AvatarSkinController>();
			Assert.Equal(("Body_Avatar5", "Outfit_Xmas_Snowman"), Look(widget, AvatarType.Avatar5));
			Assert.True(widget.SkeletonGraphic.enabled);
			Assert.Equal("Male", widget.SkeletonGraphic.name);
		}
	}
}
