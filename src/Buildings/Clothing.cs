/*
 * Runs a shop screen that sells clothes, apartment appliances, pets and pet food, each category on
 * its own tab. Awake builds the color schemes for purchasable and bought buttons and indexes every
 * item button by item id. Start wires each button's click to a category handler and fills the pet
 * buttons from a shuffled pet list. OnEnter refreshes every button's state from the player's
 * appliances, pet and avatar gender. A click raises the purchase through EventManager and hands
 * the result to a shared Buying method for feedback, while the matching Online method applies a
 * purchase reported over the network, reuses that same feedback and then tells NetworkManager the
 * action finished.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Buildings.Items;
using DarkTonic.MasterAudio;
using Events;
using Game;
using Items;
using Level;
using Menus;
using Network;
using Pets;
using Players;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Utils;

namespace Buildings
{
    public class Clothing : WorkBuildingTabs
    {
        /// <summary>
        /// Icons are swapped by avatar gender in OnEnter, so this list needs at least as many
        /// entries as _femaleClothes.
        /// </summary>
        [SerializeField] private List<ItemButton> _clothesButtons;
        [SerializeField] private List<ItemButton> _applianceButtons;
        [SerializeField] private List<ItemButton> _dogButtons;
        [SerializeField] private List<ItemButton> _catButtons;
        /// <summary>
        /// Index 1 is treated as the ultra food button, whose icon follows the current pet's type
        /// in OnEnter.
        /// </summary>
        [SerializeField] private List<ItemButton> _petFoodItemButtons;

        /// <summary>
        /// Parallel to _clothesButtons by index; _femaleClothes sets the loop length in OnEnter, so
        /// _maleClothes must be at least as long.
        /// </summary>
        [SerializeField] private List<Sprite> _maleClothes, _femaleClothes;
        /// <summary>
        /// Indexed by pet type in OnEnter: 0 for cat, 1 for dog, 2 for pig, 3 for chicken.
        /// </summary>
        [SerializeField] private List<Sprite> _ultraFoodSprites;

        [SerializeField] private Color _highlightColor;

        /// <summary>
        /// The two Bought colors build _boughtBlock, the look for owned or unavailable items.
        /// </summary>
        [SerializeField] private Color _highlightColorBought;
        [SerializeField] private Color _normalColor;

        [SerializeField] private Color _normalColorBought;
        // The buttons of the items, the key is the item id while the value is the item's button
        private readonly Dictionary<int, ItemButton> _buttons = new Dictionary<int, ItemButton>();
        /// <summary>
        /// Half-transparent white tint for the icon of an owned or unavailable item.
        /// </summary>
        private Color _boughtItemColor;
        private ColorBlock _normalBlock;
        private ColorBlock _boughtBlock;

        /// <summary>
        /// Found through the object tagged Level; supplies the shuffled pet list read in Start.
        /// </summary>
        private PetManager _petManager;
        /// <summary>
        /// Runs before Start, so _buttons and _itemPos are filled before any click listener or
        /// GetItemButton lookup needs them.
        /// </summary>
        private void Awake()
        {
            base.Awake();
            _petManager = GameObject.FindGameObjectWithTag("Level").GetComponent<PetManager>();
            // Both blocks use a multiplier of 1 and a grey disabled color; only the normal and
            // highlight tints differ between the purchasable and bought looks.
            _normalBlock = new ColorBlock
            {
                normalColor = _normalColor,
                highlightedColor = _highlightColor,
                pressedColor = _highlightColor,
                selectedColor = _highlightColor,
                colorMultiplier = 1,
                disabledColor = Color.grey
            };
            _boughtBlock = new ColorBlock
            {
                normalColor = _normalColorBought,
                highlightedColor = _highlightColorBought,
                pressedColor = _highlightColorBought,
                selectedColor = _highlightColorBought,
                colorMultiplier = 1,
                disabledColor = Color.gray
            };
            _boughtItemColor = new Color(1f, 1f, 1f, 0.5f);
            // Maps item id to the index of the tab holding its button, read from the TabContent on
            // the button's parent. The capacity covers only three of the lists; the dictionary
            // grows as the pet buttons are added.
            _itemPos = new Dictionary<int, int>(_clothesButtons.Count + _applianceButtons.Count + _petFoodItemButtons.Count);
            // Each item id must be unique across all five lists, because Dictionary.Add throws on
            // a duplicate key.
            foreach (ItemButton itemButton in _clothesButtons)
            {
                int tabIndex = itemButton.transform.parent.GetComponent<TabContent>().Index;
                _itemPos.Add(itemButton.Item.Id, tabIndex);
                _buttons.Add(itemButton.Item.Id, itemButton);
            }
            foreach (ItemButton itemButton in _applianceButtons)
            {
                int tabIndex = itemButton.transform.parent.GetComponent<TabContent>().Index;
                _itemPos.Add(itemButton.Item.Id, tabIndex);
                _buttons.Add(itemButton.Item.Id, itemButton);
            }
            foreach (ItemButton itemButton in _petFoodItemButtons) {
                int tabIndex = itemButton.transform.parent.GetComponent<TabContent>().Index;
                _itemPos.Add(itemButton.Item.Id, tabIndex);
                _buttons.Add(itemButton.Item.Id, itemButton);
            }
            foreach (ItemButton itemButton in _dogButtons) {
                int tabIndex = itemButton.transform.parent.GetComponent<TabContent>().Index;
                _itemPos.Add(itemButton.Item.Id, tabIndex);
                _buttons.Add(itemButton.Item.Id, itemButton);
            }
            foreach (ItemButton itemButton in _catButtons) {
                int tabIndex = itemButton.transform.parent.GetComponent<TabContent>().Index;
                _itemPos.Add(itemButton.Item.Id, tabIndex);
                _buttons.Add(itemButton.Item.Id, itemButton);
            }
        }

        /// <summary>
        /// Runs after Awake, so listeners can rely on the id maps; base.Start is called last, after
        /// every button has been registered with AddItemButton.
        /// </summary>
        private void Start()
        {
            foreach (ItemButton button in _clothesButtons)
            {
                // Each foreach iteration has its own loop variable, so each listener captures its
                // own button.
                button.Button.onClick.AddListener(() => { OnClothesButtonClicked(button); });
                AddItemButton(button);
            }
            foreach (ItemButton button in _applianceButtons)
            {
                button.Button.onClick.AddListener(() => { OnApplianceButtonClicked(button); });
                AddItemButton(button);
            }
            foreach (ItemButton button in _petFoodItemButtons)
            {
                button.Button.onClick.AddListener(() => { OnPetFoodButtonClicked(button); });
                AddItemButton(button);
            }
            
            // Pets are handed out in list order, first to the cat buttons and then to the dog
            // buttons. The list therefore needs as many entries as both lists together; with two
            // cat and two dog buttons, infos[0] through infos[3] are read.
            List<PetManager.PetInfo> infos = _petManager.GetRandomizedAvailablePets();
            int count = 0;
           

            // Local function that captures infos and count, so each call takes the next pet and
            // advances the shared index.
            void AddPetButton(ItemButton button) {
                PetManager.PetInfo info = infos[count];
                button.ItemIcon.sprite = info.Sprite;
                button.NameLabel.Term = info.Name;
                ((PetItem) button.Item).PetId = info.Id;
                button.Button.onClick.AddListener(() => { OnPetButtonClicked(button); });
                AddItemButton(button);
                count++;
            }

            foreach (ItemButton button in _catButtons) {
                AddPetButton(button);
            }

            foreach (ItemButton button in _dogButtons) {
                AddPetButton(button);
            }
            
           
            base.Start();
        }

        /// <summary>
        /// Rebuilds every button's look from the player's state on each entry rather than relying
        /// on what the last visit left.
        /// </summary>
        protected override void OnEnter()
        {
            foreach (ItemButton button in _applianceButtons)
            {
                // The sale badge shows only for an appliance that is on sale and that the player
                // does not yet own.
                if (_player.Sales.Contains(button.Item.Id) && !_player.Appliances.HasAppliance(button.Item.Id))
                {
                    button.SetSale(true);
                }
                else
                {
                    button.SetSale(false);
                }
                // An owned appliance gets the bought look and no price tag; continue skips the
                // reset to the purchasable look below.
                if (_player.Appliances.HasAppliance(button.Item.Id))
                {
                    button.Button.colors = _boughtBlock;
                    button.PriceTag.SetActive(false);
                    button.ItemIcon.color = _boughtItemColor;
                    continue;
                }
                button.Button.colors = _normalBlock;
                button.PriceTag.SetActive(true);
                button.ItemIcon.color = Color.white;
            }
            
            var petType = _player.CurrentPet.Info.Type;
            var hasPet = _player.CurrentPet.HasPet();
            
            // Pet food can be bought only while the player has a pet whose food storage is
            // available.
            foreach (ItemButton button in _petFoodItemButtons) {
                    ToggleItemAvailability(button, hasPet && _player.CurrentPet.HasFoodStorage);
                }

            // Only the second food button's icon changes. For any other pet type, including None,
            // it keeps whatever sprite it already had.
            switch (petType) {
                case Types.PetType.Cat:
                    _petFoodItemButtons[1].ItemIcon.sprite = _ultraFoodSprites[0];
                    break;
                case Types.PetType.Dog:
                    _petFoodItemButtons[1].ItemIcon.sprite = _ultraFoodSprites[1];
                    break;
                case Types.PetType.Pig:
                    _petFoodItemButtons[1].ItemIcon.sprite = _ultraFoodSprites[2];
                    break;
                case Types.PetType.Chicken:
                    _petFoodItemButtons[1].ItemIcon.sprite = _ultraFoodSprites[3];
                    break;
            }
            
            // Pet buttons are offered only while the player has no pet.
            TogglePetAvailability(_catButtons, _player.CurrentPet.Info.Type == Types.PetType.None);
            TogglePetAvailability(_dogButtons, _player.CurrentPet.Info.Type == Types.PetType.None);
            base.OnEnter();
            
            // The loop length comes from _femaleClothes. With three female sprites, buttons 0 to 2
            // take the female or male sprite at the same index, and SetNativeSize resizes each
            // icon to its new sprite.
            Types.GenderType gender = AvatarUtils.GetGender(_player.AvatarType);
            for (var i = 0; i < _femaleClothes.Count; i++) {
                _clothesButtons[i].ItemIcon.sprite = gender == Types.GenderType.Female
                    ? _femaleClothes[i]
                    : _maleClothes[i];
                _clothesButtons[i].ItemIcon.SetNativeSize();
            }
        }

        // Toggles the availability of the given button
        private void ToggleItemAvailability(ItemButton button, bool enable) {
            // True gives the purchasable look; false reuses the bought look to mark the button
            // unavailable.
            if (enable) {
                button.Button.colors = _normalBlock;
                button.PriceTag.SetActive(true);
                button.ItemIcon.color = Color.white;
                return;
            }

            button.Button.colors = _boughtBlock;
            button.PriceTag.SetActive(false);
            button.ItemIcon.color = _boughtItemColor;
        }

        // Toggles the availability of all the given buttons
        private void TogglePetAvailability(List<ItemButton> buttons, bool enable) {
            foreach (ItemButton button in buttons) {
                ToggleItemAvailability(button, enable);
            }
        }

        /// <summary>
        /// EventManager performs the local purchase and returns whether it succeeded and, on
        /// failure, the event type that picks the message.
        /// </summary>
        private void OnPetFoodButtonClicked(ItemButton button)
        {
            GameEvent evt = EventManager.Instance.PlayerBuyingPetFood(button.Item, button.GetItemPrice(), Types.BuildingType.Clothing);
            BuyingPetFood(button, evt.Successful, evt.Type);
        }
        
        /// <summary>
        /// Shared feedback for local and online pet food purchases.
        /// </summary>
        private void BuyingPetFood(ItemButton button, bool successful, Types.GameEventType eventType) {
            if (successful) {
                UpdatePriceTags();
                TriggerActionAnimation();
                ShowTalkBubble(MessageManager.Instance.GetRandomMessageForBuilding(Type, "buy"));
                // After a successful purchase, every food button is greyed out if the pet no
                // longer has food storage available.
                if (!_player.CurrentPet.HasFoodStorage) {
                    foreach (ItemButton petFoodButton in _petFoodItemButtons) {
                        ToggleItemAvailability(petFoodButton, false);
                    }
                }
            }
            else {
                TriggerTalkAnimation();
                ShowTalkBubble(MessageManager.Instance.GetMessage(eventType));
            }
        }
        /// <summary>
        /// Applies a pet food purchase reported over the network. The EventManager overload that
        /// takes price and time cost runs only on success, the shared feedback follows, and
        /// FinishedAction is called on both paths.
        /// </summary>
        public void BuyingPetFoodOnline(Item item, int timeCost, int price, bool successful, Types.GameEventType type) {
            ItemButton button = GetItemButton(item.Id);

            if (successful)
                EventManager.Instance.PlayerBuyingPetFood(item, price, timeCost);

            BuyingPetFood(button, successful, type);
            button.ButtonEffects.TriggerClickEffect();
            NetworkManager.Instance.FinishedAction();
        }
        
        /// <summary>
        /// The cast requires every pet button's item to be a PetItem, as Start also assumes.
        /// </summary>
        private void OnPetButtonClicked(ItemButton button)
        {
            PetItem petItem = (PetItem) button.Item;
            GameEvent evt = EventManager.Instance.PlayerBuyingPet(petItem, button.GetItemPrice(), Types.BuildingType.Clothing);
            BuyingPet(evt.Successful, evt.Type);
        }

        private void BuyingPet(bool successful, Types.GameEventType eventType) {
            if (successful)
            {
                UpdatePriceTags();
                TriggerActionAnimation();
                ShowTalkBubble(MessageManager.Instance.GetRandomMessageForBuilding(Type, "buy"));
                // Once a pet is owned, every pet button is closed and every food button is opened.
                TogglePetAvailability(_catButtons, false);
                TogglePetAvailability(_dogButtons, false);
                foreach (ItemButton button in _petFoodItemButtons) {
                    ToggleItemAvailability(button, true);
                }
            }
            else
            {
                TriggerTalkAnimation();
                ShowTalkBubble(MessageManager.Instance.GetMessage(eventType));
            }
        }
        /// <summary>
        /// Same flow as BuyingPetFoodOnline; the button is used only for the click effect, because
        /// BuyingPet takes no button.
        /// </summary>
        public void BuyingPetOnline(PetItem item, int timeCost, int price, bool successful, Types.GameEventType type) {
            ItemButton button = GetItemButton(item.Id);

            if (successful) {
                EventManager.Instance.PlayerBuyingPet(item, price, timeCost);
            }

            BuyingPet(successful, type);
            button.ButtonEffects.TriggerClickEffect();
            NetworkManager.Instance.FinishedAction();

        }
        
        private void OnApplianceButtonClicked(ItemButton button)
        {
            ApartmentItem apartmentItem = (ApartmentItem) button.Item;
            GameEvent evt = EventManager.Instance.PlayerBuyingAppliance(apartmentItem, button.GetItemPrice(), Types.BuildingType.Clothing);
            BuyingAppliance(button, apartmentItem.Happiness, apartmentItem.HealthEffect, evt.Successful, evt.Type);
        }

        /// <summary>
        /// On success, the bought appliance gets the same look OnEnter gives owned appliances, so
        /// the button is correct without re-entering.
        /// </summary>
        private void BuyingAppliance(ItemButton button, int happiness, int health, bool successful, Types.GameEventType eventType) {
            if (successful) {
                UpdatePriceTags();
                // Particles are driven by the item's happiness and health effects and start at the
                // button's position.
                TriggerParticles(button.transform.position, happiness, health);
                TriggerActionAnimation();
                ShowTalkBubble(MessageManager.Instance.GetRandomMessageForBuilding(Type, "buy"));
                button.Button.colors = _boughtBlock;
                button.PriceTag.SetActive(false);
                button.ItemIcon.color = _boughtItemColor;
            }

            else {
                TriggerTalkAnimation();
                ShowTalkBubble(MessageManager.Instance.GetMessage(eventType));
            }
        }
        /// <summary>
        /// Happiness and health come from the caller rather than from the item and are passed on to
        /// the particle burst.
        /// </summary>
        public void BuyingApplianceOnline(ApartmentItem item, int price, int happiness, int health, int timeCost, bool successful, Types.GameEventType eventType) {
            ItemButton button = GetItemButton(item.Id);

            if (successful)
                EventManager.Instance.PlayerBuyingAppliance(item, price, timeCost);
            
            BuyingAppliance(button, happiness, health, successful, eventType);
            button.ButtonEffects.TriggerClickEffect();
            NetworkManager.Instance.FinishedAction();
        }
        
        private void OnClothesButtonClicked(ItemButton button)
        {
            ClothesItem clothesItem = (ClothesItem) button.Item;
            // Unlike the other categories, this purchase passes only the item, with no price read
            // from the button.
            GameEvent evt = EventManager.Instance.PlayerBuyingClothes(clothesItem);
            BuyingClothes(button, evt.Successful, evt.Type);
        }

        private void BuyingClothes(ItemButton itemButton, bool successful, Types.GameEventType eventType) {
            if (successful) {
                UpdatePriceTags();
                TriggerActionAnimation();
                ShowTalkBubble(MessageManager.Instance.GetRandomMessageForBuilding(Type, "buy"));
                Vector3 startPos = itemButton.transform.position;
                // One particle of each of three sock types bursts from the clicked button's
                // position.
                ParticleManager.Instance.EmitParticles(Types.ParticleType.Socks1, 1, startPos);
                ParticleManager.Instance.EmitParticles(Types.ParticleType.Socks2, 1, startPos);
                ParticleManager.Instance.EmitParticles(Types.ParticleType.Socks3, 1, startPos);
            }
            else {
                TriggerTalkAnimation();
                ShowTalkBubble(MessageManager.Instance.GetMessage(eventType));
            }   
        }
        /// <summary>
        /// Applies a clothes purchase reported over the network and then runs the same feedback and
        /// completion steps as the other Online methods.
        /// </summary>
        public void BuyingClothesOnline(ClothesItem item, int timeCost, int price, bool successful, Types.GameEventType type) {
            ItemButton button = GetItemButton(item.Id);

            if (successful)
                EventManager.Instance.PlayerBuyingClothes(item, timeCost, price);
            
            BuyingClothes(button, successful, type);
            button.ButtonEffects.TriggerClickEffect();
            NetworkManager.Instance.FinishedAction();
        }

    }
}
