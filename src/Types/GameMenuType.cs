/*
 * Main menu screens, from the main menu to time limit selection.
 */
namespace Types
{
	public enum GameMenuType
	{
		MainMenu,
		MultiplayerAuthenticate,
		MultiplayerMatchmaking,
		PlayerSelection,
		AvatarSelection,
		DifficultySelection,
		LoadingScreen,
		ChallengeCpuScreen,
		GameModeSelection,
		TimeLimitSelection
	}
}
