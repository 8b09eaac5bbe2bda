/*
 * Gender choices: Female at 0, Male at 1 and None at 2.
 */
namespace Types
{
	public enum GenderType
	{
		Female,
		Male,
		None
	}
}
