using System.Collections.Generic;
using UnityEngine;
namespace Players
{
    /// <summary>
    /// Keeps the players twice: a list whose index is the turn order and a dictionary keyed by Id.
    /// Every change has to update both so they hold the same players.
    /// </summary>
    public class PlayerShepherd : MonoBehaviour
    {
        private List<Player> _players = new List<Player>();
        private readonly Dictionary<string, Player> _playerDict = new Dictionary<string, Player>();

        public void AddPlayer(Player player)
        {
            // Dictionary.Add throws on a duplicate Id before the list takes the player, so the two
            // collections stay in step.
            _playerDict.Add(player.Id, player);
            _players.Add(player);
        }

        public void SetPlayers(List<Player> players)
        {
            _players.Clear();
            _playerDict.Clear();

            _players.AddRange(players);

            foreach (var player in players)
            {
                // A duplicate Id throws here, partway through, leaving the list fully filled and
                // the dictionary only partly filled.
                _playerDict.Add(player.Id, player);
            }
        }

        public bool HasPlayerWithId(string id)
        {
            return _playerDict.ContainsKey(id);
        }

        /// <summary>
        /// Throws KeyNotFoundException for an unknown id. After the removal, the later players have
        /// their Order renumbered to close the gap.
        /// </summary>
        public void RemovePlayer(string id)
        {
            _players.Remove(_playerDict[id]);
            _playerDict.Remove(id);

            for (var index = 0; index < _players.Count; index++)
            {
                _players[index].Order = index;
            }
        }

        public Player GetPlayer(string id)
        {
            return _playerDict[id];
        }

        /// <summary>
        /// The order is the list index, so an order outside 0..Count-1 throws.
        /// </summary>
        public Player GetPlayerByOrder(int order)
        {
            return _players[order];
        }

        public int GetPlayerCount()
        {
            return _players.Count;
        }

        public List<Player> GetPlayers()
        {
            // Returns a copy, so callers can't reorder or resize the turn list.
            return new List<Player>(_players);
        }

        /// <summary>
        /// Rotates the turn order so the given player comes first while the cyclic order is kept.
        /// With A,B,C,D and C first, the result is C,D,A,B, with Order renumbered 0..3. This
        /// assumes each Order matches its list index.
        /// </summary>
        public void SetFirstPlayer(string id)
        {
            var currentOrder = _playerDict[id].Order;
            var newPlayerList = new List<Player>(_players.Count);

            for (var index = 0; index < _players.Count; index++)
            {
                var player = _players[currentOrder];
                player.Order = index;
                newPlayerList.Add(player);
                // Wraps from the last index back to 0.
                currentOrder = currentOrder == _players.Count - 1 ? 0 : currentOrder + 1;
            }

            _players = newPlayerList;
        }

        public Player GetMe()
        {
            foreach (var player in _players)
            {
                if (player.IsMe)
                {
                    return player;
                }
            }

            return null;
        }

        public void Clear()
        {
            _players.Clear();
            _playerDict.Clear();
        }
    }
}
