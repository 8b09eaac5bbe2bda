/*
 * Mission goals, from the generic MostOf and LeastOf to specific feats. The members take implicit
 * values from 0 to 32 in listed order.
 */
namespace Types
{
	public enum MissionType
	{
		MostOf,
		LeastOf,
		WorkedOutMost,
		WalkedFurthest,
		WalkedShortest,
		WorkedMost,
		RelaxedMost,
		PettedMost,
		ForgotToEatLeast,
		MostEducated,
		MadeMostOnInvestments,
		SpentMostOnInvestments,
		MostAmountOfDifferentJobs,
		CulturedTheMost,
		MostValueGottenFromCulture,
		MostAmountSpentOnItems,
		MostItemsInApartment,
		MostMoneySpentOnClothes,
		AteTheHealthiest,
		LowestStress,
		MostBankCashInWeek,
		MostTimeSpentFancyApartment,
		NeverHaveMoreThenOneWeekOfFood,
		OnlyEatBearCombos,
		OnlyEatFries,
		MostHappinessFromRelaxing,
		MostMoneySpentOnPet,
		FastestToFinishTheRound,
		MuggedTheMostValue,
		LongestTimeSpentNaked,
		PlagueCloudsDodged,
		SpentMostOnHexes,
		/// <summary>
		/// EatXOfItem is the last member, at 32.
		/// </summary>
		EatXOfItem
	}
		
}
