/*
 * Runs the culture shop screen. A click on any item button raises a purchase through EventManager,
 * and BuyingCulture gives the feedback, with a building-specific message when funds run short.
 * Entering the building records the current week in the player's data and shades every button when
 * the player's CurrentCulture flag is set. Five concert ticket clicks in a row play a hidden Spine
 * animation and sound. BuyingCultureOnline replays a purchase reported over the network through
 * the same feedback.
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
using Players;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using Utils;

namespace Buildings
{
    public class Culture : WorkBuilding
    {
        [SerializeField] private SkeletonGraphic _easterEggSkeleton;
        [SerializeField] private List<ItemButton> _itemButtons;
        /// <summary>
        /// Counts consecutive concert ticket clicks; a click on any other item resets it.
        /// </summary>
        private int _musicClickCount;

        private ColorBlock _itemDefaultColorBlock;
        private ColorBlock _itemInvalidColorBlock;

        private void Start()
        {
            _exitButton.onClick.AddListener(Exit);
            foreach (ItemButton button in _itemButtons)
            {
                button.Button.onClick.AddListener(() => { OnItemClicked(button); });
                AddItemButton(button);
            }

            // ColorBlock is a struct, so both blocks are independent copies of the first button's
            // colors, and only the invalid copy gets new normal and highlight tints. With no
            // buttons, both stay default, and UpdateView then has nothing to color.
            if (_itemButtons.Count > 0) {
                _itemDefaultColorBlock = _itemButtons[0].Button.colors;
                _itemInvalidColorBlock = _itemButtons[0].Button.colors;
                _itemInvalidColorBlock.normalColor = new Color(0.77f, 0.77f, 0.77f, 1f);
                _itemInvalidColorBlock.highlightedColor = new Color(0.93f, 0.63f, 0.63f, 1f);
            }

          
            base.Start();
        }

        protected override void OnEnter()
        {
            base.OnEnter();
            // The check keeps each week number in the list only once, however often the building
            // is entered that week.
            if (!_player.ExtraData.CultureVisitedInWeek.Contains(BuildingManager.WeekCount))
            {
                _player.ExtraData.CultureVisitedInWeek.Add(BuildingManager.WeekCount);
            }
            // Runs after base.OnEnter, so the colors reflect the player's state on entry.
            UpdateView();
        }

        private void UpdateView() {
            foreach (var itemButton in _itemButtons)
            {
                // Every button gets the same block, so the flag shades the whole list at once.
                if (_player.CurrentCulture)
                {
                    itemButton.Button.colors = _itemInvalidColorBlock;
                }
                else
                {
                    itemButton.Button.colors = _itemDefaultColorBlock;
                }
            }
        }
        
        private void DisableEasterEggs(Spine.TrackEntry trackEntry) {
            if (_easterEggSkeleton.enabled) {
                _easterEggSkeleton.enabled = false;
                _easterEggSkeleton.AnimationState.Complete -= DisableEasterEggs;
            }
        }

        private void OnItemClicked(ItemButton itemButton) {
            CultureItem item = (CultureItem) itemButton.Item;
            GameEvent evt = EventManager.Instance.PlayerBuyingCultural(item);
            
            BuyingCulture(itemButton, item.Happiness, item.Health, evt.Successful, evt.Type);
            // Same five-in-a-row rule as the burger counter: clicks made while the animation still
            // plays are not counted, and any other item resets the count.
            if (item.Id == Types.ItemIds.CultureConcertTickets) { //It's the guitar
                if (_easterEggSkeleton.enabled && !_easterEggSkeleton.AnimationState.GetCurrent(0).IsComplete) return;
                if (++_musicClickCount % 5 == 0) {
                    _easterEggSkeleton.enabled = true;
                    _easterEggSkeleton.freeze = false;
                    _easterEggSkeleton.AnimationState.Complete += DisableEasterEggs;
                    MasterAudio.PlaySound("guitar-riff");
                    SaveManager.SetIntOnce("FoundDevRuna", 1);
                    AchievementManager.Instance.CheckForDeveloperAchievement(_player);
                }
            }
            else {
                _musicClickCount = 0;
            }
        }


        private void BuyingCulture(ItemButton itemButton, int happiness, int health, bool successful, Types.GameEventType eventType) {
            if (successful)
            {
                UpdatePriceTags();
                TriggerParticles(itemButton.transform.position, happiness, health);
                TriggerActionAnimation();
                ShowTalkBubble(MessageManager.Instance.GetRandomMessageForBuilding(Type, "buy"));
                // Refreshes the colors right away, so they follow CurrentCulture after a purchase
                // without leaving the building.
                UpdateView();
            }
            else
            {
                TriggerTalkAnimation();
                // Running out of funds gets a random message specific to this building; every
                // other failure uses the generic message for its event type.
                if (eventType == Types.GameEventType.NotEnoughFunds) {
                    ShowTalkBubble(MessageManager.Instance.GetRandomMessageForBuilding(Type, "no_funds"));
                }
                else {
                    ShowTalkBubble(MessageManager.Instance.GetMessage(eventType));
                }
                
            }
        }
        /// <summary>
        /// Applies a culture purchase reported over the network. The effect overload runs only on
        /// success, the shared feedback follows, and FinishedAction is called on both paths.
        /// </summary>
        public void BuyingCultureOnline(CultureItem item, int timeCost, int price, int happiness, int health, bool successful, Types.GameEventType type) {
            ItemButton button = GetItemButton(item.Id);

            if (successful)
                EventManager.Instance.PlayerBuyingCultural(item, timeCost, price, happiness, health);

            BuyingCulture(button, happiness, health, successful, type);
            button.ButtonEffects.TriggerClickEffect();
            NetworkManager.Instance.FinishedAction();
        }

    }
}
