/*
 * Builds the Menu scene in code and returns its MenuController. The root Menu object and the
 * NetworkManagerCreator are created inactive and switched on only at the end. In Unity, none of
 * their components runs Awake or OnEnable before every reference is in place, including the
 * private serialized ones written by name through Fields.Set. Menu makes each screen's header and
 * content and stores them in the screen's fields. Buttons then fills the content with buttons,
 * adding Back on every screen but the main menu, and BuildOnline in the other part of the class
 * adds the online screens.
 */
using System.Linq;
using I2.Loc;
using Menus;
using Network;
using Network.Menus;
using Settings;
using Spine.Unity;
using Spines;
using TMPro;
using Types;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static Example.BootstrapScene;

namespace Example
{
	/// <summary>
	/// Builds the "Menu" scene's objects and wires their fields as the scene does: the menu
	/// controller with every menu screen (only the main menu's header and content shown), the
	/// network menu data the controller reads, the loading screen and the scene's skin manager.
	/// </summary>
	public static partial class MenuScene
	{
		/// <summary>
		/// The order matters: the shared game objects and event system come first, then the
		/// inactive hierarchy, and activation comes last.
		/// </summary>
		public static MenuController Build()
		{
			BuildGame();
			BuildEventSystem();
			var camera = new GameObject("Main Camera") { tag = "MainCamera" };
			camera.AddComponent<Camera>();

			var prefabs = new GameObject("Prefabs");
			// Kept inactive, so the NetworkManager added under it does not run Awake here; it only
			// serves as the object handed to the creator as NetworkManagerPrefab.
			prefabs.SetActive(false);
			Child(prefabs, "NetworkManager").AddComponent<NetworkManager>();
			var creator = new GameObject("NetworkManagerCreator");
			creator.SetActive(false);
			// GetChild(0) is the NetworkManager object made just above, the only child of Prefabs.
			creator.AddComponent<NetworkManagerCreator>().NetworkManagerPrefab = prefabs.transform.GetChild(0).gameObject;

			var root = new GameObject("Menu");
			// Stays inactive until the end of Build, so the controller and its screens wake up
			// with all fields set.
			root.SetActive(false);
			var controller = root.AddComponent<MenuController>();
			controller.AnimationGuard = Child(root, "AnimationGuard").AddComponent<AnimationGuard>();
			controller.AnimationGuard.TheGuard = Child(controller.AnimationGuard.gameObject, "Guard");
			controller.NetworkMenuData = Child(root, "NetworkMenus").AddComponent<NetworkMenuSystem>();
			// The menu data and the controller point at each other and share one AnimationGuard.
			controller.NetworkMenuData.MenuController = controller;
			controller.NetworkMenuData.AnimationGuard = controller.AnimationGuard;
			controller.NetworkMenuData.PingValue = Child(controller.NetworkMenuData.gameObject, "Ping").AddComponent<TextMeshProUGUI>();

			// The main menu is the only screen shown at start; with a null title and shown set to
			// true, Menu makes no Title object for it.
			var main = Menu<MainMenu>(controller, "_mainMenu", null, true);
			Buttons(main, ("LocalGame", main.ButtonLocalGame), ("OnlineGame", main.ButtonOnlineGame),
				("Settings", main.OnSettingsButtonClicked), ("Quit", main.OnQuitButtonClicked));
			// Quit is the content child that Buttons has just made from the "Quit" entry.
			Fields.Set(main, "_quitButton", main.transform.Find("Content").Find("Quit").GetComponent<Button>());
			main.LogoImage = main.transform.Find("Header").gameObject.AddComponent<Image>();
			(main.DefaultLogo, main.IcelandicLogo, main.JapaneseLogo) = (new Sprite(), new Sprite(), new Sprite());

			var players = Menu<PlayerSelection>(controller, "_selectPlayers", "How many players?");
			// n is the lambda's own parameter, so each click passes its own count: "1 Player"
			// calls OnPlayerCountClicked(1) and "4 Players" calls it with 4.
			Buttons(players, Enumerable.Range(1, 4).Select(n => (n + (n == 1 ? " Player" : " Players"), (UnityAction)(() => players.OnPlayerCountClicked(n)))).ToArray());

			var avatars = Menu<AvatarSelection>(controller, "_selectAvatar", null);
			// This Title exists despite the null title because the screen is hidden; it has empty
			// text and then gets the Localize stored as _playerName.
			var playerName = avatars.transform.Find("Header").Find("Title").gameObject;
			Fields.Set(avatars, "_playerName", playerName.AddComponent<Localize>());
			// The avatar buttons get no click listener, because Buttons skips null actions.
			Buttons(avatars, Enumerable.Range(1, 6).Select(n => ("Avatar" + n, (UnityAction)null)).ToArray());
			// Buttons come back in hierarchy order, so the first six are Avatar1 to Avatar6 and
			// the appended Back button is left out.
			foreach (var button in avatars.GetComponentsInChildren<Button>(true).Take(6))
			{
				// Child 0 is the Label that Buttons created; its text is cleared and a Localize is
				// added to it.
				var text = button.transform.GetChild(0);
				text.GetComponent<TMP_Text>().text = "";
				text.gameObject.AddComponent<Localize>();
				// Character 6 is the digit after "Avatar", so Avatar1 maps to AvatarType 0 and
				// Avatar6 maps to 5.
				button.gameObject.AddComponent<AvatarButtonOnSelect>().AvatarType = (AvatarType)(button.name[6] - '1');
			}
			(avatars.SelectedAvatarsLeft, avatars.SelectedAvatarsRight) = (new Sprite(), new Sprite());
			// The preview object carries the skin controller, its overlord, and separate male and
			// female skeleton graphics.
			var preview = Child(avatars.transform.Find("Content").gameObject, "Preview");
			avatars.AvatarController = preview.AddComponent<AvatarSkinController>();
			Fields.Set(avatars.AvatarController, "AvatarOverlord", preview.AddComponent<AvatarOverlord>());
			Fields.Set(avatars.AvatarController, "MaleSkeletonGraphic", Child(preview, "Male").AddComponent<SkeletonGraphic>());
			Fields.Set(avatars.AvatarController, "FemaleSkeletonGraphic", Child(preview, "Female").AddComponent<SkeletonGraphic>());

			var time = Menu<TimeLimitSelection>(controller, "_selectTimeLimit", "Time per turn");
			// Names pairs each label with its position, so "2 Minutes" calls OnTimeLimitClicked(0)
			// and "No Limit" calls it with 3.
			Buttons(time, Names("2 Minutes", "1 Minute", "30 Seconds", "No Limit").Select(b => (b.name, (UnityAction)(() => time.OnTimeLimitClicked(b.index)))).ToArray());

			var length = Menu<DifficultySelection>(controller, "_selectDifficulty", "Game length");
			Buttons(length, Names("10 Weeks", "20 Weeks", "30 Weeks", "Marathon").Select(b => (b.name, (UnityAction)(() => length.SelectDifficulty(b.index)))).ToArray());
			// Every button on this screen, Back included, gets a Time text child.
			foreach (var button in length.GetComponentsInChildren<Button>(true)) Child(button.gameObject, "Time").AddComponent<TextMeshProUGUI>();

			var mode = Menu<GameModeSelection>(controller, "_selectGameMode", "Game mode");
			Buttons(mode, ("Peaceful", mode.OnGameModePeacefulClicked), ("Competitive", mode.OnGameModeCompetitiveClicked));

			var cpu = Menu<ChallengeCpu>(controller, "_challengeCpu", "Challenge the CPU?");
			Buttons(cpu, ("Yes", () => cpu.CpuChallengeButtonClicked(true)), ("No", () => cpu.CpuChallengeButtonClicked(false)));

			var loading = Child(root, "LoadingScreen").AddComponent<LoadingScreen>();
			Fields.Set(controller, "_loadingScreen", loading);
			var label = Child(loading.gameObject, "Loading");
			label.SetActive(false);
			// Adding a RectTransform replaces the label's Transform before the text component goes
			// on.
			Fields.Set(loading, "_loadingLabel", label.AddComponent<RectTransform>());
			label.AddComponent<TextMeshProUGUI>().text = "Loading";
			// Both objects sit under the root, not under the loading screen, yet are handed to the
			// loading screen.
			Fields.Set(loading, "_feedbackButton", Child(root, "Feedback"));
			Fields.Set(loading, "_discordButton", Child(root, "Discord"));
			Fields.Set(loading, "_comic", Enumerable.Range(1, 3).Select(n => Child(loading.gameObject, "Comic" + n).AddComponent<Image>()).ToArray());
			// Hides the three comic images; the Loading label carries no Image and was already
			// hidden above.
			foreach (var image in loading.GetComponentsInChildren<Image>(true)) image.gameObject.SetActive(false);

			// Registers the avatar preview with the scene's skin manager.
			root.AddComponent<SceneSkinManager>().AvatarSkinControllers.Add(avatars.AvatarController);
			MenuSceneLooks.Build(root);
			BuildOnline(controller);
			// The creator is activated before the root, so its Awake runs before the controller's
			// and the screens'.
			creator.SetActive(true);
			root.SetActive(true);
			return controller;
		}

