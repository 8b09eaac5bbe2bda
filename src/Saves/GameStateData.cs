/*
 * Holds the live game's state and can be built from a deserialized SaveGameData. The converting
 * constructor copies the scalar settings and assigns the Missions array and both week interaction
 * records by reference, so it shares those objects with the save. Players is not filled from the
 * save's player records here and stays null until it is set elsewhere.
 */
using System.Collections.Generic;
using Players;

namespace Saves
{
    public class GameStateData
    {
        public int PetSeed;
        public int CurrentWeek;
        public int CurrentPlayer;
        public int GameLength;
        public int TimeLimit;
        public int[] Missions;
        public bool Competitive;
        public string Ai;
        public List<Player> Players;
        public InteractionSaveData CurrentWeekData;
        public InteractionSaveData NextWeekData;
        
        /// <summary>
        /// Leaves every field at its default, so Missions and Players are null as well.
        /// </summary>
        public GameStateData()
        {
            CurrentWeekData = null;
            NextWeekData = null;
        }

        public GameStateData(SaveGameData gameData)
        {
            PetSeed = gameData.PetSeed;
            CurrentWeek = gameData.CurrentWeek;
            CurrentPlayer = gameData.CurrentPlayer;
            GameLength = gameData.GameLength;
            TimeLimit = gameData.TimeLimit;
            Missions = gameData.Missions;
            Competitive = gameData.Competitive;
            Ai = gameData.Ai;
            CurrentWeekData = gameData.CurrentWeekData;
            NextWeekData = gameData.NextWeekData;
        }
    }
}
