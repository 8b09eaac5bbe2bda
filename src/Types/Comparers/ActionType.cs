/*
 * Twenty player action kinds, from moving and buying to petting and buying newspapers.
 */
namespace Types.Comparers
{
	public enum ActionType
	{
		Move,
		Buy,
		Exit,
		Work,
		Rent,
		Relax,
		PayRent,
		Deposit,
		Withdraw,
		TakeLoan,
		PayLoan,
		BuyInvestment,
		SellInvestment,
		ApplyForJob,
		Enroll,
		Study,
		ConfirmEnroll,
		SwitchBuilding,
		Pet,
		BuyNewspaper
	}
}
