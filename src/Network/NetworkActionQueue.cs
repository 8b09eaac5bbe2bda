/*
 * Holds incoming QuaderiaData actions in first-in, first-out order. Add drops a fixed set of
 * opcodes and enqueues the rest, restarting a ten-second DegradationTime deadline each time. The
 * CreateAndAdd methods build local actions for a given sender and enqueue them directly. Callers
 * drain the queue by checking HasActions before each GetNext.
 */
namespace Network
{
    using Events;
    using System.Collections.Generic;
    using UnityEngine;

    public class NetworkActionQueue
    {
        /// <summary>
        /// Absolute Time.time value, set only by Add. For example, an action added at Time.time
        /// 42.5 sets it to 52.5.
        /// </summary>
        public float DegradationTime;
        private readonly Queue<QuaderiaData> _actions = new Queue<QuaderiaData>();

        public void Add(QuaderiaData action)
        {
            // The opcodes listed here are discarded, not queued, and leave DegradationTime
            // unchanged. All other opcodes fall to default.
            switch ((Types.OpCode) action.OpCode)
            {
                case Types.OpCode.ShowInfo:
                case Types.OpCode.HideInfo:
                case Types.OpCode.HighlightBuilding:
                case Types.OpCode.InvestmentSelected:
                case Types.OpCode.JobSelected:
                case Types.OpCode.ShowCloseBuildingMenu:
                case Types.OpCode.HideCloseBuildingMenu:
                case Types.OpCode.SelectCloseBuilding:
                    break;
                default:
                {
                    DegradationTime = Time.time + 10.0f;
                    _actions.Enqueue(action);
                    break;
                }
            }
        }

        public QuaderiaData GetNext()
        {
            // Queue.Dequeue throws InvalidOperationException when the queue is empty, so check
            // HasActions first.
            return _actions.Dequeue();
        }

        public bool HasActions()
        {
            return _actions.Count > 0;
        }

        public void Reset()
        {
            _actions.Clear();
        }

        /// <summary>
        /// Enqueues without passing through Add, so this ShowCloseBuildingMenu action is kept even
        /// though Add would drop that opcode. DegradationTime is not updated.
        /// </summary>
        public void CreateAndAddCloseBuildingDummy(Types.BuildingType target, string senderId)
        {
            var action = new QuaderiaData();
            action.Set(DataIndex.TargetBuilding, (int) target);
            action.OpCode = (int) Types.OpCode.ShowCloseBuildingMenu;
            action.Sender = senderId;
            
            _actions.Enqueue(action);
        }

        public void CreateAndAddMoveDummy(Types.BuildingType origin, Types.BuildingType target, string senderId)
        {
            // The time cost is computed once, when the action is created, and stored in the action
            // under TimeCost.
            int cost = EventManager.Instance.CalculateMovementTimeCost(origin, target);
            var action = new QuaderiaData();
            action.OpCode = (int) Types.OpCode.MoveToBuilding;
            action.Sender = senderId;
            action.Set(DataIndex.OriginBuilding, (int) origin);
            action.Set(DataIndex.TargetBuilding, (int) target);
            action.Set(DataIndex.TimeCost, cost);
                    
            _actions.Enqueue(action);
        }
        
        public void CreateAndAddOpenBuildingDummy(Types.BuildingType target, string senderId)
        {
            var action = new QuaderiaData();
            action.OpCode = (int) Types.OpCode.OpenBuilding;
            action.Sender = senderId;
            action.Set(DataIndex.TargetBuilding, (int) target);
            
            _actions.Enqueue(action);
        }
        
        public void CreateAndAddSwapTabDummy(int tabIndex, Types.BuildingType building, string senderId)
        {
            var action = new QuaderiaData();
            action.OpCode = (int) Types.OpCode.ChangeTab;
            action.Sender = senderId;
            action.Set(DataIndex.Index, tabIndex);
            action.Set(DataIndex.TargetBuilding, (int) building);
                    
            _actions.Enqueue(action);
        }

        /// <summary>
        /// Reads the queue without dequeuing. It logs a header, then one message listing entries
        /// numbered from 1 with their opcode names.
        /// </summary>
        public void PrintQueue()
        {
            var i = 1;
            var output = "";
            Debug.Log("QUEUE STATE");
            foreach (var a in _actions)
            {
                Types.OpCode code = (Types.OpCode) a.OpCode;
                output += i + ". "  + code + "\n";
                i++;
            }

            Debug.Log(output);
        }
    }
}
