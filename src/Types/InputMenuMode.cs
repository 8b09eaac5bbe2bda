/*
 * Menu input states, with Hidden at 0 as the first member.
 */
namespace Types
{
	public enum InputMenuMode
	{
		Hidden,
		Menu,
		Settings,
		Freeze,
		ScoreScreen
	}
}
