/*
 * Builds the level scene in code: root objects for the camera, tutorial, level, town and canvas,
 * with the level's managers filled by LevelData.Wire. The level and canvas roots start inactive
 * and are switched on together near the end of Build, once every manager, building, widget and
 * card has its references. BuildTown lays the buildings out on an ellipse in Town order and links
 * each one to its neighbours on the ring. The other builders hang UI under the canvas, whose
 * RectTransform makes Child give every UI descendant a RectTransform too. Private fields are
 * filled by name through Fields.Set.
 */
using System.Collections.Generic;
using Activities;
using AI;
using Buildings;
using Educations;
using Events;
using Game;
using I2.Loc;
using Inputs;
using Investments;
using Items;
using Jobs;
using Level;
using Maps;
using Network;
using Pets;
using Players;
using Spine.Unity;
using Settings;
using Spines;
using TMPro;
using Tutorial;
using Types;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
	/// <summary>
	/// Builds the "Main - 2D" scene's objects and wires their fields as the scene does: the level
	/// object with its managers, the town's buildings on the street ring, the avatars, and the
	/// canvas with the player widgets, the weekend cards and the opening comic on top.
	/// </summary>
	public static partial class LevelScene
	{
		/// <summary>
		/// The town's buildings in ring order, with the I2 term of each name.
		/// </summary>
		public static readonly (BuildingType Type, string Term)[] Town =
		{
			(BuildingType.CheapHousing, "k_building_cheap_housing"),
			(BuildingType.Market, "k_building_market"),
			(BuildingType.FastFood, "k_building_fast_food"),
			(BuildingType.Clothing, "k_building_clothing"),
			(BuildingType.Appliances, "k_building_appliances"),
			(BuildingType.Bank, "k_building_bank"),
			(BuildingType.Hex, "k_building_hex"),
			(BuildingType.University, "k_building_university"),
			(BuildingType.GovernmentOffice, "k_building_government_office"),
			(BuildingType.TechStartup, "k_building_tech_startup"),
			(BuildingType.Gym, "k_building_gym"),
			(BuildingType.Culture, "k_building_culture"),
			(BuildingType.FancyHousing, "k_building_fancy_housing")
		};

		/// <summary>The weekend card slots: a hand piles up one card per unmet need (rent, food, clothes, a lost job, ...).</summary>
		private const int ActivityCardCount = 12;

		/// <summary>
		/// Builds a fresh set of root objects on each call; only the event system comes from
		/// BootstrapScene. Returns the LevelManager on the now active level object.
		/// </summary>
		public static LevelManager Build()
		{
			var camera = Root("Main Camera", true);
			camera.tag = "MainCamera";
			camera.AddComponent<Camera>();
			var inputModule = BootstrapScene.BuildEventSystem();
			Root("Tutorial", true).AddComponent<TutorialManager>().tag = "Tutorial";

			// Inactive while the managers are added below, so none of them wakes before
			// LevelData.Wire and the builders have set its fields.
			var level = Root("Level", false);
			level.tag = "Level";
			var manager = level.AddComponent<LevelManager>();
			var players = level.AddComponent<PlayerManager>();
			var buildings = level.AddComponent<BuildingManager>();
			level.AddComponent<EducationManager>();
			// LevelData.Wire later sets this field again with its own twelve blank sprites.
			Fields.Set(level.AddComponent<JobManager>(), "_sprites", Blank(12));
			level.AddComponent<EventManager>();
			var activities = level.AddComponent<ActivityManager>();
			var map = level.AddComponent<MapManager>();
			level.AddComponent<ItemManager>();
			level.AddComponent<InvestmentManager>();
			level.AddComponent<WeekManager>();
			level.AddComponent<PetManager>();
			level.AddComponent<InputOverlord>().RewiredInputModule = inputModule;
			level.AddComponent<KeyboardController>();
			level.AddComponent<MouseController>();
			level.AddComponent<AiRecorder>();
			level.AddComponent<AiDirector>().enabled = false;
			var interactions = level.AddComponent<PlayerInteractionManager>();
			interactions.Zombies = new Zombie[0];
			level.AddComponent<MissionManager>();
			level.AddComponent<MessageManager>();
			level.AddComponent<ParticleManager>();
			// Comes after every manager above has been added, because Wire finds them with
			// GetComponent.
			LevelData.Wire(level);

			BuildTown(buildings, map, level.AddComponent<SceneSkinManager>());
			var canvas = Root("Canvas", false);
			// Adding a RectTransform replaces the plain Transform. It must happen before any Child
			// call, because Child gives a RectTransform only to children of a RectTransform
			// parent.
			canvas.AddComponent<RectTransform>();
			BuildClock(canvas, map, buildings);
			buildings.HoverText = Text(Child(Child(canvas, "Hover Panel"), "Frame"), "Hover Text").gameObject.AddComponent<Localize>();
			BuildWidgets(canvas, players);
			BuildLooks(level, canvas);
			activities.EnglishBackSprite = new Sprite();
			activities.JapaneseBackSprite = new Sprite();
			var cards = Child(canvas, "WeekendCards");
			var cardList = new List<ActivityCard>();
			// The cards are named Card 1 to Card 12, and BuildCard leaves each one hidden.
			for (var i = 0; i < ActivityCardCount; i++)
				cardList.Add(BuildCard(cards, "Card " + (i + 1)));
			Fields.Set(activities, "_activityCards", cardList);
			BuildEmojis(canvas);
			BuildBuildings(level, canvas);
			BuildEndScreen(canvas, manager);
			BuildInput(manager, level, canvas);
			BuildCreatures(level, canvas);

			var comic = Child(canvas, "Comic");
			Child(comic, "Comic Image").AddComponent<Image>();
			manager.LoadingScreenHider = comic.AddComponent<LoadingScreenHider>();
			// Clicking anywhere on the comic calls Hide on the LoadingScreenHider on that same
			// object.
			comic.AddComponent<Button>().onClick.AddListener(manager.LoadingScreenHider.Hide);

			// Activated only after all builders have run, so the level's components and the canvas
			// UI wake with their references set.
			level.SetActive(true);
			canvas.SetActive(true);
			BuildChecks(manager, 0);
			return manager;
		}

		/// <summary>
		/// Each building gets three objects along one ray from the origin. The street node sits on
		/// an ellipse of radius 8 by 4.5, the door at 0.8 of that distance and the square at 0.7.
		/// </summary>
		private static void BuildTown(BuildingManager buildings, MapManager map, SceneSkinManager skins)
		{
			var town = Root("Town", true);
			// One atlas and one skeleton data asset are shared by every square's
			// SkeletonAnimation.
			var atlas = ScriptableObject.CreateInstance<SpineAtlasAsset>();
			atlas.materials = new[] { new Material(null) { name = "Town" } };
			var townData = ScriptableObject.CreateInstance<SkeletonDataAsset>();
			townData.atlasAssets = new AtlasAssetBase[] { atlas };
			var squares = new BuildingSquare[Town.Length];
			map.Nodes = new List<MapNode>();
			map.Buildings = new List<BuildingNode>();
			for (var i = 0; i < Town.Length; i++)
			{
				// Example with 13 buildings: i 0 gives angle 0 and a street at (8, 0). i 3 gives
				// about 1.45 rad and a street at about (0.96, 4.47), with its door at about (0.77,
				// 3.57).
				var angle = 2f * System.MathF.PI * i / Town.Length;
				var position = new Vector3(8f * System.MathF.Cos(angle), 4.5f * System.MathF.Sin(angle), 0f);
				var node = Child(town, "Street " + i).AddComponent<MapNode>();
				node.transform.position = position;
				var door = Child(town, Town[i].Type + " Door").AddComponent<BuildingNode>();
				door.transform.position = position * 0.8f;
				door.Type = Town[i].Type;
				node.BuildingExit = door;
				// Nodes and Buildings stay parallel lists in Town order, sharing index i.
				map.Nodes.Add(node);
				map.Buildings.Add(door);

				var square = Child(town, Town[i].Type.ToString());
				square.transform.position = position * 0.7f;
				var skeleton = square.AddComponent<SkeletonAnimation>();
				skeleton.skeletonDataAsset = townData;
				var skinner = square.AddComponent<SpineSkelSkinner>();
				skinner.SkeletonAnimation = skeleton;
				// Each GameSkin maps to the Spine skin of the same name.
				foreach (GameSkin skin in System.Enum.GetValues(typeof(GameSkin)))
					skinner.SpineSkin[skin] = skin.ToString();
				// Only the Hex square has GameMode.Competitive in its ShowIfGameMode list.
				if (Town[i].Type == BuildingType.Hex) skinner.ShowIfGameMode.Add(GameMode.Competitive);
				skins.SpineSkelSkinners.Add(skinner);
				squares[i] = square.AddComponent<BuildingSquare>();
				Fields.Set(squares[i], "_buildingType", Town[i].Type);
				Fields.Set(squares[i], "_name_key", Town[i].Term);
				Fields.Set(squares[i], "_exit", node);
				squares[i].BadCloudPosition = Child(square, "Bad Cloud Position");
				var plague = Child(square, "Plague Cloud");
				plague.SetActive(false);
				squares[i].PlagueCloud = plague.AddComponent<SkeletonAnimation>();
			}
			for (var i = 0; i < squares.Length; i++)
			{
				// Adding squares.Length before subtracting keeps the index non-negative, so the
				// ring wraps. Square 0's left neighbour is square 12, and square 12's right
				// neighbour is square 0.
				squares[i]._nextBuildingLeft = squares[(i + squares.Length - 1) % squares.Length];
				squares[i]._nextBuildingRight = squares[(i + 1) % squares.Length];
			}

			// Finds a type by its position in Town. A type missing from Town gives index -1, and
			// the array access throws.
			BuildingSquare Square(BuildingType type) => squares[System.Array.FindIndex(Town, b => b.Type == type)];
			buildings.LowCostHousing = Square(BuildingType.CheapHousing);
			buildings.SecureHousing = Square(BuildingType.FancyHousing);
			buildings.Market = Square(BuildingType.Market);
			buildings.Bank = Square(BuildingType.Bank);
			buildings.Factory = Square(BuildingType.TechStartup);
			buildings.EmploymentOffice = Square(BuildingType.GovernmentOffice);
			buildings.University = Square(BuildingType.University);
			buildings.SocketCity = Square(BuildingType.Appliances);
			buildings.Clothing = Square(BuildingType.Clothing);
			buildings.Burgers = Square(BuildingType.FastFood);
			buildings.Gym = Square(BuildingType.Gym);
			buildings.Culture = Square(BuildingType.Culture);
			buildings.Hex = Square(BuildingType.Hex);
			// Selection starts on the cheap housing square.
			Fields.Set(buildings, "_currentSelectedBuilding", buildings.LowCostHousing);

			var overlay = Child(town, "Black White Overlay");
			overlay.SetActive(false);
			map.BlackWhiteOverlay = overlay.AddComponent<SpriteRenderer>();

			// The avatar templates sit under an inactive root, one per AvatarType, so their own
			// components never wake.
			var prefabs = Root("Avatar Prefabs", false);
			map.AvatarPrefabs = new List<MapAvatar>();
			foreach (AvatarType type in System.Enum.GetValues(typeof(AvatarType)))
			{
				var avatar = Child(prefabs, "Map " + type).AddComponent<MapAvatar>();
				avatar.AvatarType = type;
				avatar.Avatar = Child(avatar.gameObject, "Avatar").transform;
				avatar.SkeletonAnimation = Child(avatar.gameObject, "Vehicle").AddComponent<SkeletonAnimation>();
				map.AvatarPrefabs.Add(avatar);
			}
		}

		private static void BuildClock(GameObject canvas, MapManager map, BuildingManager buildings)
		{
			var blur = Child(canvas, "Blur Overlay");
			blur.SetActive(false);
			var overlay = blur.AddComponent<BlurOverlay>();
			// Uses GetComponent, not AddComponent: the Image must already be on the object once
			// BlurOverlay is added, or the next line throws.
			var image = blur.GetComponent<Image>();
			image.raycastTarget = false;
			Fields.Set(overlay, "_image", image);
			// While a building is open the overlay catches clicks outside its screen (the pointer finds it at a corner).
			var outside = blur.AddComponent<Button>();
			outside.onClick.AddListener(buildings.ClickedOutsideBuildingMenu);
			// Navigation None keeps keyboard and controller navigation from landing on this
			// button.
			outside.navigation = new Navigation { mode = Navigation.Mode.None };
			blur.transform.localPosition = new Vector3(900, 500, 0);
			Fields.Set(overlay, "_blurSprite", Child(blur, "Blur").AddComponent<SpriteRenderer>());
			overlay._cullingObjects = new GameObject[0];
			map.BlurOverlay = overlay;

			var clockObject = Child(canvas, "Clock");
			var clock = clockObject.AddComponent<Clock>();
			var radial = Child(clockObject, "Radial").AddComponent<Image>();
			radial.fillAmount = 0;
			Fields.Set(clock, "_radial", radial);
			Fields.Set(clock, "_clockHand", Child(clockObject, "Hand").AddComponent<Image>());
			clock.RealTimeRadial = Child(clockObject, "Realtime Radial").AddComponent<Image>();
			clock.RealTimeClockHandle = Child(clockObject, "Realtime Hand").AddComponent<Image>();
			// ClockManager is a plain object created with new and given the Clock through its
			// private _clock field.
			map.ClockManager = Fields.Set(new ClockManager(), "_clock", clock);
		}

		private static void BuildWidgets(GameObject canvas, PlayerManager players)
		{
			// Four widgets and four tokens, one per player slot, sharing index i.
			var widgets = new PlayerWidget[4];
			players.Tokens = new Image[4];
			// Seven colours: white, red, green, blue, yellow, cyan and magenta.
			players.AvatarColors = new[] { new Color(1, 1, 1), new Color(1, 0, 0), new Color(0, 1, 0), new Color(0, 0, 1), new Color(1, 1, 0), new Color(0, 1, 1), new Color(1, 0, 1) };
			for (var i = 0; i < widgets.Length; i++)
			{
				var widget = Child(canvas, "Player Widget " + (i + 1));
				widgets[i] = widget.AddComponent<PlayerWidget>();
				widgets[i].RectTransform = widget.GetComponent<RectTransform>();
				var avatar = Child(widget, "Avatar");
				var skins = avatar.AddComponent<AvatarSkinController>();
				Fields.Set(skins, "MaleSkeletonGraphic", Child(avatar, "Male").AddComponent<SkeletonGraphic>());
				Fields.Set(skins, "FemaleSkeletonGraphic", Child(avatar, "Female").AddComponent<SkeletonGraphic>());
				Fields.Set(skins, "AvatarOverlord", avatar.AddComponent<AvatarOverlord>());
				Fields.Set(widgets[i], "_avatarController", skins);
				Fields.Set(widgets[i], "_cashUiText", Child(widget, "Cash").AddComponent<TextMeshProUGUI>());
				// The rings, each around its circle: health on top, wealth left, education right, happiness at the bottom.
				foreach (var (side, ring) in new[] { ("Top", "Health"), ("Left", "Wealth"), ("Right", "Education"), ("Bottom", "Happiness") })
				{
					// Field names come from the side and object names from the ring. For example,
					// Left fills _circleLeft and _circleLineLeft from the Wealth Circle and Wealth
					// Ring objects.
					Fields.Set(widgets[i], "_circle" + side, Child(widget, ring + " Circle").AddComponent<Image>());
					var line = Child(widget, ring + " Ring").AddComponent<Image>();
					line.material = new Material(null);
					// Each ring gets its own material, so setting _Angle to OnScreen.RingEmpty
					// affects only this ring.
					line.material.SetFloat("_Angle", OnScreen.RingEmpty);
					Fields.Set(widgets[i], "_circleLine" + side, line);
				}
				var bubble = Child(widget, "Talk Bubble");
				Text(bubble, "Talk").gameObject.AddComponent<Localize>();
				Fields.Set(widgets[i], "_talkBubble", bubble);
				Fields.Set(widgets[i], "_localizationParams", bubble.AddComponent<LocalizationParamsManager>());
				Fields.Set(widgets[i], "_playerName", Child(widget, "Player Name").AddComponent<Text>());
				widgets[i].HealthParticleSystem = Child(widget, "Health Particles").AddComponent<ParticleSystem>();
				widgets[i].WealthParticleSystem = Child(widget, "Wealth Particles").AddComponent<ParticleSystem>();
				widgets[i].EducationParticleSystem = Child(widget, "Education Particles").AddComponent<ParticleSystem>();
				widgets[i].HappinessParticleSystem = Child(widget, "Happiness Particles").AddComponent<ParticleSystem>();
				widgets[i].ConnectionIndicator = Child(widget, "Connection").AddComponent<Image>();
				widgets[i].ConnectionPistonUpper = Child(widget, "Piston Upper").AddComponent<Image>();
				widgets[i].ConnectionPistonLower = Child(widget, "Piston Lower").AddComponent<Image>();
				widgets[i].PetWidget = BuildPetWidget(widget);

				// Tokens are children of the canvas, not of the widget.
				var token = Child(canvas, "Token " + (i + 1));
				players.Tokens[i] = token.AddComponent<Image>();
				Child(token, "Tint").AddComponent<Image>();
			}
			Fields.Set(players, "_playerWidgets", widgets);

			var info = Child(canvas, "Information Window");
			var window = info.AddComponent<InformationWindow>();
			window.RectTransform = info.GetComponent<RectTransform>();
			window.PlayerName = Text(info, "Player Name");
			window.JobText = Text(info, "Job");
			window.DepositValue = Text(info, "Deposit");
			window.RentValue = Text(info, "Rent");
			window.LoanValue = Text(info, "Loan");
			window.SalaryValue = Text(info, "Salary");
			window.WorkXpValue = Text(info, "Work Experience");
			window.StressValue = Text(info, "Stress");
			window.FridgeValue = Text(info, "Fridge");
			window.EducationValue = Text(info, "Education").gameObject.AddComponent<Localize>();
			window.StressArrow = Child(info, "Stress Arrow").AddComponent<Image>();
			window.PaperBackground = Child(info, "Paper").AddComponent<Image>();
			window.ScreenBackground = Child(info, "Screen").AddComponent<Image>();
			// Collected after every text has been created, including EducationValue's, so this
			// line must stay after them; texts added later would be missed.
			window.AllText = info.GetComponentsInChildren<TextMeshProUGUI>(true);
			players.InformationWindow = window;
		}

		private static PetWidget BuildPetWidget(GameObject widget)
		{
			var pet = Child(widget, "Pet Widget");
			// Hidden until the game shows it.
			pet.SetActive(false);
			var petWidget = pet.AddComponent<PetWidget>();
			petWidget.RectTransform = pet.GetComponent<RectTransform>();
			petWidget.PetUrn = Child(pet, "Urn").AddComponent<SkeletonGraphic>();
			// Each object takes its field's name without the underscore, so _circleLineTop becomes
			// circleLineTop.
			foreach (var circle in new[] { "_circleTop", "_circleBottom", "_circleLineTop", "_circleLineBottom" })
				Fields.Set(petWidget, circle, Child(pet, circle.TrimStart('_')).AddComponent<Image>());
			petWidget.HealthParticleSystem = Child(pet, "Health Particles").AddComponent<ParticleSystem>();
			petWidget.HappinessParticleSystem = Child(pet, "Happiness Particles").AddComponent<ParticleSystem>();
			// One SkeletonGraphic per PetType except None, keyed by type.
			foreach (PetType type in System.Enum.GetValues(typeof(PetType)))
				if (type != PetType.None)
					petWidget.PetSpines[type] = Child(pet, type.ToString()).AddComponent<SkeletonGraphic>();
			return petWidget;
		}

		private static ActivityCard BuildCard(GameObject parent, string name)
		{
			var cardObject = Child(parent, name);
			// Hidden until a hand deals it.
			cardObject.SetActive(false);
			var card = cardObject.AddComponent<ActivityCard>();
			// Each image object takes its field's name without the underscore, so _backside
			// becomes backside. The Find on the "backside" object that follows depends on that
			// name.
			foreach (var image in new[] { "_imageBackground", "_image", "_background", "_backside", "_bonusLeft", "_bonusRight" })
				Fields.Set(card, image, Child(cardObject, image.TrimStart('_')).AddComponent<Image>());
			// The card back's art, a placeholder that says what it shows.
			Text(cardObject.transform.Find("backside").gameObject, "Back").text = "face down";
			var header = Text(cardObject, "Header").gameObject;
			Fields.Set(card, "_header", header.AddComponent<Localize>());
			Fields.Set(card, "_headerParams", header.AddComponent<LocalizationParamsManager>());
			var body = Text(cardObject, "Body").gameObject;
			Fields.Set(card, "_body", body.AddComponent<Localize>());
			Fields.Set(card, "_bodyParams", body.AddComponent<LocalizationParamsManager>());
			Fields.Set(card, "_bonusLeftLabel", Text(cardObject, "Bonus Left Label"));
			Fields.Set(card, "_bonusRightLabel", Text(cardObject, "Bonus Right Label"));
			// Sprite fields get blank sprites in place of art.
			foreach (var sprite in new[] { "_positiveBackground", "_neutralBackground", "_negativeBackground", "_positiveImageBackground", "_neutralImageBackground", "_negativeImageBackground", "_timeSprite", "_cashSprite", "_happinessSprite", "_fitnessSprite" })
				Fields.Set(card, sprite, new Sprite());
			return card;
		}

		/// <summary>
		/// Returns count new sprites; a count of zero gives an empty list.
		/// </summary>
		private static List<Sprite> Blank(int count)
		{
			var sprites = new List<Sprite>();
			for (var i = 0; i < count; i++) sprites.Add(new Sprite());
			return sprites;
		}

		private static TextMeshProUGUI Text(GameObject parent, string name) => Child(parent, name).AddComponent<TextMeshProUGUI>();

		/// <summary>
		/// A root has no parent. Its active flag decides whether components wake as they are added.
		/// </summary>
		private static GameObject Root(string name, bool active)
		{
			var root = new GameObject(name);
			root.SetActive(active);
			return root;
		}

		private static GameObject Child(GameObject parent, string name)
		{
			var child = new GameObject(name);
			// Added before SetParent, so the new object gets a RectTransform under UI parents and
			// keeps a plain Transform elsewhere. Passing false to SetParent keeps its local
			// position at zero.
			if (parent.transform is RectTransform) child.AddComponent<RectTransform>();
			child.transform.SetParent(parent.transform, false);
			return child;
		}
	}
}
