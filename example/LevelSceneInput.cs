/*
 * Wires the level's input. Building squares and player widgets are tagged and given hit targets,
 * and one GraphicRaycaster on the canvas serves the mouse for both avatar widgets and building
 * menus. A CheatManager is pointed at a job picked from JobManager's private storage. A menu
 * button opens the in-game menu, which is built with stacked buttons for its main and
 * quit-confirmation panels. BuildChecks separately makes a test object that holds job, platform,
 * card and avatar testers, and activates it only after its fields are set.
 */
using System.Collections.Generic;
using Buildings;
using Buildings.Items;
using Debugs;
using I2.Loc;
using Inputs;
using Level;
using Menus;
using Players;
using Spine.Unity;
using TMPro;
using Types;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
	/// <summary>
	/// The level's input parts: colliders on the building squares,
	/// raycast targets for the mouse, the in-game menu with its button and the cheat manager (cheats off,
	/// as shipped).
	/// </summary>
	public static partial class LevelScene
	{
		/// <summary>
		/// Must run after the building screens and player widgets exist, since it searches for
		/// them. Setting a tag not defined in the project's tag list throws.
		/// </summary>
		private static void BuildInput(LevelManager manager, GameObject level, GameObject canvas)
		{
			// Every BuildingSquare in the loaded scenes is tagged "Building" and given a collider
			// for hits.
			foreach (var square in Object.FindObjectsOfType<BuildingSquare>())
			{
				square.tag = "Building";
				square.gameObject.AddComponent<Collider2D>();
			}
			// Widgets are found even when inactive. Each gets an Image so that it can be hit by
			// the raycaster.
			foreach (var widget in canvas.GetComponentsInChildren<PlayerWidget>(true))
			{
				widget.tag = "AvatarWidget";
				widget.gameObject.AddComponent<Image>();
			}
			// One raycaster is added and handed to both mouse fields, so avatar widgets and
			// building menus are hit-tested the same way.
			var raycaster = canvas.AddComponent<GraphicRaycaster>();
			var mouse = level.GetComponent<MouseController>();
			Fields.Set(mouse, "_avatarWidgetRaycaster", raycaster);
			Fields.Set(mouse, "_buildingMenuRaycaster", raycaster);
			// The job list is read from JobManager's private storage through reflection.
			var jobs = (Data.JobStorage)typeof(Jobs.JobManager).GetField("_jobStorage", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
				.GetValue(level.GetComponent<Jobs.JobManager>());
			// OrderBy is a stable sort and Last takes the end, so the chosen job is the highest
			// salary. On a tie it is the last of those jobs in storage order, and an empty storage
			// makes Last throw.
			Fields.Set(level.AddComponent<CheatManager>(), "_job", System.Linq.Enumerable.Last(System.Linq.Enumerable.OrderBy(jobs.Jobs, j => j.Salary)));

			var menuButton = Child(canvas, "Menu");
			menuButton.AddComponent<Image>();
			// Clicking the menu button calls ShowInGameMenu. The same object also carries the
			// InGameMenuButton that the InputOverlord holds.
			menuButton.AddComponent<Button>().onClick.AddListener(manager.ShowInGameMenu);
			level.GetComponent<InputOverlord>().InGameMenuButton = menuButton.AddComponent<InGameMenuButton>();
			manager.InGameMenu = BuildInGameMenu(manager, canvas);
		}

		/// <summary>
		/// The in-game menu has three hidden panels: a background, the main content and the quit
		/// confirmation. Each button is wired to its action as it is made.
		/// </summary>
		private static InGameMenu BuildInGameMenu(LevelManager manager, GameObject canvas)
		{
			var menuObject = Child(canvas, "In Game Menu");
			var menu = menuObject.AddComponent<InGameMenu>();
			var background = Child(menuObject, "Background");
			background.AddComponent<Image>();
			background.SetActive(false);
			var content = Child(menuObject, "Content");
			content.SetActive(false);
			var confirmation = Child(menuObject, "Quit Confirmation");
			confirmation.SetActive(false);
			// Stacked places a button 60 units further down for each row. Row 3 lands at y = -180.
			Button Stacked(GameObject parent, string name, int row, UnityEngine.Events.UnityAction action)
			{
				var button = Child(parent, name);
				button.transform.localPosition = new Vector3(0, -60 * row, 0);
				button.AddComponent<Image>();
				var b = button.AddComponent<Button>();
				b.onClick.AddListener(action);
				return b;
			}
			// The four content buttons are rows 0 to 3. Continue hides the menu through the
			// manager; the other three call the menu's own methods.
			Fields.Set(menu, "_continueButton", Stacked(content, "Continue", 0, manager.HideInGameMenu));
			Fields.Set(menu, "_settingsButton", Stacked(content, "Settings", 1, menu.ShowSettings));
			Fields.Set(menu, "_exitToMainMenuButton", Stacked(content, "ExitToMainMenu", 2, menu.ExitToMainMenu));
			Fields.Set(menu, "_exitGameButton", Stacked(content, "ExitGame", 3, menu.ExitGame));
			// The confirmation panel restarts at row 0, so Yes and No take its first two rows.
			Fields.Set(menu, "_yesButton", Stacked(confirmation, "Yes", 0, menu.ConfirmationYes));
			Fields.Set(menu, "_noButton", Stacked(confirmation, "No", 1, menu.ConfirmationNo));
			Fields.Set(menu, "_background", background);
			Fields.Set(menu, "_content", content);
			Fields.Set(menu, "_quitConfirmation", confirmation);
			Fields.Set(menu, "_levelManager", manager);
			return menu;
		}

		/// <summary>
		/// The in-game checks and tools the level holds, on a "Checks" object: the job check (Left Shift +
		/// R), the Steam and Switch testers, a card tester showing that many of the first weekend cards (the
		/// level's shows none), a card finder by term, and two avatars for the animation and dressing testers.
		/// </summary>
		public static GameObject BuildChecks(LevelManager level, int cards)
		{
			// Activation comes last, after every component is added and every field is filled.
			var checks = Root("Checks", false);
			checks.AddComponent<RectTransform>();
			checks.AddComponent<Tests.JobTests>();
			checks.AddComponent<Steamworks.NET.SteamTester>();
			checks.AddComponent<SwitchInputTester>();
			checks.AddComponent<Nintendo.SwitchManager>();
			var storage = level.GetComponent<Activities.ActivityManager>().ActivityStorage;

			var scroll = Child(checks, "Card Scroll");
			scroll.AddComponent<ScrollRect>();
			var tester = scroll.AddComponent<Tests.CardTester>();
			tester.ScrollViewContent = Child(scroll, "Content").GetComponent<RectTransform>();
			tester.CardPrefab = BuildCard(checks, "Card Prefab");
			// Take shows only the first cards activities. Zero gives an empty array, and a number
			// above the storage count gives them all.
			tester.Activities = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Take(storage.Activities, cards));

			var finderCard = BuildCard(checks, "Card Finder");
			finderCard.gameObject.SetActive(true);
			// The finder shows the face of the card it finds.
			finderCard.transform.Find("backside").gameObject.SetActive(false);
			// The JapaneseDebug finder searches the same activity storage as the card tester and
			// writes into the card's Header and Body texts.
			var finder = finderCard.gameObject.AddComponent<JapaneseDebug>();
			finder.Storage = storage;
			finder.Header = finderCard.transform.Find("Header").GetComponent<TextMeshProUGUI>();
			finder.Body = finderCard.transform.Find("Body").GetComponent<TextMeshProUGUI>();

			// Two test avatars are built alike, each with male and female skeletons and an
			// AvatarOverlord.
			var avatars = new Spines.AvatarSkinController[2];
			for (var i = 0; i < avatars.Length; i++)
			{
				var avatar = Child(checks, "Test Avatar " + (i + 1));
				avatars[i] = avatar.AddComponent<Spines.AvatarSkinController>();
				Fields.Set(avatars[i], "MaleSkeletonGraphic", Child(avatar, "Male").AddComponent<SkeletonGraphic>());
				Fields.Set(avatars[i], "FemaleSkeletonGraphic", Child(avatar, "Female").AddComponent<SkeletonGraphic>());
				Fields.Set(avatars[i], "AvatarOverlord", avatar.AddComponent<Spines.AvatarOverlord>());
			}
			// The first avatar is shared: the animation tester uses it, and it is also the duplex
			// tester's ControllerA beside the second avatar.
			Fields.Set(checks.AddComponent<Tests.AvatarAnimationTester>(), "_avatarController", avatars[0]);
			var duplex = checks.AddComponent<Tests.AvatarDuplexTester>();
			duplex.ControllerA = avatars[0];
			duplex.ControllerB = avatars[1];
			checks.SetActive(true);
			return checks;
		}
	}
}
