/*
 * Assembles every building screen of the level under the canvas and hands each one to
 * BuildingManager. Each screen starts from Screen, which makes it inactive and gives it its exit,
 * talk bubble and, for work buildings, clerk and work button. Item, tab and plain buttons are then
 * added through ItemButton, Tabs and Button, and private fields are filled through Fields.Set. One
 * shared item list, read once from ItemManager, feeds every shop. A final pass lays out each
 * screen's buttons in a column and picks its first selection, so it must run after all screens
 * exist.
 */
using System.Collections.Generic;
using System.Linq;
using Buildings;
using Buildings.BuildingButton;
using Buildings.Items;
using Events;
using I2.Loc;
using Investments;
using Items;
using Level;
using Menus;
using Spine.Unity;
using TMPro;
using Types;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
	/// <summary>
	/// The building screens of the level, as the scene holds them under the canvas, each inactive
	/// until its building is entered: its exit, clerk, talk bubble, work button, item buttons (named
	/// after their item's term without "k_item_"), tabs and texts, wired to BuildingManager's menus.
	/// Also the newspaper, the particle systems and the clerks' term variant counts.
	/// </summary>
	public static partial class LevelScene
	{
		/// <summary>The workplaces in the job office's tab order.</summary>
		private static readonly BuildingType[] Workplaces =
		{
			BuildingType.FastFood, BuildingType.Market, BuildingType.Clothing, BuildingType.Bank, BuildingType.Gym,
			BuildingType.Culture, BuildingType.University, BuildingType.TechStartup
		};

		private static void BuildBuildings(GameObject level, GameObject canvas)
		{
			// The item storage read once here feeds every shop below, through Sold and through the
			// lookups by fixed id.
			var items = level.GetComponent<ItemManager>().ItemStorage.Items;
			// Where keeps storage order, so each shop's buttons follow the storage unless a caller
			// sorts them; an unknown source simply yields an empty list.
			List<Item> Sold(BuildingType source) => items.Where(i => i.Source == source).ToList();
			var buildings = level.GetComponent<BuildingManager>();

			// One child per ParticleType value, named after the value and ordered as
			// Enum.GetValues returns them, is handed over as an array so that the array index
			// follows the enum's values.
			var particles = Child(canvas, "Particles");
			Fields.Set(level.GetComponent<ParticleManager>(), "_particles", System.Enum.GetValues(typeof(ParticleType)).Cast<ParticleType>()
				.Select(t => Child(particles, t.ToString()).AddComponent<ParticleSystem>()).ToArray());
			// Looked up by name among the children made just above, so ParticleType must have a
			// value named Happiness, or Find returns null and the GetComponent call throws.
			level.GetComponent<ParticleManager>().Happiness = particles.transform.Find("Happiness").GetComponent<ParticleSystem>();
			// The data file must be one JSON object whose values are integers: each property
			// becomes a term with its count. GetInt32 throws on any other value, and a repeated
			// name keeps its last value.
			var terms = level.AddComponent<BuildingTermsDB>();
			foreach (var term in System.Text.Json.JsonDocument.Parse(Resources.Load<TextAsset>("Data/BuildingTerms").text).RootElement.EnumerateObject())
				terms.Terms[term.Name] = term.Value.GetInt32();
			// MessageManager receives the same term table that was just filled, so both components
			// read one shared set of counts.
			Fields.Set(level.GetComponent<MessageManager>(), "_buildingTerms", terms);

			// Every bank button is made through Account, which pairs the Button with a BankButton
			// and its text effects on the same object.
			var bank = Screen<Bank>(canvas, "Bank", BuildingType.Bank);
			BankButton Account(string name, string label)
			{
				var button = Button(bank.gameObject, name, label);
				var account = button.gameObject.AddComponent<BankButton>();
				account.Button = button;
				account.ButtonEffects = button.gameObject.AddComponent<TextMeshProButtonEffects>();
				return account;
			}
			// The three deposit amounts are stored in the order 100, 500, All, and the withdraw
			// and loan-payment arrays below follow the same order.
			Fields.Set(bank, "_depositButtons", new[] { Account("Deposit 100", "$100"), Account("Deposit 500", "$500"), Account("Deposit All", "All") });
			// Found by its object name, so this call must come after Account has created "Deposit
			// 100".
			First(bank, bank.transform.Find("Deposit 100"));
			Fields.Set(bank, "_withdrawButtons", new[] { Account("Withdraw 100", "$100"), Account("Withdraw 500", "$500"), Account("Withdraw All", "All") });
			Fields.Set(bank, "_loanButton", Account("Loan", "$0"));
			Fields.Set(bank, "_payLoanButtons", new[] { Account("Pay Loan 100", "$100"), Account("Pay Loan 500", "$500"), Account("Pay Loan All", "All") });
			// The envelope has two faces, an open one holding the due amount, the current rent and
			// the pay button, and a closed one holding the owed amount. Both start hidden.
			var envelope = new Bank.RentEnvelope { OpenEnvelope = Child(bank.gameObject, "Rent Due"), ClosedEnvelope = Child(bank.gameObject, "Rent Owed") };
			envelope.DueRentLabel = Text(envelope.OpenEnvelope, "Due");
			envelope.PayRentButton = Button(envelope.OpenEnvelope, "Pay Rent");
			envelope.OwedRentLabel = Text(envelope.ClosedEnvelope, "Owed");
			envelope.OpenEnvelope.SetActive(false);
			envelope.ClosedEnvelope.SetActive(false);
			Fields.Set(bank, "_rentEnvelope", envelope);
			Fields.Set(bank, "_seeBrokerButton", Button(bank.gameObject, "See Broker"));
			// The current rent text lives inside the open envelope, so it is only visible while
			// that face is shown.
			Fields.Set(bank, "_currentRentValue", Text(envelope.OpenEnvelope, "Current Rent"));
			Fields.Set(bank, "_balanceValue", Text(bank.gameObject, "Balance"));
			Fields.Set(bank, "_debtValue", Text(bank.gameObject, "Debt"));
			Fields.Set(bank, "_balanceImage", Child(bank.gameObject, "Balance Money").AddComponent<Image>());
			Fields.Set(bank, "_debtImage", Child(bank.gameObject, "Debt Money").AddComponent<Image>());
			// Six blank sprites stand in for the money images, which keeps the array's length at
			// six.
			Fields.Set(bank, "_moneySprites", Blank(6).ToArray());
			buildings.BankMenu = bank;

			// The broker screen gets one button per investment item, a seven-bar price chart and
			// three blank pylon sprites.
			var broker = Screen<Buildings.Investments>(canvas, "Investments", BuildingType.Investments);
			Fields.Set(broker, "_goToBankButton", Button(broker.gameObject, "Go To Bank"));
			Fields.Set(broker, "_investmentHeader", Term(broker.gameObject, "Header", ""));
			// Fresh empty sprites are assigned so that none of the three pylon fields is left
			// null.
			foreach (var sprite in new[] { "_newPylon", "_oldPylon", "_disabledPylon" }) Fields.Set(broker, sprite, new Sprite());
			var stocks = new List<InvestmentButton>();
			// Cast throws if any item sold at the investments building is not an InvestmentItem.
			// Each button is named after the item's term with the "k_item_" prefix removed.
			foreach (var item in Sold(BuildingType.Investments).Cast<InvestmentItem>())
			{
				var button = Button(broker.gameObject, ItemName(item), item.Name);
				var stock = button.gameObject.AddComponent<InvestmentButton>();
				stock.Investment = item;
				var checkmark = Child(button.gameObject, "Owned");
				Text(checkmark, "Check").text = "owned";
				stock.Checkmark = checkmark.AddComponent<Image>();
				checkmark.SetActive(false);
				stock.ButtonEffects = button.gameObject.AddComponent<ButtonEffects>();
				stocks.Add(stock);
			}
			Fields.Set(broker, "_investmentButtons", stocks);
			// Needs at least one investment item: with none, stocks[0] throws
			// ArgumentOutOfRangeException.
			First(broker, stocks[0]);
			var chart = Child(broker.gameObject, "Chart");
			var weeks = new List<Localize>();
			var pylons = new List<RectTransform>();
			var prices = new List<TextMeshProUGUI>();
			// Seven chart columns are built, with names numbered from 1. For i = 0 this makes
			// "Pylon 1" and "Week 1". The four lists stay index-aligned: pylon i, price i and week
			// i describe the same column.
			for (var i = 0; i < 7; i++)
			{
				var pylon = Child(chart, "Pylon " + (i + 1));
				pylon.AddComponent<Image>();
				pylons.Add((RectTransform)pylon.transform);
				// The price text sits inside a second text, "Price Shadow", whose own rendering is
				// switched off.
				var shadow = Text(pylon, "Price Shadow");
				shadow.enabled = false;
				prices.Add(Text(shadow.gameObject, "Price"));
				weeks.Add(Term(chart, "Week " + (i + 1), ""));
			}
			Fields.Set(broker, "_weekLabels", weeks);
			Fields.Set(broker, "_weekLabelTexts", new List<TextMeshProUGUI>());
			Fields.Set(broker, "_pylonLabels", prices);
			Fields.Set(broker, "_pylons", pylons);
			buildings.InvestmentsMenu = broker;

			var market = Screen<Market>(canvas, "Market", BuildingType.Market);
			// The market lists its items sorted by Id rather than in storage order.
			Fields.Set(market, "_marketItems", Sold(BuildingType.Market).OrderBy(i => i.Id).Select(i => ItemButton<ItemButton>(market.gameObject, i)).ToList());
			buildings.MarketMenu = market;
			// The newspaper is built between two buildings, yet it sits directly under the canvas
			// and is not a building screen; its paper starts hidden.
			var newspaper = Child(canvas, "Newspaper").AddComponent<Newspaper>();
			newspaper.NewsPaperContainer = Child(newspaper.gameObject, "Paper");
			Term(newspaper.NewsPaperContainer, "Headline", "k_ui_newspaper");
			newspaper.NewsPaperContainer.SetActive(false);

			var cluckers = Screen<Cluckers>(canvas, "Cluckers", BuildingType.FastFood);
			// The fast-food menu is a fixed list of ids in this exact order, not the items by
			// source. items.First throws InvalidOperationException if any id is absent from
			// storage.
			Fields.Set(cluckers, "_itemButtons", new[] { 1, 0, 2, 4, 3, 67 }.Select(id => ItemButton<ItemButton>(cluckers.gameObject, items.First(i => i.Id == id))).ToList());
			cluckers.CharacterBorder = Child(cluckers.gameObject, "Character Border").AddComponent<Image>();
			cluckers.ItemContentBorder = Child(cluckers.gameObject, "Item Border").AddComponent<Image>();
			Fields.Set(cluckers, "_easterEggSkeleton", EasterEgg(cluckers.gameObject, "Milo"));
			buildings.FastFoodMenu = cluckers;

			var gym = Screen<Gym>(canvas, "Gym", BuildingType.Gym);
			Fields.Set(gym, "_itemButtons", Sold(BuildingType.Gym).Select(i => ItemButton<ItemButton>(gym.gameObject, i)).ToList());
			buildings.GymMenu = gym;

			var culture = Screen<Culture>(canvas, "Culture", BuildingType.Culture);
			Fields.Set(culture, "_itemButtons", Sold(BuildingType.Culture).Select(i => ItemButton<ItemButton>(culture.gameObject, i)).ToList());
			Fields.Set(culture, "_easterEggSkeleton", EasterEgg(culture.gameObject, "Runa"));
			buildings.CultureMenu = culture;

			var tech = Screen<TechStartup>(canvas, "Tech Startup", BuildingType.TechStartup);
			// As with the fast-food menu, four fixed ids in this order; each one must exist in
			// storage.
			Fields.Set(tech, "_itemButtons", new[] { 96, 97, 98, 99 }.Select(id => ItemButton<ItemButton>(tech.gameObject, items.First(i => i.Id == id))).ToList());
			tech.DescriptionBubble = Child(tech.gameObject, "Description");
			tech.DescriptionBubbleText = Term(tech.DescriptionBubble, "Text", "");
			buildings.TechStartupMenu = tech;

			var clothing = Screen<Clothing>(canvas, "Clothing", BuildingType.Clothing);
			// The four pages returned by Tabs are indexed 0 Clothes, 1 Furniture, 2 Pets, 3 Pet
			// Food; the lines below rely on that order.
			var pages = Tabs(clothing, "Clothes", "Furniture", "Pets", "Pet Food");
			// Clothes of type None are dropped. The rest are grouped by type in a stable sort, so
			// items of equal type keep their storage order.
			var clothes = Sold(BuildingType.Clothing).OfType<ClothesItem>().Where(c => c.Type != ClothesType.None).OrderBy(c => c.Type).ToList();
			Fields.Set(clothing, "_clothesButtons", clothes.Select(i => ItemButton<ItemButton>(pages[0], i)).ToList());
			Fields.Set(clothing, "_applianceButtons", Sold(BuildingType.Clothing).OfType<ApartmentItem>().Select(i => ItemButton<ItemButton>(pages[1], i)).ToList());
			var pets = Sold(BuildingType.Clothing).OfType<PetItem>().ToList();
			// The split is positional. With ten pets in storage, the first six become cat buttons
			// and the last four dog buttons, all on the same Pets page.
			Fields.Set(clothing, "_catButtons", pets.Take(6).Select(i => ItemButton<ItemButton>(pages[2], i)).ToList());
			Fields.Set(clothing, "_dogButtons", pets.Skip(6).Select(i => ItemButton<ItemButton>(pages[2], i)).ToList());
			Fields.Set(clothing, "_petFoodItemButtons", new[] { 94, 95 }.Select(id => ItemButton<ItemButton>(pages[3], items.First(i => i.Id == id))).ToList());
			// Takes each page's first child. The Pet Food page's first child is the id 94 button,
			// so every page must have at least one button or GetChild(0) throws.
			Fields.Set(clothing, "_firstButtons", pages.Select(p => p.transform.GetChild(0).gameObject).ToList());
			// The male and female sprite lists are sized to the filtered clothes count, one slot
			// per clothes button.
			Fields.Set(clothing, "_maleClothes", Blank(clothes.Count));
			Fields.Set(clothing, "_femaleClothes", Blank(clothes.Count));
			Fields.Set(clothing, "_ultraFoodSprites", Blank(4));
			buildings.ClothingMenu = clothing;

			var appliances = Screen<ApplianceStore>(canvas, "Appliance Store", BuildingType.Appliances);
			Fields.Set(appliances, "_applianceButtons", Sold(BuildingType.Appliances).Select(i => ItemButton<ItemButton>(appliances.gameObject, i)).ToList());
			buildings.ApplianceStoreMenu = appliances;

			// The university and the job office are built in their own methods below and returned,
			// unlike the inline screens.
			buildings.Oni = BuildUniversity(canvas, level);
			buildings.GovernmentMenu = BuildJobOffice(canvas);

			var hex = Screen<Hex>(canvas, "Hex", BuildingType.Hex);
			hex.InteractionManager = level.GetComponent<PlayerInteractionManager>();
			hex.ButtonParent = Child(hex.gameObject, "Hexes").transform;
			// HexItemButton adds a heart and a smiley child to the plain item button. The cast
			// puts it into the list type the Hex screen holds.
			hex.ItemButtons = Sold(BuildingType.Hex).Select(i =>
			{
				var button = ItemButton<HexItemButton>(hex.ButtonParent.gameObject, i);
				button.Heart = Child(button.gameObject, "Heart");
				button.Smiley = Child(button.gameObject, "Smiley");
				return (ItemButton)button;
			}).ToList();
			hex.BuildingButtonParent = Child(hex.gameObject, "Close Which Building");
			// One close button is made for every town building except the Hex itself and the two
			// housing types. Each button's label is the term of the first town entry of that type.
			hex.CloseBuildingButtons = Town.Select(b => b.Type).Where(t => t != BuildingType.Hex && t != BuildingType.CheapHousing && t != BuildingType.FancyHousing).Select(t =>
			{
				var button = Button(hex.BuildingButtonParent, "Close " + t, Town.First(b => b.Type == t).Term);
				var close = button.gameObject.AddComponent<CloseBuildingButton>();
				close.Button = button;
				close.Icon = button.GetComponent<Image>();
				close.BuildingType = t;
				button.gameObject.AddComponent<ButtonEffects>();
				return close;
			}).ToList();
			// The pick-a-building panel and the back frame below start hidden. Only the back hole
			// image stays active.
			hex.BuildingButtonParent.SetActive(false);
			var back = Child(hex.gameObject, "Back Frame");
			hex.CloseBuildingBackButton = Button(back, "Back");
			back.SetActive(false);
			hex.CloseBuildingBackButtonHole = Child(hex.gameObject, "Back Hole").AddComponent<Image>();
			hex.DescriptionBubble = Child(hex.gameObject, "Description");
			hex.DescriptionBubbleText = Term(hex.DescriptionBubble, "Text", "");
			buildings.HexMenu = hex;

			// The home is built from the full item list, because its appliances come from every
			// ApartmentItem regardless of source.
			buildings.PlayerHousingMenu = BuildHome(canvas, items);

			var rental = Screen<RentableApartment>(canvas, "Rental Office", BuildingType.RentableApartment);
			Fields.Set(rental, "_rentButton", Button(rental.gameObject, "Rent"));
			// The rent button becomes the first selection here, but the final pass overrides it if
			// the rental screen holds an ItemButton.
			First(rental, rental.transform.Find("Rent"));
			Fields.Set(rental, "_rentPrice", Text(rental.gameObject, "Rent Price"));
			// Each apartment's offer text holds the raw building term for cheap or fancy housing.
			rental.CrappySpine = Child(rental.gameObject, "Cheap Apartment").AddComponent<SkeletonGraphic>();
			Text(rental.CrappySpine.gameObject, "Offer").text = "k_building_cheap_housing";
			rental.FancySpine = Child(rental.gameObject, "Fancy Apartment").AddComponent<SkeletonGraphic>();
			Text(rental.FancySpine.gameObject, "Offer").text = "k_building_fancy_housing";
			buildings.RentableApartmentMenu = rental;

			// Each screen's buttons apart in a column, in the order they were made, the job office's job
			// lists beside them; a shop selects its first item first.
			foreach (var screen in canvas.GetComponentsInChildren<Building>(true))
			{
				// Inactive objects are included, because every screen is still hidden at this
				// point.
				BootstrapScene.Column(screen.GetComponentsInChildren<Selectable>(true));
				// This runs after all the earlier First calls, so any screen containing an
				// ItemButton ends up selecting the first one in hierarchy order. For the fast-food
				// screen that is the id 1 button.
				if (screen.GetComponentInChildren<ItemButton>(true) is ItemButton item) First(screen, item);
			}
			// Moved only after Column has placed it, so the job list sits to the side instead of
			// in the column.
			buildings.GovernmentMenu.transform.Find("Jobs").position = new Vector3(400, 0, 0);
		}

		/// <summary>The button the screen selects first.</summary>
		private static void First(Building building, Component button) => Fields.Set(building, "_firstSelectedObject", button.gameObject);

		/// <summary>
		/// Builds the university screen with one button per education, taken from
		/// EducationManager's private list read through reflection, plus a hidden yes/no enrolment
		/// bubble.
		/// </summary>
		private static Uni BuildUniversity(GameObject canvas, GameObject level)
		{
			var uni = Screen<Uni>(canvas, "University", BuildingType.University);
			var educations = (List<Educations.Education>)typeof(Educations.EducationManager)
				.GetField("_education", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
				.GetValue(level.GetComponent<Educations.EducationManager>());
			var skills = new List<EducationSkill>();
			// The None type is skipped. Each button is named after the education term without
			// "k_education_" and labelled with the full term.
			foreach (var education in educations.Where(e => e.Type != EducationType.None))
			{
				// Each EducationSkill receives its type, both prerequisites, its button, a hidden
				// level badge and a path image.
				var button = Button(uni.gameObject, education.Name.Replace("k_education_", ""), education.Name);
				var skill = button.gameObject.AddComponent<EducationSkill>();
				button.gameObject.AddComponent<Shadow>();
				Fields.Set(skill, "_type", education.Type);
				Fields.Set(skill, "_prerequisite", education.Prerequisit);
				Fields.Set(skill, "_prerequisiteAlt", education.AltPrerequisit);
				Fields.Set(skill, "_button", button);
				var badge = Child(button.gameObject, "Badge");
				Fields.Set(skill, "_badge", badge.AddComponent<Image>());
				Fields.Set(skill, "_badgeLevelLabel", Child(badge, "Level").AddComponent<Text>());
				Fields.Set(skill, "_pathOne", Child(button.gameObject, "Path").AddComponent<Image>());
				Fields.Set(skill, "_buttonEffects", button.gameObject.AddComponent<ButtonEffects>());
				badge.SetActive(false);
				skills.Add(skill);
			}
			Fields.Set(uni, "_skills", skills);
			// Needs at least one education other than None, or skills[0] throws.
			First(uni, skills[0]);
			var bubble = Child(uni.gameObject, "Enroll");
			Fields.Set(uni, "_enrollBubble", bubble);
			var question = Term(bubble, "Question", "");
			Fields.Set(uni, "_enrollBubbleText", question);
			Fields.Set(uni, "_localizationParams", question.gameObject.AddComponent<LocalizationParamsManager>());
			Fields.Set(uni, "_enrollYesButton", Button(bubble, "Yes"));
			Fields.Set(uni, "_enrollNoButton", Button(bubble, "No"));
			// The enrol question uses a LocalizationParamsManager on the same text, so parameters
			// can be filled into the term. The bubble starts hidden.
			bubble.SetActive(false);
			Fields.Set(uni, "_enrolledSprite", new Sprite());
			Fields.Set(uni, "_graduatedSprite", new Sprite());
			return uni;
		}

		/// <summary>
		/// Builds the job office: one tab per workplace, a hidden template column holding a single
		/// job button, and a hidden info panel for the chosen job.
		/// </summary>
		private static GovernmentBuilding BuildJobOffice(GameObject canvas)
		{
			var office = Screen<GovernmentBuilding>(canvas, "Job Office", BuildingType.GovernmentOffice);
			// Tab names are the enum names, in Workplaces order. Tabs gives the job office an
			// empty content list, so these pages are not its contents.
			Tabs(office, Workplaces.Select(w => w.ToString()).ToArray());
			Fields.Set(office, "_buildings", Workplaces.ToList());
			// The template column sits under "Jobs", the object that the final layout pass moves
			// aside. It stacks its entries 60 units apart and starts inactive.
			var content = Child(Child(office.gameObject, "Jobs"), "Workplace");
			content.AddComponent<TabContent>();
			content.AddComponent<VerticalLayoutGroup>().spacing = 60;
			content.SetActive(false);
			Fields.Set(office, "_contentDummy", content);
			// The single job button lives inside the template, so it shares the template's hidden
			// state and points back to the office.
			var job = Button(content, "Job");
			var jobButton = job.gameObject.AddComponent<JobApplicationButton>();
			Fields.Set(jobButton, "_governmentBuilding", office);
			Fields.Set(jobButton, "_jobLabel", Term(job.gameObject, "Name", ""));
			Fields.Set(jobButton, "_icon", Child(job.gameObject, "Icon").AddComponent<Image>());
			Fields.Set(jobButton, "_button", job);
			Fields.Set(jobButton, "_salaryLabel", job.gameObject.AddComponent<LocalizationParamsManager>());
			var colors = job.gameObject.AddComponent<ButtonStateColorEffects>();
			colors.Button = job;
			// Three state colours are given in order: grey, then white twice.
			colors.States = new List<Color> { Color.grey, Color.white, Color.white };
			Fields.Set(jobButton, "_colorEffects", colors);
			Fields.Set(office, "_jobButtonDummy", jobButton);

			var info = Child(office.gameObject, "Job Info");
			Fields.Set(office, "_jobInfoContent", info);
			Fields.Set(office, "_buildingNameLabel", Term(office.gameObject, "Workplace Name", ""));
			Fields.Set(office, "_jobNameLabel", Term(info, "Job Name", ""));
			Fields.Set(office, "_educationMarker", Marker(info, "Education"));
			Fields.Set(office, "_educationImage", Child(Child(info, "Required Education"), "Degree").AddComponent<Image>());
			Fields.Set(office, "_workXpMarker", Marker(info, "Experience"));
			Fields.Set(office, "_workXpBar", Child(info, "Experience Bar").transform);
			Fields.Set(office, "_workXpLabel", Text(info, "Experience Points"));
			// The yes and no markers are placeholder sprites, named only so that they can be told
			// apart.
			Fields.Set(office, "_noMarker", Named("no"));
			Fields.Set(office, "_yesMarker", Named("yes"));
			Fields.Set(office, "_availableMarker", Marker(info, "Openings"));
			var stamp = Child(info, "Stamp");
			Text(stamp, "Hired").text = "hired";
			Fields.Set(office, "_stampImage", stamp.AddComponent<Image>());
			var requires = Child(info, "Requires");
			requires.AddComponent<TextMeshProUGUI>().text = "k_ui_requires";
			Fields.Set(office, "_requiresLabel", requires);
			Fields.Set(office, "_requiredClothesLabel", Term(info, "Clothes", ""));
			Fields.Set(office, "_educationSprites", Blank(10).ToArray());
			// The info panel is filled before it is hidden; the office receives it inactive.
			info.SetActive(false);
			return office;
		}

		/// <summary>
		/// Builds the player's home: relax and pet buttons, cheap and fancy backgrounds, a room of
		/// appliances, transports, pets and bowls, fridge counters, and hidden extras.
		/// </summary>
		private static PlayerHousing BuildHome(GameObject canvas, List<Item> items)
		{
			var home = Screen<PlayerHousing>(canvas, "Home", BuildingType.Housing);
			Fields.Set(home, "_relaxButton", Button(home.gameObject, "Relax"));
			First(home, home.transform.Find("Relax"));
			Fields.Set(home, "_petButton", Button(home.gameObject, "Pet"));
			Fields.Set(home, "_petButtonHole", Child(home.gameObject, "Pet Hole"));
			Fields.Set(home, "_shittyBackground", Child(home.gameObject, "Cheap Background"));
			Fields.Set(home, "_fancyBackground", Child(home.gameObject, "Fancy Background"));
			var room = Child(home.gameObject, "Room");
			// Every ApartmentItem in storage gets an appliance in the room, named like its shop
			// button and showing its term.
			Fields.Set(home, "_apartmentAppliances", items.OfType<ApartmentItem>().Select(item =>
			{
				var appliance = Child(room, ItemName(item)).AddComponent<PlayerApartmentAppliance>();
				Fields.Set(appliance, "_type", item);
				Text(appliance.gameObject, "Shows").text = item.Name;
				return appliance;
			}).ToList());
			// Three transport objects are made, in the order Bus, Scooter, Car.
			Fields.Set(home, "_transportItems", new[] { "Bus", "Scooter", "Car" }.Select(t => Child(room, t)).ToList());
			Fields.Set(home, "_shittyStaticItems", new List<GameObject>());
			Fields.Set(home, "_fancyStaticItems", new List<GameObject>());
			var fridge = Child(home.gameObject, "Fridge Count");
			Fields.Set(home, "_foodWeekCountLabel", Text(fridge, "Count"));
			Fields.Set(home, "_foodWeekLabel", Term(fridge, "Weeks", ""));
			Fields.Set(home, "_petFoodWeekCountLabel", Text(home.gameObject, "Pet Food Count"));
			Fields.Set(home, "_fancyEasterEggImages", new Image[0]);
			Fields.Set(home, "_easterEggSkeleton", EasterEgg(home.gameObject, "Sylano"));
			Fields.Set(home, "_easterEggSkeletonEllaza", EasterEgg(home.gameObject, "Torrodor"));
			var smoke = Child(home.gameObject, "Smoke");
			Fields.Set(home, "_smoke", smoke.AddComponent<SkeletonGraphic>());
			smoke.SetActive(false);
			// Every PetType except None gets a hidden skeleton in the room, stored in the Pets
			// dictionary under its type.
			foreach (PetType type in System.Enum.GetValues(typeof(PetType)))
				if (type != PetType.None)
				{
					var pet = Child(room, type.ToString());
					Text(pet, "Shows").text = type.ToString();
					home.Pets[type] = pet.AddComponent<SkeletonGraphic>();
					pet.SetActive(false);
				}
			home.PetUrn = Child(room, "Urn").AddComponent<SkeletonGraphic>();
			home.BowlFoodEmpty = Child(room, "Food Bowl").AddComponent<Image>();
			// Each full bowl is a child of its empty bowl, so hiding the empty one hides the full
			// one too.
			home.BowlFoodFull = Child(home.BowlFoodEmpty.gameObject, "Full").AddComponent<Image>();
			home.BowlWaterEmpty = Child(room, "Water Bowl").AddComponent<Image>();
			home.BowlWaterFull = Child(home.BowlWaterEmpty.gameObject, "Full").AddComponent<Image>();
			return home;
		}

		/// <summary>An inactive building screen with its exit, talk bubble and, for work buildings, clerk and work button.</summary>
		private static T Screen<T>(GameObject canvas, string name, BuildingType type) where T : Building
		{
			// The screen is made inactive before any component is added. Unity then delays Awake
			// and OnEnable of the new components until the screen is first shown, by which time
			// every field below has been set.
			var screen = Child(canvas, name);
			screen.SetActive(false);
			var building = screen.AddComponent<T>();
			Fields.Set(building, "_type", type);
			var exit = Button(screen, "Exit");
			Fields.Set(building, "_exitButton", exit);
			// The exit is the default first selection. Later First calls and the final layout pass
			// can replace it.
			Fields.Set(building, "_firstSelectedObject", exit.gameObject);
			var bubble = Child(screen, "Talk Bubble");
			Term(bubble, "Talk", "");
			Fields.Set(building, "_talkBubble", bubble);
			if (building is WorkBuilding)
			{
				Fields.Set(building, "_characterPortrait", Child(screen, "Clerk").AddComponent<SkeletonGraphic>());
				// The appliance store gets a clerk but leaves early, so it has no work button or
				// work hole.
				if (building is ApplianceStore) return building;
				Fields.Set(building, "_workButton", Button(screen, "Work"));
				Fields.Set(building, "_workButtonHole", Child(screen, "Work Hole"));
			}
			return building;
		}

		/// <summary>The tab buttons and their pages (each with its TabContent index).</summary>
		private static List<GameObject> Tabs(WorkBuildingTabs building, params string[] names)
		{
			var tabs = new List<TabButton>();
			var pages = new List<GameObject>();
			for (var i = 0; i < names.Length; i++)
			{
				// For each name, the tab button is "<name> Tab" with an icon, and the page carries
				// a TabContent whose Index is the name's position. For example, "Pets" in the
				// clothing call gets Index 2.
				var button = Button(building.gameObject, names[i] + " Tab");
				Child(button.gameObject, "Icon").AddComponent<Image>();
				tabs.Add(button.gameObject.AddComponent<TabButton>());
				var page = Child(building.gameObject, names[i]);
				page.AddComponent<TabContent>().Index = i;
				pages.Add(page);
			}
			Fields.Set(building, "_tabs", tabs);
			// The job office is handed an empty content list, although its pages are still created
			// and returned.
			var content = building is GovernmentBuilding ? new List<GameObject>() : pages;
			Fields.Set(building, "_contents", content);
			Fields.Set(building, "_firstButtons", new List<GameObject>());
			return pages;
		}

		/// <summary>A shop entry for the item: name, icon, price tag and sale marker.</summary>
		private static T ItemButton<T>(GameObject parent, Item item) where T : ItemButton
		{
			// The button object is named after the item's term without "k_item_". The label is the
			// full term, localized through Term.
			var button = Button(parent, ItemName(item));
			var itemButton = button.gameObject.AddComponent<T>();
			Fields.Set(itemButton, "_item", item);
			Fields.Set(itemButton, "_button", button);
			Fields.Set(itemButton, "_nameLabel", Term(button.gameObject, "Name", item.Name));
			Fields.Set(itemButton, "_itemIcon", Child(button.gameObject, "Icon").AddComponent<Image>());
			var tag = Child(button.gameObject, "Price Tag");
			Fields.Set(itemButton, "_priceTag", tag);
			Fields.Set(itemButton, "_priceTagBackground", tag.AddComponent<Image>());
			Fields.Set(itemButton, "_priceLabel", Text(tag, "Price"));
			var sale = Child(button.gameObject, "Sale");
			Text(sale, "Sale Label").text = "sale";
			Fields.Set(itemButton, "_discountMarker", sale.AddComponent<Image>());
			// The sale marker and its text start hidden.
			sale.SetActive(false);
			Fields.Set(itemButton, "_buttonEffects", button.gameObject.AddComponent<TextMeshProButtonEffects>());
			Fields.Set(itemButton, "__effectBoxes", new List<GameObject>());
			return itemButton;
		}

		/// <summary>
		/// Strips every occurrence of "k_item_", not only a leading one.
		/// </summary>
		private static string ItemName(Item item) => item.Name.Replace("k_item_", "");

		/// <summary>
		/// Every button is an Image plus a Button on a new child. A "Label" text child is added
		/// only when a label is given.
		/// </summary>
		private static Button Button(GameObject parent, string name, string label = null)
		{
			var child = Child(parent, name);
			child.AddComponent<Image>();
			if (label != null) Text(child, "Label").text = label;
			return child.AddComponent<Button>();
		}

		private static Localize Term(GameObject parent, string name, string term)
		{
			// Term puts a Localize on a new text object and sets its term. An empty term leaves
			// the text for other code to set.
			var localize = Text(parent, name).gameObject.AddComponent<Localize>();
			localize.Term = term;
			return localize;
		}

		private static Image Marker(GameObject parent, string name) => Child(parent, name).AddComponent<Image>();

		/// <summary>A placeholder sprite named for what it shows.</summary>
		private static Sprite Named(string name) => new Sprite { name = name };

		/// <summary>
		/// The skeleton component itself is disabled, while its object stays active.
		/// </summary>
		private static SkeletonGraphic EasterEgg(GameObject parent, string name)
		{
			var egg = Child(parent, name).AddComponent<SkeletonGraphic>();
			egg.enabled = false;
			return egg;
		}
	}
}
