/*
 * Connection stages from None through matching to Game, valued 0 to 6.
 */
namespace Types
{
	public enum NetworkState
	{
		None,
		Connected,
		Registered,
		Authorized,
		PendingMatch,
		Match,
		Game
	}

}
