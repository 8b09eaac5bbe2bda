/*
 * Offers the apartment tier the player does not live in: on entry it shows that tier's animation
 * and rent price, and the rent button asks the event manager to rent it. On success the screen
 * closes, opens the new tier's building menu and pays any rent due. On failure it shows the
 * failure message in a talk bubble. RentOnline applies a networked outcome the same way and then
 * reports the action finished.
 */
using DG.Tweening;
using Events;
using Level;
using Network;
using TMPro;
using Types;
using UnityEngine;
using UnityEngine.UI;
using Button = UnityEngine.UI.Button;

namespace Buildings
{
    public class RentableApartment : Building
    {
        [SerializeField] private Button _rentButton;
        [SerializeField] private Sprite _crappyApartment;
        [SerializeField] private Sprite _fancyApartment;
        [SerializeField] private TextMeshProUGUI _rentPrice;
        public Spine.Unity.SkeletonGraphic CrappySpine;
        public Spine.Unity.SkeletonGraphic FancySpine;

        public Button RentButton => _rentButton;

        /// <summary>
        /// The tier on offer, set in OnEnter and read by the rent handlers, so OnEnter must run
        /// before any rent click.
        /// </summary>
        private BuildingType _buildingType;

        private void Start()
        {
            _exitButton.onClick.AddListener(Exit);
            RentButton.onClick.AddListener(OnRentButtonClicked);
            base.Start();
        }

        protected override void OnEnter()
        {
            base.OnEnter();
            // A cheap tenant is offered fancy housing; any other current type is offered cheap
            // housing.
            if (_player.CurrentApartment.BuildingType == BuildingType.CheapHousing)
            {
                _buildingType = BuildingType.FancyHousing;
                FancySpine.gameObject.SetActive(true);
                CrappySpine.gameObject.SetActive(false);
            }
            else
            {
                _buildingType = BuildingType.CheapHousing;
                FancySpine.gameObject.SetActive(false);
                CrappySpine.gameObject.SetActive(true);
                // Track 1 is cleared first so the one-shot Trash animation restarts on every
                // visit.
                CrappySpine.AnimationState.ClearTrack(1);
                CrappySpine.AnimationState.SetAnimation(1, "Trash", false);
            }

            _talkBubble.SetActive(false);
            var apartment = BuildingManager.GetApartment(_buildingType);
            // The rent is shown with a dollar prefix, so a rent of 500 reads "$500".
            _rentPrice.text = "$" + apartment.Rent;
            gameObject.SetActive(true);
        }

        public override void ToggleTutorial(bool isEnabling)
        {
        }

        private void OnRentButtonClicked()
        {
            var apartment = BuildingManager.GetApartment(_buildingType);
            var gameEvent = EventManager.Instance.PlayerRentingApartment(apartment);
            Rent(gameEvent.Successful, gameEvent.Type);
            
        }

        private void Rent(bool successful, GameEventType eventType)
        {
            RentButton.transform.DOLocalMoveY(19f, 0.1f).SetEase(Ease.Linear).OnComplete(() =>
            {
                RentButton.transform.DOLocalMoveY(39f, 0.1f);
            });
            if (successful)
            {
                // The offer screen hides itself before opening the menu of the newly rented tier,
                // and rent is paid only when some is due.
                gameObject.SetActive(false);
                BuildingManager.GetBuildingMenu(_buildingType).OpenBuilding(_player);
                if (_player.Rent.DueRent > 0)
                {
                    _player.Rent.PayRent();
                }
            }
            else
            {
                ShowTalkBubble(MessageManager.Instance.GetMessage(eventType), true);
            }
        }

        /// <summary>
        /// The apartment charged comes from the buildingType argument, while Rent opens the menu
        /// for the tier stored by OnEnter.
        /// </summary>
        public void RentOnline(BuildingType buildingType, int rent, int timeCost, bool successful, GameEventType eventType)
        {
            if (successful)
            {
                var apartment = BuildingManager.GetApartment(buildingType);
                EventManager.Instance.PlayerRentingApartment(apartment, rent, timeCost);
            }
            Rent(successful, eventType);
            NetworkManager.Instance.FinishedAction();
        }
    }
}
