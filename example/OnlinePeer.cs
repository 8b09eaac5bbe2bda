using System.Collections.Generic;
using System.Linq;
using Network;
using Network.Menus;
using Photon.Pun;
using Types;
using UnityEngine;
using PhotonPlayer = Photon.Realtime.Player;

namespace Example
{
	/// <summary>
	/// Another player's machine, played through the Photon stand-in: "peer join" has it join the room
	/// this player hosts. It greets everyone as a joining client does, and each frame reads what this
	/// player sent it: it accepts the lobby's handshake and a force start, and once the match is
	/// ready says it is ready, in the lobby and in the level.
	/// </summary>
	public class OnlinePeer : MonoBehaviour
	{
		public const string Line = "peer join";

		public static OnlinePeer Current;

		public PhotonPlayer Player;
		public readonly List<QuaderiaData> Received = new List<QuaderiaData>();
		private int _read;

		public static bool Handles(string line) => line == Line;

		/// <summary>Once this player hosts a room with a free place and shows its lobby.</summary>
		public static bool Ready() =>
			PhotonNetwork.InRoom && NetworkManager.IsHost && PhotonNetwork.CurrentRoom.PlayerCount < PhotonNetwork.CurrentRoom.MaxPlayers &&
			NetworkManager.Instance.getCurrentMenuType?.Invoke() == NetworkMenuType.Lobby;

		public static bool Act() => Join("steam76561198000000099", "Peer") != null;

		public static OnlinePeer Join(string userId, string nickName)
		{
			var peer = new GameObject("Peer " + nickName).AddComponent<OnlinePeer>();
			DontDestroyOnLoad(peer.gameObject);
			peer.Player = PhotonStandIn.PeerJoinsRoom(PhotonNetwork.CurrentRoom.Name, userId, nickName);
			peer._read = PhotonStandIn.SentToPeers.Count;
			peer.Send(OpCode.Handshake);
			return Current = peer;
		}

		/// <summary>Sends the packet to this player as the peer's game would.</summary>
		public void Send(OpCode opCode, QuaderiaData data = null)
		{
			data ??= new QuaderiaData();
			data.OpCode = (int)opCode;
			PhotonStandIn.PeerRaisesEvent(Player, 1, ByteSerializor.ObjectToByteArray(data));
		}

		private void Update()
		{
			var sent = PhotonStandIn.SentToPeers;
			for (; _read < sent.Count; _read++)
			{
				if (sent[_read].Target != Player) continue;
				var packet = ByteSerializor.ByteArrayToObject<QuaderiaData>((byte[])sent[_read].Event.CustomData);
				Received.Add(packet);
				switch ((OpCode)packet.OpCode)
				{
					case OpCode.HandshakeReply: Send(OpCode.HandshakeAccepted); break;
					case OpCode.AskToForceStart: Send(OpCode.AcceptForceStart); break;
					case OpCode.GameReady:
						Send(OpCode.ImReady);
						Send(OpCode.IsReady);
						break;
				}
			}
		}

		/// <summary>What this player sent the peer under that code, in order.</summary>
		public IEnumerable<QuaderiaData> ReceivedOf(OpCode opCode) => Received.Where(p => p.OpCode == (int)opCode);
	}
}
