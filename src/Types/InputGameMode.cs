/*
 * Input contexts during play, from the board and buildings to the newspaper.
 */
namespace Types
{
	public enum InputGameMode
	{
		Board,
		Building,
		Weekend,
		Freeze,
		PlayerInformation,
		Tutorial,
		Comic,
		Newspaper
	}
}
