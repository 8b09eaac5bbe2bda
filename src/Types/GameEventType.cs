/*
 * Event codes whose names mostly describe unmet conditions for an action. None is 0, meaning no
 * event, and the 27 members after it run up to HasBetterTransport at 27, so inserting a member
 * shifts every value after it.
 */
namespace Types
{
	public enum GameEventType
	{
		None,
		NotEnoughFunds,
		AlreadyHaveJob,
		RequirementEducationNotMet,
		NotEnoughTime,
		NotEnoughExperience,
		NotEnoughHealth,
		NotEnoughHappiness,
		AlreadyHasItem,
		AlreadyHasCulture,
		AlreadyHasInvestment,
		AlreadyFinishedDegree,
		HasClothesForStudying,
		NoTimeToRelax,
		HasInvestment,
		FullFoodStorage,
		HasNoClothes,
		AlreadyHasLoan,
		DontHaveLoan,
		JobNotAvailable,
		NotAvailable,
		IsPlagued,
		TooManyHexes,
		AlreadyHasPet,
		FullPetFoodStorage,
		DontHavePet,
		PetIsDead,
		HasBetterTransport
	}
}
