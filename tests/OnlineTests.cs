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

		/// <summary>
		/// Joins by its invite code the two-player Competitive match the peer "steam7" hosts; it starts, the level
		/// loads and the comic is clicked away: the host's turn is on.
		/// </summary>
		private (OnlinePeer peer, LevelManager level, Players.Player host) JoinHostsMatch()
		{
			Start(true);
			var peer = new GameObject("Host").AddComponent<OnlinePeer>();
			UnityEngine.Object.DontDestroyOnLoad(peer.gameObject);
			peer.Player = PhotonStandIn.PeerHostsRoom("QRST", new RoomOptions
			{
				MaxPlayers = 2,
				CustomRoomProperties = new Hashtable { { "mode", GameMode.Competitive }, { "length", DifficultyType.Short }, { "branch", OnlineType.Live }, { "host", "Host" }, { "version", 11100 }, { "turn_limit", TimeLimitType.NoLimit } }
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
			var match = Packet((DataIndex.Mission1, 1), (DataIndex.Mission2, 2), (DataIndex.Mission3, 3));
			foreach (var stock in DataIndex.Stocks) match.Set(stock.Value, 1);
			peer.Send(OpCode.HostIsReady, match);
			Assert.True(OnScreen.Click("Comic"));
			Assert.True(Game.LoadingScreenHider.Instance.IsHidden);
			return (peer, level, host);
		}

		/// <summary>Steps frames until the condition holds (at most 20 seconds of them).</summary>
		private static bool Until(Func<bool> condition)
		{
			for (var frame = 0; frame < 1200 && !condition(); frame++) OnScreen.Step();
			return condition();
		}

		[Fact]
		public void JoinedByInviteCode_TheHostsMatchDataArrives_ItsMoveAndBankDepositReplayOnItsPlayer_ItsEndOfTurnSyncCarriesOverInFullAndPassesTheTurn()
		{
			var (peer, level, host) = JoinHostsMatch();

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

			Assert.Equal(new[] { 1, 2, 3 }, level.MissionManager.CurrentMissions.Select(m => m.Id));
			Assert.Equal(96, level.InvestmentManager.GetInvestmentPrice(50, 1));
			var mission = ByteSerializor.ByteArrayToObject<Missions.PlayerMission>(ByteSerializor.ObjectToByteArray(host.Missions[3]));
			mission.Value = 9;
			var week = new Network.NetworkData.PlayerWeekData(host) { Cash = 777, BankDeposit = 50, Health = 33, Happiness = 44, UnavailableJobIds = new List<int> { 1 }, MissionData = new List<Missions.PlayerMission> { mission } };
			peer.Send(OpCode.PlayerSyncInfo, Packet((DataIndex.WeekData, week)));
			for (var frame = 0; frame < 120 && level.PlayerManager.CurrentPlayer == host; frame++) OnScreen.Step();
			Assert.Equal((777, 33, 44, 9), (host.Wallet.Funds, host.Health.Score, host.Happiness.Score, host.Missions[3].Value));
			Assert.Equal(new[] { 1 }, host.UnavailableJobIds);
			Assert.InRange(host.BankDeposit, 50, 55);
			Assert.True(level.PlayerManager.CurrentPlayer.IsMe);
		}

		[Fact]
		public void TheHostsHandInfoWindowJobPurchasesStudiesInvestmentAndRentReplay_CatchUpStepsRunBeforeTheWaitingMove()
		{
			var (peer, level, host) = JoinHostsMatch();
			for (var card = 0; card <= host.WeekendStack.Count; card++) peer.Send(OpCode.ShowNextCard);
			Assert.True(Until(() => !level.ActivityManager.CardsAreVisible));
			peer.Send(OpCode.ShowInfo);
			Assert.True(Until(() => level.PlayerManager.InformationWindow.gameObject.activeSelf));
			OnScreen.Step(1);
			peer.Send(OpCode.HideInfo);
			Assert.True(Until(() => !level.PlayerManager.InformationWindow.gameObject.activeSelf));

			host.Wallet.SetFunds(5000);
			void Buy(int id, BuildingType shop, int price, int timeCost = 5) =>
				peer.Send(OpCode.BuyItem, Packet((DataIndex.ItemId, id), (DataIndex.CashCost, price), (DataIndex.TargetBuilding, (int)shop), (DataIndex.TimeCost, timeCost), (DataIndex.Success, 0)));
			Buy(1, BuildingType.FastFood, 12);
			Buy(46, BuildingType.Gym, 40);
			Buy(40, BuildingType.Culture, 60);
			Buy(62, BuildingType.Clothing, 400);
			Buy(78, BuildingType.Clothing, 150);
			Buy(22, BuildingType.Clothing, 40);
			Buy(94, BuildingType.Clothing, 20);
			Buy(5, BuildingType.Appliances, 600);
			Buy(56, BuildingType.Market, 30);
			Buy(59, BuildingType.Market, 10);
			Buy(96, BuildingType.TechStartup, 100);
			Buy(74, BuildingType.Hex, 75);
			peer.Send(OpCode.ApplyForJob, Packet((DataIndex.JobId, 1), (DataIndex.Success, 0), (DataIndex.TimeCost, 5)));
			peer.Send(OpCode.EnrollmentWindow, Packet((DataIndex.Education, (int)EducationType.JuniorCollege), (DataIndex.CashCost, 50)));
			peer.Send(OpCode.EducationApplication, Packet((DataIndex.Education, (int)EducationType.JuniorCollege), (DataIndex.TimeCost, 5), (DataIndex.CashCost, 50), (DataIndex.Success, 0), (DataIndex.Cancelled, 0)));
			peer.Send(OpCode.Study, Packet((DataIndex.Education, (int)EducationType.JuniorCollege), (DataIndex.Success, 0), (DataIndex.TimeCost, 5)));
			peer.Send(OpCode.BuyInvestment, Packet((DataIndex.ItemId, 50), (DataIndex.CashCost, 96), (DataIndex.Success, 0)));
			peer.Send(OpCode.RentApartment, Packet((DataIndex.CashCost, 600), (DataIndex.TargetBuilding, (int)BuildingType.FancyHousing), (DataIndex.Success, 0), (DataIndex.TimeCost, 5)));
			peer.Send(OpCode.MoveToBuilding, Packet((DataIndex.OriginBuilding, (int)BuildingType.RentableApartment), (DataIndex.TargetBuilding, (int)BuildingType.Bank), (DataIndex.TimeCost, 5)));

			Assert.True(Until(() => host.CurrentLocation == BuildingType.Bank && host.CurrentApartment.BuildingType == BuildingType.FancyHousing));
			for (var frame = 0; frame < 300; frame++) OnScreen.Step();
			Assert.Equal(BuildingType.Bank, host.CurrentLocation);
			Assert.Equal(5000 - 12 - 40 - 60 - 400 - 150 - 40 - 20 - 600 - 30 - 10 - 100 - 75 - 50 - 96 - 600, host.Wallet.Funds);
			Assert.Equal((ClothesType.Tier4, 1, TransportationType.Bus, 1, 1), (host.Clothes.Current, host.LotteryTickets, host.Inventory.CurrentTransport, host.HexBoughtCount, host.CurrentJob.Id));
			Assert.Equal((40, true, 1), (host.CurrentCulture.Id, host.PlayerInvestments.HasInvestment(50), host.Educations.GetProgress(EducationType.JuniorCollege)));
			Assert.Contains(host.Appliances.GetAll(), item => item.Id == 5);
			Assert.Contains(host.Appliances.GetAll(), item => item.Id == 22);
		}

		[Fact]
		public void TheEmojiRowShowsOnTheHostsTurnOnly_ItsDroppingOutMidMatchLeavesMeAloneWithAMessage()
		{
			var (peer, level, host) = JoinHostsMatch();
			Assert.True(EmojiCanvas.Instance.gameObject.activeSelf);
			peer.Send(OpCode.PlayerSyncInfo, Packet((DataIndex.WeekData, new Network.NetworkData.PlayerWeekData(host))));
			Assert.True(Until(() => level.PlayerManager.CurrentPlayer.IsMe));
			Assert.False(EmojiCanvas.Instance.gameObject.activeSelf);

			PhotonStandIn.PeerLeavesRoom(peer.Player);
			Assert.True(Until(() => level.Game.PlayerShepherd.GetPlayers().Count == 1));
			Assert.Equal("k_mp_player_left", MessageQueue.Instance.MessageLabel.Term);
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
