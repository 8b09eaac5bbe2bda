/*
 * Serializable top-level save record. It holds a version number, the game settings, an array of
 * player records and two weeks of interaction data.
 */
using System;

namespace Saves
{
    [Serializable]
    public class SaveGameData
    {
        // Game data
        public int Version;
        public int PetSeed;
        public int CurrentPlayer;
        public int CurrentWeek;
        public int GameLength;
        public int TimeLimit;
        public bool Competitive;
        public string Ai;
        public int[] Missions;
        public PlayerSaveGameData[] Players;
        public InteractionSaveData CurrentWeekData;
        public InteractionSaveData NextWeekData;
        
        /// <summary>
        /// Parameterless constructor that leaves every field at its default value.
        /// </summary>
        public SaveGameData()
        {
        }

        /// <summary>
        /// Copies only the version, the scalar settings and the Missions reference from the state.
        /// Players, CurrentWeekData and NextWeekData stay null here, although GameStateData's
        /// constructor reads both week records back.
        /// </summary>
        public SaveGameData(int version, GameStateData stateData)
        {
            Version = version;
            PetSeed = stateData.PetSeed;
            CurrentPlayer = stateData.CurrentPlayer;
            CurrentWeek = stateData.CurrentWeek;
            GameLength = stateData.GameLength;
            TimeLimit = stateData.TimeLimit;
            Competitive = stateData.Competitive;
            Ai = stateData.Ai;
            Missions = stateData.Missions;
        }
    }
}
