/*
 * Sorts every item in the serialized ItemStorage into typed lists during Awake and answers lookups
 * by id. The sort switches on each item's Source. For Clothing and Market it further splits items
 * by their runtime type. An item whose type does not match the cast for its source throws
 * InvalidCastException, and an unhandled source throws ArgumentOutOfRangeException, either of
 * which stops the rest of the sort. Each Get method scans its list in order and returns the first
 * match or null, so lookups need Awake to have run, and with duplicate ids the first entry wins.
 */
using System;
using System.Collections.Generic;
using Data;
using Sirenix.OdinInspector;
using Types;
using UnityEngine;

namespace Items {
    public class ItemManager : SerializedMonoBehaviour {

        /// <summary>
        /// A static copy of the refrigerator asset's id, set in Awake. Reads before Awake see 0.
        /// </summary>
        public static int RefrigeratorId;
        
        public const int AppliancePriceLow = 200;
        public const int AppliancePriceMid = 500;

        /// <summary>
        /// These serialized lists may already hold entries from the inspector. Awake appends to
        /// them rather than replacing them.
        /// </summary>
        [SerializeField]
        private List<FoodItem> _fastFoodItems;

        [SerializeField]
        private List<ApartmentItem> _applianceItems;

        [SerializeField]
        private List<ApartmentItem> _furnitureItems;

        [SerializeField]
        private List<MarketItem> _marketItems;

        [SerializeField]
        private List<ClothesItem> _clothesItems;

        [SerializeField]
        private List<GymItem> _gymItems;

        [SerializeField]
        private List<CultureItem> _cultureItems;

        [SerializeField]
        private List<RefrigeratorFoodItem> _refrigeratorFoodItems;

        [SerializeField]
        private List<InvestmentItem> _investmentItems;
        
        [SerializeField]
        private List<HexItem> _hexItems;
        
        [SerializeField]
        private List<PetItem> _petItems;
        
        /// <summary>
        /// Pet food has no subtype of its own. It is any Clothing-sourced item that is not a
        /// ClothesItem, ApartmentItem or PetItem.
        /// </summary>
        [SerializeField]
        private List<Item> _petFoodItems;

        [SerializeField]
        private Item _lotteryTicket;
        
        [SerializeField]
        private Item _newspaper;

        [SerializeField]
        private Item _refrigerator;
        
        #region Properties

        /// <summary>
        /// The source collection that Awake distributes into the typed lists.
        /// </summary>
        [SerializeField]
        private LoadTextData.ItemStorage _itemStorage;

        [SerializeField]
        private Dictionary<int, Sprite> _itemEffectIcons;
        
        public List<FoodItem> FastFoodItems => _fastFoodItems;
        /// <summary>
        /// Despite its name, this returns only the appliance list. Furniture entries are in
        /// FurnitureItems.
        /// </summary>
        public List<ApartmentItem> ApartmentItems => _applianceItems;
        public List<ApartmentItem> FurnitureItems => _furnitureItems;
        public List<MarketItem> MarketItems => _marketItems;
        public List<ClothesItem> ClothesItems => _clothesItems;
        public List<GymItem> GymItems => _gymItems;
        public List<CultureItem> CultureItems => _cultureItems;
        public List<RefrigeratorFoodItem> RefrigeratorFoodItems => _refrigeratorFoodItems;
        public List<InvestmentItem> InvestmentItems => _investmentItems;
        public Item LotteryTicket => _lotteryTicket;
        public Item Newspaper => _newspaper;
        public LoadTextData.ItemStorage ItemStorage => _itemStorage;

        #endregion

