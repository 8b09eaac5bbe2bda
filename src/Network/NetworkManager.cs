using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Game;
using Items;
using Level;
using Network.Menus;
using Network.NetworkData;
using Network.Photon;
using Steamworks;
using Types;
using UnityEngine;

namespace Network
{
	/// <summary>
	/// Online session of this machine: who is playing, the packets sent to and received from the
	/// other players over the chosen back end (Photon or Steam), and the lobby messages that the
	/// lobby menu registers for. Lives on a prefab under the object tagged "Game"
	/// (NetworkManagerCreator makes it).
	/// </summary>
	public class NetworkManager : MonoBehaviour
	{
		/// <summary>
		/// Lobbies of other builds are refused; the back ends publish the same number.
		/// </summary>
		public const int BuildVersion = 11100;
		private const string InviteCodeCharacters = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";
		public const int InviteCodeLength = 4;

		public static NetworkManager Instance { get; set; }
		public static bool IsHost;
		public static string CurrentUserId;
		public static string HostId;
		/// <summary>
		/// Every player but this one. The lobby menu holds the same NetworkPlayer objects.
		/// </summary>
		public static readonly List<NetworkPlayer> OtherPlayers = new List<NetworkPlayer>();

		[HideInInspector] public GameManager Game;
		public LevelManager LevelManager { get; set; }
		public readonly PorcelainPool DataPool = new PorcelainPool();

		public Action OnLeaveMatch;
		public Action OnMatchReady;
		public Func<NetworkMenuType> getCurrentMenuType;

		public Action leaveLobbyDelegate;
		public Action<List<NetworkPlayer>> gameStartingDelegate;
		public Action<string, bool> setPlayerReadinessDelegate;
		public Action<string, AvatarType> updateAvatarForPlayer;
		public Action<string, AvatarType> playerRequestedAvatarSelection;
		public Action<List<AvatarInfo>> updateAvatarStateOnEnter;
		public Action<int> updateCountdown;
		public Action<string> handshakeFinished;
		public Func<List<AvatarInfo>> GetAvatarData;
		public Action GotForceStartFromHost;
		public Action GotAcceptToForceStartByClient;
		public Action GotForceStartFailed;

		/// <summary>
		/// Other players' in-game actions, in arrival order, waiting to be replayed.
		/// </summary>
		private readonly NetworkActionQueue _actionQueue = new NetworkActionQueue();
		/// <summary>
		/// The steps the sync handler queues to catch up; they run before the packets still waiting.
		/// </summary>
		private readonly NetworkActionQueue _catchUp = new NetworkActionQueue();
		private readonly List<QuaderiaData> _earlyHandshakes = new List<QuaderiaData>();
		private NetworkSyncHandler _syncHandler;
		private bool _replaying;

		private void Awake()
		{
			Instance = this;
			Game = GetComponentInParent<GameManager>();
			_syncHandler = new NetworkSyncHandler(this, _catchUp);
		}

		private void Update()
		{
			foreach (var packet in _earlyHandshakes.FindAll(early => OtherPlayers.Exists(player => player.Id == early.Sender)))
			{
				_earlyHandshakes.Remove(packet);
				OnPacketReceived(packet);
			}
			ReplayQueued();
		}

		#region Sending

		/// <summary>
		/// Sends the packet to every other player. The packet is written out at once, so the caller
		/// may release it to the pool straight after.
		/// </summary>
		public static void SendData(OpCode opCode, QuaderiaData data = null)
		{
			Instance.Send(opCode, data, OtherPlayers);
		}

		/// <summary>
		/// Sends the bare op code to the given players.
		/// </summary>
		public void SendData(OpCode opCode, List<NetworkPlayer> targets)
		{
			Send(opCode, null, targets);
		}

