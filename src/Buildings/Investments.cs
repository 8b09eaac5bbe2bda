/*
 * Runs an investment screen that charts one investment's price over a fixed seven-week window and
 * lets the player buy it. Awake gives each button its list index and a link back to this screen,
 * then caches the bar images, week-label texts and label shadows by index. Selecting a button
 * stores the chosen index and item, highlights that button and redraws the chart. A purchase goes
 * through the EventManager, and BuyingInvestment turns the returned success flag and event type
 * into animations, a talk bubble and a checkmark. The online path replays a purchase with a given
 * cash amount, then calls FinishedAction on the NetworkManager.
 */
using DG.Tweening;
using Events;
using Inputs;
using I2.Loc;
using Investments;
using Level;
using Network;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using System.Collections.Generic;

using Types;
using TMPro;
using InvestmentItem = Items.InvestmentItem;

namespace Buildings
{
    public class Investments : WorkBuilding
    {
        /// <summary>
        /// Anchored Y values for the bars: PylonDisabled parks a bar for a week not yet reached,
        /// PylonLowest is the height for a price equal to the base price, and PylonHeight is the
        /// extra rise up to five times the base price.
        /// </summary>
        private const float PylonDisabled = -187.0f;
        private const float PylonLowest = -143.5f;
        private const float PylonHeight = 133.21f;
        
        [SerializeField] private Button _goToBankButton;
        [SerializeField] private Localize _investmentHeader;
        
        [SerializeField] Sprite _newPylon;
        [SerializeField] Sprite _oldPylon;
        [SerializeField] Sprite _disabledPylon;
        
        [SerializeField] private Color _greyColor;
        [SerializeField] private List<InvestmentButton> _investmentButtons;
        public List<InvestmentButton> InvestmentButtons => _investmentButtons;
        
        [SerializeField] private List<Localize> _weekLabels;
        /// <summary>
        /// Awake appends one text per week label, so indexes match _weekLabels only when this list
        /// starts empty in the inspector.
        /// </summary>
        [SerializeField] private List<TextMeshProUGUI> _weekLabelTexts;
        
        [SerializeField] private List<TextMeshProUGUI> _pylonLabels;
        [SerializeField] private List<RectTransform> _pylons;

        private InvestmentManager _investmentManager;
        
        private InvestmentItem _selectedInvestment;
        /// <summary>
        /// NextInvestment and PrevInvestment also move this index, but they do not update
        /// _selectedInvestment.
        /// </summary>
        private int _currentSelectedInvestmentIndex;

        private List<Image> _pylonImages;
        /// <summary>
        /// Each entry is the TextMeshProUGUI on the parent of the pylon label with the same index.
        /// </summary>
        private List<TextMeshProUGUI> _pylonLabelShadows = new List<TextMeshProUGUI>();
        
        private int _maxProfit;
        private int _minProfit;


        void Awake()
        {
            base.Awake();
            // Needs an object tagged "Level" that carries a LevelManager when Awake runs.
            _investmentManager = GameObject.FindGameObjectWithTag("Level").GetComponent<LevelManager>().InvestmentManager;
            
            for (int i = 0; i < InvestmentButtons.Count; i++)
            {
                // Id equals the list position, so OnInvestmentSelect(button.Id) can index straight
                // back into this list.
                InvestmentButtons[i].Id = i;
                InvestmentButtons[i].Investments = this;
            }
            
            _pylonImages = new List<Image>(_pylons.Count);
            foreach (RectTransform rectTransform in _pylons)
            {
                _pylonImages.Add(rectTransform.GetComponent<Image>());
            }

            foreach (Localize localize in _weekLabels)
            {
                _weekLabelTexts.Add(localize.GetComponent<TextMeshProUGUI>());
            }
            
            foreach (TextMeshProUGUI pylonLabel in _pylonLabels)
            {
                _pylonLabelShadows.Add(pylonLabel.transform.parent.GetComponent<TextMeshProUGUI>());
            }
        }

