/*
 * Holds an avatar's planned route as an ordered list of legs, each giving the next map node and
 * its distance, plus the total distance and building count. The index starts at zero.
 * GetCurrentPath reads the leg at the index and IncrementIndex moves on, and IsComplete turns true
 * once the index equals the leg count.
 */
using System.Collections.Generic;
using Game;
using UnityEngine;

namespace Maps
{
    public class Journey
    {
        public readonly float TotalDistance;
        public readonly GameObject Avatar;
        public readonly int BuildingCount;
        public int NodeCount => _path.Count;
    
        private readonly List<JourneyPath> _path;

        private int _currentIndex;

        public Journey(List<JourneyPath> path, float totalDistance, GameObject avatar, int buildingCount)
        {
            _path = path;
            TotalDistance = totalDistance;
            Avatar = avatar;
            BuildingCount = buildingCount;
        }

        public JourneyPath GetCurrentPath()
        {
            return _path[_currentIndex];
        }

        /// <summary>
        /// Expects a non-empty path whose last node is a BuildingNode; otherwise the index or the
        /// cast throws.
        /// </summary>
        public BuildingNode GetEndNode()
        {
            return (BuildingNode)_path[_path.Count - 1].NextNode;
        }

        public void IncrementIndex()
        {
            _currentIndex++;
        }

        public bool IsComplete()
        {
            return _currentIndex == _path.Count;
        }
    }

    public class JourneyPath
    {
        public readonly float Distance;

        public readonly MapNode NextNode;

        public JourneyPath(MapNode nextNode, float distance)
        {
            NextNode = nextNode;
            Distance = distance;
        }
    }
}
