/*
 * Kinds of effect an item has, ending with None at 5.
 */
namespace Types
{
	public enum ItemEffectType
	{
		Clothes,
		Happiness,
		Health,
		Food,
		Stress,
		None
	}
}
