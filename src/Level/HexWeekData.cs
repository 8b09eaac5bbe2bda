/*
 * Holds the per-week effects bought through special hexes in two shapes. HexWeekData is a
 * serializable form with plain lists, and InteractionWeekData is the working form, which keys
 * bought hexes by hex id with the owning player's id. InteractionWeekData.Add merges one working
 * record into another, and Clear resets a record so it can be reused. ZombieData records one
 * planned zombie theft against one player.
 */
using System.Collections.Generic;
using Types;
using UnityEngine;

namespace Level
{
    [System.Serializable]
    public class HexWeekData
    {
        /// <summary>
        /// None means no building is closed that week.
        /// </summary>
        public BuildingType CloseBuildingType = BuildingType.None;
        public List<int> BoughtHexes = new List<int>();
        public List<ZombieData> ZombieData;
        public List<BuildingType> PlagueAffectedBuildings;

        public HexWeekData()
        {
        }
    }

    [System.Serializable]
    public class ZombieData
    {
        public string AffectedPlayerId;
        public HexType ZombieType;
        public int Value;
        public bool PetWillCancel;

        public ZombieData(string playerId, HexType hexType, int itemId, bool petWillCancel)
        {
            AffectedPlayerId = playerId;
            ZombieType = hexType;
            // PlayerBoughtHex passes an item id here for a ZombieStealItem theft and -1 for any
            // other kind.
            Value = itemId;
            PetWillCancel = petWillCancel;
        }
    }

    public class InteractionWeekData
    {
        public BuildingType ClosedBuildingType = BuildingType.None;
        public readonly List<BuildingType> PlagueAffectedBuildings = new List<BuildingType>(5);
        /// <summary>
        /// Maps hex id to the buying player's id; an empty string marks a hex known to be bought
        /// whose owner is not yet known.
        /// </summary>
        public readonly Dictionary<int, string> BoughtHexes = new Dictionary<int, string>(6);
        public readonly List<ZombieData> ZombieCrimeWaveData = new List<ZombieData>(3);

        public void Clear()
        {
            ClosedBuildingType = BuildingType.None;
            PlagueAffectedBuildings.Clear();
            BoughtHexes.Clear();
            ZombieCrimeWaveData.Clear();
        }

        public void Add(InteractionWeekData newData)
        {
            // A None closure in the incoming data never erases a closure already set, while a
            // non-None one replaces it.
            if (newData.ClosedBuildingType != BuildingType.None)
            {
                ClosedBuildingType = newData.ClosedBuildingType;
            }

            // Lists are appended without removing duplicates, so the same building or player can
            // appear more than once.
            PlagueAffectedBuildings.AddRange(newData.PlagueAffectedBuildings);
            ZombieCrimeWaveData.AddRange(newData.ZombieCrimeWaveData);

            foreach (KeyValuePair<int, string> boughtHex in newData.BoughtHexes)
            {
                int key = boughtHex.Key;
                if (BoughtHexes.ContainsKey(key))
                {
                    // An existing entry keeps its owner unless that owner is empty, in which case
                    // the incoming owner fills it in; e.g. key 73 holding "" here and "p2"
                    // incoming becomes "p2".
                    if (BoughtHexes[key] == "")
                    {
                        BoughtHexes[key] = newData.BoughtHexes[key];
                    }
                }
                else
                {
                    BoughtHexes.Add(key, boughtHex.Value);
                }
            }
        }
    }
}
