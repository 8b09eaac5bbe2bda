/*
 * Base for buildings with a job: the work button is shown only when the player's job is located
 * here, a click asks EventManager to perform work, and Work plays the button bounce, sound and
 * particles or a failure message. Subclasses register item buttons with AddItemButton so
 * UpdatePriceTags can color their price tags and GetItemButton can find them by item id. Start
 * reads the portrait's Talk and Action durations, which the trigger methods use to queue a return
 * to Idle.
 */
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using DG.Tweening;
using Events;
using Level;
using Network;
using Spine;
using Spine.Unity;
using TMPro;
using Tutorial;
using UnityEngine.UI;
using Buildings.Items;
using UnityEngine;

namespace Buildings
{
    public abstract class WorkBuilding : Building
    {
        [SerializeField]
        protected Button _workButton;
        [SerializeField]
        protected GameObject _workButtonHole;
        [SerializeField]
        protected SkeletonGraphic _characterPortrait;

        private float _spineActionDuration;
        private float _spineTalkDuration;

        /// <summary>
        /// Price tag colors: on for an affordable item, off for one the player cannot pay for.
        /// </summary>
        protected readonly Color PriceTagOnColor = new Color(0.44f, 0.74f, 0.38f);
        protected readonly Color PriceTagOffColor = new Color(1.0f, 0.33f, 0.33f);
        
        /// <summary>
        /// Filled through AddItemButton; read by UpdatePriceTags and GetItemButton.
        /// </summary>
        private readonly List<ItemButton> _allItemButtons = new List<ItemButton>();

        protected new void Start()
        {
            // The work button is optional; buildings without one skip the listener.
            if(_workButton) _workButton.onClick.AddListener(OnWorkButtonClicked);
            
            // Both animations must exist in the portrait's skeleton data, since their durations
            // are read directly.
            _spineActionDuration = _characterPortrait.SkeletonData.FindAnimation("Action").Duration;
            _spineTalkDuration = _characterPortrait.SkeletonData.FindAnimation("Talk").Duration;
            base.Start();
        }
        
        protected void AddItemButton(ItemButton itemButton)
        {
            _allItemButtons.Add(itemButton);
        }

        #region Trigger animations

        protected void TriggerTalkAnimation()
        {
            // A Talk already shown is not restarted; otherwise Talk plays once on track 0 and
            // looping Idle is queued after the Talk duration.
            if (_characterPortrait.AnimationState.ToString() != "Talk")
            {
                _characterPortrait.AnimationState.SetAnimation(0, "Talk", false);
                _characterPortrait.AnimationState.AddAnimation(0, "Idle", true, _spineTalkDuration);
            }
        }

        protected void TriggerActionAnimation()
        {
            if (_characterPortrait.AnimationState.ToString() != "Action")
            {
                _characterPortrait.AnimationState.SetAnimation(0, "Action", false);
                _characterPortrait.AnimationState.AddAnimation(0, "Idle", true, _spineActionDuration);
            }
        }

        protected void TriggerParticles(Vector3 position, int happiness, int health)
        {
            if (happiness > 0)
            {
                // One particle per 10 points, clamped to 1..70: happiness 5 emits 1, 350 emits 35,
                // 1000 emits 70; zero or negative values emit none.
                ParticleManager.Instance.EmitParticles(Types.ParticleType.Happiness, Mathf.Clamp(happiness / 10, 1, 70), position);
            }

            if (health > 0)
            {
                ParticleManager.Instance.EmitParticles(Types.ParticleType.Health, Mathf.Clamp(health / 10, 1, 70), position);
            }
        }

        #endregion
        

        protected virtual void UpdatePriceTags()
        {
            // With a phone, the bank deposit counts as spendable: funds 100 plus deposit 50 make a
            // price of 120 affordable, while without a phone the same price is not.
            var funds = _player.Wallet.Funds;

            if (_player.Inventory.CurrentPhone != Types.VexPhoneType.None)
            {
                funds += _player.BankDeposit;
            }
            
            foreach (var itemButton in _allItemButtons)
            {
                // Update pricetag colors
                itemButton.PriceTagImage.color = funds >= itemButton.GetItemPrice() ? PriceTagOnColor : PriceTagOffColor;
            }
        }

        #region Performing work

        private void OnWorkButtonClicked()
        {
            // Clicks are ignored unless the player's job is at this building.
            if (_player.CurrentJob.Location != Type)
                return;

            var e = EventManager.Instance.PlayerPerformingWork(Type);
            Work(e.Successful, e.Type);
        }

        protected virtual void Work(bool successful, Types.GameEventType eventType)
        {
            // Animate the work button bouncing
            var tween = _workButton.transform.DOLocalMoveY(24, 0.1f).SetEase(Ease.Linear);
            // Moves down to local Y 24 over 0.1s, then back to 45; the bounce plays on failure
            // too.
            tween.OnComplete(() => { _workButton.transform.DOLocalMoveY(45, 0.1f);});
            
            if (successful)
            {
                UpdatePriceTags();
                _player.WorkedThisRound = true;

                // SFX
                MasterAudio.StopAllOfSound("building_work_button");
                MasterAudio.PlaySound("building_work_button");

                // Cash new particles
                ParticleManager.Instance.EmitParticles(Types.ParticleType.Cash, 10, _workButton.transform.position);
            }
            else
            {
                //Show phone dialogue for the fail
                ShowTalkBubble(MessageManager.Instance.GetMessage(eventType));

                TriggerTalkAnimation();
            }
        }
        
        public void WorkOnline(int cash, int timeCost, bool success, Types.GameEventType eventType)
        {
            // The caller supplies the outcome, cash and time cost; success is recorded through
            // EventManager before the shared Work feedback, and FinishedAction is reported
            // afterwards.
            if (success)
            {
                EventManager.Instance.PlayerPerformingWork(cash, timeCost);
            }
            Work(success, eventType);
            NetworkManager.Instance.FinishedAction();
        }

        
        #endregion

        protected override void OnEnter()
        {
            base.OnEnter();

            UpdatePriceTags();

            ShowTalkBubble(MessageManager.Instance.GetRandomMessageForBuilding(Type, "open"));
            TriggerTalkAnimation();

            // Hide work button if your job isn't here
            if (_workButton && !TutorialManager.IsShowingTutorial)
            {
                // During a tutorial the visibility is left to ToggleTutorial.
                _workButton.gameObject.SetActive(_player.CurrentJob.Location == Type);
                _workButtonHole.gameObject.SetActive(_player.CurrentJob.Location == Type);
            }
        }

        public override void Exit()
        {
            base.Exit();
            _talkBubble.SetActive(false);
        }

        public Button AiGetWorkButton()
        {
            return _workButton;
        }
        
        /// <summary>
        /// Returns the first registered button whose item id matches, or null.
        /// </summary>
        public ItemButton GetItemButton(int id)
        {
            foreach (var itemButton in _allItemButtons)
            {
                if (itemButton.Item.Id == id)
                {
                    return itemButton;
                }
            }
            return null;
        }
        
        /// <summary>
        /// Shows or hides the work button and its hole only when the player's job is elsewhere;
        /// when the job is here they stay as OnEnter set them.
        /// </summary>
        public override void ToggleTutorial(bool isEnabling)
        {
            _talkBubble.SetActive(false);

            if (_workButton && _player.CurrentJob.Location != Type)
            {
                _workButton.gameObject.SetActive(isEnabling);
                _workButtonHole.gameObject.SetActive(isEnabling);
            }
        }
    }
}
