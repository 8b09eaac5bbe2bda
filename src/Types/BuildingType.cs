/*
 * Building kinds in implicit order, so None is 9 and Hex is 17.
 */
namespace Types
{
	public enum BuildingType
	{
		Appliances,
		Bank,
		Clothing,
		FastFood,
		GovernmentOffice,
		Gym,
		Investments,
		CheapHousing,
		Market,
		None,
		FancyHousing,
		TechStartup,
		University,
		Culture,
		Any,
		Housing,
		RentableApartment,

		Hex,
	}
}
