/*
 * Runs the hex shop, where each bought hex is recorded with InteractionManager together with the
 * buyer's id and, for the close-building hex, a target building. Ordinary hexes are bought on
 * click through OnHexClicked. The close-building hex instead swaps the item grid for a grid of
 * building buttons, and choosing one buys the hex for that building before the grid is swapped
 * back. HexAction shows the outcome for local and online purchases alike. _firstSelectedObject
 * points into the building grid while it is open and is restored to the value saved in Awake
 * whenever the grid closes.
 */
using System.Collections.Generic;
using Buildings.BuildingButton;
using Buildings.Items;
using DarkTonic.MasterAudio;
using DG.Tweening;
using Events;
using Game;
using I2.Loc;
using Inputs;
using Items;
using Level;
using Network;
using Types;
using UnityEngine;
using UnityEngine.UI;

namespace Buildings
{
    public class Hex : WorkBuilding, IItemMessageReceiver
    {
        public PlayerInteractionManager InteractionManager;
        public Transform ButtonParent;
        public GameObject BuildingButtonParent;
        public Button CloseBuildingBackButton;
        public Image CloseBuildingBackButtonHole;
        public Localize DescriptionBubbleText;
        public GameObject DescriptionBubble;
        /// <summary>
        /// Maps each building type to its button's effects so select and deselect effects can be
        /// driven by type; it is filled in Start.
        /// </summary>
        private readonly Dictionary<BuildingType, ButtonEffects> _closeBuildingButtonsDict = new Dictionary<BuildingType, ButtonEffects>();
        public Color _highlightColor;
        public Color _highlightColorBought;
        /// <summary>
        /// Half-transparent white, used to dim bought or blocked icons.
        /// </summary>
        private Color _boughtItemColor;
        public Color _normalColor;
        public Color _normalColorBought;
        /// <summary>
        /// These two blocks hold the button colours for hexes that can be bought and for hexes that
        /// cannot; they are built in Awake from the inspector colours.
        /// </summary>
        private ColorBlock _normalBlock;
        private ColorBlock _boughtBlock;
        public List<ItemButton> ItemButtons;
        public List<CloseBuildingButton> CloseBuildingButtons;

        /// <summary>
        /// Holds the one building button disabled because that building is already the closed one,
        /// so it can be re-enabled the next time the grid opens.
        /// </summary>
        private CloseBuildingButton _blockedBuildingButton = null;
        private GameObject _originalFirstSelectedObject;

        private void Awake()
        {
            base.Awake();
            _boughtItemColor = new Color(1,1,1,0.5f);
            _normalBlock = new ColorBlock
            {
                normalColor = _normalColor,
                highlightedColor = _highlightColor,
                pressedColor = _highlightColor,
                selectedColor = _highlightColor,
                colorMultiplier = 1f,
                disabledColor = Color.grey
            };
            _boughtBlock = new ColorBlock
            {
                normalColor = _normalColorBought,
                highlightedColor = _highlightColorBought,
                pressedColor = _highlightColorBought,
                selectedColor = _highlightColorBought,
                colorMultiplier = 1f,
                disabledColor = Color.gray
            };
            // Saved so that every path that closes the building grid can restore focus to the item
            // grid.
            _originalFirstSelectedObject = _firstSelectedObject;

            foreach (var itemButton in ItemButtons)
            {
                // Registers this building as each item button's receiver, which is where
                // OnItemSelected and OnItemDeselected are defined.
                itemButton.MessageReceiver = this;
            }
            DescriptionBubble.SetActive(false);
        }

