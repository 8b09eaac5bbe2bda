/*
 * A point on the walking ring; on Start it links its building exit back to itself in both
 * directions.
 */
using UnityEngine;

namespace Maps
{
	public class MapNode : MonoBehaviour
	{
		public NodeInfo NextNode;
		public NodeInfo PrevNode;
		public BuildingNode BuildingExit;

		private void Start()
		{
			if (BuildingExit)
			{
				BuildingExit.NextNode = new NodeInfo(this, Vector3.Distance(transform.position, BuildingExit.transform.position));
				BuildingExit.PrevNode = BuildingExit.NextNode;
			}
		}
	}
}
