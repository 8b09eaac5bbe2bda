/*
 * Runs the market screen, whose item buttons sell lottery tickets, the newspaper and storage food.
 * Start wires each button's click, registers it through AddItemButton and builds a normal and a
 * greyed color block from the first button's colors. A click is routed by item Id to the matching
 * EventManager purchase call. MarketAction then turns the success flag and event type into
 * price-tag and color refreshes, particles and a talk bubble. MarketActionOnline replays a
 * purchase with an explicit price and time cost, then calls FinishedAction on the NetworkManager.
 */
using System.Collections.Generic;
using Events;
using Items;
using Level;
using Network;
using Types;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using ItemButton = Buildings.Items.ItemButton;

namespace Buildings
{
    public class Market : WorkBuilding
    {
        [SerializeField] private List<Items.ItemButton> _marketItems;
        private ColorBlock _itemDefaultColorBlock;
        private ColorBlock _itemInvalidColorBlock;
        public const int HuskId = 77;
        
        void Awake()
        {
            base.Awake();
        }

        void Start()
        {
            foreach (ItemButton button in _marketItems)
            {
                button.Button.onClick.AddListener(() => OnItemClicked(button));

                AddItemButton(button);
            }

            // Both blocks copy the first button's colors. With an empty list they stay default
            // structs.
            if (_marketItems.Count > 0)
            {
                _itemDefaultColorBlock = _marketItems[0].Button.colors;
                _itemInvalidColorBlock = _marketItems[0].Button.colors;
                // Grey for the normal state and a reddish highlight mark food that would overfill
                // storage.
                _itemInvalidColorBlock.normalColor = new Color(0.77f, 0.77f, 0.77f, 1.0f);
                _itemInvalidColorBlock.highlightedColor = new Color(0.93f, 0.63f, 0.63f, 1.0f);
            }
            
            // base.Start runs only after every button is registered and the color blocks exist.
            base.Start();
            
            _exitButton.onClick.AddListener(Exit);
        }

        protected override void OnEnter()
        {
            base.OnEnter();
            
            UpdateView();
        }

        public override void Exit()
        {
            // Hides a newspaper that is still open before leaving.
            if (Newspaper.Instance.NewsPaperContainer.gameObject.activeSelf)
                Newspaper.Instance.Hide(0f);

            base.Exit();
        }

        ////////////
        //
        // FUNCTIONS
        //
        ////////////

        
        
        private void UpdateView()
        {
            foreach (ItemButton itemButton in _marketItems)
            {
                if (itemButton.Item is RefrigeratorFoodItem)
                {
                    // Only colors the button; the purchase itself is still decided by the
                    // EventManager. Storage holding 3 plus an item of quantity 2 gives 5, which is
                    // above 4, so the button turns grey. Non-food items are never recolored.
                    if ((itemButton.Item as RefrigeratorFoodItem).Quantity + _player.FoodStorage.GetFoodCount() > 4)
                    {
                        itemButton.Button.colors = _itemInvalidColorBlock;
                    }
                    else
                    {
                        itemButton.Button.colors = _itemDefaultColorBlock;
                    }
                }
            }
        }
        
        private void OnItemClicked(ItemButton itemButton)
        {
            Item item = itemButton.Item;
            GameEvent gameEvent;
            
            if (item.Id == ItemIds.MarketLotteryTicket) // lottery
            {
                gameEvent = EventManager.Instance.PlayerBuyingLotteryTickets(item);
            }
            else if (item.Id == ItemIds.MarketNewspaper) // newspaper
            {
                gameEvent = EventManager.Instance.PlayerBuyingNewspaper(item);
            }
            else // storage food
            {
                // Every item other than the lottery ticket and the newspaper must be a
                // RefrigeratorFoodItem, or this cast throws InvalidCastException.
                gameEvent = EventManager.Instance.PlayerBuyingStorageFood((RefrigeratorFoodItem)item);
            }
            
            MarketAction(itemButton, gameEvent.Successful, gameEvent.Type);
        }

