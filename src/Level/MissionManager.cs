/*
 * Chooses up to three missions per game from MissionStorage and hands every player a PlayerMission
 * copy of each. A new game filters the pool by mode and difficulty and draws at random; an online
 * client keeps the filtered pool and waits for OnlineAssignMissions to pick the host's ids from
 * it, while a resumed game reloads the saved ids. GetWinners then compares each player's progress
 * against the missions' values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game;
using Missions;
using Network;
using Players;
using Saves;
using Types;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Level
{
	public class MissionManager : MonoBehaviour
	{
    private const int MissionCount = 3;

    public List<GameMission> CurrentMissions = new List<GameMission>();
    public MissionStorage MissionStorage;
    private LevelManager _levelManager;
    /// <summary>
    /// Filtered candidates; kept between Awake and OnlineAssignMissions on clients, then set to
    /// null after either assignment.
    /// </summary>
    private List<GameMission> _potentialMissions;

    private void Awake()
    {
      _levelManager = GetComponent<LevelManager>();

      // A resumed game takes the saved ids as they stand, with no filtering, drawing or assignment
      // to players here.
      if (_levelManager.Game.IsRestoredGame)
      {
        foreach (int missionId in _levelManager.StateData.Missions)
        {
          var mission = MissionStorage.GetItem(missionId);
          CurrentMissions.Add(mission);
        }

        return;
      }
    
      _potentialMissions = new List<GameMission>(MissionStorage.Items);

      var isPeaceful = _levelManager.Game.GameMode == GameMode.Peaceful;
      var difficulty = GameManager.Difficulty;

      // Runs backwards so RemoveAt does not skip the entry that slides into the freed index.
      for (var i = _potentialMissions.Count - 1; i >= 0; i--)
      {
        var potentialMission = _potentialMissions[i];

        // Remove competitive missions in peaceful
        if (isPeaceful && potentialMission.Competitive)
        {
          _potentialMissions.RemoveAt(i);
        }
        
        // Challenge missions only appear on challenge mode etc
        else if (difficulty < potentialMission.Length)
        {
          // Enum order: a mission is kept only while its Length does not exceed the game's
          // difficulty, so a Length of 2 is dropped at difficulty 1.
          _potentialMissions.RemoveAt(i);
        }
      }

      // With fewer candidates than MissionCount, e.g. two, only two missions are drawn.
      var totalToAssign = Math.Min(MissionCount, _potentialMissions.Count);



      // ONLINE: Only select missions on the host
      if (GameManager.IsOnline && !NetworkManager.IsHost)
      {
        return;
      }

      // Each pick is removed from the pool, so no mission is drawn twice.
      for (var i = 0; i < totalToAssign; i++)
      {
        var index = Random.Range(0, _potentialMissions.Count);
        var selectedMission = _potentialMissions[index];
        CurrentMissions.Add(selectedMission);
        _potentialMissions.RemoveAt(index);
      }

      _potentialMissions.Clear();
      _potentialMissions = null;
      AddMissionsToPlayers();
    }

    /// <summary>
    /// Matches the host's ids against the pool Awake left behind; ids missing from the pool are
    /// skipped.
    /// </summary>
    public void OnlineAssignMissions(List<int> missionIds)
    {
      foreach (int id in missionIds)
      {
        foreach (GameMission potentialMission in _potentialMissions)
        {
          if (id == potentialMission.Id)
          {
            CurrentMissions.Add(potentialMission);
            break;
          }
        }
      }

      _potentialMissions.Clear();
      _potentialMissions = null;
      AddMissionsToPlayers();
    }

    /// <summary>
    /// Iterate over each player and find who values the mission best.
    /// </summary>
    public List<List<string>> GetWinners(List<Player> players)
    {
      var ret = new List<List<string>>(MissionCount);

      var playerCount = players.Count;

      foreach (var mission in CurrentMissions)
      {
        // Value is the starting best score, so a player must reach it to win; the two lowest-wins
        // types instead start at int.MaxValue so any value can win.
        var currentBestScore = mission.Value;
        var missionId = mission.Id;

        if (mission.Type == MissionType.LowestStress || mission.Type == MissionType.WalkedShortest)
        {
          currentBestScore = int.MaxValue;
        }

        var idsForEqualScores = new List<string>();

        for (var i = 0; i < playerCount; i++)
        {
          var player = players[i];

          switch (mission.Type)
          {
            // local game mode
            case MissionType.NeverHaveMoreThenOneWeekOfFood:
            case MissionType.OnlyEatBearCombos:
            case MissionType.OnlyEatFries:
              // Setting i ends the loop, so these types keep mission.Value as the target score.
              i = playerCount;
              break;

            // challenge mode
            case MissionType.MuggedTheMostValue:
            case MissionType.SpentMostOnHexes:
              currentBestScore = Math.Min(player.Missions[missionId].Value, currentBestScore);
              break;

            // competitive mode
            case MissionType.WalkedShortest:
            case MissionType.LowestStress:
            case MissionType.FastestToFinishTheRound:
              currentBestScore = Math.Min(player.Missions[missionId].Value, currentBestScore);
              break;

            // default to highest is best
            default:
              currentBestScore = Math.Max(player.Missions[missionId].Value, currentBestScore);
              break;
          }
        }

        // Ties are kept: with a highest-wins Value of 5, scores 7, 7 and 2 give two winners, while
        // scores 3 and 4 leave the best at 5 and nobody matches.
        foreach (var player in players)
        {
          if (player.Missions[missionId].Value == currentBestScore)
          {
            idsForEqualScores.Add(player.Id);
          }
        }

        // Quick hack to avoid awarding every player in 2 player games
        if (playerCount > 1 && idsForEqualScores.Count == playerCount)
        {
          idsForEqualScores.Clear();
        }

        // Entries line up with CurrentMissions by index.
        ret.Add(idsForEqualScores);
      }
      

      return ret;
    }

    public GameMission GetMission(int id)
    {
      foreach (var mission in CurrentMissions)
      {
        if (id == mission.Id)
        {
          return mission;
        }
      }
      return null;
    }

    /// <summary>
    /// Each call replaces a player's entry for a mission id with a fresh PlayerMission; null
    /// missions are skipped.
    /// </summary>
    public void AddMissionsToPlayers()
    {
      // Create a temporary mission for each player
      foreach (var player in _levelManager.Game.PlayerShepherd.GetPlayers())
      {
        foreach (var originalMission in CurrentMissions)
        {
          if (originalMission == null)
          {
            continue;
          }
          
          var playerMission = new PlayerMission(originalMission);
          player.Missions[originalMission.Id] = playerMission;
        }
      }
    }
	}
}
