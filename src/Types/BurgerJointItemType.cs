/*
 * Five burger joint menu items, numbered 0 to 4 implicitly.
 */
namespace Types
{
	public enum BurgerJointItemType
	{
		BurgerMeal,
		ChickenNuggets,
		Fries,
		HotDog,
		Shake
	}
}