		private void Send(OpCode opCode, QuaderiaData data, List<NetworkPlayer> targets)
		{
			var packet = data ?? new QuaderiaData();
			packet.OpCode = (int) opCode;
			packet.Week = LevelManager != null ? LevelManager.WeekManager.WeekCount : 0;
			var bytes = ByteSerializor.ObjectToByteArray(packet);

			if (Game.NetworkService == NetworkServiceType.Steam)
			{
				foreach (var player in targets)
					SteamNetworking.SendP2PPacket(new CSteamID(Steamworks.NET.SteamManager.ConvertToSteamId(player.Id)), bytes, (uint) bytes.Length, EP2PSend.k_EP2PSendReliable);
			}
			else
			{
				PhotonManager.SendEvent(bytes, targets.Select(player => player.Id).ToList());
			}
		}

		#endregion

		#region Receiving

		/// <summary>
		/// Every packet from another player comes in here, its Sender already set by the back end.
		/// Lobby messages go to the lobby menu's delegates; in-game actions are queued.
		/// </summary>
		public void OnPacketReceived(QuaderiaData packet)
		{
			switch ((OpCode) packet.OpCode)
			{
				case OpCode.Handshake:
					// A player who joined greets everyone; the host answers with the avatars taken.
					// A greeting that comes before the player's join waits for it (Update).
					if (!OtherPlayers.Exists(player => player.Id == packet.Sender))
					{
						_earlyHandshakes.Add(packet);
						break;
					}
					foreach (var player in OtherPlayers)
						if (player.Id == packet.Sender) player.HasHandshaked = true;
					if (IsHost)
					{
						var reply = DataPool.Get();
						reply.Set(RtDataIndex.AvatarInfo, GetAvatarData());
						Send(OpCode.HandshakeReply, reply, OtherPlayers.FindAll(player => player.Id == packet.Sender));
						DataPool.Release(reply);
					}
					handshakeFinished?.Invoke(packet.Sender);
					break;
				case OpCode.HandshakeReply:
					updateAvatarStateOnEnter?.Invoke((List<AvatarInfo>) packet.Get(RtDataIndex.AvatarInfo));
					SendData(OpCode.HandshakeAccepted, OtherPlayers.FindAll(player => player.Id == packet.Sender));
					break;
				case OpCode.HandshakeAccepted:
					handshakeFinished?.Invoke(packet.Sender);
					break;
				case OpCode.ImReady:
					setPlayerReadinessDelegate?.Invoke(packet.Sender, true);
					break;
				case OpCode.HostForceStarted:
					GotForceStartFromHost?.Invoke();
					break;
				case OpCode.ChoseAvatar:
					if (IsHost) playerRequestedAvatarSelection?.Invoke(packet.Sender, (AvatarType) packet.GetInt(RtDataIndex.AvatarIndex));
					break;
				case OpCode.UpdatePlayersAvatar:
				{
					// A refusal matters only to the player who asked; it carries that player's
					// previous avatar, -1 for none.
					var id = packet.GetString(RtDataIndex.PeerId);
					var avatar = packet.GetInt(RtDataIndex.AvatarIndex);
					if (packet.GetBool(RtDataIndex.Allow) || id == CurrentUserId)
						updateAvatarForPlayer?.Invoke(id, avatar < 0 ? AvatarType.None : (AvatarType) avatar);
					break;
				}
				case OpCode.LobbyCountdown:
					updateCountdown?.Invoke(packet.GetInt(RtDataIndex.Countdown));
					break;
				case OpCode.AskToForceStart:
					GotForceStartFromHost?.Invoke();
					break;
				case OpCode.AcceptForceStart:
					if (IsHost) GotAcceptToForceStartByClient?.Invoke();
					break;
				case OpCode.ForceStartFailed:
					GotForceStartFailed?.Invoke();
					break;
				case OpCode.GameReady:
				{
					var players = (List<NetworkPlayer>) packet.Get(RtDataIndex.GameReady);
					gameStartingDelegate?.Invoke(players);
					Game.CreateOnlinePlayers(players);
					SendData(OpCode.ImReady);
					OnMatchReady?.Invoke();
					break;
				}
				case OpCode.RealtimeClockInfo:
					if (LevelManager != null) LevelManager.MapManager.ClockManager.SetRealtimeClockOnline(packet.GetFloat(DataIndex.RealtimeClockPosition));
					break;
				case OpCode.ShowInfo:
					if (LevelManager != null) LevelManager.PlayerManager.ShowInformationWindow();
					break;
				case OpCode.HideInfo:
					if (LevelManager != null) LevelManager.PlayerManager.HideInformationWindow();
					break;
				case OpCode.EmojiClicked:
					if (LevelManager != null) EmojiCanvas.Instance.ShowEmoji(LevelManager.PlayerManager, Game.PlayerShepherd.GetPlayer(packet.Sender), (EmojiType) packet.GetInt(DataIndex.Type), packet.GetInt(DataIndex.Number));
					break;
				default:
					_actionQueue.Add(packet);
					break;
			}
		}

