using System;

namespace Educations
{
    public class Degree : IComparable<Degree>
    {
        public readonly Education Education;
        public int Progress;
        public bool Finished;
            
        /// <summary>
        /// Progress starts at 0 and Finished at false until the caller sets them.
        /// </summary>
        public Degree(Education education)
        {
            Education = education;
        }

        /// <summary>
        /// Ranks by Progress. When either is finished, Progress is ignored: an unfinished degree
        /// ranks above a finished one, and two finished ones are equal.
        /// </summary>
        public int CompareTo(Degree other)
        {
            if (other.Finished)
            {
                if (!Finished)
                {
                    return 1;
                }

                return 0;
            }
            if (Finished)
            {
                return -1;
            }
            if (Progress > other.Progress)
            {
                return 1; 
            }
            if (Progress < other.Progress)
            {
                return -1;
            }
            
            return 0;
        }
    }
}
