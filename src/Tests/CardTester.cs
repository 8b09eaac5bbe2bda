/*
 * Fills a scroll view with one card per configured Activity. Each card's data is built for a
 * throwaway player with 1000 funds, 700 happiness and 500 health. Start then scrolls the view to
 * its left edge.
 */
using Activities;
using Activities.Types;
using Network.NetworkData;
using Players;
using UnityEngine;
using UnityEngine.UI;

namespace Tests
{
    public class CardTester : MonoBehaviour
    {
        public RectTransform ScrollViewContent;
        public ActivityCard CardPrefab;
        public Activity[] Activities;

        private ScrollRect _scrollRect;

        private void Awake() {
            // Setup dummy player
            Player dummyPlayer = new Player();
            dummyPlayer.Wallet.AddFunds(1000);
            dummyPlayer.Happiness.AddScore(700);
            dummyPlayer.Health.AddScore(500);

            _scrollRect = GetComponentInChildren<ScrollRect>();

            foreach (var activity in Activities) {
                var cardData = activity.GetCardData(dummyPlayer);

                // Each card is parented under the scroll content, named after its activity, and
                // activated even if the prefab is inactive.
                var card = Instantiate<ActivityCard>(CardPrefab, ScrollViewContent);
                card.gameObject.SetActive(true);
                card.gameObject.name = activity.name;

                card.LoadCardData(activity, cardData);

                // The rotation is reset to zero Euler angles after parenting, whatever rotation
                // the prefab or parent gives.
                card.transform.rotation = Quaternion.Euler(Vector3.zero);
            }
        }

        private void Start() {
            // Set in Start, after Awake has added every card, so position 0 applies to the filled
            // content.
            _scrollRect.horizontalNormalizedPosition = 0f;
        }
    }
}
