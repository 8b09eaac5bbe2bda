using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Example;
using ExitGames.Client.Photon;
using Game;
using Level;
using Network;
using Network.Menus;
using Network.Photon;
using Photon.Pun;
using Photon.Realtime;
using Steamworks;
using Types;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
	public class OnlineTests : IDisposable
	{
		private readonly string _dataPath = Path.Combine(Path.GetTempPath(), "online-" + Guid.NewGuid());

		/// <summary>A fresh start of the game in the Menu scene; the back ends' session state starts anew.</summary>
		private void Start(bool steamRunning)
		{
			StandIn.Reset(_dataPath);
			SteamStandIn.ClientRunning = steamRunning;
			PhotonManager.ConnectedToMaster = false;
			NetworkManager.IsHost = false;
			NetworkManager.OtherPlayers.Clear();
			Scenes.Hook();
			SceneManager.LoadScene("Menu");
			OnScreen.Step();
		}

		/// <summary>The next test's start is offline, as a fresh start of the game is.</summary>
		public void Dispose() => GameManager.IsOnline = false;

		private static string Screen() => OnScreen.WaitFor("up") ? OnScreen.Describe() : "";

		[Fact]
		public void GoingOnlineWithoutSteamKeepsTheMainMenuWithAMessage_BackFromHostJoinShowsItAgain()
		{
			Start(false);
			Assert.True(OnScreen.Do("OnlineGame"));
			Assert.Contains("MainMenu: [LocalGame] [OnlineGame]", Screen());
			Assert.Equal("k_mp_unable_to_connect_to_steam_service", MessageQueue.Instance.MessageLabel.Term);

			Start(true);
			Assert.True(OnScreen.Do("OnlineGame"));
			Assert.True(OnScreen.Do("Back"));
			Assert.Contains("MainMenu: [LocalGame] [OnlineGame]", Screen());
		}

		[Fact]
		public void AHostedPhotonGameThatAPeerJoinsStartsOnForceStart_TheLevelLoadsWithTheHostsOrderAndTheReadyExchangeRuns()
		{
			Start(true);
			foreach (var line in new[] { "OnlineGame", "Host", "Private", "3 Players", "Competitive", "Submit", "Avatar2" }) Assert.True(OnScreen.Do(line), line);
			Assert.True(OnScreen.WaitFor(OnlinePeer.Line));
			var room = PhotonNetwork.CurrentRoom;
			Assert.Equal((false, 3, 4), (room.IsVisible, (int)room.MaxPlayers, room.Name.Length));
			Assert.Contains(room.Name, Screen());

			Assert.True(OnScreen.Do(OnlinePeer.Line));
			var peer = OnlinePeer.Current;
			Assert.True(OnScreen.Do("ForceStart"));
			for (var frame = 0; frame < 300 && SceneManager.GetActiveScene().name != "Main - 2D"; frame++) OnScreen.Step();
			Assert.Equal("Main - 2D", SceneManager.GetActiveScene().name);
			OnScreen.Step();
			OnScreen.Step();

			var sent = (List<NetworkPlayer>)peer.ReceivedOf(OpCode.GameReady).Single().Get(RtDataIndex.GameReady);
			var players = GameObject.FindGameObjectWithTag("Game").GetComponent<GameManager>().PlayerShepherd.GetPlayers();
			Assert.Equal(sent.Select(p => (p.Id, p.Order, p.Avatar)), players.Select(p => (p.Id, p.Order, (int)p.AvatarType)));
			Assert.Equal(AvatarType.Avatar2, players.Single(p => p.IsMe).AvatarType);
			Assert.True(players.All(p => p.IsReady));
			Assert.Single(peer.ReceivedOf(OpCode.HostIsReady));
			Assert.False(room.IsOpen);
		}

		[Fact]
		public void JoinedByInviteCode_TheHostsMoveAndBankDepositReplayOnItsPlayer_ItsEndOfTurnSyncCarriesOverAndPassesTheTurn()
		{
			Start(true);
			var peer = new GameObject("Host").AddComponent<OnlinePeer>();
			UnityEngine.Object.DontDestroyOnLoad(peer.gameObject);
			peer.Player = PhotonStandIn.PeerHostsRoom("QRST", new RoomOptions
			{
				MaxPlayers = 2,
				CustomRoomProperties = new Hashtable { { "mode", GameMode.Peaceful }, { "length", DifficultyType.Short }, { "branch", OnlineType.Live }, { "host", "Host" }, { "version", 11100 }, { "turn_limit", TimeLimitType.NoLimit } }
			}, "steam7", "Host");
			Assert.True(OnScreen.Do("OnlineGame"));
			Assert.True(OnScreen.Do("InviteCode = qrst"));
			Assert.True(OnScreen.Do("Join"));
			Assert.True(OnScreen.WaitFor("LeaveLobby"));
			Assert.Single(peer.ReceivedOf(OpCode.Handshake));

			var order = new List<NetworkPlayer>
			{
				new NetworkPlayer { Id = "steam7", DisplayName = "Host", IsHost = true, Order = 0, Avatar = 0 },
				new NetworkPlayer { Id = NetworkManager.CurrentUserId, DisplayName = "Player", Order = 1, Avatar = 1 }
			};
			var ready = new QuaderiaData();
			ready.Set(RtDataIndex.GameReady, order);
			peer.Send(OpCode.GameReady, ready);
			for (var frame = 0; frame < 300 && SceneManager.GetActiveScene().name != "Main - 2D"; frame++) OnScreen.Step();
			OnScreen.Step();
			var level = GameObject.FindGameObjectWithTag("Level").GetComponent<LevelManager>();
			Assert.Single(peer.ReceivedOf(OpCode.IsReady));
			var host = level.PlayerManager.CurrentPlayer;
			Assert.Equal("steam7", host.Id);
			Assert.True(OnScreen.Do("MenuSelect"));
			OnScreen.WaitFor("MenuSelect");

			var start = host.CurrentLocation;
			peer.Send(OpCode.MoveToBuilding, Packet((DataIndex.OriginBuilding, (int)start), (DataIndex.TargetBuilding, (int)BuildingType.Bank), (DataIndex.TimeCost, 10)));
			for (var frame = 0; frame < 600 && host.CurrentLocation != BuildingType.Bank; frame++) OnScreen.Step();
			Assert.Equal(BuildingType.Bank, host.CurrentLocation);
			Assert.True(host.TimePiece.TimeLeft < 240);
			peer.Send(OpCode.OpenBuilding, Packet((DataIndex.TargetBuilding, (int)BuildingType.Bank)));
			var funds = host.Wallet.Funds;
			peer.Send(OpCode.BankDeposit, Packet((DataIndex.CashCost, 100), (DataIndex.Success, 0), (DataIndex.TimeCost, 0)));
			for (var frame = 0; frame < 600 && host.BankDeposit == 0; frame++) OnScreen.Step();
			Assert.Equal((100, funds - 100), (host.BankDeposit, host.Wallet.Funds));
			Assert.Same(level.BuildingManager.BankMenu, level.BuildingManager.CurrentOpenBuildingMenu);

			var week = new Network.NetworkData.PlayerWeekData(host) { Cash = 777, BankDeposit = 50 };
			peer.Send(OpCode.PlayerSyncInfo, Packet((DataIndex.WeekData, week)));
			for (var frame = 0; frame < 120 && level.PlayerManager.CurrentPlayer == host; frame++) OnScreen.Step();
			Assert.Equal(777, host.Wallet.Funds);
			Assert.InRange(host.BankDeposit, 50, 55);
			Assert.True(level.PlayerManager.CurrentPlayer.IsMe);
		}

		private static QuaderiaData Packet(params (byte key, object value)[] values)
		{
			var packet = new QuaderiaData();
			foreach (var (key, value) in values) packet.Set(key, value);
			return packet;
		}
	}
}
