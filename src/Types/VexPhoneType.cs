/*
 * Phone ownership: None at 0 or VexPhone at 1.
 */
namespace Types
{
	public enum VexPhoneType
	{
		None,
		VexPhone

	}
}
