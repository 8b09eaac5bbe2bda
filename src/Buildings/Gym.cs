/*
 * Runs the gym screen, where each item button buys its item through EventManager and GymAction
 * then plays the outcome: effects with refreshed price tags, or a refusal message. Online results
 * reach the same GymAction through GymActionOnline, which first applies the given values and then
 * reports the action as finished.
 */
using System.Collections.Generic;
using Buildings.Items;
using DarkTonic.MasterAudio;
using DG.Tweening;
using Events;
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
    public class Gym : WorkBuilding
    {
        [SerializeField] private List<ItemButton> _itemButtons;

        private void Awake()
        {
            base.Awake();
        }

        // Use this for initialization
        private void Start()
        {
            _exitButton.onClick.AddListener(Exit);

            for (int i = 0; i < _itemButtons.Count; i++)
            {
                var button = _itemButtons[i];
                // button is a fresh variable on each pass, so each listener captures its own
                // button.
                button.Button.onClick.AddListener(()=> OnGymButtonClicked(button));
                AddItemButton(button);
            }

            base.Start();
        }

        private void GymAction(ItemButton itemButton, int happiness, int health, bool successful, GameEventType type)
        {
            if (successful)
            {
                UpdatePriceTags();
                // Particles are sized from the happiness and health gained.
                TriggerParticles(itemButton.transform.position, happiness, health);
                TriggerActionAnimation();
                ShowTalkBubble(MessageManager.Instance.GetRandomMessageForBuilding(Type, "buy"));
            }
            else
            {
                // A plague refusal also shows the sick emotion on the current player before the
                // message.
                if (type == GameEventType.IsPlagued)
                {
                    EventManager.Instance.TriggerEmotionOnCurrentPlayer(EmotionType.Sick);
                }
                TriggerTalkAnimation();
                ShowTalkBubble(MessageManager.Instance.GetMessage(type));
            }
        }

        private void OnGymButtonClicked(ItemButton itemButton)
        {
            // The cast throws if a button holds an item other than a GymItem.
            GymItem item = (GymItem)itemButton.Item;

            var gameEvent = EventManager.Instance.PlayerBuyingGymItem(item);
            // Happiness comes from the item's fixed effect, while health comes from the event's
            // Value.
            GymAction(itemButton, item.HappinessEffect, gameEvent.Value, gameEvent.Successful, gameEvent.Type);
        }

        public void GymActionOnline(GymItem item, int timeCost, int price, int happiness, int health, bool successful, GameEventType type)
        {
            ItemButton button = GetItemButton(item.Id);

            // Only a success changes player state, while the click effect and FinishedAction run
            // either way.
            if (successful)
            {
                EventManager.Instance.PlayerBuyingGymItem(item.Id, timeCost, price, happiness, health);
            }
            GymAction(button, happiness, health, successful, type);
            button.ButtonEffects.TriggerClickEffect();
            NetworkManager.Instance.FinishedAction();
        }
    }
}
