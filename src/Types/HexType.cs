/*
 * Zombie hex outcomes, sorted by what is stolen, or nothing.
 */
namespace Types
{
	public enum HexType
	{
		ZombieStealCash,
		ZombieStealBank,
		ZombieStealItem,
		ZombieStealClothes,
		ZombieStealNothing
	}
}
