/*
 * Serializable per-player record whose comparison sorts the host ahead of non-hosts.
 */
using System;

namespace Network
{
	[Serializable]
	public class NetworkPlayer : IComparable<NetworkPlayer>
	{
		public string Id;
		public string DisplayName;
		public bool IsHost;
		public int Order;
		public bool HasHandshaked;
		public int Avatar = 5;

		/// <summary>
		/// Returns -1 whenever this player is host, 1 only when other alone is host, otherwise 0.
		/// </summary>
		public int CompareTo(NetworkPlayer other)
		{
			if (IsHost) return -1;

			if (!other.IsHost) return 0;

			return 1;
		}
	}
}
