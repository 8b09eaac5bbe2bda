/*
 * Runs the startup shop: four item buttons, the first three transport tiers and the fourth a
 * phone, each wired in Start to OnItemClicked and registered with the base building for price tags
 * and id lookup. A click asks EventManager to buy the item, and BuyingItem turns the outcome into
 * animations, a message, particles and refreshed button colors. BuyingItemOnline replays an
 * outcome passed in as arguments and then reports the action finished to NetworkManager. Buttons
 * report selection back through IItemMessageReceiver to show or hide the description bubble.
 */
using System.Collections.Generic;
using Buildings.Items;
using DG.Tweening;
using Events;
using Level;
using UnityEngine;
using UnityEngine.UI;

namespace Buildings
{
    /// <summary>
    /// Work building that sells transport and phone items and shows an item description bubble
    /// while an item is selected.
    /// </summary>
    public class TechStartup : WorkBuilding, IItemMessageReceiver
    {
        [SerializeField]
        private List<ItemButton> _itemButtons;
        /// <summary>
        /// Button of the latest click or online purchase; BuyingItem checks it before emitting cash
        /// particles.
        /// </summary>
        private ItemButton _currentSelectedItemButton;
        public I2.Loc.Localize DescriptionBubbleText;
        public GameObject DescriptionBubble;

        [SerializeField]
        private Color _highlightColor;
        [SerializeField]
        private Color _highlightColorBought;
        [SerializeField]
        private Color _normalColor;
        [SerializeField]
        private Color _normalColorBought;

        /// <summary>
        /// Half-transparent white that dims the icon of an owned item.
        /// </summary>
        private Color _boughtItemColor;

        /// <summary>
        /// Color blocks built in Awake from the serialized colors; UpdateButtonStates swaps them
        /// onto buttons to mark items as available or bought.
        /// </summary>
        private ColorBlock _normalBlock;
        private ColorBlock _boughtBlock;

        private void Awake()
        {
            base.Awake();
            DescriptionBubble.SetActive(false);
            _normalBlock = new ColorBlock
            {
                normalColor = _normalColor,
                highlightedColor = _highlightColor,
                pressedColor = _highlightColor,
                selectedColor = _highlightColor,
                colorMultiplier = 1.0f,
                disabledColor = Color.grey
            };
            _boughtBlock = new ColorBlock
            {
                normalColor = _normalColorBought,
                highlightedColor = _highlightColorBought,
                pressedColor = _highlightColorBought,
                selectedColor = _highlightColorBought,
                colorMultiplier = 1.0f,
                disabledColor = Color.gray
            };
            _boughtItemColor = new Color(1f, 1f, 1f, 0.5f);
        }

        private void Start()
        {
            _exitButton.onClick.AddListener(Exit);

            // Clears listeners from before; the base Start then binds the work button for the
            // staff.
            _workButton.onClick.RemoveAllListeners();

            // Add item buttons
            foreach (var button in _itemButtons)
            {
                // The foreach variable is fresh on each iteration, so each listener passes its own
                // button.
                button.Button.onClick.AddListener(() => { OnItemClicked(button); });
                AddItemButton(button);
            }

            foreach (var button in _itemButtons)
            {
                // Lets each button call OnItemSelected and OnItemDeselected on this building.
                button.MessageReceiver = this;
            }

            base.Start();
        }

        protected override void OnEnter()
        {
            // Bought states are refreshed from the current inventory before the base entry logic
            // runs.
            UpdateButtonStates();
            base.OnEnter();
        }
        
