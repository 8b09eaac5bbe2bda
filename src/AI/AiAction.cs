/*
 * Serializable pair of an action type and an integer value, both set together by the constructor.
 */
using System;
using UnityEngine;

namespace AI
{
    [Serializable]
    public class AiAction
    {
        public Types.Comparers.ActionType ActionType;
        public int Value;

        public AiAction(Types.Comparers.ActionType actionType, int value)
        {
            ActionType = actionType;
            Value = value;
        }
    }
}
