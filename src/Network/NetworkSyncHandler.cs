/*
 * Decides how to recover when a received action packet does not fit the local game state.
 * CheckPacketWeek and CheckPacketPlayer compare a packet's week and sender against the level's
 * current week and player. ActionOutOfSync then looks at what the local screen shows (activity
 * cards, an open building menu, or the board). It queues dummy packets (close, move, open
 * building, switch tab) ahead of the real packet on the shared NetworkActionQueue, so replaying
 * them reaches the state the action expects. Most branches end with FinishedAction on the
 * NetworkManager, while RoundEnded advances to the next player instead.
 */
using Inputs;
using Level;
using Types;
using UnityEngine;

namespace Network
{
	/// <summary>
	/// Keeps no state beyond the manager and queue passed in; all game state is read through the
	/// manager's LevelManager on each call.
	/// </summary>
	public class NetworkSyncHandler
	{
		private readonly NetworkManager _networkManager;
		private readonly NetworkActionQueue _actionQueue;

		public NetworkSyncHandler(NetworkManager networkManager, NetworkActionQueue actionQueue)
		{
			_networkManager = networkManager;
			_actionQueue = actionQueue;
		}

		/// <summary>
		/// True only when a level is loaded and the packet's week equals the local week counter;
		/// with no LevelManager the packet counts as off-week.
		/// </summary>
		public bool CheckPacketWeek(QuaderiaData packet)
		{
			if (_networkManager.LevelManager != null && _networkManager.LevelManager.WeekManager.WeekCount == packet.Week) return true;
			return false;
		}

		/// <summary>
		/// Classifies a sender: -1 with no level loaded, 2 for an earlier week, 0 if the sender is
		/// the current player, 1 if the sender's order comes after the current player's, else 2.
		/// E.g. current order 1 and sender order 3 gives 1; sender order 0 or 1 with a different id
		/// gives 2.
		/// </summary>
		public int CheckPacketPlayer(string packetSender, int week)
		{
			var levelManager = _networkManager.LevelManager;

			if (levelManager != null)
			{
				if (week < levelManager.WeekManager.WeekCount) return 2;

				var currentPlayer = _networkManager.LevelManager.PlayerManager.CurrentPlayer;

				if (packetSender == currentPlayer.Id) return 0;

				if (_networkManager.LevelManager.Game.PlayerShepherd.GetPlayer(packetSender).Order > currentPlayer.Order) return 1;

				return 2;
			}

			return -1;
		}