		/// <summary>
		/// Called when a replayed remote action has finished: the next queued one may run.
		/// </summary>
		public void FinishedAction()
		{
			_replaying = false;
		}

		/// <summary>
		/// Replays the queued actions one at a time once a level runs. An action of an earlier week
		/// is dropped; one that finds the board out of step (cards up, another building open) goes
		/// to the sync handler, which queues the steps that catch up before it.
		/// </summary>
		private void ReplayQueued()
		{
			var queue = _catchUp.HasActions() ? _catchUp : _actionQueue;
			if (LevelManager != null && !_replaying && queue.HasActions())
			{
				var packet = queue.GetNext();
				_replaying = true;
				if (!_syncHandler.CheckPacketWeek(packet) && packet.Week < LevelManager.WeekManager.WeekCount)
					FinishedAction();
				else if (OutOfStep(packet, out var error))
					_syncHandler.ActionOutOfSync(packet, error);
				else
					Replay(packet);
			}
		}

		private bool OutOfStep(QuaderiaData packet, out ExtraErrorInfo error)
		{
			var open = LevelManager.BuildingManager.CurrentOpenBuildingMenu;
			error = open != null ? ExtraErrorInfo.WrongBuilding : ExtraErrorInfo.None;
			var code = (OpCode) packet.OpCode;
			if (code == OpCode.PlayerSyncInfo || code == OpCode.IsReady || code == OpCode.HostIsReady || code == OpCode.EmojiClicked || code == OpCode.ShowNextCard)
				return false;
			if (LevelManager.ActivityManager.CardsAreVisible) return true;
			if (code == OpCode.MoveToBuilding || code == OpCode.OpenBuilding) return open != null;
			var building = code switch
			{
				OpCode.BankDeposit or OpCode.BankWithdraw or OpCode.ApplyForLoan or OpCode.PayLoan or OpCode.PayRent => BuildingType.Bank,
				OpCode.BuyInvestment => BuildingType.Investments,
				OpCode.ApplyForJob => BuildingType.GovernmentOffice,
				OpCode.EducationApplication or OpCode.EnrollmentWindow or OpCode.Study => BuildingType.University,
				_ => (BuildingType) packet.GetInt(DataIndex.TargetBuilding, (int) (open != null ? open.Type : BuildingType.None))
			};
			return open == null || open.Type != building;
		}

