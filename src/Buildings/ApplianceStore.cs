/*
 * Shop screen that colours each appliance button by ownership and buys appliances through
 * EventManager. Awake builds a normal and a bought ColorBlock from the serialized colours, and
 * Start wires each button to the purchase handler and registers it with the base class. OnEnter
 * refreshes the sale marks, colours, price tags and icon tint every time the store is entered. A
 * successful purchase gives the button the bought look at once, and a failure shows the message
 * for its failure type.
 */
using System.Collections.Generic;
using Buildings.Items;
using Events;
using Items;
using UnityEngine;
using UnityEngine.UI;

namespace Buildings
{
    /// <summary>
    /// The appliance store screen, opened from the SocketCity square (BuildingType.Appliances). It
    /// sells appliances as Clothing's appliance tab does: at the sale price while on sale, and
    /// owned ones take the bought look.
    /// </summary>
    public class ApplianceStore : WorkBuilding
    {
        [SerializeField] private List<ItemButton> _applianceButtons;

        [SerializeField] private Color _highlightColor;
        [SerializeField] private Color _highlightColorBought;
        [SerializeField] private Color _normalColor;
        [SerializeField] private Color _normalColorBought;

        private ColorBlock _normalBlock;
        private ColorBlock _boughtBlock;
        private Color _boughtItemColor;

        private void Awake()
        {
            base.Awake();
            // Both blocks are built once from the serialized colours; colorMultiplier 1 keeps the
            // colours unscaled, and the unset fadeDuration stays 0, so colour changes are instant.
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
            // Owned appliances show their icon at half opacity.
            _boughtItemColor = new Color(1f, 1f, 1f, 0.5f);
        }

        private void Start()
        {
            _exitButton.onClick.AddListener(Exit);
            foreach (ItemButton button in _applianceButtons)
            {
                // The foreach variable is fresh on each pass, so each listener passes its own
                // button.
                button.Button.onClick.AddListener(() => { OnApplianceButtonClicked(button); });
                AddItemButton(button);
            }

            base.Start();
        }

        protected override void OnEnter()
        {
            foreach (ItemButton button in _applianceButtons)
            {
                var owned = _player.Appliances.HasAppliance(button.Item.Id);
                // A sale mark shows only for an item that is on sale and that the player does not
                // own yet.
                button.SetSale(_player.Sales.Contains(button.Item.Id) && !owned);
                button.Button.colors = owned ? _boughtBlock : _normalBlock;
                button.PriceTag.SetActive(!owned);
                button.ItemIcon.color = owned ? _boughtItemColor : Color.white;
            }

            base.OnEnter();
        }

        private void OnApplianceButtonClicked(ItemButton button)
        {
            var item = (ApartmentItem) button.Item;
            // The price comes from the button, so the sale price is charged while the item is on
            // sale.
            var gameEvent = EventManager.Instance.PlayerBuyingAppliance(item, button.GetItemPrice(), Types.BuildingType.Appliances);
            if (gameEvent.Successful)
            {
                UpdatePriceTags();
                TriggerParticles(button.transform.position, item.Happiness, item.HealthEffect);
                TriggerActionAnimation();
                ShowTalkBubble(MessageManager.Instance.GetRandomMessageForBuilding(Type, "buy"));
                // Gives the button the same bought look that OnEnter gives to owned items.
                button.Button.colors = _boughtBlock;
                button.PriceTag.SetActive(false);
                button.ItemIcon.color = _boughtItemColor;
            }
            else
            {
                TriggerTalkAnimation();
                ShowTalkBubble(MessageManager.Instance.GetMessage(gameEvent.Type));
            }
        }
    }
}
