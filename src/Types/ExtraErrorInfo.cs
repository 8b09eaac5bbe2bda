/*
 * Extra error detail, either None or WrongBuilding.
 */
namespace Types
{
	public enum ExtraErrorInfo
	{
		None,
		WrongBuilding
	}
}