		/// <summary>
		/// Pairs each name with its zero-based index, for example ("10 Weeks", 0) and then ("20
		/// Weeks", 1).
		/// </summary>
		private static (string name, int index)[] Names(params string[] names) => names.Select((n, i) => (n, i)).ToArray();

		/// <summary>A menu screen with its header (title) and content, shown or hidden.</summary>
		private static T Menu<T>(MenuController controller, string field, string title, bool shown = false) where T : GameMenu
		{
			// The screen object is named after its type and stored in the controller field whose
			// name is passed in.
			var menu = Child(controller.gameObject, typeof(T).Name).AddComponent<T>();
			Fields.Set(controller, field, menu);
			var header = Child(menu.gameObject, "Header");
			var headerRect = header.AddComponent<RectTransform>();
			// The header sits 400 units above the anchor and measures 1920 by 200; the content
			// sits 100 units below.
			headerRect.anchoredPosition = new Vector2(0, 400);
			headerRect.sizeDelta = new Vector2(1920, 200);
			// Every screen with a title gets a Title, and so does every hidden one (with empty
			// text when it has no title); only a shown screen without a title, the main menu, gets
			// none.
			if (title != null || !shown) Child(header, "Title").AddComponent<TextMeshProUGUI>().text = title ?? "";
			var content = Child(menu.gameObject, "Content");
			var contentRect = content.AddComponent<RectTransform>();
			contentRect.anchoredPosition = new Vector2(0, -100);
			// Header and content are toggled together, while the screen's own GameObject stays
			// active.
			header.SetActive(shown);
			content.SetActive(shown);
			Fields.Set(menu, "_header", header);
			Fields.Set(menu, "_headerRect", headerRect);
			Fields.Set(menu, "_content", content);
			Fields.Set(menu, "_contentRect", contentRect);
			return menu;
		}