        private void Awake() {
            // The id is taken before the reference is cleared, so only the id outlives Awake.
            RefrigeratorId = _refrigerator.Id;

            _refrigerator = null;

            foreach (var item in _itemStorage.Items) {
                var type = item.Source;

                switch (type) {
                    case BuildingType.Appliances:
                        // Each direct cast throws InvalidCastException when an item of this source
                        // has a different type.
                        _applianceItems.Add((ApartmentItem)item);
                        break;
                    case BuildingType.Clothing:
                        // The Clothing source covers four kinds, told apart by their runtime type.
                        // Any other Item falls through to the pet food list.
                        if (item is ClothesItem)
                            _clothesItems.Add((ClothesItem)item);
                        else if (item is ApartmentItem)
                            _furnitureItems.Add((ApartmentItem)item);
                        else if (item is PetItem)
                            _petItems.Add((PetItem)item);
                        else 
	                        _petFoodItems.Add(item);
                        break;
                    case BuildingType.FastFood:
                        _fastFoodItems.Add((FoodItem)item);
                        break;
                    case BuildingType.Gym:
                        _gymItems.Add((GymItem)item);
                        break;
                    case BuildingType.Investments:
                        _investmentItems.Add((InvestmentItem)item);
                        break;
                    case BuildingType.Market:
	                    // Refrigerator food is detected with an as-cast. Every other Market item
	                    // must be a MarketItem.
	                    var refItem = item as RefrigeratorFoodItem;

	                    if (refItem != null)
		                    _refrigeratorFoodItems.Add(refItem);
	                    else
		                    _marketItems.Add((MarketItem)item);
                        break;
                    case BuildingType.Culture:
                        _cultureItems.Add((CultureItem)item);
                        break;
                    case  BuildingType.Hex:
	                    _hexItems.Add((HexItem)item);
	                    break;
                    // TechStartup items are kept out of every list.
                    case  BuildingType.TechStartup:
	                    break;
                    default:
	                    // Any other source, such as BuildingType.None, ends Awake with this
	                    // exception.
	                    throw new ArgumentOutOfRangeException();
                }
            }
        }

        public FoodItem GetFoodItem(int id) {
            foreach (var item in _fastFoodItems) {
                if (item.Id == id)
                    return item;
            }

            return null;
        }

        public ApartmentItem GetApartmentItem(int id) {
            // Furniture is searched first, so an id found in both lists resolves to the furniture
            // entry.
            var item = GetFurnitureItem(id);

            if (item == null)
                return GetApplianceItem(id);
            
            return item;
        }
        
        public ApartmentItem GetApplianceItem(int id) {
            foreach (var item in _applianceItems) {
                if (item.Id == id)
                    return item;
            }

            return null;
        }
        
        public ApartmentItem GetFurnitureItem(int id) {
            foreach (var item in _furnitureItems) {
                if (item.Id == id)
                    return item;
            }

            return null;
        }
        
        public MarketItem GetMarketItem(int id) {
            foreach (var item in _marketItems) {
                if (item.Id == id)
                    return item;
            }

            return null;
        }
        
        public ClothesItem GetClothesItem(int id) {
            foreach (var item in _clothesItems) {
                if (item.Id == id)
                    return item;
            }

            return null;
        }
        
        /// <summary>
        /// Returns the first clothes item of the given tier, in storage order.
        /// </summary>
        public ClothesItem GetClothesItem(ClothesType type) {
            foreach (var item in _clothesItems) {
                if (item.Type == type)
                    return item;
            }

            return null;
        }

        public GymItem GetGymItem(int id) {
            foreach (var item in _gymItems) {
                if (item.Id == id)
                    return item;
            }

            return null;
        }
        
        public CultureItem GetCultureItem(int id) {
            foreach (var item in _cultureItems) {
                if (item.Id == id)
                    return item;
            }

            return null;
        }
        
        public HexItem GetHexItem(int id) {
	        foreach (var item in _hexItems) {
		        if (item.Id == id)
			        return item;
	        }

	        return null;
        }

        public RefrigeratorFoodItem GetRefrigeratorFoodItem(int id) {
            foreach (var item in _refrigeratorFoodItems) {
                if (item.Id == id)
                    return item;
            }

            return null;
        }

        public InvestmentItem GetInvestmentItem(int id) {
            foreach (var item in _investmentItems) {
                if (item.Id == id)
                    return item;
            }

            return null;
        }
        
        public Item GetPetFoodItem(int id) {
	        foreach (var item in _petFoodItems) {
		        if (item.Id == id)
			        return item;
	        }

	        return null;
        }

        public PetItem GetPetItem(int id) {
	        foreach (var item in _petItems) {
		        if (item.Id == id)
			        return item;
	        }

	        return null;
        }
    }
}
