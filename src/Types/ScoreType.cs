/*
 * Score categories: four player stats, then pet happiness and pet health.
 */
namespace Types
{
	public enum ScoreType
	{
		Health,
		Wealth,
		Education,
		Happiness,
		PetHappiness,
		PetHealth
	}
}
