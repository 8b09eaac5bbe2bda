/*
 * Builds the end screen under the canvas and gives its EndScreenController every part it drives.
 * These are the background and clouds, the score machine with its doors, conveyor, mission icons
 * and one hidden avatar per AvatarType, four podiums and the mission text. BuildPodium fills each
 * podium with score bars, labels, icons, stars and hidden pet skeletons. The parts follow the
 * shared EndScoreNames order. Nearly every visible piece starts inactive behind the hidden
 * wrapper. The controller is stored on the LevelManager, and the canvas must already hold a
 * "Clock" child.
 */
using System.Collections.Generic;
using I2.Loc;
using Level;
using Spine.Unity;
using Spines;
using TMPro;
using Types;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
	public static partial class LevelScene
	{
		/// <summary>
		/// This order is shared by the podium's score labels and icons. Its first five entries,
		/// Health through Pet, also name the five stars; the three missions get no star.
		/// </summary>
		private static readonly string[] EndScoreNames = { "Health", "Education", "Happiness", "Wealth", "Pet", "Mission1", "Mission2", "Mission3" };

		/// <summary>
		/// The end screen, hidden until the game is won: its wrapper holds the background, the
		/// clouds, the score machine, four podiums, the mission label and the main menu button.
		/// </summary>
		private static void BuildEndScreen(GameObject canvas, LevelManager manager)
		{
			var screen = Child(canvas, "End Screen");
			var wrapper = Child(screen, "Wrapper");
			// Only the wrapper is hidden. The "End Screen" object and its controller stay active.
			wrapper.SetActive(false);
			var end = screen.AddComponent<EndScreenController>();
			end.Wrapper = wrapper;
			end.LevelManager = manager;
			end.MissionManager = manager.GetComponent<MissionManager>();
			end.Background = EndRect(wrapper, "Background");
			end.LeftCloud = EndRect(wrapper, "Left Cloud");
			end.RightCloud = EndRect(wrapper, "Right Cloud");
			end.Machine = EndRect(wrapper, "Machine");
			// The score machine is built inside the Machine rect, and its controller is handed to
			// the end screen.
			end.ScoreMachineController = BuildScoreMachine(end.Machine.gameObject);
			end.MissionContainer = EndRect(wrapper, "Mission");
			end.MissionLabelTMP = Text(end.MissionContainer.gameObject, "Mission Label");
			end.MissionLabel = end.MissionLabelTMP.gameObject.AddComponent<Localize>();
			end.MissionParamsManager = end.MissionLabelTMP.gameObject.AddComponent<LocalizationParamsManager>();
			var button = Child(wrapper, "Main Menu");
			// The main menu button and the confetti container both start hidden.
			button.SetActive(false);
			end.MainMenuButton = button.AddComponent<Button>();
			end.ParticleContainer = Child(wrapper, "Confetti");
			end.ParticleContainer.SetActive(false);
			end.Podiums = new List<AvatarPodium>();
			// Four podiums are made, named "Podium 1" to "Podium 4" and listed in that order.
			for (var i = 0; i < 4; i++) end.Podiums.Add(BuildPodium(wrapper, "Podium " + (i + 1)));
			// Four blank token sprites are made for each ring, matching the four podiums.
			end.InnerTokenSprites = Blank(4);
			end.OuterTokenSprites = Blank(4);
			// The victory and loser avatar lists each get one blank sprite per AvatarType value.
			var avatarCount = System.Enum.GetValues(typeof(AvatarType)).Length;
			end.VictoryAvatarSprites = Blank(avatarCount);
			end.LoserAvatarSprites = Blank(avatarCount);
			// Find returns null if the canvas has no "Clock" child, and reading gameObject then
			// throws. The clock must be built before the end screen.
			end.ObjectsToHide = new List<GameObject> { canvas.transform.Find("Clock").gameObject };
			manager.EndScreenController = end;
		}

		/// <summary>
		/// The machine gets its doors, conveyor, score text, three mission icons and one inactive
		/// avatar object per AvatarType, in enum order.
		/// </summary>
		private static ScoreMachineController BuildScoreMachine(GameObject machine)
		{
			var controller = machine.AddComponent<ScoreMachineController>();
			Fields.Set(controller, "_scoreDoors", EndRect(machine, "Score Doors"));
			Fields.Set(controller, "_avatarDoors", EndRect(machine, "Avatar Doors"));
			Fields.Set(controller, "_conveyor", Child(machine, "Conveyor").AddComponent<SkeletonGraphic>());
			Fields.Set(controller, "_numberLabel", Text(machine, "Score"));
			var icons = new List<Image>();
			for (var i = 0; i < 3; i++) icons.Add(Child(machine, "Mission Icon " + (i + 1)).AddComponent<Image>());
			Fields.Set(controller, "_missionIcons", icons);
			var avatars = new List<GameObject>();
			foreach (AvatarType type in System.Enum.GetValues(typeof(AvatarType)))
			{
				var avatar = Child(machine, "Machine " + type);
				avatar.SetActive(false);
				avatars.Add(avatar);
			}
			Fields.Set(controller, "_avatars", avatars);
			return controller;
		}

		/// <summary>
		/// Each podium reuses its own slot's RectTransform. The pedestal, avatar, eight score bars,
		/// labels, tokens, stars and pets all hang under that slot.
		/// </summary>
		private static AvatarPodium BuildPodium(GameObject wrapper, string name)
		{
			var podium = Child(wrapper, name).AddComponent<AvatarPodium>();
			var slot = podium.gameObject;
			podium.PodiumRectTransform = slot.GetComponent<RectTransform>();
			podium.PedestalRectTransform = EndRect(slot, "Pedestal");
			podium.ScoreGroup = EndRect(slot, "Scores");
			// The score group is given a fixed width and zero height.
			podium.ScoreGroup.sizeDelta = new Vector2(280.2f, 0f);
			var avatar = Child(slot, "Avatar");
			podium.AvatarRectTransform = avatar.GetComponent<RectTransform>();
			podium.Avatar = avatar.AddComponent<AvatarSkinController>();
			Fields.Set(podium.Avatar, "MaleSkeletonGraphic", Child(avatar, "Male").AddComponent<SkeletonGraphic>());
			Fields.Set(podium.Avatar, "FemaleSkeletonGraphic", Child(avatar, "Female").AddComponent<SkeletonGraphic>());
			Fields.Set(podium.Avatar, "AvatarOverlord", avatar.AddComponent<AvatarOverlord>());
			// The eight bars are assigned one by one, in the same order as EndScoreNames.
			podium.Health = EndRect(podium.ScoreGroup.gameObject, "Health Bar");
			podium.Education = EndRect(podium.ScoreGroup.gameObject, "Education Bar");
			podium.Happiness = EndRect(podium.ScoreGroup.gameObject, "Happiness Bar");
			podium.Wealth = EndRect(podium.ScoreGroup.gameObject, "Wealth Bar");
			podium.Pet = EndRect(podium.ScoreGroup.gameObject, "Pet Bar");
			podium.Mission1 = EndRect(podium.ScoreGroup.gameObject, "Mission1 Bar");
			podium.Mission2 = EndRect(podium.ScoreGroup.gameObject, "Mission2 Bar");
			podium.Mission3 = EndRect(podium.ScoreGroup.gameObject, "Mission3 Bar");
			podium.ScoreLabel = Text(slot, "Total");
			podium.NameLabel = Child(slot, "Name").AddComponent<Text>();
			podium.OuterToken = Child(slot, "Outer Token").AddComponent<Image>();
			podium.InnerToken = Child(slot, "Inner Token").AddComponent<Image>();
			var victory = Child(slot, "Victory Avatar");
			victory.SetActive(false);
			podium.VictoryAvatar = victory.AddComponent<Image>();
			podium.ScoreLabels = new List<TextMeshProUGUI>();
			podium.ScoreIcons = new List<GameObject>();
			// One hidden icon and one hidden label are made per score name, so both lists have
			// eight entries in EndScoreNames order.
			foreach (var score in EndScoreNames)
			{
				var icon = Child(slot, score + " Icon");
				icon.SetActive(false);
				podium.ScoreIcons.Add(icon);
				var label = Text(slot, score + " Score");
				label.gameObject.SetActive(false);
				podium.ScoreLabels.Add(label);
			}
			podium.StarIcons = new List<GameObject>();
			// Only indices 0 to 4 are used, so stars exist for Health, Education, Happiness,
			// Wealth and Pet. For example, i = 0 makes "Health Star" with the text "*Health".
			for (var i = 0; i < 5; i++)
			{
				var star = Child(slot, EndScoreNames[i] + " Star");
				star.SetActive(false);
				Text(star, "Star").text = "*" + EndScoreNames[i];
				podium.StarIcons.Add(star);
			}
			// The four pets and the urn are each a hidden skeleton object under the slot.
			podium.Cat = EndPet(slot, "Cat");
			podium.Dog = EndPet(slot, "Dog");
			podium.Pig = EndPet(slot, "Pig");
			podium.Chicken = EndPet(slot, "Chicken");
			podium.Urn = EndPet(slot, "Urn");
			return podium;
		}

		private static SkeletonGraphic EndPet(GameObject slot, string name)
		{
			var pet = Child(slot, name);
			pet.SetActive(false);
			return pet.AddComponent<SkeletonGraphic>();
		}

		/// <summary>
		/// Returns null unless the new child has a RectTransform, so every part reached through
		/// EndRect relies on Child providing one.
		/// </summary>
		private static RectTransform EndRect(GameObject parent, string name) => Child(parent, name).GetComponent<RectTransform>();
	}
}
