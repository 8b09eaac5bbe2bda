/*
 * Serializable containers for data sent over the network: per-player lists of card data, a wrapper
 * around a list of network players, and avatar choices keyed by a string id.
 */
using System;
using System.Collections.Generic;
using Network.Photon;

namespace Network.NetworkData
{
    [Serializable]
    public class PlayerHexDataList
    {
        public List<PlayerHexData> HexData;

        /// <summary>
        /// Fills the list with playerCount empty entries, each with PlayerId zero and no cards, so
        /// slots 0 to playerCount-1 can be indexed at once; a count of zero gives an empty list and
        /// a negative count throws.
        /// </summary>
        public PlayerHexDataList(int playerCount)
        {
            HexData = new List<PlayerHexData>(playerCount);
            for (var i = 0; i < playerCount; i++)
            {
                HexData.Add(new PlayerHexData());
            }
        }
    }

    [Serializable]
    public class PlayerHexData
    {
        public ulong PlayerId;
        public List<PlayerWeekData.CardData> CardData = new List<PlayerWeekData.CardData>();
    }

    [Serializable]
    public class NetworkPlayerContainer
    {
        public List<NetworkPlayer> NetworkPlayers;

        public NetworkPlayerContainer()
        {
        }

        public NetworkPlayerContainer(List<NetworkPlayer> players)
        {
            NetworkPlayers = players;
        }
    }

    [Serializable]
    public class AvatarInfo
    {
        public string Id;
        public int Avatar;

        public AvatarInfo(string id, int avatar)
        {
            Id = id;
            Avatar = avatar;
        }

        public AvatarInfo()
        {
            
        }
    }

    [Serializable]
    public class AvatarInfoContainer
    {
        public List<AvatarInfo> AvatarInfo;
    }
}
