/*
 * Pet species Cat, Dog, Pig and Chicken, then None at 4.
 */
namespace Types
{
	public enum PetType
	{
		Cat,
		Dog,
		Pig,
		Chicken,
		None
	}

}
