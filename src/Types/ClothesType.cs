/*
 * Clothing tiers, with None at 0 and Tier1 to Tier4 after it.
 */
namespace Types
{
	public enum ClothesType
	{
		None,
		Tier1,
		Tier2,
		Tier3,
		Tier4
	}
}