        /// <summary>
        /// Needs at least four item buttons. Transport tiers are cumulative: owning a tier marks it
        /// and every lower slot as bought. For example, Scooter marks slots 0 and 1 and leaves slot
        /// 2 available, and an unlisted transport value falls back to all available.
        /// </summary>
        private void UpdateButtonStates()
        {
            switch (_player.Inventory.CurrentTransport)
            {
                case Types.TransportationType.None:
                    _itemButtons[0].Button.colors = _normalBlock;
                    _itemButtons[1].Button.colors = _normalBlock;
                    _itemButtons[2].Button.colors = _normalBlock;
                    _itemButtons[0].ItemIcon.color = Color.white;
                    _itemButtons[1].ItemIcon.color = Color.white;
                    _itemButtons[2].ItemIcon.color = Color.white;
                    break;
                case Types.TransportationType.Bus:
                    _itemButtons[0].Button.colors = _boughtBlock;
                    _itemButtons[1].Button.colors = _normalBlock;
                    _itemButtons[2].Button.colors = _normalBlock;
                    _itemButtons[0].ItemIcon.color = _boughtItemColor;
                    _itemButtons[1].ItemIcon.color = Color.white;
                    _itemButtons[2].ItemIcon.color = Color.white;
                    break;
                case Types.TransportationType.Scooter:
                    _itemButtons[0].Button.colors = _boughtBlock;
                    _itemButtons[1].Button.colors = _boughtBlock;
                    _itemButtons[2].Button.colors = _normalBlock;
                    _itemButtons[0].ItemIcon.color = _boughtItemColor;
                    _itemButtons[1].ItemIcon.color = _boughtItemColor;
                    _itemButtons[2].ItemIcon.color = Color.white;
                    break;
                case Types.TransportationType.ElectricCar:
                    _itemButtons[0].Button.colors = _boughtBlock;
                    _itemButtons[1].Button.colors = _boughtBlock;
                    _itemButtons[2].Button.colors = _boughtBlock;
                    _itemButtons[0].ItemIcon.color = _boughtItemColor;
                    _itemButtons[1].ItemIcon.color = _boughtItemColor;
                    _itemButtons[2].ItemIcon.color = _boughtItemColor;
                    break;
                default:
                    _itemButtons[0].Button.colors = _normalBlock;
                    _itemButtons[1].Button.colors = _normalBlock;
                    _itemButtons[2].Button.colors = _normalBlock;
                    _itemButtons[0].ItemIcon.color = Color.white;
                    _itemButtons[1].ItemIcon.color = Color.white;
                    _itemButtons[2].ItemIcon.color = Color.white;
                    break;
            }

            // Slot 3 is the phone: any phone other than None marks it bought.
            _itemButtons[3].Button.colors = _player.Inventory.CurrentPhone == Types.VexPhoneType.None ? _normalBlock : _boughtBlock;
            _itemButtons[3].ItemIcon.color = _player.Inventory.CurrentPhone == Types.VexPhoneType.None
                ? Color.white
                : _boughtItemColor;
        }

        /// <summary>
        /// Records the button before buying so BuyingItem sees a selected button; the event
        /// result's Successful and Type choose the success feedback or the failure message.
        /// </summary>
        private void OnItemClicked(ItemButton itemButton)
        {
            var item = itemButton.Item;
            _currentSelectedItemButton = itemButton;
            var e = EventManager.Instance.PlayerBuyingStartupItem(item);
            BuyingItem(itemButton, e.Successful, e.Type);
        }

        private void BuyingItem(ItemButton button, bool successful, Types.GameEventType type)
        {
            if (successful)
            {
                var emitPosition = button.transform.position;

                // Funds and inventory have changed on success, so price tag colors and bought
                // states are recomputed before the buy animation and message.
                UpdatePriceTags();
                UpdateButtonStates();
                TriggerActionAnimation();
                ShowTalkBubble(MessageManager.Instance.GetRandomMessageForBuilding(Type, "buy"));

                if (_currentSelectedItemButton != null)
                {
                    ParticleManager.Instance.EmitParticles(Types.ParticleType.Cash, 6, emitPosition);
                }
            }
            else
            {
                TriggerTalkAnimation();
                // The failed event's type selects the message explaining the refusal.
                ShowTalkBubble(MessageManager.Instance.GetMessage(type));
            }
        }

        /// <summary>
        /// Applies a purchase whose outcome, time cost and price come from the caller instead of
        /// EventManager's own check. On success it still records the purchase through EventManager,
        /// then shows the same feedback as a local click. The button is looked up by item id, so
        /// the id must match a registered item.
        /// </summary>
        public void BuyingItemOnline(int itemId, int timeCost, int price, bool successful, Types.GameEventType type)
        {
            var button = GetItemButton(itemId);
            _currentSelectedItemButton = button;
            if (successful)
            {
                EventManager.Instance.PlayerBuyingStartupItem(itemId, timeCost, price);
            }
            BuyingItem(button, successful, type);
            
            // The click effect plays whether or not the purchase succeeded, and FinishedAction is
            // reported last.
            button.ButtonEffects.TriggerClickEffect();
            Network.NetworkManager.Instance.FinishedAction();
        }

        public void OnItemSelected(global::Items.Item item)
        {
            DescriptionBubble.SetActive(true);
            // The item's description is used as a localization term, so the bubble shows its
            // translation.
            DescriptionBubbleText.Term = item.Description;
        }

        public void OnItemDeselected()
        {
            DescriptionBubble.SetActive(false);
        }
    }
}
