/*
 * Records the player's current phone and transport, both starting as None.
 */
#region


#endregion

namespace Players
{
	public class Inventory
	{
		public Types.VexPhoneType CurrentPhone;
		public Types.TransportationType CurrentTransport;

		public Inventory()
		{
			CurrentPhone = Types.VexPhoneType.None;
			CurrentTransport = Types.TransportationType.None;
		}
	}
}
