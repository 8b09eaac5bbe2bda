/*
 * Builds the map's walking network and moves player avatars along it. Awake links Nodes into a
 * closed ring with distances to each neighbour. Start collects building types in ring order and
 * precomputes a table of forward steps between every pair. GetDistanceToBuilding and
 * GetPathToBuilding use that table to pick the shorter direction. CreateJourney walks the ring to
 * the target exit, and AnimateAvatarToBuilding tweens the avatar node by node, then updates the
 * player's location, time, missions and open building. Start must run before distance queries, and
 * InitializeAvatars must run before any method that looks up _avatars.
 */
using System;
using System.Collections.Generic;
using Buildings;
using DG.Tweening;
using Level;
using Network;
using Players;
using UnityEngine;
using Game;
using Types;
using Types.Comparers;

namespace Maps
{
    public class MapManager : MonoBehaviour
    {
        /// <summary>
        /// This is the tween duration in seconds per unit of node distance.
        /// </summary>
        public static float AvatarMapSpeed = 0.1f;
        
        public List<MapNode> Nodes;
        public List<BuildingNode> Buildings;
        public ClockManager ClockManager;

        public List<MapAvatar> AvatarPrefabs;

        public BlurOverlay BlurOverlay;
        public SpriteRenderer BlackWhiteOverlay;

        private Dictionary<AvatarType, MapAvatar> _avatars;
        public Dictionary<AvatarType, MapAvatar> Avatars => _avatars;

        private LevelManager _levelManager;
        private LinkedList<BuildingType> _buildingList = new LinkedList<BuildingType>();
        private int _buildingCount;
        /// <summary>
        /// This is the ring size used when wrapping steps: 12, plus one in Competitive mode (added
        /// in Awake before Start builds the table). Distances match the ring only when this equals
        /// the number of listed buildings.
        /// </summary>
        private int BuildingCount = 12;
        private int _buildingHalfCount;
        private Dictionary<int, int> _buildingGraph;
        
        /// <summary>
        /// A key is from + to × 64, so keys stay distinct only while every BuildingType value is
        /// below 64.
        /// </summary>
        private const int IndexConstant = 64;

        private void Awake()
        {
            _levelManager = GetComponent<LevelManager>();
            ClockManager.Initialize(_levelManager.Game.TimeLimit);

            if (_levelManager.Game.GameMode == GameMode.Competitive)
                BuildingCount++;
            
            var nodeCount = Nodes.Count;
            // Starting with the last node as prev closes the ring, so node 0's PrevNode is the
            // last node.
            var prev = Nodes[nodeCount - 1];
            for (var i = 0; i < nodeCount; i++)
            {
                var current = Nodes[i];
                current.PrevNode = new NodeInfo(prev, Vector3.Distance(current.transform.position, prev.transform.position));

                if (i == nodeCount - 1)
                    current.NextNode = new NodeInfo(Nodes[0], Vector3.Distance(current.transform.position, Nodes[0].transform.position));
                else
                    current.NextNode = new NodeInfo(Nodes[i + 1], Vector3.Distance(current.transform.position, Nodes[i + 1].transform.position));

                prev = current;
            }
        }

        private void Start()
        {
            BlurOverlay.gameObject.SetActive(true);
            _buildingList = new LinkedList<BuildingType>();
            
            foreach (var node in Nodes)
            {
                if (node.BuildingExit != null)
                {
                    // The Hex building joins the ring only in Competitive mode, matching the extra
                    // count added to BuildingCount in Awake.
                    if(node.BuildingExit.Type != BuildingType.Hex || _levelManager.Game.GameMode == GameMode.Competitive)
                        _buildingList.AddLast(node.BuildingExit.Type);
                }
            }
            _buildingCount = _buildingList.Count;
            _buildingHalfCount = (int)(_buildingCount * 0.5f);
            // Dictionary.Add below throws if two nodes share a building type, because their keys
            // collide.
            _buildingGraph = new Dictionary<int, int>(_buildingCount * _buildingCount);

            var outterBuilding = _buildingList.First;
            for (var i = 0; i < _buildingCount; i++)
            {
                var innerBuilding = _buildingList.First;
                for (var j = 0; j < _buildingCount; j++)
                {
                    // The outer building is the origin and the inner one the destination.
                    var key = (int)outterBuilding.Value + (int)innerBuilding.Value * IndexConstant;
                    
                    // The stored value is the number of forward (Right) steps from i to j. For j ≥
                    // i that is j − i; otherwise it wraps through BuildingCount. With 12
                    // buildings, from index 10 to index 1 gives 12 − 9 = 3.
                    var value = i - j;
                    if (value > 0)
                        value = BuildingCount - value;
                 
                    _buildingGraph.Add(key, Math.Abs(value));
                    innerBuilding = innerBuilding.NextOrFirst();
                }
                outterBuilding = outterBuilding.NextOrFirst();
            }
        }

