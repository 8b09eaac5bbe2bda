/*
 * Adds the Steam and Photon components to a given game object and builds the online screens under
 * the controller's NetworkMenuSystem. BuildOnline first adds both back-end menu systems disabled,
 * because Online looks them up with GetComponent. Each screen then comes from Online, which links
 * it to the system, hides its Root and lets Fill create one child per unset widget field by
 * reflection. Arrays and lists that Fill does not make, such as option images, player widgets and
 * avatar buttons, are built by hand afterwards, and every Photon or Steam variant is added
 * disabled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using I2.Loc;
using Menus;
using Network;
using Network.Menus;
using Network.Photon;
using Steamworks.NET;
using TMPro;
using Types;
using UnityEngine;
using UnityEngine.UI;
using static Example.BootstrapScene;

namespace Example
{
	/// <summary>
	/// The online parts: Steam and Photon on the "Game" object, and in the Menu scene the online
	/// screens (host/join, host options, game browser, lobby, status), each with its Photon and Steam
	/// logic switched off until the chosen back end's menu system turns its own on.
	/// </summary>
	public static partial class MenuScene
	{
		/// <summary>
		/// Only public instance fields declared on the type itself, so Fill skips fields inherited
		/// from base classes such as BaseOnlineMenu.
		/// </summary>
		private const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly;

		/// <summary>Steam's bootstrap and both back ends, next to the GameManager they read.</summary>
		internal static void BuildOnlineServices(GameObject game)
		{
			game.AddComponent<SteamHookup>();
			game.AddComponent<SteamHookupForPhoton>();
			game.AddComponent<PhotonManager>();
			game.AddComponent<SteamManager>();
		}

		private static void BuildOnline(MenuController controller)
		{
			controller.gameObject.tag = "MenuController";
			var system = controller.NetworkMenuData;
			system.gameObject.tag = "NetworkMenuController";
			// These must exist before any Online call, which looks them up on this same object.
			controller.NetworkMenuSystemForPhoton = Off(system.gameObject.AddComponent<NetworkMenuSystemForPhoton>());
			controller.NetworkMenuSystemForSteam = Off(system.gameObject.AddComponent<NetworkMenuSystemForSteam>());

			var hostJoin = Online<HostJoinMenu>(system, NetworkMenuType.HostOrJoin);
			hostJoin.MainMenu = controller.MainMenu;
			system.HostJoinMenu = hostJoin;
			system.HostJoinMenuForPhoton = Off(hostJoin.gameObject.AddComponent<HostJoinMenuForPhoton>());
			system.HostJoinMenuForSteam = Off(hostJoin.gameObject.AddComponent<HostJoinMenuForSteam>());

			var options = Online<HostOptionsMenu>(system, NetworkMenuType.HostOptions);
			// Fill made these containers inside Online; Choices puts one clickable per option in
			// each and returns their images, for example two for Privacy and four for TimeLimit.
			options.Privacy = Choices(options.PrivacyContainer, "Public", "Private");
			options.GameLength = Choices(options.GameLengthContainer, "10 Weeks", "20 Weeks", "30 Weeks", "Marathon");
			options.PlayerCount = Choices(options.PlayerCountContainer, "2 Players", "3 Players", "4 Players");
			options.GameMode = Choices(options.GameModeContainer, "Peaceful", "Competitive");
			options.TimeLimit = Choices(options.TimeLimitContainer, "2 Minutes", "1 Minute", "30 Seconds", "No Limit");
			system.HostOptionsMenu = options;
			system.HostOptionsMenuForPhoton = Off(options.gameObject.AddComponent<HostOptionsMenuForPhoton>());
			system.HostOptionsMenuForSteam = Off(options.gameObject.AddComponent<HostOptionsMenuForSteam>());

			var browser = Online<GameBrowserMenu>(system, NetworkMenuType.GameBrowser);
			var entry = Child(browser.EntryList.gameObject, "Game").AddComponent<GameEntryWidget>();
			// Set before Fill runs, so Fill leaves Button alone and the button sits on the entry
			// object itself.
			entry.Button = entry.gameObject.AddComponent<Button>();
			Fill(entry, entry.gameObject);
			// The single entry made here is the browser's only widget.
			browser.FoundGameWidgets = new List<GameEntryWidget> { entry };
			system.GameBrowserMenu = browser;
			system.GameBrowserMenuForPhoton = Off(browser.gameObject.AddComponent<GameBrowserMenuForPhoton>());
			system.GameBrowserMenuForSteam = Off(browser.gameObject.AddComponent<GameBrowserMenuForSteam>());

			var lobby = Online<LobbyMenu>(system, NetworkMenuType.Lobby);
			// One widget per LobbyMenu.MaxPlayers, named Player1 upward, under the Content object
			// that Fill made.
			lobby.Widgets = Enumerable.Range(1, LobbyMenu.MaxPlayers).Select(n =>
			{
				var widget = Child(lobby.Content, "Player" + n).AddComponent<LobbyMenuPlayerWidget>();
				Fill(widget, widget.gameObject);
				// ReadyMark was created by Fill and starts hidden.
				widget.ReadyMark.gameObject.SetActive(false);
				return widget;
			}).ToArray();
			lobby.Avatars = Enumerable.Range(1, 6).Select(n => Clickable(lobby.Content, "Avatar" + n)).ToArray();
			// One sprite more than LobbyMenu.AvatarCount.
			lobby.AvatarSprites = Enumerable.Range(0, LobbyMenu.AvatarCount + 1).Select(_ => new Sprite()).ToArray();
			// TimeLimitText was made by Fill, and its parameter manager goes on the same object.
			lobby.TimeLimitParams = lobby.TimeLimitText.gameObject.AddComponent<LocalizationParamsManager>();
			system.LobbyMenu = lobby;
			system.LobbyMenuForPhoton = Off(lobby.gameObject.AddComponent<LobbyMenuForPhoton>());
			system.LobbyMenuForSteam = Off(lobby.gameObject.AddComponent<LobbyMenuForSteam>());

			var status = Online<DisplayStatusMenu>(system, NetworkMenuType.StatusMessage);
			system.DisplayStatusMenu = status;
			system.DisplayStatusMenuForPhoton = Off(status.gameObject.AddComponent<DisplayStatusMenuForPhoton>());
			system.DisplayStatusMenuForSteam = Off(status.gameObject.AddComponent<DisplayStatusMenuForSteam>());
			// Each screen's controls in a column.
			foreach (var menu in system.GetComponentsInChildren<BaseOnlineMenu>(true))
				Column(menu.GetComponentsInChildren<Selectable>(true));
		}

		/// <summary>
		/// Returns its argument, so a component can be disabled and assigned in one expression.
		/// </summary>
		private static T Off<T>(T behaviour) where T : Behaviour
		{
			behaviour.enabled = false;
			return behaviour;
		}

		/// <summary>An online screen: its data component on an object that stays active, its widgets
		/// under a Root shown and hidden by the screen.</summary>
		private static T Online<T>(NetworkMenuSystem system, NetworkMenuType type) where T : BaseOnlineMenu
		{
			var menu = Child(system.gameObject, typeof(T).Name).AddComponent<T>();
			menu.NetworkMenuData = system;
			// Null unless BuildOnline has already added these components to the system's object.
			menu.NetworkMenuSystemForPhoton = system.GetComponent<NetworkMenuSystemForPhoton>();
			menu.NetworkMenuSystemForSteam = system.GetComponent<NetworkMenuSystemForSteam>();
			menu.MenuType = type;
			menu.Root = Child(menu.gameObject, "Root");
			// Root starts hidden and Fill puts the screen's widgets under it, while the screen's
			// own object stays active.
			menu.Root.SetActive(false);
			Fill(menu, menu.Root);
			// The search includes inactive children, so buttons under the hidden Root count; First
			// throws if the screen ends up with no Button at all.
			menu.FirstSelectedObject = menu.GetComponentsInChildren<Button>(true).First().gameObject;
			return menu;
		}

		/// <summary>Makes a child for every widget field the component declares, named after the field
		/// (a button without "Button"); a label's shadow or moved parent is the object above it.</summary>
		private static void Fill(Component component, GameObject parent)
		{
			// Only fields whose value is null are filled, so references set before the call are
			// kept, and value-type fields, which box to non-null, are skipped.
			foreach (var field in component.GetType().GetFields(Declared).Where(f => f.GetValue(component) == null))
			{
				var type = field.FieldType;
				var name = field.Name.TrimStart('_');
				// Leading underscores are dropped and the first letter is capitalised, so
				// _pingValue becomes PingValue.
				name = char.ToUpper(name[0]) + name.Substring(1);
				object value;
				// Types are tried in order. Sprites get a new Sprite, buttons get a clickable
				// named without a trailing "Button" (JoinButton makes Join, while a field named
				// Button keeps its name), and GameObjects get a plain child. Because && binds
				// tighter than ||, the next branch takes every Localize field, a TextMeshProUGUI
				// named PageNumber and any field named Countdown. Other texts get a labelled
				// child, transforms get a RectTransform child, and components from assemblies
				// other than LobbyMenu's get a child with that component; anything else stays
				// unset.
				if (type == typeof(Sprite)) value = new Sprite();
				else if (type == typeof(Button)) value = Clickable(parent, name.EndsWith("Button") && name != "Button" ? name.Substring(0, name.Length - 6) : name);
				else if (type == typeof(GameObject)) value = Child(parent, name);
				else if (type == typeof(Localize) || type == typeof(TextMeshProUGUI) && name == "PageNumber" || name == "Countdown")
				{
					// A Localize label sits inside a plain <Name>Holder; otherwise it sits inside
					// a <Name>Shadow that has its own text, for example PageNumberShadow holding
					// PageNumber.
					var holder = type == typeof(Localize) ? Child(parent, name + "Holder") : Labelled(parent, name + "Shadow");
					var label = Labelled(holder, name);
					// A non-Localize field in this branch gets the TextMeshProUGUI that Labelled
					// added.
					value = type == typeof(Localize) ? label.AddComponent<Localize>() : label.GetComponent<TextMeshProUGUI>();
				}
				else if (type == typeof(TextMeshProUGUI) || type == typeof(TMP_Text)) value = Labelled(parent, name).GetComponent<TextMeshProUGUI>();
				else if (type == typeof(Transform) || type == typeof(RectTransform)) value = Child(parent, name).AddComponent<RectTransform>();
				else if (typeof(Component).IsAssignableFrom(type) && type.Assembly != typeof(LobbyMenu).Assembly) value = Child(parent, name).AddComponent(type);
				else continue;
				field.SetValue(component, value);
			}
		}

		private static GameObject Labelled(GameObject parent, string name)
		{
			var child = Child(parent, name);
			child.AddComponent<TextMeshProUGUI>();
			return child;
		}

		/// <summary>
		/// Built like the buttons in Buttons but without button effects or a listener; the label
		/// shows the object's name.
		/// </summary>
		private static Button Clickable(GameObject parent, string name)
		{
			var button = Child(parent, name).AddComponent<Button>();
			button.gameObject.AddComponent<Image>();
			Child(button.gameObject, "Label").AddComponent<TextMeshProUGUI>().text = name;
			return button;
		}

		/// <summary>
		/// Returns the images, not the buttons, one per name in the given order.
		/// </summary>
		private static Image[] Choices(GameObject container, params string[] names) =>
			names.Select(n => Clickable(container, n).GetComponent<Image>()).ToArray();
	}
}
