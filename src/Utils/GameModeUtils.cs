using Types;

namespace Utils
{
	public static class GameModeUtils
	{
		/// <summary>
		/// The localization term naming a game mode, for example "k_mp_mode_peaceful".
		/// </summary>
		public static string GetGameModeTerm(GameMode gameMode)
		{
			return "k_mp_mode_" + gameMode.ToString().ToLower();
		}
	}
}