		/// <summary>The screen's buttons (each with an image, a label and the button effects), then Back
		/// unless it is the main menu; the first is selected first.</summary>
		private static void Buttons(GameMenu menu, params (string name, UnityAction click)[] buttons)
		{
			// Back goes last, so the first entry is still the first selected; Back also guarantees
			// at least one button on every screen but the main menu.
			if (!(menu is MainMenu)) buttons = buttons.Append(("Back", menu.OnBackButtonClicked)).ToArray();
			var content = menu.transform.Find("Content").gameObject;
			var made = buttons.Select(b =>
			{
				var button = Child(content, b.name).AddComponent<Button>();
				button.gameObject.AddComponent<Image>();
				Child(button.gameObject, "Label").AddComponent<TextMeshProUGUI>().text = b.name;
				button.gameObject.AddComponent<TextMeshProButtonEffects>();
				// An entry with a null action gets a button with no listener.
				if (b.click != null) button.onClick.AddListener(b.click);
				return button;
			}).ToArray();
			Column(made);
			// The two arrays share one order: _buttonEffects[i] belongs to _menuButtons[i].
			Fields.Set(menu, "_menuButtons", made);
			Fields.Set(menu, "_buttonEffects", made.Select(b => b.GetComponent<TextMeshProButtonEffects>()).ToArray());
			Fields.Set(menu, "_firstSelectedItem", made[0].gameObject);
		}
	}
}
