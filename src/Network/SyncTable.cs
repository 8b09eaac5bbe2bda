/*
 * Tracks which peers each peer has confirmed being in sync with, to tell when all players agree.
 * OnSync records that id has confirmed targetId. IsSynced is true once every peer's set holds
 * every other peer, and a peer is never required to confirm itself. Clear empties the sets but
 * keeps the peers, and Remove drops a peer from both sides.
 */
using System.Collections.Generic;
using Players;

namespace Network
{
    public class SyncTable
    {
        readonly Dictionary<string, HashSet<string>> _sets;
        readonly List<string> _peerIds;

        /// <summary>
        /// Duplicate player ids share one set but are listed twice in _peerIds.
        /// </summary>
        public SyncTable(List<Player> players)
        {
            var playerCount = players.Count;
            _sets = new Dictionary<string, HashSet<string>>(playerCount);
            _peerIds = new List<string>(playerCount);

            foreach (var player in players)
            {
                _sets[player.Id] = new HashSet<string>();
                _peerIds.Add(player.Id);
            }
        }

        public void Clear()
        {
            foreach (var set in _sets.Values)
            {
                set.Clear();
            }
        }

        public void Remove(string id)
        {
            _sets.Remove(id);
            _peerIds.Remove(id);
        }

        /// <summary>
        /// An id not passed to the constructor, or already removed, throws KeyNotFoundException.
        /// </summary>
        public void OnSync(string id, string targetId)
        {
            _sets[id].Add(targetId);
        }

        public bool IsSynced()
        {
            foreach (var id in _peerIds)
            {
                var otherIds = _sets[id];
                foreach (var targetId in _peerIds)
                {
                    if (otherIds.Contains(targetId) || id == targetId)
                        continue;

                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns each target that some peer has not yet confirmed, once, in first-found order.
        /// For example, with peers a, b, c where b has confirmed only a and the others have
        /// confirmed everyone, the result is [c]. With no peers, the result is empty.
        /// </summary>
        public List<string> GetUnsyncedIds()
        {
            var outList = new List<string>();
            foreach (var id in _peerIds)
            {
                var otherIds = _sets[id];
                foreach (var targetId in _peerIds)
                {
                    if (otherIds.Contains(targetId) || id == targetId || outList.Contains(targetId))
                        continue;

                    outList.Add(targetId);
                }
            }

            return outList;
        }
    }
}
