using Types;

namespace Utils
{
	public static class TimeLimitUtils
	{
		/// <summary>
		/// Seconds per turn, as the clock runs them: Long 120, Medium 60, Short 30; 0 for no limit.
		/// </summary>
		public static int GetTimeLimitNumber(TimeLimitType timeLimit)
		{
			switch (timeLimit)
			{
				case TimeLimitType.Medium:
					return 60;
				case TimeLimitType.Short:
					return 30;
				case TimeLimitType.NoLimit:
					return 0;
				default:
					return 120;
			}
		}

		/// <summary>
		/// The localization term for a time limit; a limit with a number takes it as its TIME
		/// parameter.
		/// </summary>
		public static string GetTimeLimitString(TimeLimitType timeLimit)
		{
			return timeLimit == TimeLimitType.NoLimit ? "k_mp_time_no_limit" : "k_mp_time_seconds";
		}
	}
}
