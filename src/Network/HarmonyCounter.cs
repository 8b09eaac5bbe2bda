/*
 * Tracks which ids have been marked through Set, without duplicates. AreHarmonized reports true
 * once that count reaches one less than the player total. Clear empties the set.
 */
namespace Network
{
    using System.Collections.Generic;

    public class HarmonyCounter
    {
        public void Clear()
        {
            this._harmonized.Clear();
        }

        public void Set(string id)
        {
            if (!this._harmonized.Contains(id))
            {
                this._harmonized.Add(id);
            }
        }

        public bool IsHarmonized(string id)
        {
            return this._harmonized.Contains(id);
        }

        /// <summary>
        /// For 4 players, 3 marked ids are enough. When totalPlayers is 0 or 1, the threshold is at
        /// most 0, so an empty set already passes.
        /// </summary>
        public bool AreHarmonized(int totalPlayers)
        {
            return this._harmonized.Count >= totalPlayers - 1;
        }

        private readonly HashSet<string> _harmonized = new HashSet<string>();
    }
}
