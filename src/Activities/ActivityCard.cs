/*
 * Shows one activity card in the UI. LoadCardData takes an Activity definition and that week's
 * network CardData, fills localization parameters for victory, burglary and investment cards, and
 * picks background sprites by card type. It then shows up to two effect badges, filled left first
 * and then right, in the order time, cash, happiness, fitness. The stored effect values are
 * exposed through read-only properties, FlipCard and SetBack control the back face, and
 * UpdateCashValueForMuggingHack patches the cash badge after loading.
 */
using System;
using Activities.Types;
using I2.Loc;
using Network;
using Types;
using UnityEngine;
using UnityEngine.UI;

namespace Activities
{
    public class ActivityCard : MonoBehaviour
    {
        [SerializeField] Image _imageBackground;
        [SerializeField] Image _image;
        [SerializeField] Image _background;
        [SerializeField] Image _backside;
        [SerializeField] Localize _header;
        [SerializeField] Localize _body;
        [SerializeField] LocalizationParamsManager _headerParams;
        [SerializeField] LocalizationParamsManager _bodyParams;
        [SerializeField] Image _bonusLeft;
        [SerializeField] Image _bonusRight;
        [SerializeField] TMPro.TextMeshProUGUI _bonusLeftLabel;
        [SerializeField] TMPro.TextMeshProUGUI _bonusRightLabel;
        [SerializeField] Sprite _positiveBackground;
        [SerializeField] Sprite _neutralBackground;
        [SerializeField] Sprite _negativeBackground;
        [SerializeField] Sprite _positiveImageBackground;
        [SerializeField] Sprite _neutralImageBackground;
        [SerializeField] Sprite _negativeImageBackground;
        [SerializeField] Sprite _timeSprite;
        [SerializeField] Sprite _cashSprite;
        [SerializeField] Sprite _happinessSprite;
        [SerializeField] Sprite _fitnessSprite;

        /// <summary>
        /// These read backing fields that only LoadCardData and the mugging method assign, so they
        /// are 0 before a card is loaded.
        /// </summary>
        public int CardId           { get { return _cardId; } }
        public int Time             { get { return _timeValue; } }
        public int Cash             { get { return _cashValue; } }
        public int Happiness        { get { return _happinessValue; } }
        public int Fitness          { get { return _fitnessValue; } }
        public ActivityCardType Type { get { return _type; } }

        private int _cardId;
        private int _timeValue;
        private int _cashValue;
        private int _happinessValue;
        private int _fitnessValue;
        private ActivityCardType _type;

