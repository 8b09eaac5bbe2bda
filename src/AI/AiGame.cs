/*
 * Serializable game record with an id, a game length, its rounds, and investment data kept as
 * separate integer key and value lists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AI
{
    [Serializable]
    public class AiGame
    {
        public int Id;
        public int GameLength;
        public List<AiRound> Rounds;
        public List<int> InvestmentKeys;
        public List<int> InvestmentValues;
    }
}
