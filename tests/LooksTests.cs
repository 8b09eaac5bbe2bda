/*
 * Checks how skins and clothes show: the season skin picked in the settings reskins the town and
 * the avatars, and bought clothes, job uniforms and the podium show the matching outfit. Look
 * reads an avatar's look as a pair of body skin name and clothes name. Enter walks the player into
 * a building with a full clock.
 */
using System;
using System.IO;
using System.Linq;
using Buildings;
using Events;
using Example;
using Level;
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

		/// <summary>
		/// The body comes from the skeleton's current skin and the clothes come from the
		/// AvatarOverlord for the type passed, so one controller answers for any avatar type;
		/// clothes is null when none are found.
		/// </summary>
		private static (string body, string clothes) Look(AvatarSkinController avatar, AvatarType type) =>
			(avatar.SkeletonGraphic.Skeleton.Skin.Name, avatar.GetComponent<AvatarOverlord>().GetClothesForAvatar(type)?.Name);

		/// <summary>Walks the current player into the building (with a full clock) and returns its screen once its exit is clickable.</summary>
		internal static Building Enter(LevelManager level, BuildingType type)
		{
			// The clock is refilled before the walk, so each entry starts with the full time,
			// whatever the earlier steps spent.
			level.PlayerManager.CurrentPlayer.TimePiece.ResetTime();
			return BuildingTests.Enter(level, type);
		}

		[Fact]
		public void TheSkinChosenInTheMenuReskinsTheLevelAsItLoads()
		{
			var level = LevelTests.NewGame(_dataPath, "Settings", "Gameplay", "SkinDropdown = k_ui_halloween", "Close",
				"LocalGame", "2 Players", "Avatar1", "Avatar4", "No Limit", "10 Weeks", "Peaceful", "No");
			var town = GameObject.Find("Town").transform;
			Assert.Equal("Backdrop Halloween", town.Find("Backdrop").GetComponent<SpriteRenderer>().sprite.name);
			Assert.Equal("Halloween", town.Find("Bank").GetComponent<SkeletonAnimation>().Skeleton.Skin.Name);
			// The Halloween skin swaps the backdrop and the bank's skin and hides the Hex
			// building.
			Assert.False(town.Find("Hex").gameObject.activeSelf);
			Assert.Equal(GameSkin.Halloween, level.Game.GameSkin);
		}

		[Fact]
		public void AvatarsWearTheSeasonsOutfitInTheAvatarMenuAndOnTheBoard_DefaultPutsBackTheTierOutfit()
		{
			StandIn.Reset(_dataPath);
			Scenes.Hook();
			SceneManager.LoadScene("Menu");
			// This chain stops on the avatar screen so that its preview can be read.
			foreach (var line in new[] { "Settings", "Gameplay", "SkinDropdown = k_ui_christmas", "Close", "LocalGame", "2 Players", "Avatar2" })
				Assert.True(OnScreen.Do(line), line);
			var preview = GameObject.Find("Preview").GetComponent<AvatarSkinController>();
			// The preview's clothes follow the Christmas skin for both avatar types asked about.
			Assert.Equal("Outfit_Xmas_Jolapeysa", Look(preview, AvatarType.Avatar2).clothes);
			Assert.Equal(("Body_Avatar1", "Outfit_Xmas_Stufur"), Look(preview, AvatarType.Avatar1));

			// Two presses of Back return to the main menu so the skin can be switched to default,
			// which puts back the tier outfit.
			Assert.True(OnScreen.Do("Back") && OnScreen.Do("Back") && OnScreen.Do("Settings") && OnScreen.Do("Gameplay"));
			Assert.True(OnScreen.Do("SkinDropdown = k_ui_default") && OnScreen.Do("Close"));
			Assert.Equal(("Body_Avatar1", "Outfit_Female_Tier1"), Look(preview, AvatarType.Avatar1));

			Assert.True(OnScreen.Do("Settings") && OnScreen.Do("Gameplay") && OnScreen.Do("SkinDropdown = k_ui_christmas") && OnScreen.Do("Close"));
			foreach (var line in new[] { "LocalGame", "2 Players", "Avatar5", "Avatar2", "No Limit", "10 Weeks", "Peaceful", "No" })
				Assert.True(OnScreen.Do(line), line);
			// Waits up to 180 frames for the first player widget, then one more frame before
			// reading it.
			for (var frame = 0; frame < 180 && GameObject.Find("Player Widget 1") == null; frame++) OnScreen.Step();
			OnScreen.Step();
			var widget = GameObject.Find("Player Widget 1").GetComponentInChildren<AvatarSkinController>();
			Assert.Equal(("Body_Avatar5", "Outfit_Xmas_Snowman"), Look(widget, AvatarType.Avatar5));
			Assert.True(widget.SkeletonGraphic.enabled);
			// The widget's skeleton is enabled and is the one named Male.
			Assert.Equal("Male", widget.SkeletonGraphic.name);
		}

		[Fact]
		public void ClothesBoughtShowOnTheBoard_TheJobsUniformInsideTheWorkplace_AndTheUniformOnThePodium()
		{
			var level = LevelTests.NewGame(_dataPath, "Settings", "Gameplay", "SkinDropdown = k_ui_default", "Close",
				"LocalGame", "1 Player", "Avatar3", "No Limit", "10 Weeks", "No");
			for (var i = 0; i < 3; i++) Assert.True(OnScreen.Do("MenuSelect"));
			var player = level.PlayerManager.CurrentPlayer;
			player.Wallet.SetFunds(1000);
			var widget = GameObject.Find("Player Widget 1").GetComponentInChildren<AvatarSkinController>();
			Enter(level, BuildingType.Clothing);
			Assert.True(OnScreen.Do("clothes_business"));
			Assert.Equal(("Body_Avatar3", "Outfit_Female_Tier4"), Look(widget, AvatarType.Avatar3));
			Assert.True(OnScreen.Do("Exit"));
			var office = (GovernmentBuilding)Enter(level, BuildingType.GovernmentOffice);
			// Every job has an opening this round (openings are rolled per round).
			player.UnavailableJobIds.Clear();
			Assert.True(OnScreen.Do("Gym Tab"));
			office.GetJobButtonById(level.JobManager.GetJobs().First(j => j.Name == "k_job_janitor").Id).Button
				.OnPointerClick(new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current));
			Assert.True(OnScreen.Do("Exit"));
			Enter(level, BuildingType.Gym);
			// Inside the Gym the job's uniform, Gym tier 4, shows; back outside, the bought tier 4
			// outfit returns.
			Assert.Equal(("Body_Avatar3", "Outfit_Female_Gym_Tier4"), Look(widget, AvatarType.Avatar3));
			Assert.True(OnScreen.Do("Exit"));
			Assert.Equal(("Body_Avatar3", "Outfit_Female_Tier4"), Look(widget, AvatarType.Avatar3));

			// The player meets every target: the week ends, the victory card is put away, and the end
			// screen dresses the podium half a second later.
			var targets = level.Difficulty.GetVictoryCondition(DifficultyType.Short);
			// Each victory target of the short difficulty is met directly, and running out of time
			// then ends the week.
			player.Health.AddScore(targets.Health);
			player.Happiness.AddScore(targets.Happiness);
			player.Wallet.AddFunds(targets.Wealth);
			player.Educations.GetDegrees().First().Progress = targets.Education;
			EventManager.Instance.PlayerIsOutOfTime();
			// For up to 600 frames, any card Describe shows is dismissed with MenuSelect and
			// otherwise a frame passes, until the end screen is visible.
			for (var frame = 0; frame < 600 && !level.EndScreenController.IsVisible; frame++)
				if (OnScreen.Describe().Contains("k_card_")) OnScreen.Do("MenuSelect");
				else OnScreen.Step();
			// A 0.6 s step plus one frame get past that delay before the first podium is read.
			OnScreen.Step(0.6f);
			OnScreen.Step();
			var podium = level.EndScreenController.Podiums[0].Avatar;
			// The podium shows the job uniform rather than the bought outfit.
			Assert.Equal(("Body_Avatar3", "Outfit_Female_Gym_Tier4"), Look(podium, AvatarType.Avatar3));
		}
	}
}
