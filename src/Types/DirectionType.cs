/*
 * Two directions: Left at 0 and Right at 1.
 */
namespace Types
{
	public enum DirectionType
	{
		Left,
		Right
	}
}
