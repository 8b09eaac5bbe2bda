/*
 * Tracks the rent billed for the current period and an unpaid balance that grows with interest.
 * Each new week either bills the apartment's rent or rolls an unpaid bill into the owed balance.
 */
using System;
using Items;

namespace Players
{
    [Serializable]
    public class Rent
    {
        private const float Interest = 1.35f;
        private const int DueWeek = 4;

        private int _dueRent;

        private int _owedRent;

        public int DueRent
        {
            get
            {
                return _dueRent;
            }
        }

        public int OwedRent
        {
            get
            {
                return _owedRent;
            }
        }

        public Rent(int dueRent, int owedRent)
        {
            _dueRent = dueRent;
            _owedRent = owedRent;
        }

        public Rent()
        {
            _dueRent = 0;
            _owedRent = 0;
        }

        public void OnNewWeekStarted(Apartment apartment, int weekNumber)
        {
            // Weeks 0, 4, 8 and so on bill the current rent, replacing any bill still due.
            if (weekNumber % DueWeek == 0)
            {
                _dueRent = apartment.Rent;
            }
            else if (DueRent != 0)
            {
                // An unpaid bill rolls into the owed balance with 35% interest, truncated: owed
                // 100 plus due 200 gives 300 * 1.35 = 405.
                _owedRent = (int)((_owedRent + _dueRent) * Interest);
                _dueRent = 0;
            }
        }

        public void PayRent()
        {
            _dueRent = 0;
        }

        public void PayOwedRent(int amount)
        {
            _owedRent -= amount;
        }

        public int GetRentDeductible(int salary)
        {
            // Takes at most half the salary, rounded down: a salary of 75 against 100 owed gives
            // 37, and against 20 owed gives 20.
            var halfSalary = salary / 2;
            return halfSalary < _owedRent ? halfSalary : _owedRent;
        }

        public bool IsDue()
        {
            return _dueRent > 0;
        }

        public bool OwesRent()
        {
            return _owedRent > 0;
        }

        public void SetDueRent(int rentDue)
        {
            _dueRent = rentDue;
        }

        public void SetOwedRent(int rentOwed)
        {
            _owedRent = rentOwed;
        }
    }
}