		/// <summary>
		/// Plays the sender's action on the sender's player through the buildings' Online methods;
		/// each ends with FinishedAction.
		/// </summary>
		private void Replay(QuaderiaData packet)
		{
			var player = Game.PlayerShepherd.GetPlayer(packet.Sender);
			var buildings = LevelManager.BuildingManager;
			var timeCost = packet.GetInt(DataIndex.TimeCost, 0);
			var cash = packet.GetInt(DataIndex.CashCost, 0);
			var eventType = (GameEventType) packet.GetInt(DataIndex.Success, 0);
			var successful = eventType == GameEventType.None;
			switch ((OpCode) packet.OpCode)
			{
				case OpCode.MoveToBuilding:
					LevelManager.PlayerManager.AnimateToBuildingOnline(player, (BuildingType) packet.GetInt(DataIndex.OriginBuilding), (BuildingType) packet.GetInt(DataIndex.TargetBuilding), timeCost);
					break;
				case OpCode.OpenBuilding:
					buildings.ShowBuildingMenu((BuildingType) packet.GetInt(DataIndex.TargetBuilding));
					break;
				case OpCode.CloseBuilding:
				case OpCode.ShowCloseBuildingMenu:
					buildings.ExitCurrentBuilding();
					FinishedAction();
					break;
				case OpCode.ChangeTab:
					buildings.CurrentOpenBuildingMenu.SwitchBuildingOnline((BuildingType) packet.GetInt(DataIndex.Index));
					FinishedAction();
					break;
				case OpCode.BankDeposit:
					buildings.BankMenu.DepositOnline(cash, timeCost, successful, eventType);
					break;
				case OpCode.BankWithdraw:
					buildings.BankMenu.WithdrawOnline(cash, timeCost, successful, eventType);
					break;
				case OpCode.PayLoan:
					buildings.BankMenu.PayLoanOnline(cash, timeCost, successful, eventType);
					break;
				case OpCode.ApplyForLoan:
					buildings.BankMenu.GetLoanOnline(cash, packet.GetInt(DataIndex.Interest), timeCost, successful, eventType);
					break;
				case OpCode.PayRent:
					buildings.BankMenu.PayRentOnline(cash, timeCost, successful, eventType);
					break;
				case OpCode.PerformWork:
					((Buildings.WorkBuilding) buildings.CurrentOpenBuildingMenu).WorkOnline(cash, timeCost, successful, eventType);
					break;
				case OpCode.Relax:
					buildings.PlayerHousingMenu.RelaxOnline(successful, timeCost, eventType);
					break;
				case OpCode.Petting:
					buildings.PlayerHousingMenu.PetOnline(successful, timeCost, eventType);
					break;
				case OpCode.ApplyForJob:
					buildings.GovernmentMenu.AppliedForJobOnline(LevelManager.JobManager.GetJob(packet.GetInt(DataIndex.JobId)), timeCost, successful, eventType);
					break;
				case OpCode.BuyItem:
					BuyItem(packet, player, timeCost, cash, successful, eventType);
					break;
				case OpCode.EnrollmentWindow:
					buildings.Oni.ShowEnrollmentMenuOnline((EducationType) packet.GetInt(DataIndex.Education), cash);
					break;
				case OpCode.EducationApplication:
					if (packet.GetBool(DataIndex.Cancelled)) buildings.Oni.HideEnrollmentMenu();
					else buildings.Oni.EnrollOnline(LevelManager.EducationManager.GetEducationForType((EducationType) packet.GetInt(DataIndex.Education)), cash, timeCost, successful, eventType);
					FinishedAction();
					break;
				case OpCode.Study:
					buildings.Oni.EducateOnline((EducationType) packet.GetInt(DataIndex.Education), timeCost, successful, eventType);
					break;
				case OpCode.BuyInvestment:
					buildings.InvestmentsMenu.BuyingInvestmentOnline(LevelManager.InvestmentManager.GetInvestmentById(packet.GetInt(DataIndex.ItemId)), cash, successful, eventType);
					break;
				case OpCode.RentApartment:
					buildings.RentableApartmentMenu.RentOnline((BuildingType) packet.GetInt(DataIndex.TargetBuilding), cash, timeCost, successful, eventType);
					break;
				case OpCode.ShowNextCard:
					// The next card may slide only once this one has.
					LevelManager.ActivityManager.ShowNextCard();
					StartCoroutine(FinishActionAfter(0.4f));
					break;
				case OpCode.PlayerSyncInfo:
				{
					// The sender's turn is over: its state and its part of the week carry over.
					var weekData = (PlayerWeekData) packet.Get(DataIndex.WeekData);
					player.Wallet.SetFunds(weekData.Cash);
					player.BankDeposit = weekData.BankDeposit;
					player.Health.SetScore(weekData.Health);
					player.Happiness.SetScore(weekData.Happiness);
					foreach (var mission in weekData.MissionData) player.Missions[mission.Id] = mission;
					LevelManager.JobManager.SetJobOpenings(LevelManager.JobManager.GetJobs().ToDictionary(job => job.Id, job => !weekData.UnavailableJobIds.Contains(job.Id)));
					if (weekData.HexData != null) LevelManager.InteractionManager.SetWeekData(packet.Sender, weekData.HexData);
					if (packet.GetInt(DataIndex.CrimeDuration) > 0) LevelManager.CrimeManager.SetCrimeOnline(packet.GetInt(DataIndex.CrimeDuration));
					LevelManager.PlayerManager.SetNextPlayer();
					FinishedAction();
					break;
				}
				case OpCode.IsReady:
					LevelManager.PlayerManager.MarkPlayerReady(packet.Sender);
					if (IsHost && LevelManager.PlayerManager.CheckIfReadyForMultiplayerGame())
					{
						// Before any turn the clients get the missions and stock price series the host drew.
						var match = DataPool.Get();
						var missions = LevelManager.MissionManager.CurrentMissions;
						for (var i = 0; i < missions.Count; i++) match.Set((byte) (DataIndex.Mission1 + i), missions[i].Id);
						foreach (var stock in DataIndex.Stocks) match.Set(stock.Value, LevelManager.InvestmentManager.InvestmentSource[stock.Key]);
						SendData(OpCode.HostIsReady, match);
						DataPool.Release(match);
						// Everyone is ready: the first round starts, as no key dismisses the comic online.
						if (!LevelManager.LoadingScreenHider.IsHidden) LevelManager.LoadingScreenHider.Hide();
					}
					FinishedAction();
					break;
				case OpCode.HostIsReady:
					foreach (var each in Game.PlayerShepherd.GetPlayers()) LevelManager.PlayerManager.MarkPlayerReady(each.Id);
					LevelManager.MissionManager.OnlineAssignMissions(new[] { DataIndex.Mission1, DataIndex.Mission2, DataIndex.Mission3 }.Select(key => packet.GetInt(key, -1)).Where(id => id >= 0).ToList());
					LevelManager.InvestmentManager.LoadInvestmentData(DataIndex.Stocks.ToDictionary(stock => stock.Key, stock => packet.GetInt(stock.Value)));
					if (!LevelManager.LoadingScreenHider.IsHidden) LevelManager.LoadingScreenHider.Hide();
					FinishedAction();
					break;
				default:
					FinishedAction();
					break;
			}
		}