        // Use this for initialization
        private void Start()
        {
            _exitButton.onClick.AddListener(Exit);

            foreach (ItemButton button in ItemButtons)
            {
                // The close-building hex opens the building grid instead of buying straight away.
                if (button.Item.Id == ItemIds.HexCloseBuilding) // Close building hex
                {
                    button.Button.onClick.AddListener(OnCloseBuildingHexClicked);
                }
                else
                {
                    button.Button.onClick.AddListener(()=> OnHexClicked(button));
                }
                AddItemButton(button);
            }

            foreach (var closeBuildingButton in CloseBuildingButtons)
            {
                // Add throws if two building buttons share a building type.
                _closeBuildingButtonsDict.Add(closeBuildingButton.BuildingType, closeBuildingButton.GetComponent<ButtonEffects>());
                closeBuildingButton.Button.onClick.AddListener(() => OnBuildingButtonClicked(closeBuildingButton.BuildingType));
            }

            CloseBuildingBackButton.onClick.AddListener(OnBackButtonClicked);
            

            base.Start();
        }

        private void OnBackButtonClicked()
        {
            HideCloseBuildingSelection();
            _firstSelectedObject = _originalFirstSelectedObject;
            InputOverlord.Instance.SetSelectedGameObject(_firstSelectedObject);

            // Online, the other side is told to hide the building grid too.
            if (GameManager.IsOnline)
            {
                NetworkManager.SendData(OpCode.HideCloseBuildingMenu);
            }
        }

        private void OnCloseBuildingHexClicked()
        {
            // An unavailable close-building hex does nothing, so the grid never opens for it.
            if (!InteractionManager.IsHexAvailable(ItemIds.HexCloseBuilding)) return;
            ShowCloseBuildingSelection();
            // Focus moves to the first building button, so CloseBuildingButtons must not be empty.
            _firstSelectedObject = CloseBuildingButtons[0].Button.gameObject;
            InputOverlord.Instance.SetSelectedGameObject(_firstSelectedObject);
            if (GameManager.IsOnline)
            {
                NetworkManager.SendData(OpCode.ShowCloseBuildingMenu);
            }
        }

        private void OnBuildingButtonClicked(BuildingType buildingType)
        {
            // The purchase goes through the close-building hex's own button, passing the chosen
            // building as its target.
            foreach (ItemButton button in ItemButtons)
            {
                if (button.Item.Id == ItemIds.HexCloseBuilding) // Close building hex
                {
                    var gameEvent = EventManager.Instance.PlayerBuyingHexItem((HexItem) button.Item, buildingType);
                    HexAction(button, gameEvent.Successful, _player.Id, gameEvent.Type, (int) buildingType);
                    break;
                }
            }
            // The grid closes and focus returns whether or not the purchase succeeded.
            HideCloseBuildingSelection();
            _firstSelectedObject = _originalFirstSelectedObject;
            InputOverlord.Instance.SetSelectedGameObject(_firstSelectedObject);
            if (GameManager.IsOnline)
            {
                NetworkManager.SendData(OpCode.HideCloseBuildingMenu);
            }
        }

        public void ShowCloseBuildingSelection()
        {
            ButtonParent.gameObject.SetActive(false);
            BuildingButtonParent.gameObject.SetActive(true);
            CloseBuildingBackButton.transform.parent.gameObject.SetActive(true);
            CloseBuildingBackButtonHole.gameObject.SetActive(true);

            var closeBuildingType = InteractionManager.CloseBuildingType;
            // The button blocked on the last opening is re-enabled first, so at most one building
            // is blocked at a time.
            if (_blockedBuildingButton != null)
            {
                _blockedBuildingButton.Button.interactable = true;
                _blockedBuildingButton.Icon.color = Color.white;
                _blockedBuildingButton = null;
            }
            // The building that is already closed cannot be picked again, so its button is
            // disabled and dimmed.
            if (closeBuildingType != BuildingType.None)
            {
                foreach (var closeBuildingButton in CloseBuildingButtons)
                {
                    if (closeBuildingButton.BuildingType == closeBuildingType)
                    {
                        closeBuildingButton.Button.interactable = false;
                        _blockedBuildingButton = closeBuildingButton;
                        _blockedBuildingButton.Icon.color = _boughtItemColor;
                    }
                }
            }
        }

