/*
 * Runs the fast-food shop screen. A click on any food button raises a purchase through
 * EventManager, and BuyingItem gives the feedback, choosing fries or ice-cube particles by the
 * clicked item. Burger clicks also drive a counter that plays a hidden Spine animation and sound;
 * the handler that ends the animation unhooks itself when it completes. BuyingItemOnline replays a
 * purchase reported over the network through the same feedback, and ToggleIcelandicMode relabels
 * the six buttons and recolors the borders.
 */
using System;
using System.Collections.Generic;
using Buildings.Items;
using DarkTonic.MasterAudio;
using Events;
using Game;
using Items;
using Level;
using Menus;
using Players;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Buildings
{
    /// <summary>
    /// Fast-food restaurant, where the cooks work, and a hidden animation plays on every fifth
    /// burger purchase in a row.
    /// </summary>
    public class Cluckers : WorkBuilding
    {
        public Color CluckersColor, SausageColor;
        public Image CharacterBorder, ItemContentBorder;

        /// <summary>
        /// Kept disabled except while the hidden animation plays; DisableEasterEggs turns it off
        /// again.
        /// </summary>
        [SerializeField] private SkeletonGraphic _easterEggSkeleton;
        [SerializeField] private List<ItemButton> _itemButtons;

        /// <summary>
        /// Counts consecutive burger clicks; a click on any other item resets it.
        /// </summary>
        private int _burgerClickCount;
        /// <summary>
        /// Must be set before BuyingItem runs, because BuyingItem reads it to pick the particle
        /// type.
        /// </summary>
        private ItemButton _currentSelectedItemButton;
        private void Start()
        {
            _exitButton.onClick.AddListener(Exit);
            // Clears listeners from before; the base Start then binds the work button for the
            // cooks.
            _workButton.onClick.RemoveAllListeners();
            foreach (ItemButton button in _itemButtons)
            {
                button.Button.onClick.AddListener(() => { OnItemClicked(button); });
                AddItemButton(button);
            }

            
            base.Start();
        }

        private void BuyingItem(ItemButton button, int happiness, int health, bool successful, Types.GameEventType type)
        {
            if (successful)
            {
                Vector3 startPos = button.transform.position;
                UpdatePriceTags();
                TriggerParticles(button.transform.position, happiness, health);
                TriggerActionAnimation();
                ShowTalkBubble(MessageManager.Instance.GetRandomMessageForBuilding(Type, "buy"));
                // Foods that stop hunger throw fries particles, and other foods throw ice cubes.
                // With no selection yet, no extra particles appear.
                if (_currentSelectedItemButton != null) {
                    if (((FoodItem) _currentSelectedItemButton.Item).StopsHunger) {
                        ParticleManager.Instance.EmitParticles(Types.ParticleType.Fries1, 1, startPos);
                        ParticleManager.Instance.EmitParticles(Types.ParticleType.Fries2, 1, startPos);
                        ParticleManager.Instance.EmitParticles(Types.ParticleType.Fries3, 1, startPos);
                    }
                    else {
                        ParticleManager.Instance.EmitParticles(Types.ParticleType.Icecube1, 1, startPos);
                        ParticleManager.Instance.EmitParticles(Types.ParticleType.Icecube2, 1, startPos);
                    }
                }
            }
            else
            {
                TriggerTalkAnimation();
                ShowTalkBubble(MessageManager.Instance.GetMessage(type));
            }
        }

        /// <summary>
        /// Completion handler that disables the skeleton and unsubscribes itself, so each triggered
        /// run fires it once and handlers don't pile up across triggers.
        /// </summary>
        private void DisableEasterEggs(Spine.TrackEntry trackEntry) {
            if (_easterEggSkeleton.enabled) {
                _easterEggSkeleton.enabled = false;
                _easterEggSkeleton.AnimationState.Complete -= DisableEasterEggs;
            }
        }
        
        private void OnItemClicked(ItemButton itemButton)
        {
            FoodItem item = (FoodItem) itemButton.Item;
            GameEvent evt = EventManager.Instance.PlayerBuyingFoodItem(item);
            _currentSelectedItemButton = itemButton;
            BuyingItem(itemButton, item.Happiness, item.HealthEffect, evt.Successful, evt.Type);
            // The count advances on each burger click, whether or not the purchase succeeded.
            if (item.Id == Types.ItemIds.CluckerBurger) { //It's the burger
                // A click made while the animation is still playing is not counted, so the next
                // trigger needs more burger clicks after the animation ends.
                if (_easterEggSkeleton.enabled && !_easterEggSkeleton.AnimationState.GetCurrent(0).IsComplete) return;
                // Pre-increment, then modulo: after four burgers, the fifth makes the count 5, and
                // 5 % 5 is 0, so the animation starts. Clicks 10, 15 and so on trigger it again.
                if (++_burgerClickCount % 5 == 0) {
                    _easterEggSkeleton.enabled = true;
                    _easterEggSkeleton.freeze = false;
                    _easterEggSkeleton.AnimationState.Complete += DisableEasterEggs;
                    MasterAudio.PlaySound("tasty1");
                    // Records the flag in saved data, then asks AchievementManager to re-check the
                    // developer achievement for this player.
                    SaveManager.SetIntOnce("FoundDevMilo", 1);
                    AchievementManager.Instance.CheckForDeveloperAchievement(_player);
                }
            }
            else {
                _burgerClickCount = 0;
            }
        }
        
        /// <summary>
        /// Sets the selection before BuyingItem so the same particle choice applies; online
        /// purchases leave the burger counter untouched.
        /// </summary>
        public void BuyingItemOnline(FoodItem item, int timeCost, int price, int happiness, int health, bool successful, Types.GameEventType type) {
            ItemButton button = GetItemButton(item.Id);
            _currentSelectedItemButton = button;
            if (successful)
                EventManager.Instance.PlayerBuyingFoodItem(item.Id, timeCost, price, happiness, health, item.StopsHunger);

            BuyingItem(button, happiness, health, successful, type);
            
            button.ButtonEffects.TriggerClickEffect();
            Network.NetworkManager.Instance.FinishedAction();
        }

        protected override void OnEnter()
        {
            base.OnEnter();
        }

        /// <summary>
        /// Relies on _itemButtons holding at least six buttons, in the fixed order the terms below
        /// assume.
        /// </summary>
        public void ToggleIcelandicMode(bool isIcelandic) {
            if (isIcelandic) {
                _itemButtons[0].NameLabel.SetTerm("k_item_ss_soup"); // Soup
                _itemButtons[1].NameLabel.SetTerm("k_item_ss_bucket"); // Bucket
                _itemButtons[2].NameLabel.SetTerm("k_item_ss_hotdog"); // Hot dog
                _itemButtons[3].NameLabel.SetTerm("k_item_ss_soda"); // Soda
                _itemButtons[4].NameLabel.SetTerm("k_item_ss_shake"); // Shake
                _itemButtons[5].NameLabel.SetTerm("k_item_ss_sheep_head"); // Panda and bear have been replaced with sheep head for iceland
                ItemContentBorder.color = SausageColor;
                CharacterBorder.color = SausageColor;
            }
            else {
                _itemButtons[0].NameLabel.SetTerm("k_item_cluckers_burger"); // Burger
                _itemButtons[1].NameLabel.SetTerm("k_item_clucker_bucket"); // Bucket
                _itemButtons[2].NameLabel.SetTerm("k_item_fries"); // Fries
                _itemButtons[3].NameLabel.SetTerm("k_item_soda"); // Soda
                _itemButtons[4].NameLabel.SetTerm("k_item_shake"); // Shake
                _itemButtons[5].NameLabel.SetTerm("k_item_panda_bear_combo"); // Panda & Bear combo
                ItemContentBorder.color = CluckersColor;
                CharacterBorder.color = CluckersColor;
            }
        }
    }
}
