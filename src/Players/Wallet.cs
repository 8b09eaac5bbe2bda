/*
 * Holds a player's cash balance.
 */
using System;

namespace Players
{
    [Serializable]
    public class Wallet
    {
        public const int MaxCash = 99999;

        private int _cash;

        public int Funds
        {
            get
            {
                return _cash;
            }
        }

        public Wallet()
        {
            _cash = 0;
        }

        public Wallet(int funds)
        {
            _cash = funds;
        }

        public void AddFunds(int funds)
        {
            // Only additions are capped: 99990 + 20 leaves 99999.
            _cash += funds;

            if (_cash > MaxCash)
            {
                _cash = MaxCash;
            }
        }

        public void RemoveAllFunds()
        {
            _cash = 0;
        }

        public void RemoveFunds(int funds)
        {
            // No floor is applied, so funds can go negative. SetFunds is also unchecked.
            _cash -= funds;
        }

        public void SetFunds(int funds)
        {
            _cash = funds;
        }
    }
}