        public void HideCloseBuildingSelection()
        {
            // Deselect effects are cleared on every building button before the grid is hidden, so
            // none stays highlighted on the next opening.
            foreach (var buildingType in _closeBuildingButtonsDict.Keys)
            {
                _closeBuildingButtonsDict[buildingType].TriggerDeselectEffect();
            }

            ButtonParent.gameObject.SetActive(true);
            BuildingButtonParent.gameObject.SetActive(false);
            CloseBuildingBackButton.transform.parent.gameObject.SetActive(false);
            CloseBuildingBackButtonHole.gameObject.SetActive(false);
        }

        protected override void UpdatePriceTags()
        {
            foreach (ItemButton button in ItemButtons)
            {
                HexItem item = (HexItem) button.Item;
                // Happiness and health prices are negative and grow every ten weeks through
                // integer division. For example, a price of -5 in week 12 needs a score of at
                // least (12 / 10 + 1) * 5 = 10. Only one of the three checks applies, in the order
                // happiness, health, funds.
                if (item.HappinessPrice != 0)
                {
                    button.PriceTagImage.color = _player.Happiness.Score >= (BuildingManager.WeekCount / 10 + 1) * -item.HappinessPrice ? PriceTagOnColor : PriceTagOffColor;
                }
                else if (item.HealthPrice != 0)
                {
                    button.PriceTagImage.color = _player.Health.Score >= (BuildingManager.WeekCount / 10 + 1) * -item.HealthPrice ? PriceTagOnColor : PriceTagOffColor;
                }
                else
                {
                    button.PriceTagImage.color = _player.Wallet.Funds >= button.GetItemPrice() ? PriceTagOnColor : PriceTagOffColor;
                }
            }
        }

        protected override void OnEnter()
        {
            // Buttons are restyled before the base entry logic runs.
            UpdateButtons();
            base.OnEnter();
        }

        private void UpdateButtons()
        {
            // Each button must be a HexItemButton for this cast; its price label is updated for
            // the current week.
            foreach (ItemButton button in ItemButtons)
            {
                ((HexItemButton)button).UpdatePriceLabel(BuildingManager.WeekCount);

                // A hex looks buyable only if it is available and the player has bought fewer than
                // two hexes; otherwise it gets the dimmed bought style with no price tag.
                if (InteractionManager.IsHexAvailable(button.Item.Id) && _player.HexBoughtCount < 2)
                {
                    button.Button.colors = _normalBlock;
                    button.PriceTag.SetActive(true);
                    button.ItemIcon.color = Color.white;
                }
                else
                {
                    button.Button.colors = _boughtBlock;
                    button.PriceTag.SetActive(false);
                    button.ItemIcon.color = _boughtItemColor;
                }
            }
        }

        private void OnHexClicked(ItemButton itemButton)
        {
            var item = (HexItem) itemButton.Item;

            var gameEvent = EventManager.Instance.PlayerBuyingHexItem(item, BuildingType.None);
            HexAction(itemButton, gameEvent.Successful, _player.Id, gameEvent.Type);
        }

