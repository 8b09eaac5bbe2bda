/*
 * Holds a player's time budget, which ResetTime sets back to 240 units.
 */
using System;

namespace Players
{
    [Serializable]
    public class TimePiece
    {
        private const int MaxTime = 240;

        public int TimeLeft
        {
            get;
            private set;
        }

        public TimePiece()
        {
            ResetTime();
        }

        public TimePiece(int timeLeft)
        {
            // Like SetTime, this does not clamp, so GetSpentTime goes negative when the value is
            // above 240.
            TimeLeft = timeLeft;
        }

        public int GetSpentTime()
        {
            return MaxTime - TimeLeft;
        }

        public void ResetTime()
        { 
            TimeLeft = MaxTime;
        }

        public void SetTime(int time)
        {
            TimeLeft = time;
        }

        public void SpendTime(int time)
        {
            // Floors at 0: spending 50 with 30 left leaves 0, and GetSpentTime then reports 240.
            TimeLeft -= time;
            
            if (TimeLeft < 0)
            {
                TimeLeft = 0;
            }
        }
    }
}
