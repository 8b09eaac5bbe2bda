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
using Tools.Runtime.DataStructures;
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
		private void Start(bool steamRunning, string country = null)
		{
			StandIn.Reset(_dataPath);
			SteamStandIn.ClientRunning = steamRunning;
			if (country != null) SteamStandIn.IPCountry = country;
			// These flags and the other-player list are static, so they would otherwise carry from
			// one test into the next.
			PhotonManager.ConnectedToMaster = false;
			NetworkManager.IsHost = false;
			NetworkManager.OtherPlayers.Clear();
			Scenes.Hook();
			SceneManager.LoadScene("Menu");
			OnScreen.Step();
		}

		/// <summary>The next test's start is offline, as a fresh start of the game is.</summary>
		public void Dispose() => GameManager.IsOnline = false;

		/// <summary>
		/// Waits until the up action is available and returns the screen text, or an empty string
		/// if the wait runs out, so Contains checks fail rather than throw.
		/// </summary>
		private static string Screen() => OnScreen.WaitFor("up") ? OnScreen.Describe() : "";

		[Fact]
		public void GoingOnlineWithoutSteamKeepsTheMainMenuWithAMessage_BackFromHostJoinShowsItAgain()
		{
			Start(false);
			Assert.True(OnScreen.Do("OnlineGame"));
			// Without Steam running, the main menu stays and shows the unable-to-connect message.
			Assert.Contains("MainMenu: [LocalGame] [OnlineGame]", Screen());
			Assert.Equal("k_mp_unable_to_connect_to_steam_service", MessageQueue.Instance.MessageLabel.Term);

			// With Steam running, the online screen opens, and Back returns to the main menu.
			Start(true);
			Assert.True(OnScreen.Do("OnlineGame"));
			Assert.True(OnScreen.Do("Back"));
			Assert.Contains("MainMenu: [LocalGame] [OnlineGame]", Screen());
		}

		[Fact]
		public void AFailedPhotonConnectShowsTheMainMenuAgainWithAMessage()
		{
			Start(true);
			// An unreachable server sends the game back to the main menu after a second, with the
			// general error term.
			PhotonStandIn.ServerReachable = false;
			Assert.True(OnScreen.Do("OnlineGame"));
			OnScreen.Step(1f);
			Assert.Contains("MainMenu: [LocalGame] [OnlineGame]", Screen());
			Assert.Equal("k_menu_main_error", MessageQueue.Instance.MessageLabel.Term);
		}

		[Fact]
		public void AHostedPhotonGameThatAPeerJoinsStartsOnForceStart_NotOnALateAccept_TheLevelLoadsWithTheHostsOrderAndTheReadyExchangeRuns()
		{
			Start(true);
			// Hosting a private three-player competitive game as Avatar2 makes a Photon room that
			// is hidden, holds three and is named by a four-character code that shows on screen.
			foreach (var line in new[] { "OnlineGame", "Host", "Private", "3 Players", "Competitive", "Submit", "Avatar2" }) Assert.True(OnScreen.Do(line), line);
			Assert.True(OnScreen.WaitFor(OnlinePeer.Line));
			var room = PhotonNetwork.CurrentRoom;
			Assert.Equal((false, 3, 4), (room.IsVisible, (int)room.MaxPlayers, room.Name.Length));
			Assert.Contains(room.Name, Screen());

			// The peer line joins a peer, which the test keeps so it can switch it off and read
			// what it received.
			Assert.True(OnScreen.Do(OnlinePeer.Line));
			var peer = OnlinePeer.Current;
			// A peer that answers after 3 s: the force start fails and its late accept starts nothing.
			Assert.True(OnScreen.WaitFor("ForceStart"));
			// A disabled peer cannot answer, so the force start fails; once re-enabled, its late
			// accept starts no scene, and it received exactly one ForceStartFailed.
			peer.enabled = false;
			Assert.True(OnScreen.Do("ForceStart"));
			Assert.True(OnScreen.WaitFor("ForceStart"));
			peer.enabled = true;
			Assert.False(Until(() => SceneManager.GetActiveScene().name != "Menu"));
			Assert.Single(peer.ReceivedOf(OpCode.ForceStartFailed));

			// A second force start with the peer answering loads the level within 300 frames, and
			// two more frames follow.
			Assert.True(OnScreen.Do("ForceStart"));
			for (var frame = 0; frame < 300 && SceneManager.GetActiveScene().name != "Main - 2D"; frame++) OnScreen.Step();
			Assert.Equal("Main - 2D", SceneManager.GetActiveScene().name);
			OnScreen.Step();
			OnScreen.Step();

			// The player list sent with GameReady matches the game's players by id, order and
			// avatar number, in the same order.
			var sent = (List<NetworkPlayer>)peer.ReceivedOf(OpCode.GameReady).Single().Get(RtDataIndex.GameReady);
			var players = GameObject.FindGameObjectWithTag("Game").GetComponent<GameManager>().PlayerShepherd.GetPlayers();
			Assert.Equal(sent.Select(p => (p.Id, p.Order, p.Avatar)), players.Select(p => (p.Id, p.Order, (int)p.AvatarType)));
			Assert.Equal(AvatarType.Avatar2, players.Single(p => p.IsMe).AvatarType);
			// All players are ready, the loading screen is hidden, HostIsReady went out once, and
			// the room no longer takes joiners.
			Assert.True(players.All(p => p.IsReady));
			Assert.True(Game.LoadingScreenHider.Instance.IsHidden);
			Assert.Single(peer.ReceivedOf(OpCode.HostIsReady));
			Assert.False(room.IsOpen);
		}

		/// <summary>
		/// Joins by its invite code the two-player Competitive match the peer "steam7" hosts; it starts, the level
		/// loads, and with the host's ready the comic goes by itself: the host's turn is on.
		/// </summary>
		private (OnlinePeer peer, LevelManager level, Players.Player host) JoinHostsMatch()
		{
			Start(true);
			// DontDestroyOnLoad keeps the peer object through the switch from Menu to the level,
			// so it keeps receiving there.
			var peer = new GameObject("Host").AddComponent<OnlinePeer>();
			UnityEngine.Object.DontDestroyOnLoad(peer.gameObject);
			// The room is registered as QRST, and the lowercase code typed below still finds it.
			peer.Player = PhotonStandIn.PeerHostsRoom("QRST", PhotonRoom("Host"), "steam7", "Host");
			Assert.True(OnScreen.Do("OnlineGame"));
			Assert.True(OnScreen.Do("InviteCode = qrst"));
			Assert.True(OnScreen.Do("Join"));
			Assert.True(OnScreen.WaitFor("LeaveLobby"));
			// Joining sends exactly one handshake to the host.
			Assert.Single(peer.ReceivedOf(OpCode.Handshake));

			// The host comes first with order 0 and avatar 0, and this player comes second with
			// order 1 and avatar 1.
			var order = new List<NetworkPlayer>
			{
				new NetworkPlayer { Id = "steam7", DisplayName = "Host", IsHost = true, Order = 0, Avatar = 0 },
				new NetworkPlayer { Id = NetworkManager.CurrentUserId, DisplayName = "Player", Order = 1, Avatar = 1 }
			};
			var ready = new QuaderiaData();
			ready.Set(RtDataIndex.GameReady, order);
			peer.Send(OpCode.GameReady, ready);
			// Up to 300 frames wait for the level and one more lets it set up; by then this player
			// has told the host it is ready exactly once.
			for (var frame = 0; frame < 300 && SceneManager.GetActiveScene().name != "Main - 2D"; frame++) OnScreen.Step();
			OnScreen.Step();
			var level = GameObject.FindGameObjectWithTag("Level").GetComponent<LevelManager>();
			Assert.Single(peer.ReceivedOf(OpCode.IsReady));
			// The host's turn comes first, so the current player is steam7.
			var host = level.PlayerManager.CurrentPlayer;
			Assert.Equal("steam7", host.Id);
			// The HostIsReady packet carries mission ids 1, 2 and 3 and sets every stock value to
			// 1.
			var match = Packet((DataIndex.Mission1, 1), (DataIndex.Mission2, 2), (DataIndex.Mission3, 3));
			foreach (var stock in DataIndex.Stocks) match.Set(stock.Value, 1);
			// The loading screen stays up until the host's ready arrives.
			Assert.False(Game.LoadingScreenHider.Instance.IsHidden);
			peer.Send(OpCode.HostIsReady, match);
			Assert.True(Until(() => Game.LoadingScreenHider.Instance.IsHidden));
			return (peer, level, host);
		}

		/// <summary>A two-player Competitive room of 10 weeks and no time limit on this build, listed in the lobby as the
		/// game lists its own.</summary>
		private static RoomOptions PhotonRoom(string host) => new RoomOptions
		{
			MaxPlayers = 2,
			CustomRoomProperties = new Hashtable { { "mode", GameMode.Competitive }, { "length", DifficultyType.Short }, { "branch", OnlineType.Live }, { "host", host }, { "version", 11100 }, { "turn_limit", TimeLimitType.NoLimit } },
			CustomRoomPropertiesForLobby = new[] { "mode", "length", "branch", "host", "version", "turn_limit" }
		};

		[Fact]
		public void PhotonGamesFoundStayListedWhenAnotherOneIsGone()
		{
			Start(true);
			// Three hosts each own a room named after them in capitals.
			var hosts = new[] { "Host1", "Host2", "Host3" };
			var peers = hosts.Select(host => PhotonStandIn.PeerHostsRoom(host.ToUpperInvariant(), PhotonRoom(host), "steam" + host, host)).ToList();
			foreach (var line in new[] { "OnlineGame", "Find" }) Assert.True(OnScreen.Do(line), line);
			Assert.True(OnScreen.WaitFor("Game"));
			// Screen() runs once, when the method group Screen().Contains is made, so all three
			// names are checked against one screen text.
			Assert.Equal(hosts, hosts.Where(Screen().Contains));

			// After Host3's peer leaves, a refresh keeps the other two listed.
			PhotonStandIn.PeerLeavesRoom(peers[2]);
			Assert.True(OnScreen.Do("Refresh"));
			Assert.True(OnScreen.WaitFor("Game"));
			Assert.Equal(new[] { "Host1", "Host2" }, hosts.Where(Screen().Contains));
		}

		/// <summary>Steps frames until the condition holds (at most 20 seconds of them).</summary>
		private static bool Until(Func<bool> condition)
		{
			// The condition is evaluated once more for the result, so a caller can assert that it
			// came true or, with Assert.False, that it never did within the frames.
			for (var frame = 0; frame < 1200 && !condition(); frame++) OnScreen.Step();
			return condition();
		}

		[Fact]
		public void JoinedByInviteCode_TheHostsMatchDataArrives_ItsMoveAndBankDepositReplayOnItsPlayer_ItsEndOfTurnSyncCarriesOverInFullAndPassesTheTurn()
		{
			var (peer, level, host) = JoinHostsMatch();

			var start = host.CurrentLocation;
			// The move carries the origin, the target and a time cost of 10; the host walks there
			// and loses time from its 240.
			peer.Send(OpCode.MoveToBuilding, Packet((DataIndex.OriginBuilding, (int)start), (DataIndex.TargetBuilding, (int)BuildingType.Bank), (DataIndex.TimeCost, 10)));
			for (var frame = 0; frame < 600 && host.CurrentLocation != BuildingType.Bank; frame++) OnScreen.Step();
			Assert.Equal(BuildingType.Bank, host.CurrentLocation);
			Assert.True(host.TimePiece.TimeLeft < 240);
			peer.Send(OpCode.OpenBuilding, Packet((DataIndex.TargetBuilding, (int)BuildingType.Bank)));
			var funds = host.Wallet.Funds;
			// A deposit of 100 moves 100 from the wallet to the bank, and the bank menu that
			// OpenBuilding opened stays open.
			peer.Send(OpCode.BankDeposit, Packet((DataIndex.CashCost, 100), (DataIndex.Success, 0), (DataIndex.TimeCost, 0)));
			for (var frame = 0; frame < 600 && host.BankDeposit == 0; frame++) OnScreen.Step();
			Assert.Equal((100, funds - 100), (host.BankDeposit, host.Wallet.Funds));
			Assert.Same(level.BuildingManager.BankMenu, level.BuildingManager.CurrentOpenBuildingMenu);

			// The missions and the price of 96 for one unit of investment 50 come from the
			// missions and stock values in the HostIsReady packet.
			Assert.Equal(new[] { 1, 2, 3 }, level.MissionManager.CurrentMissions.Select(m => m.Id));
			Assert.Equal(96, level.InvestmentManager.GetInvestmentPrice(50, 1));
			// A round trip through the byte serializer gives a separate PlayerMission, so setting
			// its Value to 9 leaves the host's own mission as it was until the sync applies it.
			var mission = ByteSerializor.ByteArrayToObject<Missions.PlayerMission>(ByteSerializor.ObjectToByteArray(host.Missions[3]));
			mission.Value = 9;
			var week = new Network.NetworkData.PlayerWeekData(host) { Cash = 777, BankDeposit = 50, Health = 33, Happiness = 44, UnavailableJobIds = new List<int> { 1 }, MissionData = new List<Missions.PlayerMission> { mission } };
			// The week sync sets the listed values on the host and passes the turn; up to 120
			// frames wait for the current player to change.
			peer.Send(OpCode.PlayerSyncInfo, Packet((DataIndex.WeekData, week)));
			for (var frame = 0; frame < 120 && level.PlayerManager.CurrentPlayer == host; frame++) OnScreen.Step();
			Assert.Equal((777, 33, 44, 9), (host.Wallet.Funds, host.Health.Score, host.Happiness.Score, host.Missions[3].Value));
			Assert.Equal(new[] { 1 }, host.UnavailableJobIds);
			// The deposit is checked as anywhere from 50 to 55 rather than exactly the synced 50.
			Assert.InRange(host.BankDeposit, 50, 55);
			Assert.True(level.PlayerManager.CurrentPlayer.IsMe);
		}

		[Fact]
		public void TheHostsCardsPassAfterAnUnlistedPacket_HandInfoWindowJobPurchasesStudiesInvestmentAndRentReplay_CatchUpStepsRunBeforeTheWaitingMove()
		{
			var (peer, level, host) = JoinHostsMatch();
			// The test waits until the cards are visible and fully loaded before the peer acts.
			Assert.True(Until(() => level.ActivityManager.CardsAreVisible && !level.ActivityManager.LoadingCards));
			// DeselectCloseBuilding arrives before the cards and must not stop them from passing.
			peer.Send(OpCode.DeselectCloseBuilding);
			// One more ShowNextCard than the stack holds is sent: with one card, that is two
			// packets.
			for (var card = 0; card <= host.WeekendStack.Count; card++) peer.Send(OpCode.ShowNextCard);
			Assert.True(Until(() => !level.ActivityManager.CardsAreVisible));
			// The host's ShowInfo and HideInfo open and close the information window, with a
			// second passing between them.
			peer.Send(OpCode.ShowInfo);
			Assert.True(Until(() => level.PlayerManager.InformationWindow.gameObject.activeSelf));
			OnScreen.Step(1);
			peer.Send(OpCode.HideInfo);
			Assert.True(Until(() => !level.PlayerManager.InformationWindow.gameObject.activeSelf));

			// Funds of 5000 cover every purchase below.
			host.Wallet.SetFunds(5000);
			// Sends one BuyItem with the item id, price, shop and time cost; Success is 0 on every
			// packet here.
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
			// The job, enrollment, education, study, investment and rent packets follow the
			// purchases, and the move to the bank comes last.
			peer.Send(OpCode.ApplyForJob, Packet((DataIndex.JobId, 1), (DataIndex.Success, 0), (DataIndex.TimeCost, 5)));
			peer.Send(OpCode.EnrollmentWindow, Packet((DataIndex.Education, (int)EducationType.JuniorCollege), (DataIndex.CashCost, 50)));
			peer.Send(OpCode.EducationApplication, Packet((DataIndex.Education, (int)EducationType.JuniorCollege), (DataIndex.TimeCost, 5), (DataIndex.CashCost, 50), (DataIndex.Success, 0), (DataIndex.Cancelled, 0)));
			peer.Send(OpCode.Study, Packet((DataIndex.Education, (int)EducationType.JuniorCollege), (DataIndex.Success, 0), (DataIndex.TimeCost, 5)));
			peer.Send(OpCode.BuyInvestment, Packet((DataIndex.ItemId, 50), (DataIndex.CashCost, 96), (DataIndex.Success, 0)));
			peer.Send(OpCode.RentApartment, Packet((DataIndex.CashCost, 600), (DataIndex.TargetBuilding, (int)BuildingType.FancyHousing), (DataIndex.Success, 0), (DataIndex.TimeCost, 5)));
			peer.Send(OpCode.MoveToBuilding, Packet((DataIndex.OriginBuilding, (int)BuildingType.RentableApartment), (DataIndex.TargetBuilding, (int)BuildingType.Bank), (DataIndex.TimeCost, 5)));

			// Until waits for the move and the rent to apply, then 300 more frames show that the
			// player stays at the bank.
			Assert.True(Until(() => host.CurrentLocation == BuildingType.Bank && host.CurrentApartment.BuildingType == BuildingType.FancyHousing));
			for (var frame = 0; frame < 300; frame++) OnScreen.Step();
			Assert.Equal(BuildingType.Bank, host.CurrentLocation);
			// Worked through: the prices add up to 2283, so 2717 of the 5000 remain.
			Assert.Equal(5000 - 12 - 40 - 60 - 400 - 150 - 40 - 20 - 600 - 30 - 10 - 100 - 75 - 50 - 96 - 600, host.Wallet.Funds);
			// The replayed purchases show in the host's clothes, lottery tickets, transport, Hex
			// count, job, culture, investment, study progress and appliances.
			Assert.Equal((ClothesType.Tier4, 1, TransportationType.Bus, 1, 1), (host.Clothes.Current, host.LotteryTickets, host.Inventory.CurrentTransport, host.HexBoughtCount, host.CurrentJob.Id));
			Assert.Equal((40, true, 1), (host.CurrentCulture.Id, host.PlayerInvestments.HasInvestment(50), host.Educations.GetProgress(EducationType.JuniorCollege)));
			Assert.Contains(host.Appliances.GetAll(), item => item.Id == 5);
			Assert.Contains(host.Appliances.GetAll(), item => item.Id == 22);
		}

		[Fact]
		public void TheEmojiRowShowsOnTheHostsTurnOnly_MyClickedAndKeyedEmojisReachItAndItsShows_ItsDroppingOutMidMatchLeavesMeAloneWithAMessage()
		{
			var (peer, level, host) = JoinHostsMatch();
			// The emoji row is shown while the host has the turn.
			Assert.True(EmojiCanvas.Instance.gameObject.activeSelf);
			// A click selects Negative, right moves to Neutral and MenuSelect sends it, so the
			// peer receives both, each with number 1.
			Assert.True(OnScreen.Click("Emoji Negative"));
			Assert.True(OnScreen.Do("right"));
			Assert.True(OnScreen.Do("MenuSelect"));
			Assert.True(Until(() => peer.ReceivedOf(OpCode.EmojiClicked).Count() == 2));
			Assert.Equal(new[] { (EmojiType.Negative, 1), (EmojiType.Neutral, 1) }, peer.ReceivedOf(OpCode.EmojiClicked).Select(p => ((EmojiType)p.GetInt(DataIndex.Type), p.GetInt(DataIndex.Number))));
			// The host's Positive emoji shows here with its term.
			peer.Send(OpCode.EmojiClicked, Packet((DataIndex.Type, (int)EmojiType.Positive), (DataIndex.Number, 1)));
			Assert.True(OnScreen.WaitFor("up") && OnScreen.Describe().Contains("k_emoji_positive_1"));
			// An unchanged week sync passes the turn to this player, and the row hides.
			peer.Send(OpCode.PlayerSyncInfo, Packet((DataIndex.WeekData, new Network.NetworkData.PlayerWeekData(host))));
			Assert.True(Until(() => level.PlayerManager.CurrentPlayer.IsMe));
			Assert.False(EmojiCanvas.Instance.gameObject.activeSelf);

			// When the host's peer leaves the room, one player remains, the player-left message
			// shows and the turn stays with this player.
			PhotonStandIn.PeerLeavesRoom(peer.Player);
			Assert.True(Until(() => level.Game.PlayerShepherd.GetPlayers().Count == 1));
			Assert.Equal("k_mp_player_left", MessageQueue.Instance.MessageLabel.Term);
			Assert.True(level.PlayerManager.CurrentPlayer.IsMe);
		}

		[Fact]
		public void OnTheHostsTurnAnArrowKeyHeldForSomeFramesStepsTheEmojiRowOnce()
		{
			var (peer, _, _) = JoinHostsMatch();
			Assert.True(OnScreen.Click("Emoji Negative"));
			// A tap of the right arrow lasts a few frames.
			var pad = Rewired.ReInput.players.GetPlayer(0);
			// Both axes that a right arrow moves are held at 1 for five frames and then released.
			var right = new[] { (int)Menus.Actions.UIHorizontal, (int)Inputs.InputActionType.UINavigationFourAxis };
			foreach (var axis in right) pad.SetAxis(axis, 1f);
			for (var frame = 0; frame < 5; frame++) OnScreen.Step();
			foreach (var axis in right) pad.SetAxis(axis, 0f);
			// The second emoji sent is Neutral, so the held arrow stepped the row once from
			// Negative rather than once per frame.
			Assert.True(OnScreen.Do("MenuSelect"));
			Assert.True(Until(() => peer.ReceivedOf(OpCode.EmojiClicked).Count() == 2));
			Assert.Equal(EmojiType.Neutral, (EmojiType)peer.ReceivedOf(OpCode.EmojiClicked).Last().GetInt(DataIndex.Type));
		}

		[Fact]
		public void QuittingThroughTheInGameMenuOnTheHostsTurnLeavesItsRoom()
		{
			var (peer, level, host) = JoinHostsMatch();
			var room = PhotonStandIn.Rooms.Single(r => r.Name == "QRST");
			Assert.Equal(2, room.PlayerCount);
			// Quitting through the in-game menu requests the quit and leaves the room, so only
			// steam7 is left in it.
			foreach (var line in new[] { "Start", "ExitGame", "Yes" }) Assert.True(OnScreen.Do(line), line);
			Assert.True(StandIn.QuitRequested);
			Assert.True(Until(() => !PhotonNetwork.InRoom));
			Assert.Equal(new[] { "steam7" }, room.Players.Values.Select(p => p.UserId));
		}

		[Fact]
		public void OnSteamAPrivateHostedLobbyShowsItsCode_InvitingOpensTheFriendsOverlay_AJoiningPeerStartsTheMatchOverP2P()
		{
			// With the country set to CN, hosting goes over Steam, as the network-service check
			// shows.
			Start(true, "CN");
			foreach (var line in new[] { "OnlineGame", "Host", "Private", "Submit", "Avatar2" }) Assert.True(OnScreen.Do(line), line);
			Assert.Equal(NetworkServiceType.Steam, GameObject.FindGameObjectWithTag("Game").GetComponent<GameManager>().NetworkService);
			var lobby = new CSteamID(Steamworks.NET.SteamManager.Instance.HookupForSteam.SteamLobbyId);
			// The lobby data holds the private key and an invite code, and both show on screen.
			Assert.Equal("k_mp_private", SteamMatchmaking.GetLobbyData(lobby, "privacy_key"));
			Assert.Contains("k_mp_private k_menu_main_players2", Screen());
			Assert.Contains(SteamMatchmaking.GetLobbyData(lobby, "invite_code"), Screen());
			// Console output is captured while InvitePlayer runs, and the overlay line is read
			// from it.
			var console = Console.Out;
			var output = new StringWriter();
			Console.SetOut(output);
			Assert.True(OnScreen.Do("InvitePlayer"));
			Console.SetOut(console);
			Assert.Contains("Steam overlay: friends", output.ToString());

			// The Steam peer joins, handshakes and is asked to force start; its accept loads the
			// level, and its IsReady hides the loading screen.
			var peer = SteamStandIn.AddPeer("Friend");
			SteamStandIn.PeerJoinsLobby(peer, lobby);
			SteamSend(peer, OpCode.Handshake);
			Assert.True(Until(() => SentTo(peer).Contains(OpCode.HandshakeReply)));
			SteamSend(peer, OpCode.HandshakeAccepted);
			Assert.True(OnScreen.Do("ForceStart"));
			Assert.True(Until(() => SentTo(peer).Contains(OpCode.AskToForceStart)));
			SteamSend(peer, OpCode.AcceptForceStart);
			Assert.True(Until(() => SceneManager.GetActiveScene().name == "Main - 2D"));
			SteamSend(peer, OpCode.IsReady);
			Assert.True(Until(() => LoadingScreenHider.Instance != null && LoadingScreenHider.Instance.IsHidden));
			// Exactly four packets went to the peer, in this order.
			Assert.Equal(new[] { OpCode.HandshakeReply, OpCode.AskToForceStart, OpCode.GameReady, OpCode.HostIsReady }, SentTo(peer));
		}

		[Fact]
		public void OnSteamAForceStartUnansweredFor3SecondsFails_ALateAcceptStartsNothing()
		{
			Start(true, "CN");
			// Three players are asked for and the peer does not accept in time, so
			// ForceStartFailed is sent, and a late accept then loads nothing.
			foreach (var line in new[] { "OnlineGame", "Host", "Private", "3 Players", "Submit", "Avatar2" }) Assert.True(OnScreen.Do(line), line);
			var peer = SteamStandIn.AddPeer("Friend");
			SteamStandIn.PeerJoinsLobby(peer, new CSteamID(Steamworks.NET.SteamManager.Instance.HookupForSteam.SteamLobbyId));
			SteamSend(peer, OpCode.Handshake);
			SteamSend(peer, OpCode.HandshakeAccepted);
			Assert.True(OnScreen.Do("ForceStart"));
			Assert.True(Until(() => SentTo(peer).Contains(OpCode.ForceStartFailed)));
			SteamSend(peer, OpCode.AcceptForceStart);
			Assert.False(Until(() => SceneManager.GetActiveScene().name != "Menu"));
		}

		[Fact]
		public void OnSteamPublicGamesAreBrowsedByPageAndJoined_APrivateOneByItsCode_AFriendsAcceptedInviteJoinsWithoutOnline()
		{
			Start(true, "CN");
			// Seven hosts each own a public lobby: the third marks itself private, and the first
			// carries a different version value.
			var hosts = Enumerable.Range(1, 7).Select(n => SteamStandIn.AddPeer("Host" + n)).ToList();
			var lobbies = hosts.Select((host, n) => SteamStandIn.PeerHostsLobby(host, ELobbyType.k_ELobbyTypePublic, 2, SteamLobbyData("Host" + (n + 1), "CODE" + n, n == 2 ? "k_mp_private" : "k_mp_public", n == 0 ? "11200" : "11100"))).ToList();
			// The third lobby's code joins it even though it is not listed, and LeaveLobby goes
			// back.
			foreach (var line in new[] { "OnlineGame", "InviteCode = code2", "Join", "LeaveLobby" }) Assert.True(OnScreen.Do(line), line);
			Assert.Contains(OpCode.Handshake, SentTo(hosts[2]));

			Assert.True(OnScreen.Do("Find"));
			Assert.True(OnScreen.WaitFor("NextPage"));
			// Host3 is left out of the list, and the other six take two pages: five on the first
			// and Host7 on the second.
			Assert.Equal(new[] { "Host1", "Host2", "Host4", "Host5", "Host6" }, new[] { 1, 2, 4, 5, 6 }.Select(n => "Host" + n).Where(Screen().Contains));
			Assert.DoesNotContain("Host3", Screen());
			var analytics = AnalysisManager.Instance.AnalyticsService;
			// Pressing Game on the list reaches Host1, whose newer version stops the join with a
			// message after the sync and unsync analytics calls.
			Assert.True(OnScreen.Do("Game"));
			Assert.True(OnScreen.WaitFor("NextPage"));
			Assert.Equal(new[] { AnalyticsApi.NetworkJoinGameSync, AnalyticsApi.NetworkJoinGameUnsync }, analytics.Called);
			Assert.Equal("k_mp_steam_newer_version", MessageQueue.Instance.MessageLabel.Term);
			Assert.True(OnScreen.Do("NextPage"));
			Assert.Contains("2/2", Screen());
			Assert.Contains("Host7", Screen());
			// With Host1's lobby gone, the first entry after a refresh is Host2, and it joins.
			SteamStandIn.PeerLeavesLobby(hosts[0], lobbies[0]);
			Assert.True(OnScreen.Do("Refresh"));
			Assert.True(OnScreen.WaitFor("Game"));
			Assert.DoesNotContain("Host1", Screen());
			Assert.True(OnScreen.Do("Game"));
			Assert.True(OnScreen.WaitFor("LeaveLobby"));
			Assert.Contains("Player1: Host2", Screen());
			Assert.Equal(AnalyticsApi.NetworkJoinGameSync, analytics.Called.Last());

			Assert.True(OnScreen.Do("LeaveLobby"));
			// Accepting an invite to the fourth lobby joins it from outside the online screens.
			SteamStandIn.InviteAccepted(lobbies[3]);
			Assert.True(OnScreen.WaitFor("LeaveLobby"));
			Assert.Contains("Player1: Host4", Screen());
		}

		[Fact]
		public void WithSteamRunningAWalkAddsToTheMilesWalkedStat_AnExplodedPeepEarnsItsAchievement()
		{
			Start(true);
			foreach (var line in new[] { "LocalGame", "2 Players", "Avatar3", "Avatar1", "No Limit", "10 Weeks", "Competitive" }) Assert.True(OnScreen.Do(line), line);
			Assert.True(Until(() => SceneManager.GetActiveScene().name == "Main - 2D"));
			OnScreen.Step();
			var level = GameObject.FindGameObjectWithTag("Level").GetComponent<LevelManager>();
			for (var i = 0; i < 3; i++) Assert.True(OnScreen.Do("MenuSelect"));
			Assert.True(OnScreen.WaitFor("MenuSelect"));
			// Highlighting the bank and pressing MenuSelect walks there, and the walk adds to the
			// miles_walked stat.
			level.BuildingManager.HighlightBuilding(level.BuildingManager.GetBuilding(BuildingType.Bank));
			Assert.True(OnScreen.Do("MenuSelect"));
			Assert.True(OnScreen.WaitFor("Exit"));
			SteamUserStats.GetStat("miles_walked", out float miles);
			Assert.True(miles > 0);
			Assert.True(OnScreen.Do("Exit"));
			// Exploding a peep earns the why_did_you_do_this achievement within the frames Until
			// allows.
			Assert.True(OnScreen.Do("point Peep 1 Character"));
			Assert.True(OnScreen.Do("click"));
			Assert.True(Until(() => SteamStandIn.Achievements.Contains("why_did_you_do_this")));
		}

		/// <summary>
		/// Builds a lobby's key-value data as strings; only the host, code, privacy and version
		/// vary across the lobbies made here.
		/// </summary>
		private static Dictionary<string, string> SteamLobbyData(string host, string code, string privacy, string version) => new Dictionary<string, string>
		{
			["host_name"] = host, ["length"] = "0", ["type"] = "0", ["version"] = version, ["privacy_key"] = privacy, ["game_mode"] = "1",
			["turn_limit"] = "3", ["invite_code"] = code, ["using_steam_realtime_network"] = "true"
		};

		private static void SteamSend(CSteamID peer, OpCode code)
		{
			// A packet with only its OpCode set, serialized as the peer's P2P message.
			var data = new QuaderiaData { OpCode = (int)code };
			SteamStandIn.PeerSendsP2P(peer, ByteSerializor.ObjectToByteArray(data));
		}

		/// <summary>What this player sent the Steam peer, in order.</summary>
		private static List<OpCode> SentTo(CSteamID peer) =>
			SteamStandIn.SentP2P.Where(p => p.Target == peer).Select(p => (OpCode)ByteSerializor.ByteArrayToObject<QuaderiaData>(p.Data).OpCode).ToList();

		private static QuaderiaData Packet(params (byte key, object value)[] values)
		{
			// Each key is set onto a new QuaderiaData in the order given.
			var packet = new QuaderiaData();
			foreach (var (key, value) in values) packet.Set(key, value);
			return packet;
		}
	}
}
