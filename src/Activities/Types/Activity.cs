using Players;
using Types;
using UnityEngine;
using CardData = Network.NetworkData.PlayerWeekData.CardData;

namespace Activities.Types
{
    /// <summary>
    /// One weekend card. Each effect is a Min..Max range that GetCardData rolls when the card is
    /// put in a player's hand.
    /// </summary>
    [CreateAssetMenu(menuName = "Indiana/Activity")]
    public class Activity : ScriptableObject
    {
        public int Id;
        /// <summary>
        /// Wealth tier 1 to 4 the card is drawn for; see ActivityManager.GetAvailableActivities.
        /// </summary>
        public int Tier;
        public ActivityCardType Type;
        public Sprite Image;
        public string Header;
        public string Body;

        public int MinCash;
        public int MaxCash;
        public int MinHappiness;
        public int MaxHappiness;
        public int MinFitness;
        public int MaxFitness;
        public int MinTime;
        public int MaxTime;

        /// <summary>
        /// Rolls every value between its Min and Max, both included. A card never takes more cash
        /// than the player holds.
        /// </summary>
        public CardData GetCardData(Player player)
        {
            var cardData = new CardData
            {
                Id = Id,
                Cash = Roll(MinCash, MaxCash),
                Happy = Roll(MinHappiness, MaxHappiness),
                Health = Roll(MinFitness, MaxFitness),
                Time = Roll(MinTime, MaxTime)
            };

            if (cardData.Cash < 0 && -cardData.Cash > player.Wallet.Funds)
            {
                cardData.Cash = -player.Wallet.Funds;
            }

            return cardData;
        }

        private static int Roll(int min, int max)
        {
            return min < max ? Random.Range(min, max + 1) : max;
        }
    }
}
