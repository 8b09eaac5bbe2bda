/*
 * Groups of int option codes, each group numbered from zero.
 */
namespace Network
{
    public class HostOptions
    {
        /// <summary>
        /// Because every group restarts at 0, one number means different things by group. For
        /// example, 1 is Private, Medium, P3, Competitive or MediumTimeLimit, so the group must be
        /// known from context.
        /// </summary>
        public const int Public = 0;
        public const int Private = 1;

        public const int Short = 0;
        public const int Medium = 1;
        public const int Long = 2;
        public const int Marathon = 3;
        
        public const int P2 = 0;
        public const int P3 = 1;
        public const int P4 = 2;

        public const int Peaceful = 0;
        public const int Competitive = 1;
        
        public const int LongTimeLimit = 0;
        public const int MediumTimeLimit = 1;
        public const int ShortTimeLimit = 2;
        public const int NoTimeLimit = 3;
    }
}
