/*
 * Tracks a stress level that changes once per round, based on four relief flags set during that
 * round.
 */
using UnityEngine;

namespace Players
{
    public class Stress
    {
        public int Level;

        public bool Aggravated;
        public bool Relaxed;
        public bool Exercised;
        public bool Cultured;
        public bool Medicated;

        public bool GotBoostBenefitThisRound;

        public Stress()
        {
            Level = 0;
        }

        public void RoundEnded()
        {
            // If none of the four flags is set, Level rises by one. If any is set, Level falls by
            // one, floored at 0, so Level 0 with Exercised stays 0. The flags then reset for the
            // next round.
            Aggravated = !Relaxed && !Exercised && !Cultured && !Medicated;

            if (Aggravated)
            {
                Level++;
            }
            else
            {
                Level--;
            }

            if (Level < 0)
            {
                Level = 0;
            }

            Relaxed = false;
            Exercised = false;
            Cultured = false;
            Medicated = false;
            GotBoostBenefitThisRound = false;
        }

        public void IncreaseStress(int factor)
        {
            // No floor or cap is applied here. RoundEnded's floor applies only at the end of a
            // round.
            Level += factor;
        }

        public bool StressReducing()
        {
            return Relaxed || Exercised || Cultured || Medicated;
        }
    }
}