        public void HexAction(ItemButton button, bool successful, string playerId, GameEventType eventType, int buildingType = 0)
        {
            if (successful)
            {
                // buildingType stays 0 except for the close-building hex, where it carries the
                // chosen building.
                InteractionManager.PlayerBoughtHex(button.Item.Id, playerId, buildingType);
                // The count grows on _player even when playerId names the buyer of an online
                // purchase, and reaching two dims every button in the UpdateButtons call that
                // follows.
                _player.HexBoughtCount += 1;

                UpdateButtons();
                UpdatePriceTags();
                var pos = button.transform.position;
                ParticleManager.Instance.EmitParticles(ParticleType.Hex1, 2, pos);
                ParticleManager.Instance.EmitParticles(ParticleType.Hex2, 2, pos);
                ParticleManager.Instance.EmitParticles(ParticleType.Hex3, 2, pos);
                TriggerActionAnimation();

                // Each hex type has its own message prefix, and any other id falls back to the buy
                // prefix.
                switch (button.Item.Id)
                {
                    case ItemIds.HexCloseBuilding:
                        ShowTalkBubble(MessageManager.Instance.GetRandomMessageForBuilding(Type, "close_building_"));
                        break;
                    case ItemIds.HexCrimeWave:
                        ShowTalkBubble(MessageManager.Instance.GetRandomMessageForBuilding(Type, "zombies_"));
                        break;
                    case ItemIds.HexFirstPlayerToken:
                        ShowTalkBubble(MessageManager.Instance.GetRandomMessageForBuilding(Type, "1p_token_"));
                        break;
                    case ItemIds.HexPlagueTown:
                        ShowTalkBubble(MessageManager.Instance.GetRandomMessageForBuilding(Type, "plague_"));
                        break;
                    case ItemIds.HexSlowDown:
                        ShowTalkBubble(MessageManager.Instance.GetRandomMessageForBuilding(Type, "slow_"));
                        break;
                    case ItemIds.HexStressOut:
                        ShowTalkBubble(MessageManager.Instance.GetRandomMessageForBuilding(Type, "stress_"));
                        break;
                    default:
                        ShowTalkBubble(MessageManager.Instance.GetRandomMessageForBuilding(Type, "buy_"));
                        break;
                }

                // The bought button is dimmed directly as well, after the refresh above.
                button.Button.colors = _boughtBlock;
                button.PriceTag.SetActive(false);
                button.ItemIcon.color = _boughtItemColor;
            }
            else
            {
                TriggerTalkAnimation();
                // A NotAvailable refusal has its own message for the first-player token; any other
                // type not listed uses the generic message for that type.
                if (eventType == GameEventType.NotEnoughHappiness)
                {
                    ShowTalkBubble("k_message_hex_not_enough_happy");
                }
                else if (eventType == GameEventType.NotEnoughHealth)
                {
                    ShowTalkBubble("k_message_hex_not_enough_health");
                }
                else if (eventType == GameEventType.NotAvailable)
                {
                    if (button.Item.Id == ItemIds.HexFirstPlayerToken)
                    {
                        ShowTalkBubble("k_message_hex_1p_not_available");
                    }
                    else
                    {
                        ShowTalkBubble("k_message_hex_not_available");
                    }
                }
                else
                {
                    ShowTalkBubble(MessageManager.Instance.GetMessage(eventType));
                }
            }
        }

        public void BuyHexOnline(HexItem item, string playerId, int timeCost, int price, int happinessPrice, int healthPrice, bool successful, GameEventType type, int buildingType = 0)
        {
            ItemButton button = GetItemButton(item.Id);

            // Only a success applies the given costs, while the result display, click effect and
            // FinishedAction run either way.
            if (successful)
            {
                EventManager.Instance.PlayerBuyingHex(item.Id, timeCost, price, happinessPrice, healthPrice);
            }
            HexAction(button, successful, playerId, type, buildingType);
            button.ButtonEffects.TriggerClickEffect();
            NetworkManager.Instance.FinishedAction();
        }

        public void OnCloseBuildingButtonSelect(BuildingType targetBuilding, bool deselect)
        {
            // targetBuilding must be one of the types registered in Start, or the lookup throws.
            if (deselect)
            {
                _closeBuildingButtonsDict[targetBuilding].TriggerDeselectEffect();
            }
            else
            {
                _closeBuildingButtonsDict[targetBuilding].TriggerSelectEffect();
            }
        }

        public override void Exit()
        {
            // The grid is closed and focus restored before leaving, so the next visit starts on
            // the item grid.
            HideCloseBuildingSelection();
            _firstSelectedObject = _originalFirstSelectedObject;
            base.Exit();
        }

        public void OnItemSelected(Item item)
        {
            // The bubble shows the selected item's description term until OnItemDeselected hides
            // it.
            DescriptionBubble.SetActive(true);
            DescriptionBubbleText.Term = item.Description;
        }

        public void OnItemDeselected()
        {
            DescriptionBubble.SetActive(false);
        }
    }
}
