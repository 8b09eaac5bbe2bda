/*
 * Online environments: Live, Testing or Internal, valued 0 to 2.
 */
namespace Types
{
	public enum OnlineType
	{
		Live,
		Testing,
		Internal
	}
}
