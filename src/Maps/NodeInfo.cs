/*
 * Pairs a map node with a distance as a small read-only value.
 */
using UnityEngine;

namespace Maps
{
    public struct NodeInfo
    {
        public readonly MapNode Node;
        public readonly float Distance;
        
        public NodeInfo(MapNode node, float distance)
        {
            Node = node;
            Distance = distance;
        }
    }
}