		/// <summary>
		/// Every kind of purchase travels as BuyItem; the item's kind picks the shop that replays it.
		/// </summary>
		private void BuyItem(QuaderiaData packet, Players.Player player, int timeCost, int cash, bool successful, GameEventType eventType)
		{
			var buildings = LevelManager.BuildingManager;
			var item = LevelManager.ItemManager.ItemStorage.GetItem(packet.GetInt(DataIndex.ItemId));
			var happiness = packet.GetInt(DataIndex.HappinessEffect);
			var health = packet.GetInt(DataIndex.HealthEffect);
			switch (item)
			{
				case HexItem hex:
					buildings.HexMenu.BuyHexOnline(hex, player.Id, timeCost, cash, happiness, health, successful, eventType, packet.GetInt(DataIndex.AffectedBuilding));
					break;
				case GymItem gym:
					buildings.GymMenu.GymActionOnline(gym, timeCost, cash, happiness, health, successful, eventType);
					break;
				case CultureItem culture:
					buildings.CultureMenu.BuyingCultureOnline(culture, timeCost, cash, happiness, health, successful, eventType);
					break;
				case FoodItem food:
					buildings.FastFoodMenu.BuyingItemOnline(food, timeCost, cash, happiness, health, successful, eventType);
					break;
				case ClothesItem clothes:
					buildings.ClothingMenu.BuyingClothesOnline(clothes, timeCost, cash, successful, eventType);
					break;
				case PetItem pet:
					buildings.ClothingMenu.BuyingPetOnline(pet, timeCost, cash, successful, eventType);
					break;
				case ApartmentItem furniture when item.Source == BuildingType.Clothing:
					buildings.ClothingMenu.BuyingApplianceOnline(furniture, cash, happiness, health, timeCost, successful, eventType);
					break;
				case ApartmentItem appliance:
					if (successful) Events.EventManager.Instance.PlayerBuyingAppliance(appliance, cash, timeCost);
					FinishedAction();
					break;
				default:
					if (item.Source == BuildingType.Market) buildings.MarketMenu.MarketActionOnline(item, timeCost, cash, successful, eventType);
					else if (item.Source == BuildingType.TechStartup) buildings.TechStartupMenu.BuyingItemOnline(item.Id, timeCost, cash, successful, eventType);
					else buildings.ClothingMenu.BuyingPetFoodOnline(item, timeCost, cash, successful, eventType);
					break;
			}
		}

