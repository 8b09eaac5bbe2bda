/*
 * Transport options: None at 0, then Bus, Scooter and ElectricCar.
 */
namespace Types
{
	public enum TransportationType
	{
		None,
		Bus,
		Scooter,
		ElectricCar
	}
}