        void Start()
        {
            base.Start();
            
            _exitButton.onClick.AddListener(Exit);
            _goToBankButton.onClick.AddListener(() => OnSwitchBuildingClicked(BuildingType.Bank));
            
            foreach (InvestmentButton investmentButton in _investmentButtons)
            {
                investmentButton.Button.onClick.AddListener(OnBuyButtonClicked);
            }

            // Loops the "Tickets" animation on track 1 of the portrait.
            _characterPortrait.AnimationState.SetAnimation(1, "Tickets", true);
        }

        ////////////
        //
        // FUNCTIONS
        //
        ////////////
        
        private void UpdatePylonData(InvestmentItem investment)
        {
            int currentWeek = _investmentManager.CurrentWeek;
            // Up to week 7 the window starts at week 1; after that it shows the last seven weeks.
            // Week 5 gives minWeek 1 and deltaWeek 5; week 12 gives minWeek 6 and deltaWeek 7.
            int minWeek = currentWeek < 8 ? 1 : currentWeek - 6;

            int deltaWeek = currentWeek - minWeek + 1;
            
            int basePrice = investment.Price;
            // Prices above five times the base are clamped, in both the label and the bar height.
            float maxPrice = basePrice * 5;

            // Index 0 of the returned array is taken as minWeek, and deltaWeek entries are read.
            int[] investmentPrices = _investmentManager.GetInvestmentPrices(investment, minWeek, currentWeek);
            
            for (int i = 0; i < deltaWeek; i++)
            {
                int tempPrice = (int)Mathf.Min(investmentPrices[i], maxPrice);
                string priceLabel = $"${tempPrice}";
                
                _pylonLabelShadows[i].gameObject.SetActive(true);
                _pylonLabels[i].text = priceLabel;
                _pylonLabelShadows[i].text = priceLabel;
                _weekLabelTexts[i].color = Color.black;
                // Subtracting the float maxPrice makes this a float division. With base 100 and a
                // price of 300: 200 / 400 = 0.5, 0.5 * 133.21 - 143.5 ≈ -76.9. A price below the
                // base puts the bar under PylonLowest.
                float pylonPos = (tempPrice - basePrice) / (maxPrice - basePrice) * PylonHeight + PylonLowest;
                _pylons[i].DOAnchorPosY(pylonPos, 0.4f);

                // Earlier weeks get the old sprite and their week number. The last drawn slot is
                // the current week and gets the new sprite and the "k_ui_now" term.
                if (i < deltaWeek - 1)
                {
                    // Disabling the Localize component stops it from replacing the plain week
                    // number.
                    _weekLabels[i].enabled = false;
                    _weekLabels[i].gameObject.SetActive(true);
                    _pylonImages[i].sprite = _oldPylon;
                    _weekLabelTexts[i].text = (i + minWeek).ToString();
                }
                else
                {
                    _weekLabels[i].enabled = true;
                    _pylonImages[i].sprite = _newPylon;
                    _weekLabels[i].Term = "k_ui_now";
                }
            }

            
            
            // The remaining slots, up to the fixed count of seven, become greyed future weeks with
            // parked bars. Every cached list therefore needs at least seven entries.
            for(int i = deltaWeek; i < 7; i++)
            {
                _pylonImages[i].sprite = _disabledPylon;
                _pylonLabelShadows[i].gameObject.SetActive(false);
                _pylons[i].DOAnchorPosY(PylonDisabled, 0.4f);
                
                _weekLabels[i].enabled = false;
                _weekLabelTexts[i].color = _greyColor;
                _weekLabelTexts[i].text = (i + minWeek).ToString();
            }
        }
        
        private void OnBuyButtonClicked()
        {
            // The returned GameEvent's Successful and Type fields decide the feedback.
            GameEvent gameEvent = EventManager.Instance.PlayerInvesting(_selectedInvestment);
            BuyingInvestment(gameEvent.Successful, gameEvent.Type);
        }