        public void InitializeAvatars()
        {
            var players = _levelManager.Game.PlayerShepherd.GetPlayers();
            // Avatars are keyed by AvatarType, so two players with the same type make Add throw. A
            // player with no matching prefab gets no avatar, and later lookups for it fail.
            _avatars = new Dictionary<AvatarType, MapAvatar>(players.Count, new AvatarTypeComparer());

            foreach (var player in players)
            {
                for (var i = 0; i < AvatarPrefabs.Count; i++)
                {
                    var prefab = AvatarPrefabs[i];

                    if (player.AvatarType == prefab.AvatarType)
                    {
                        var avatar = Instantiate(prefab);
                        _avatars.Add(player.AvatarType, avatar);

                        MoveAvatarToPlayerLocation(player);
                        break;
                    }
                }
            }

            // Only the current player's avatar stays visible after setup.
            SetAvatarFront(_levelManager.PlayerManager.CurrentPlayer);
        }

        public void SetAvatarFront(Player player)
        {
            var avatarType = player.AvatarType;

            foreach (var avatar in _avatars)
            {
                var mapAvatar = avatar.Value;
                if (avatar.Key == avatarType)
                {
                    mapAvatar.gameObject.SetActive(true);
                    // The visible avatar is set up for the player's current transport each time it
                    // is brought to the front.
                    mapAvatar.SetupForMovementType(player.Inventory.CurrentTransport);
                }
                else mapAvatar.gameObject.SetActive(false);
            }
        }

        public BuildingType GetBuildingToRightOf(BuildingType type)
        {
            // Right means the next building in ring order, the same direction CreateJourney
            // follows for Right. Find returns null for a type not in the list, so this needs a
            // listed type.
            return _buildingList.Find(type).NextOrFirst().Value;
        }

        public BuildingType GetBuildingToLeftOf(BuildingType type)
        {
            return _buildingList.Find(type).PreviousOrLast().Value;
        }

        public int GetDistanceToBuilding(BuildingType from, BuildingType to)
        {
            // Investments is treated as the Bank location for distance, path and journey alike.
            to = to == BuildingType.Investments ? BuildingType.Bank : to;
            
            var key = (int)from + (int)to * IndexConstant;
            var distance = _buildingGraph[key];

            // If the forward step count is at most half the ring it is the answer; otherwise going
            // Left is shorter. With 12 buildings, a forward distance of 9 becomes 3 steps.
            if(distance <= _buildingHalfCount)
                return distance;
            
            return BuildingCount - distance;
        }

        public DirectionType GetPathToBuilding(BuildingType from, BuildingType to)
        {
            to = to == BuildingType.Investments ? BuildingType.Bank : to;
            
            var key = (int)from + (int)to * IndexConstant;
            var distance = _buildingGraph[key];

            // Right is chosen exactly when the forward route is not longer than half the ring, so
            // ties go Right.
            return distance <= _buildingHalfCount ? DirectionType.Right : DirectionType.Left;
        }

        public Journey CreateJourney(AvatarType avatarType, BuildingType fromBuilding, BuildingType toBuilding, DirectionType direction)
        {
            toBuilding = toBuilding == BuildingType.Investments ? BuildingType.Bank : toBuilding;
            
            var avatar = _avatars[avatarType].gameObject;

            MapNode startingBuilding = null;
            var totalDistance = 0f;
            var stepCount = GetDistanceToBuilding(fromBuilding, toBuilding);
            
            // Without a break, the last building matching fromBuilding is used. If none matches,
            // the first building is the fallback.
            foreach (var building in Buildings)
            {
                if (building.Type == fromBuilding)
                {
                    startingBuilding = building;
                }
            }

            if (startingBuilding == null)
            {
                if (Buildings.Count > 0)
                    startingBuilding = Buildings[0];
                else
                    throw new IndexOutOfRangeException();
            }

            var nodePath = new List<JourneyPath>();
            var error = true;
            // The walk is capped at 100 hops and throws if the target exit is not reached. When
            // from and to are the same building, the route is exit → ring node → exit.
            for (var i = 0; i < 100; i++)
            {
                // A building node's prev and next both lead to its ring node (set in
                // MapNode.Start), so the first hop leaves the building whichever direction is
                // chosen.
                var nextNode = direction == DirectionType.Left ? startingBuilding.PrevNode.Node : startingBuilding.NextNode.Node;
                var distance = direction == DirectionType.Left ? startingBuilding.PrevNode.Distance : startingBuilding.NextNode.Distance;

                totalDistance += distance;
                var path = new JourneyPath(nextNode, distance);

                nodePath.Add(path);
                startingBuilding = nextNode;
                
                if (startingBuilding.BuildingExit != null && startingBuilding.BuildingExit.Type == toBuilding)
                {
                    // The last leg reuses the distance between the target exit and its ring node.
                    distance = startingBuilding.BuildingExit.NextNode.Distance;
                    path = new JourneyPath(startingBuilding.BuildingExit, distance);
                    
                    nodePath.Add(path);
                    totalDistance += distance;
                    error = false;
                    break;
                }
            }

            if(error)
                throw new Exception();

            return new Journey(nodePath, totalDistance, avatar, stepCount);
        }