		private IEnumerator FinishActionAfter(float seconds)
		{
			yield return new WaitForSeconds(seconds);
			FinishedAction();
		}

		#endregion

		#region Lobby

		/// <summary>
		/// A short code of capitals and digits, without the look-alikes O/0 and I/1; the host's room
		/// or lobby is found by it.
		/// </summary>
		public string CreateInviteCode()
		{
			var code = new char[InviteCodeLength];
			for (var i = 0; i < code.Length; i++)
				code[i] = InviteCodeCharacters[UnityEngine.Random.Range(0, InviteCodeCharacters.Length)];
			return new string(code);
		}

		public bool CheckLobbyVersionAndBranch(OnlineType branch, int version)
		{
			if (branch != Game.GameBranch)
			{
				MessageQueue.Instance.AddMessage("k_mp_steam_wrong_branch");
				return false;
			}
			if (version < BuildVersion)
			{
				MessageQueue.Instance.AddMessage("k_mp_steam_older_version");
				return false;
			}
			if (version > BuildVersion)
			{
				MessageQueue.Instance.AddMessage("k_mp_steam_newer_version");
				return false;
			}
			return true;
		}

		/// <summary>
		/// The host takes its own pick at once and tells everyone; a client asks the host, who
		/// answers through AvatarChange.
		/// </summary>
		public void PlayerChoseAvatar(int avatarIndex, bool isHost)
		{
			if (isHost)
			{
				AvatarChange(CurrentUserId, avatarIndex, true);
				return;
			}

			var data = DataPool.Get();
			data.Set(RtDataIndex.AvatarIndex, avatarIndex);
			SendData(OpCode.ChoseAvatar, data);
			DataPool.Release(data);
		}

		public void AvatarChange(string playerId, int avatar, bool accepted)
		{
			var data = DataPool.Get();
			data.Set(RtDataIndex.PeerId, playerId);
			data.Set(RtDataIndex.AvatarIndex, avatar);
			data.Set(RtDataIndex.Allow, accepted ? 1 : 0);
			SendData(OpCode.UpdatePlayersAvatar, data);
			DataPool.Release(data);
		}

		/// <summary>
		/// The host fixes the turn order (each player's Order is its place in the list), sends the
		/// list to everyone and the match is ready.
		/// </summary>
		public void SendPlayerData(List<NetworkPlayer> players)
		{
			for (var i = 0; i < players.Count; i++) players[i].Order = i;

			var data = DataPool.Get();
			data.Set(RtDataIndex.GameReady, players);
			SendData(OpCode.GameReady, data);
			DataPool.Release(data);

			OnMatchReady?.Invoke();
		}

		#endregion

		#region Leaving

		/// <summary>
		/// Clears what this manager keeps of the match; the back ends clear the players.
		/// </summary>
		public void ResetData()
		{
			_actionQueue.Reset();
			_catchUp.Reset();
			_replaying = false;
		}

		public void LeaveMatch()
		{
			OnLeaveMatch?.Invoke();
		}

		/// <summary>
		/// Without a connection a match cannot go on: in a level the player goes back to the menu,
		/// in the lobby the lobby is left.
		/// </summary>
		public void OnDisconnected()
		{
			if (LevelManager != null)
				LevelManager.QuitToMenu();
			else if (getCurrentMenuType != null && getCurrentMenuType() == NetworkMenuType.Lobby)
				leaveLobbyDelegate?.Invoke();
		}

		/// <summary>
		/// A player dropped out of a running match; the back end has already taken them out of
		/// OtherPlayers.
		/// </summary>
		public void OnPlayerDisconnectedSession(string id, string name)
		{
			MessageQueue.Instance.AddMessage("k_mp_player_left");
			LevelManager.PlayerManager.RemovePlayer(id);
		}

		#endregion
	}
}