        // This is a total hack for weird limitations in my understanding of the network layer.
        // PlayerWeekData has a list of arrays for activities, and each array is put into Activities.Types.Activity,
        // so there's no ability to reference a specific array other than by copying and passing its info.
        public void UpdateCashValueForMuggingHack(int newCashValue) {
            _cashValue = newCashValue;
            // A negative value is written to the left badge label, while zero or a positive value
            // hides the left badge and its label entirely.
            if (_cashValue < 0) {
                _bonusLeftLabel.text = _cashValue.ToString();
            } else {
                _bonusLeftLabel.gameObject.SetActive(false);
                _bonusLeft.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Unknown card types fall back to the neutral sprites, the same as Neutral.
        /// </summary>
        void LoadCardVisuals(Activity data)
        {
            _type = data.Type;
            _image.sprite = data.Image;
            _header.Term = data.Header;
            _body.Term = data.Body;

            switch (data.Type)
            {
                case ActivityCardType.Positive:
                    _background.sprite = _positiveBackground;
                    _imageBackground.sprite = _positiveImageBackground;
                    break;

                case ActivityCardType.Negative:
                    _background.sprite = _negativeBackground;
                    _imageBackground.sprite = _negativeImageBackground;
                    break;

                case ActivityCardType.Neutral:
                    _background.sprite = _neutralBackground;
                    _imageBackground.sprite = _neutralImageBackground;
                    break;
                default:
                    _background.sprite = _neutralBackground;
                    _imageBackground.sprite = _neutralImageBackground;
                    break;
            }
        }

        /// <summary>
        /// Does the same as LoadCardVisuals but leaves the header and body localization terms
        /// unchanged.
        /// </summary>
        public void LoadCardImages(Activity data) {
            _type = data.Type;
            _image.sprite = data.Image;

            switch (data.Type)
            {
                case ActivityCardType.Positive:
                    _background.sprite = _positiveBackground;
                    _imageBackground.sprite = _positiveImageBackground;
                    break;
                case ActivityCardType.Negative:
                    _background.sprite = _negativeBackground;
                    _imageBackground.sprite = _negativeImageBackground;
                    break;
                case ActivityCardType.Neutral:
                    _background.sprite = _neutralBackground;
                    _imageBackground.sprite = _neutralImageBackground;
                    break;
                default:
                    _background.sprite = _neutralBackground;
                    _imageBackground.sprite = _neutralImageBackground;
                    break;
            }
        }

        public void SetBodyParams(string paramName, string paramValue) {
            _bodyParams.SetParameterValue(paramName, paramValue);
        }

        public void LoadCardData(Activity activity, Network.NetworkData.PlayerWeekData.CardData cardData)
        {
            // All four effect values are reset first, so any effect skipped by the two-badge limit
            // below reads as 0 through its property.
            _cardId = cardData.Id;
            _timeValue = 0;
            _cashValue = 0;
            _happinessValue = 0;
            _fitnessValue = 0;

            if (activity is VictoryActivity) {
                // For victory cards, the Special number fills the PLAYER parameter in both header
                // and body.
                _headerParams.SetParameterValue("PLAYER", cardData.Special.ToString());
                _bodyParams.SetParameterValue("PLAYER", cardData.Special.ToString());
            } else if (activity is BurglarizedActivity) {
                BurglarizedActivity burglarized = (BurglarizedActivity)activity;
                _bodyParams.SetParameterValue("APPLIANCE", burglarized.Item);
            } else if (activity is InvestmentActivity) {
                // For investment cards, Special is the starting money, Cash is the current money
                // and Special2 is the change.
                int startingMoney = cardData.Special;
                int currentMoney = cardData.Cash;
                int difference = cardData.Special2;

                _bodyParams.SetParameterValue("CASH", "$" + startingMoney);
                _bodyParams.SetParameterValue("CASH2", "$" + currentMoney);

                if (difference > 0) {
                    // The Type is set on the passed activity before LoadCardVisuals runs, so the
                    // background follows the sign of the change.
                    activity.Type = ActivityCardType.Positive;
                    int gain = (currentMoney - startingMoney);
                    if (gain == 0) {
                        // A zero gain is replaced by 1 so the multiplier division cannot divide by
                        // zero.
                        gain = 1;
                    }
                    // Integer division, e.g. start 100, current 150, change 200 gives gain 50 and
                    // multiplier 4, shown as "4 x $50 = $200".
                    int multiplier = difference / gain;
                    _bodyParams.SetParameterValue("CASH3", $"{multiplier} x ${gain} = ${difference}");
                    // This raises the cash shown on the badge below: with start 100, current 150
                    // and change 200, Cash becomes 150 + (200 - 50) = 300.
                    cardData.Cash = cardData.Cash + (difference - gain);
                }else if(difference < 0) {
                    activity.Type = ActivityCardType.Negative;
                    _bodyParams.SetParameterValue("CASH3", $"{difference}");
                } else {
                    activity.Type = ActivityCardType.Neutral;
                    _bodyParams.SetParameterValue("CASH3", $"{difference}");
                }
            }

            // Runs after the investment branch so that any Type change made there is reflected.
            LoadCardVisuals(activity);

            // Both badges and labels are hidden and cleared first, so a reused card shows no badge
            // from its previous data.
            _bonusLeft.gameObject.SetActive(false);
            _bonusRight.gameObject.SetActive(false);

            _bonusLeftLabel.text = "";
            _bonusRightLabel.text = "";

            _bonusLeftLabel.gameObject.SetActive(false);
            _bonusRightLabel.gameObject.SetActive(false);

            // Counts the badges shown so far: the first effect goes to the left slot, the second
            // to the right, and there are never more than two.
            int totalEffects = 0;
            _timeValue = cardData.Time;
            // Time gets a badge only when negative, while the other effects get one whenever they
            // are nonzero.
            if (_timeValue < 0)
            {
                SetCostVariable(_timeSprite, totalEffects == 0, _timeValue);
                totalEffects++;
            }

            _cashValue = cardData.Cash;
            if (_cashValue != 0)
            {
                SetCostVariable(_cashSprite, totalEffects == 0, _cashValue);
                totalEffects++;
            }

            // Happiness and fitness are read only while a slot is free. For example, time -2 with
            // cash -10 fills both slots, so neither value is shown or stored.
            if (totalEffects < 2)
            {
                _happinessValue = cardData.Happy;
                if (_happinessValue != 0)
                {
                    SetCostVariable(_happinessSprite, totalEffects == 0, _happinessValue);
                    totalEffects++;
                }
            }

            if (totalEffects < 2)
            {
                _fitnessValue = cardData.Health;
                if (_fitnessValue != 0)
                {
                    // Fitness is the last candidate, so the count is not incremented after it.
                    SetCostVariable(_fitnessSprite, totalEffects == 0, _fitnessValue);
                }
            }
        }

        /// <summary>
        /// isLeft picks the slot, then the badge and its label are activated, given the sprite, and
        /// given the signed value as text.
        /// </summary>
        void SetCostVariable(Sprite sprite, bool isLeft, int cost)
        {
            if (isLeft)
            {
                _bonusLeft.gameObject.SetActive(true);
                _bonusLeftLabel.gameObject.SetActive(true);

                _bonusLeft.sprite = sprite;
                _bonusLeftLabel.text = cost.ToString();
            }
            else
            {
                _bonusRight.gameObject.SetActive(true);
                _bonusRightLabel.gameObject.SetActive(true);

                _bonusRight.sprite = sprite;
                _bonusRightLabel.text = cost.ToString();
            }
        }

        public void FlipCard(bool faceUp)
        {
            // The back image is active when the card is face down, covering the front.
            _backside.gameObject.SetActive(!faceUp);
        }

        public void SetBack(Sprite back)
        {
            _backside.sprite = back;
        }
    }
}