        /// <summary>
        /// This advances one leg per call: each DOMove completion increments the journey index and
        /// calls this method again until the journey is complete.
        /// </summary>
        public void AnimateAvatarToBuilding(Journey journey, Player player, int timeCost)
        {
            if (journey.IsComplete())
            {
                _levelManager.MapManager.Avatars[player.AvatarType].SetAnimation(false);

                // Time is charged only once the walk has finished, not when it starts.
                player.TimePiece.SpendTime(timeCost);
                
                _levelManager.PlayerManager.AddToMission(MissionType.WalkedFurthest, journey.NodeCount);
                _levelManager.PlayerManager.AddToMission(MissionType.WalkedShortest, journey.NodeCount);
                
                if (player.IsMe)
                    AchievementManager.Instance.AddToAchievementProgress("walked_500_miles", "miles_walked", 
                        journey.BuildingCount * 0.15f, 500);

                // Only the current player's completed walk changes location and opens a menu;
                // walks by other players stop after the mission and achievement updates.
                if (_levelManager.PlayerManager.CurrentPlayer != player)
                    return;

                // The local player and computer players open the target building's menu unless
                // they ran out of time. A remote human only has its location set and, online,
                // reports the finished action.
                if (player.IsMe || !player.IsHuman)
                {
                    var endBuilding = journey.GetEndNode().Type;

                    _levelManager.PlayerManager.SetPlayerLocation(player, endBuilding);

                    if (player.OutOfTime)
                    {
                        _levelManager.EventManager.PlayerIsOutOfTime(player);
                        return;
                    }

                    _levelManager.BuildingManager.ShowBuildingMenu(endBuilding);
                    _levelManager.EventManager.ActionReceiver.PlayerOpenBuilding(endBuilding);
                }
                else
                {
                    _levelManager.PlayerManager.SetPlayerLocation(player, journey.GetEndNode().Type);
                    
                    if(GameManager.IsOnline)
                        NetworkManager.Instance.FinishedAction();
                }
                    
                return;
            }

            // Each leg lasts its distance times AvatarMapSpeed; for example, a distance of 20
            // takes 2 seconds.
            var duration = journey.GetCurrentPath().Distance * AvatarMapSpeed;
            var nextNodePos = journey.GetCurrentPath().NextNode.transform.position;
            var heading = nextNodePos - journey.Avatar.transform.position;
            
            // The heading is set before the tween so the avatar faces the leg it is about to walk.
            _avatars[player.AvatarType].SetTransportHeading(heading);
            
            journey.Avatar.transform.DOMove(nextNodePos, duration)
                .SetEase(Ease.Linear)
                .OnComplete(() =>
                {
                    journey.IncrementIndex();
                    AnimateAvatarToBuilding(journey, player, timeCost);
                });
        }

        public void MoveAvatarToPlayerLocation(Player player)
        {
            // This snaps the avatar to the exit of the player's current building with no
            // animation.
            var building = _levelManager.BuildingManager.GetBuilding(player.CurrentLocation);
            
            _avatars[player.AvatarType].transform.position = building.Exit.transform.position;
        }

        /// <summary>
        /// Draws the ring in cyan and each node-to-exit link in magenta in the editor. Null entries
        /// are skipped, so the next node links back to the last non-null one.
        /// </summary>
        private void OnDrawGizmos()
        {
            Gizmos.color = Color.cyan;
            var prev = Nodes[Nodes.Count - 1];
            
            for (var i = 0; i < Nodes.Count; i++)
            {
                var node = Nodes[i];

                if (node)
                {
                    Gizmos.DrawLine(node.transform.position, prev.transform.position);
                    prev = node;

                    if (node.BuildingExit)
                    {
                        Gizmos.color = Color.magenta;
                        Gizmos.DrawLine(node.transform.position, node.BuildingExit.transform.position);
                        Gizmos.color = Color.cyan;
                    }
                }
            }
        }

        /// <summary>
        /// Snaps every player's avatar to its stored location, for example after positions have
        /// been restored.
        /// </summary>
        public void SetRestoredPlayerPositions()
        {
            var players = _levelManager.Game.PlayerShepherd.GetPlayers();
            
            foreach(var player in players)
                MoveAvatarToPlayerLocation(player);
        }
    }
}
