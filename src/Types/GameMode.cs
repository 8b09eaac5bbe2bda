/*
 * Play modes: Peaceful, Competitive or Demo, valued 0 to 2.
 */
namespace Types
{
	public enum GameMode
	{
		Peaceful,
		Competitive,
		Demo
	}
}
