using Types;

namespace Utils
{
	public static class DifficultyUtils
	{
		/// <summary>
		/// The localization term naming a game length, for example "k_mp_length_short".
		/// </summary>
		public static string GetDifficultyTerm(DifficultyType difficulty)
		{
			return "k_mp_length_" + difficulty.ToString().ToLower();
		}
	}
}
