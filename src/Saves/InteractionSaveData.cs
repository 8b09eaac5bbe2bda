/*
 * Serializable record of one week's interactions: a closed building type, plague-hit buildings,
 * bought hexes and zombies.
 */
using System;
using Level;

namespace Saves
{
    [Serializable]
    public class InteractionSaveData
    {
        public int ClosedBuildingType;
        public int[] PlagueAffectedBuildings;
        public int[] BoughtHexesIds;
        public string[] BoughtHexesValues;
        public ZombieData[] ZombieData;
    }
}