        private void BuyingInvestment(bool successful, GameEventType eventType)
        {
            if (successful)
            {
                TriggerActionAnimation();

                ShowTalkBubble(MessageManager.Instance.GetRandomMessageForBuilding(Type, "buy"), true);
                // Ticks the button at the current index. OnEnter rebuilds all checkmarks from the
                // player's investments.
                InvestmentButtons[_currentSelectedInvestmentIndex].Checkmark.gameObject.SetActive(true);
            }
            else
            {
                TriggerTalkAnimation();

                // An investment the player already owns gets its own message; any other failure
                // gets a random "no" line.
                if (eventType == GameEventType.AlreadyHasInvestment)
                {
                    ShowTalkBubble(MessageManager.Instance.GetMessage(eventType), true);
                }
                else
                {
                    ShowTalkBubble(MessageManager.Instance.GetRandomMessageForBuilding(Type, "no"), true);
                }
            }
        }

        /// <summary>
        /// After an optional record of the purchase, the button whose investment Id matches is
        /// clicked visually and selected, so the checkmark index points at this item. If no button
        /// matches, the previous selection stays.
        /// </summary>
        public void BuyingInvestmentOnline(InvestmentItem item, int cash, bool success, GameEventType eventType)
        {
            if (success)
            {
                EventManager.Instance.PlayerInvesting(item, cash);
            }
            
            foreach (var button in _investmentButtons)
            {
                if (item.Id == button.Investment.Id)
                {
                    button.ButtonEffects.TriggerClickEffect();
                    
                    OnInvestmentSelect(button.Id);
                    break;
                }
            }
            BuyingInvestment(success, eventType);
            NetworkManager.Instance.FinishedAction();
        }
        
        /// <summary>
        /// All buttons are reset to 75% alpha with their default sprite. Then the chosen one gets
        /// full alpha and its disabled-state sprite as a highlight.
        /// </summary>
        public void OnInvestmentSelect(int investmentIndex)
        {
            InvestmentButton investmentButton = _investmentButtons[investmentIndex];
            InvestmentItem investment = investmentButton.Investment;
            _currentSelectedInvestmentIndex = investmentIndex;
            
            _selectedInvestment = investment;
            _investmentHeader.Term = _selectedInvestment.Name;
            
            foreach (InvestmentButton button in InvestmentButtons)
            {
                button.Image.color = new Color(1.0f, 1.0f, 1.0f, 0.75f);
                button.Image.sprite = button.DefaultSprite;
            }
            
            investmentButton.Image.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
            investmentButton.Image.sprite = investmentButton.Button.spriteState.disabledSprite;

            UpdatePylonData(investment);
        }

        protected override void OnEnter()
        {
            base.OnEnter();

            // Always charts the first investment on entry. Only with mouse input is it also
            // selected, which otherwise leaves _selectedInvestment unchanged.
            UpdatePylonData(_investmentButtons[0].Investment);
            
            for (int i = 0; i < InvestmentButtons.Count; i++)
            {
                bool hasInvestment = _player.PlayerInvestments.HasInvestment(InvestmentButtons[i].Investment.Id);
                InvestmentButtons[i].Checkmark.gameObject.SetActive(hasInvestment);
            }

            if(InputOverlord.MouseEnabled) OnInvestmentSelect(0);
        }

        public void NextInvestment()
        {
            // Wraps around: with four buttons, index 3 goes to 0. This only moves UI focus through
            // InputOverlord; it does not call OnInvestmentSelect.
            _currentSelectedInvestmentIndex = _currentSelectedInvestmentIndex == _investmentButtons.Count - 1 ? 0 : _currentSelectedInvestmentIndex + 1;
            InputOverlord.Instance.SetSelectedGameObject(InvestmentButtons[_currentSelectedInvestmentIndex].gameObject);
        }

        public void PrevInvestment()
        {
             _currentSelectedInvestmentIndex = _currentSelectedInvestmentIndex == 0 ? _investmentButtons.Count - 1 : _currentSelectedInvestmentIndex - 1;
             InputOverlord.Instance.SetSelectedGameObject(InvestmentButtons[_currentSelectedInvestmentIndex].gameObject);
        }

        /// <summary>
        /// Matches on investment Id and returns null when no button carries the selected
        /// investment.
        /// </summary>
        public Button GetSelectedButton()
        {
            foreach (InvestmentButton investmentButton in InvestmentButtons)
            {
                if (investmentButton.Investment.Id == _selectedInvestment.Id)
                {
                    return investmentButton.Button;
                }
            }
            return null;
        }
    }
}
