/*
 * Builds in code the objects of the bootstrap scene and links their references, as the saved scene
 * would. Build first makes sure the persistent Game object exists through BuildGame, then adds the
 * Bootstrap component, an event system and two inactive canvases, and links them together.
 * BuildGame fills a SettingsMenu by reflection: each serialized GameObject or Component field gets
 * a child object, placed under the panel that SettingsLayout names for it. The result is then laid
 * out and its dropdowns are filled. Objects are built inactive and switched on only after their
 * fields are set. LevelScene also uses BuildEventSystem.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Bootstrap;
using DarkTonic.MasterAudio;
using Game;
using I2.Loc;
using Menus;
using Players;
using Rewired.Integration.UnityUI;
using Settings;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Example
{
	/// <summary>
	/// Builds the Bootstrap scene's objects and wires their fields as the scene does: both canvases
	/// start inactive until Bootstrap.Start picks one. The first scene also makes the "Game" object.
	/// </summary>
	public static class BootstrapScene
	{
		/// <summary>
		/// Order matters twice. Build assigns the buttons by index, so 0 is English and 7 is
		/// Icelandic. BuildGame reuses these strings, in this order, as the language dropdown's
		/// options.
		/// </summary>
		public static readonly string[] LanguageButtons =
		{
			"English", "German", "SimplifiedChinese", "French", "BrazilianPortuguese", "Russian", "Japanese", "Icelandic"
		};

		/// <summary>Where each settings control sits: a panel, then the fields it holds.</summary>
		private const string SettingsLayout =
			"_audioPanel _masterVolumeSlider _masterVolumeToggle _musicVolumeSlider _musicVolumeToggle _ambienceVolumeSlider " +
			"_ambienceVolumeToggle _sfxVolumeSlider _sfxVolumeToggle;_videoPanel _screenDropdown _resolutionDropdown _fpsDropdown " +
			"_buildingAnimationToggle _characterAnimationToggle _largeCursorToggle _screenContainer _resolutionContainer;" +
			"_gameplayPanel _enableTutorialToggle _languageDropdown _skinDropdown _enableOnlineEmojisToggle " +
			"_clickOutsideWindowsToCloseThem _clickOutsideLabel;_aboutPanel _aboutSlider;_controlsPanel _controlsKeysMouseButton " +
			"_controlsControllerButton _controlsKeysMouseImage _controlsControllerImage _controlsKeysMousePanel _controlsControllerPanel;" +
			"_controlsPanelSwitch _switchControllerWarning _controlsSwitchSetupButton;_resolutionConfirmationPanel _rcpCounter _rcpYesButton _rcpNoButton";

		public static Bootstrap.Bootstrap Build()
		{
			// Runs before AddComponent so that the Game object is already in place. On an active
			// object, AddComponent runs the new component's Awake at once.
			BuildGame();
			var bootstrap = new GameObject("Bootstrap").AddComponent<Bootstrap.Bootstrap>();
			bootstrap.RewiredInputModule = BuildEventSystem();

			var loading = Canvas(bootstrap, "LoadingCanvas").AddComponent<LoadingCanvas>();
			loading.LoadingValue = Child(loading.gameObject, "LoadingValue").AddComponent<TextMeshProUGUI>();
			loading.LoadingFries = Child(loading.gameObject, "LoadingFries").AddComponent<SkeletonGraphic>();

			var languages = Canvas(bootstrap, "LanguageSelectionCanvas").AddComponent<LanguageSelectionCanvas>();
			var buttons = new Button[LanguageButtons.Length];
			for (var i = 0; i < buttons.Length; i++)
				buttons[i] = Child(languages.gameObject, LanguageButtons[i]).AddComponent<Button>();
			Column(buttons);
			languages.EnglishButton = buttons[0];
			languages.GermanButton = buttons[1];
			languages.SimplifiedChineseButton = buttons[2];
			languages.FrenchButton = buttons[3];
			languages.BrazilianPortugueseButton = buttons[4];
			languages.RussianButton = buttons[5];
			languages.JapaneseButton = buttons[6];
			languages.IcelandicButton = buttons[7];
			languages.LoadingCanvas = loading;

			bootstrap.LanguageSelectionCanvas = languages;
			bootstrap.LoadingCanvas = loading;
			return bootstrap;
		}

		/// <summary>
		/// The object tagged "Game", made once and kept across loads: the GameManager,
		/// PlayerShepherd and AnalysisManager, the settings window (tagged "Settings", closed), the
		/// audio playlists and the message queue.
		/// </summary>
		public static GameManager BuildGame()
		{
			// A Game object from an earlier call survives, so a later call returns its GameManager
			// instead of building another. FindGameObjectWithTag sees only active objects, and the
			// finished Game is active.
			var existing = GameObject.FindGameObjectWithTag("Game");
			if (existing) return existing.GetComponent<GameManager>();
			var game = new GameObject("Game");
			// Stays inactive until the end, so no component's Awake or OnEnable runs before every
			// field below is set.
			game.SetActive(false);
			game.tag = "Game";
			var manager = game.AddComponent<GameManager>();
			game.AddComponent<PlayerShepherd>();
			game.AddComponent<Tools.Runtime.DataStructures.AnalysisManager>();

			var settings = Child(game, "Settings");
			settings.tag = "Settings";
			manager.SettingsWindowShower = settings.AddComponent<SettingsWindowShower>();
			var menu = Child(settings, "SettingsMenu");
			menu.SetActive(false);
			manager.SettingsWindowShower.SettingsPanel = menu;
			var settingsMenu = menu.AddComponent<SettingsMenu>();
			settingsMenu.MenuContent = menu;
			// Maps each field to its panel field. Each ';' group is split on spaces: the first
			// word is the panel and each later word is a field it holds, so '_aboutPanel
			// _aboutSlider' gives _aboutSlider -> _aboutPanel. Panels get no entry of their own,
			// and a name listed twice makes ToDictionary throw.
			var parents = SettingsLayout.Split(';').SelectMany(g => g.Split(' ').Skip(1).Select(f => (f, g.Split(' ')[0])))
				.ToDictionary(p => p.Item1, p => p.Item2);
			var made = new Dictionary<string, GameObject>();
			// Creates the child object for one SettingsMenu field, once per field name, and stores
			// it into that field. It recurses to build the field's panel first, so the child can
			// be parented under it. The made dictionary holds the results and lets later steps
			// fetch objects by field name.
			GameObject Make(FieldInfo field)
			{
				if (made.TryGetValue(field.Name, out var done)) return done;
				var parent = parents.TryGetValue(field.Name, out var p) ? Make(field.DeclaringType.GetField(p, Flags)) : menu;
				// Drops the leading character and capitalizes the next one, so _masterVolumeSlider
				// becomes MasterVolumeSlider. A trailing "Button" is then cut, so _rcpYesButton
				// names its object RcpYes.
				var name = char.ToUpper(field.Name[1]) + field.Name.Substring(2);
				var child = made[field.Name] = Child(parent, name.EndsWith("Button") ? name.Substring(0, name.Length - 6) : name);
				// A GameObject field gets the child itself; any other field gets a new component
				// of the field's exact type on that child.
				field.SetValue(settingsMenu, field.FieldType == typeof(GameObject) ? child : child.AddComponent(field.FieldType));
				return child;
			}
			// Only fields declared on SettingsMenu itself, marked [SerializeField] and holding a
			// GameObject or Component, are built. Public fields without the attribute are skipped.
			foreach (var field in typeof(SettingsMenu).GetFields(Flags))
				if (field.IsDefined(typeof(SerializeField)) && (field.FieldType == typeof(GameObject) || typeof(Component).IsAssignableFrom(field.FieldType)))
					Make(field);
			// The tabs in a row on top, each panel's controls in a column below (the first and last held by the
			// panel), Default and Close at the bottom, the resolution prompt's Yes and No side by side.
			var tabs = menu.GetComponentsInChildren<Button>(true).Where(b => b.transform.parent == menu.transform).ToArray();
			// Fields with no panel hang straight off the menu and form this row, 150 units apart.
			// Default and Close keep their x slot but drop to y -600.
			for (var i = 0; i < tabs.Length; i++)
				tabs[i].transform.localPosition = new Vector3(150 * i, tabs[i].name == "Default" || tabs[i].name == "Close" ? -600 : 0, 0);
			foreach (var panel in menu.GetComponentsInChildren<SettingsMenuPanel>(true))
			{
				var controls = panel.GetComponentsInChildren<Selectable>(true);
				// Starts at row 1, so the controls begin at y -60, under the tab row. Passing true
				// to GetComponentsInChildren is needed because the whole menu is still inactive.
				Column(controls, 1);
				if (controls.Length > 0) (panel.FirstSelectedObject, panel.LastSelectedObject) = (controls[0], controls[^1]);
			}
			// Set after the column layout, which would otherwise overwrite it.
			made["_rcpYesButton"].transform.localPosition = new Vector3(-150, 0, 0);
			made["_resolutionConfirmationPanel"].SetActive(false);
			Options(made["_skinDropdown"], "Default", "Halloween", "Christmas", "Icelandic");
			Options(made["_languageDropdown"], LanguageButtons);
			Options(made["_fpsDropdown"], "30", "60", "120", "240");
			// AboutMenu is added here, outside the reflection pass. AddBackers comes last, once
			// both BackersLabel and BackerList are set.
			var about = made["_aboutPanel"].AddComponent<AboutMenu>();
			about.BackersLabel = Child(about.gameObject, "Backers").AddComponent<Text>();
			about.BackerList = Resources.Load<TextAsset>("Backers");
			about.AddBackers();

			Child(game, "MasterAudio").AddComponent<MasterAudio>();
			foreach (var playlist in new[] { "Playlist Music", "Playlist Ambience Inside", "Playlist Ambience Outside" })
				Child(game, playlist).AddComponent<PlaylistController>();
			var messages = Child(game, "Messages").AddComponent<MessageQueue>();
			messages.MessagePanel = Child(messages.gameObject, "MessagePanel");
			messages.MessageLabel = Child(messages.MessagePanel, "Message").AddComponent<Localize>();
			messages.MessageLabel.gameObject.AddComponent<TextMeshProUGUI>();
			MenuScene.BuildOnlineServices(game);
			game.SetActive(true);
			return manager;
		}

		/// <summary>The scene's event system with Rewired's UI input module on the UI axes and MenuSelect.</summary>
		internal static RewiredStandaloneInputModule BuildEventSystem()
		{
			var eventSystem = new GameObject("EventSystem", typeof(EventSystem));
			var inputModule = eventSystem.AddComponent<RewiredStandaloneInputModule>();
			inputModule.horizontalAxis = (int)Actions.UIHorizontal;
			inputModule.verticalAxis = (int)Actions.UIVertical;
			inputModule.submitButton = (int)Inputs.KeyboardControlsIndexes.MenuSelect;
			return inputModule;
		}

		/// <summary>Lays the controls out apart in a column, from the given row down, for the navigation to step between.</summary>
		internal static void Column(IEnumerable<Component> controls, int firstRow = 0)
		{
			// For example, firstRow 1 with three controls gives world y -60, -120 and -180, with x
			// at 0.
			var row = firstRow;
			foreach (var control in controls) control.transform.position = new Vector3(0, -60 * row++, 0);
		}

		/// <summary>
		/// DeclaredOnly limits lookups to members declared on the type itself. A field inherited
		/// from a base class is therefore neither built nor found as a panel.
		/// </summary>
		private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		private static void Options(GameObject dropdown, params string[] options) =>
			dropdown.GetComponent<Dropdown>().AddOptions(options.ToList());

		/// <summary>
		/// The canvas is inactive and keeps local coordinates under the Bootstrap, so
		/// Bootstrap.Start can later enable just one canvas.
		/// </summary>
		private static GameObject Canvas(Component bootstrap, string name)
		{
			var canvas = new GameObject(name);
			canvas.SetActive(false);
			canvas.transform.SetParent(bootstrap.transform, false);
			return canvas;
		}

		internal static GameObject Child(GameObject parent, string name)
		{
			var child = new GameObject(name);
			child.transform.SetParent(parent.transform, false);
			return child;
		}
	}
}