        private void MarketAction(ItemButton button, bool successful, GameEventType type)
        {
            if (successful)
            {
                Item item = button.Item;
                Vector3 buttonPos = button.transform.position;

                TriggerActionAnimation();

                // Refreshes prices and the storage coloring after each successful purchase.
                UpdatePriceTags();
                UpdateView();
                
                if (item.Id == ItemIds.MarketLotteryTicket)
                {
                    ParticleManager.Instance.EmitParticles(ParticleType.Lottery1, 1, buttonPos);
                    ParticleManager.Instance.EmitParticles(ParticleType.Lottery2, 1, buttonPos);
                    ParticleManager.Instance.EmitParticles(ParticleType.Lottery3, 1, buttonPos);
                    ParticleManager.Instance.EmitParticles(ParticleType.Lottery4, 1, buttonPos);
                    // spawn lottery particles
                }
                else if (item.Id != ItemIds.MarketNewspaper)
                {
                    ParticleManager.Instance.EmitParticles(ParticleType.Food1, 1, buttonPos);
                    ParticleManager.Instance.EmitParticles(ParticleType.Food2, 1, buttonPos);
                    ParticleManager.Instance.EmitParticles(ParticleType.Food3, 1, buttonPos);
                    ParticleManager.Instance.EmitParticles(ParticleType.Food4, 1, buttonPos);
                    // spawn food particles
                }

                // Chooses the talk-bubble key per item. The newspaper opens the paper instead of
                // speaking.
                switch (item.Id)
                {
                    case ItemIds.MarketNewspaper: // newspaper
                        Newspaper.Instance.Show();
                        break;
                    
                    case ItemIds.MarketFoodForAWeek:
                        ShowTalkBubble(MessageManager.Instance.GetRandomMessageForBuilding(Type, "food1_"), true);
                        break;
                    case ItemIds.MarketFoodFor2Weeks:
                        ShowTalkBubble(MessageManager.Instance.GetRandomMessageForBuilding(Type, "food2_"), true);
                        break;
                    case ItemIds.MarketFoodFor4Weeks:
                        ShowTalkBubble(MessageManager.Instance.GetRandomMessageForBuilding(Type, "food4_"), true);
                        break;
                    case ItemIds.MarketLotteryTicket: // lottery
                        ShowTalkBubble(MessageManager.Instance.GetRandomMessageForBuilding(Type, "lottery"), true);
                        break;
                    case ItemIds.MarketCleansingFood:
                        ShowTalkBubble(MessageManager.Instance.GetRandomMessageForBuilding(Type, "organic"), true);
                        break;
                    default:
                        ShowTalkBubble(MessageManager.Instance.GetRandomMessageForBuilding(Type, "buy"), true);
                        break;
                }
            }
            else
            {
                TriggerTalkAnimation();
            
                switch (type)
                {
                    case GameEventType.NotEnoughFunds:
                        ShowTalkBubble(MessageManager.Instance.GetRandomMessageForBuilding(Type, "no_funds"), true);
                        break;
                    
                    case GameEventType.FullFoodStorage:
                        // Passes the localization term directly rather than looking it up through
                        // MessageManager.
                        ShowTalkBubble("k_message_foodmart_food_storage_full", true);
                        break;
                    default:
                        ShowTalkBubble(MessageManager.Instance.GetMessage(type), true);
                        break;
                }
            }
        }

        /// <summary>
        /// GetItemButton finds the button by item Id. On success the purchase is recorded through
        /// overloads that take the given price and time cost. Feedback and the click effect play
        /// even when the purchase failed.
        /// </summary>
        public void MarketActionOnline(Item item, int timeCost, int price, bool successful, GameEventType type)
        {
            ItemButton button = GetItemButton(item.Id);
            
            if(successful) 
            {
                if(item.Id == ItemIds.MarketLotteryTicket)
                {
                    EventManager.Instance.PlayerBuyingLotteryTickets(price, timeCost);
                }
                else if(item.Id == ItemIds.MarketNewspaper)
                {
                    EventManager.Instance.PlayerBuyingNewspaper(price, timeCost);
                }
                else
                {
                    // With `as`, foodItem is null when the item is not food, so only food items
                    // may reach this branch.
                    RefrigeratorFoodItem foodItem = item as RefrigeratorFoodItem;
                    EventManager.Instance.PlayerBuyingStorageFood(item.Id, timeCost, foodItem.Quantity, price, foodItem.HealthEffect);
                }
            }
            
            MarketAction(button, successful, type);
            button.ButtonEffects.TriggerClickEffect();
            NetworkManager.Instance.FinishedAction();
        }
    }
}