		/// <summary>
		/// errorInfo is only read in the open-menu branch, where WrongBuilding makes the helpers
		/// queue a close dummy first.
		/// </summary>
		public void ActionOutOfSync(QuaderiaData packet, ExtraErrorInfo errorInfo)
		{
			// While the end screen is visible the packet is dropped and FinishedAction is not
			// called.
			if (_networkManager.LevelManager.EndScreenController.IsVisible) return;

			var code = (OpCode) packet.OpCode;
			var senderId = packet.Sender;

			// BeginYourWeek is acknowledged without replay, whatever the screen shows.
			if (code == OpCode.BeginYourWeek)
			{
				_networkManager.FinishedAction();
			}
			else if (_networkManager.LevelManager.ActivityManager.CardsAreVisible)
			{
				// Cards still loading: the packet is deferred unchanged to the queue with no
				// dummies, and handling is finished.
				if (_networkManager.LevelManager.ActivityManager.LoadingCards)
				{
					_actionQueue.Add(packet);
					_networkManager.FinishedAction();
				}
				else
				{
					// Cards shown and settled: hide them, then queue the dummies each opcode needs
					// before the real packet; opcodes without a case fall through to
					// FinishedAction below.
					switch (code)
					{
						case OpCode.Relax:
						case OpCode.Petting:
							// Relax and Petting fall back to CheapHousing when the target
							// building is missing, the others below to FastFood.
							HideCardsGoToBuildingAndAction((BuildingType) packet.GetInt(DataIndex.TargetBuilding, (int) BuildingType.CheapHousing));
							_networkManager.FinishedAction();
							return;
						case OpCode.BuyItem:
						case OpCode.PerformWork:
						case OpCode.CloseBuilding:
						case OpCode.RentApartment:
							HideCardsGoToBuildingAndAction((BuildingType) packet.GetInt(DataIndex.TargetBuilding, (int) BuildingType.FastFood));
							_networkManager.FinishedAction();
							return;
						case OpCode.BankDeposit:
						case OpCode.BankWithdraw:
						case OpCode.ApplyForLoan:
						case OpCode.PayLoan:
						case OpCode.PayRent:
							HideCardsGoToBuildingAndAction(BuildingType.Bank);
							_networkManager.FinishedAction();
							return;
						case OpCode.ApplyForJob:
							HideCardsGoToBuildingAndAction(BuildingType.GovernmentOffice);
							_networkManager.FinishedAction();
							return;
						case OpCode.EducationApplication:
						case OpCode.EnrollmentWindow:
						case OpCode.Study:
							HideCardsGoToBuildingAndAction(BuildingType.University);
							_networkManager.FinishedAction();
							return;
						case OpCode.BuyInvestment:
							_networkManager.LevelManager.ActivityManager.HideCardsAndShowBoard();
							MoveToBuilding(BuildingType.Bank);
							OpenBuilding(BuildingType.Bank);
							// Dummies run in queue order: move, open the bank, switch to the
							// Investments tab, then the real packet.
							_actionQueue.CreateAndAddSwapTabDummy((int) BuildingType.Investments, BuildingType.Bank, senderId);
							_actionQueue.Add(packet);
							_networkManager.FinishedAction();
							return;
						case OpCode.MoveToBuilding:
							// MoveToBuilding needs no dummies because the real packet carries the
							// move, so only the board is restored.
							_networkManager.LevelManager.ActivityManager.HideCardsAndShowBoard();
							_actionQueue.Add(packet);
							_networkManager.FinishedAction();
							return;
						case OpCode.OpenBuilding:
							_networkManager.LevelManager.ActivityManager.HideCardsAndShowBoard();
							// Queues a move to the target building, then the real OpenBuilding
							// packet, with no open dummy.
							MoveToBuilding((BuildingType) packet.GetInt(DataIndex.TargetBuilding, (int) BuildingType.FastFood));
							_actionQueue.Add(packet);
							_networkManager.FinishedAction();
							return;
						case OpCode.RoundEnded:
							_networkManager.LevelManager.ActivityManager.HideCardsAndShowBoard();
							// RoundEnded does not call FinishedAction; the turn moves on through
							// SetNextPlayer instead.
							_networkManager.LevelManager.PlayerManager.SetNextPlayer("", false, false);
							return;
					}
					_networkManager.FinishedAction();
				}
			}
			else
			{
				// A building menu is open. This switch has a default, so every opcode returns here
				// and the backup-state check below is only reached with no menu open.
				if (_networkManager.LevelManager.BuildingManager.CurrentOpenBuildingMenu != null)
					switch (code)
					{
						case OpCode.Relax:
						case OpCode.Petting:
							CloseBuildingGoToBuildingAndAction((BuildingType) packet.GetInt(DataIndex.TargetBuilding, (int) BuildingType.CheapHousing));
							_networkManager.FinishedAction();
							return;
						case OpCode.BuyItem:
						case OpCode.PerformWork:
						case OpCode.CloseBuilding:
						case OpCode.RentApartment:
							CloseBuildingGoToBuildingAndAction((BuildingType) packet.GetInt(DataIndex.TargetBuilding, (int) BuildingType.FastFood));
							_networkManager.FinishedAction();
							return;
						// ShowNextCard queues nothing here and is only acknowledged.
						case OpCode.ShowNextCard:
							_networkManager.FinishedAction();
							return;
						case OpCode.ApplyForJob:
							CloseBuildingGoToBuildingAndAction(BuildingType.GovernmentOffice);
							_networkManager.FinishedAction();
							return;
						case OpCode.BankDeposit:
						case OpCode.BankWithdraw:
						case OpCode.ApplyForLoan:
						case OpCode.PayLoan:
						case OpCode.PayRent:
							CloseBuildingGoToBuildingAndAction(BuildingType.Bank);
							_networkManager.FinishedAction();
							return;
						case OpCode.EducationApplication:
						case OpCode.EnrollmentWindow:
						case OpCode.Study:
							CloseBuildingGoToBuildingAndAction(BuildingType.University);
							_networkManager.FinishedAction();
							return;
						case OpCode.BuyInvestment:
							// BuyInvestment always queues a close first, whatever errorInfo says,
							// unlike the helper used by the other cases.
							CloseCurrentBuilding();
							MoveToBuilding(BuildingType.Bank);
							OpenBuilding(BuildingType.Bank);
							_actionQueue.CreateAndAddSwapTabDummy((int) BuildingType.Investments, BuildingType.Bank, senderId);
							_actionQueue.Add(packet);
							_networkManager.FinishedAction();
							return;
						case OpCode.MoveToBuilding:
							CloseCurrentBuilding();
							_actionQueue.Add(packet);
							_networkManager.FinishedAction();
							return;
						case OpCode.OpenBuilding:
							// Unlike the cards branch, OpenBuilding here goes through the helper,
							// so an open dummy is queued before the real OpenBuilding packet.
							CloseBuildingGoToBuildingAndAction((BuildingType) packet.GetInt(DataIndex.TargetBuilding, (int) BuildingType.FastFood));
							_networkManager.FinishedAction();
							return;
						case OpCode.RoundEnded:
							CloseCurrentBuilding();
							_networkManager.LevelManager.PlayerManager.SetNextPlayer("", false, false);
							return;
						default:
							_networkManager.FinishedAction();
							return;
					}


				// With neither cards nor a menu showing, replay happens only when the input backup
				// state is 0; any other state just finishes the action.
				var state = InputOverlord.Instance.OnlineBackupStateInfo;
				if (state == 0)
				{
					switch (code)
					{
						case OpCode.Relax:
						case OpCode.Petting:
							GotoBuildingAndAction((BuildingType) packet.GetInt(DataIndex.TargetBuilding, (int) BuildingType.CheapHousing));
							_networkManager.FinishedAction();
							return;
						case OpCode.BuyItem:
						case OpCode.PerformWork:
						case OpCode.CloseBuilding:
						case OpCode.RentApartment:
							GotoBuildingAndAction((BuildingType) packet.GetInt(DataIndex.TargetBuilding, (int) BuildingType.FastFood));
							_networkManager.FinishedAction();
							return;
						case OpCode.ShowNextCard:
							_networkManager.FinishedAction();
							return;
						case OpCode.ApplyForJob:
							GotoBuildingAndAction(BuildingType.GovernmentOffice);
							_networkManager.FinishedAction();
							return;
						case OpCode.BankDeposit:
						case OpCode.BankWithdraw:
						case OpCode.ApplyForLoan:
						case OpCode.PayLoan:
						case OpCode.PayRent:
							GotoBuildingAndAction(BuildingType.Bank);
							_networkManager.FinishedAction();
							return;
						case OpCode.EducationApplication:
						case OpCode.EnrollmentWindow:
						case OpCode.Study:
							GotoBuildingAndAction(BuildingType.University);
							_networkManager.FinishedAction();
							return;
						case OpCode.BuyInvestment:
							MoveToBuilding(BuildingType.Bank);
							OpenBuilding(BuildingType.Bank);
							_actionQueue.CreateAndAddSwapTabDummy((int) BuildingType.Investments, BuildingType.Bank, senderId);
							_actionQueue.Add(packet);
							_networkManager.FinishedAction();
							return;
						case OpCode.MoveToBuilding:
							// MoveToBuilding is queued alone; OpenBuilding has no case in this
							// switch, so it falls to FinishedAction without being queued.
							_actionQueue.Add(packet);
							_networkManager.FinishedAction();
							return;
						case OpCode.RoundEnded:
							_networkManager.LevelManager.PlayerManager.SetNextPlayer("", false, false);
							return;
					}
					_networkManager.FinishedAction();
				}
				else
				{
					_networkManager.FinishedAction();
				}
			}


			// These local functions capture packet, errorInfo and senderId, and each enqueues in
			// call order, so the queue replays move, open, then the original packet.
			void GotoBuildingAndAction(BuildingType type)
			{
				MoveToBuilding(type);
				OpenBuilding(type);
				_actionQueue.Add(packet);
			}

			void HideCardsGoToBuildingAndAction(BuildingType type)
			{
				_networkManager.LevelManager.ActivityManager.HideCardsAndShowBoard();
				GotoBuildingAndAction(type);
			}

			void CloseBuildingGoToBuildingAndAction(BuildingType type)
			{
				// Only a WrongBuilding error queues a close dummy; any other error leaves the open
				// menu without one.
				if (errorInfo == ExtraErrorInfo.WrongBuilding)
					CloseCurrentBuilding();
				GotoBuildingAndAction(type);
			}

			void CloseCurrentBuilding()
			{
				// Only reached from the open-menu branch, so CurrentOpenBuildingMenu is non-null
				// when its Type is read.
				var type = _networkManager.LevelManager.BuildingManager.CurrentOpenBuildingMenu.Type;

				_actionQueue.CreateAndAddCloseBuildingDummy(type, senderId);
			}

			void MoveToBuilding(BuildingType type)
			{
				// The move dummy starts from the location read at queuing time, before any earlier
				// queued dummies have run.
				var currentLocation = _networkManager.LevelManager.PlayerManager.CurrentPlayer.CurrentLocation;

				_actionQueue.CreateAndAddMoveDummy(currentLocation, type, senderId);
			}

			void OpenBuilding(BuildingType type)
			{
				_actionQueue.CreateAndAddOpenBuildingDummy(type, senderId);
			}
		}
	}
}
