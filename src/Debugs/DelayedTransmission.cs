/*
 * Holds one network message for later sending: a target function number, an OpCode, optional
 * QuaderiaData and an optional list of recipient players, all fixed at construction, with data and
 * recipients defaulting to null.
 */
using System.Collections.Generic;
using Network;
using Types;

namespace Debugs
{
    public class DelayedTransmission
    {
        public readonly int TargetFunction;
        public readonly OpCode OpCode;
        public readonly QuaderiaData Data;
        public readonly List<NetworkPlayer> TargetPeerIds;

        public DelayedTransmission(int target, OpCode opCode, QuaderiaData data = null, List<NetworkPlayer> targetPeerIds = null)
        {
            TargetFunction = target;
            OpCode = opCode;
            Data = data;
            TargetPeerIds = targetPeerIds;
        }
    }
}
