/*
 * Networking backends: Photon at 0 and Steam at 1.
 */
namespace Types
{
	public enum NetworkServiceType
	{
		Photon,
		Steam
	}
}
