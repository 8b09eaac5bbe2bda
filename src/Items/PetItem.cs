using UnityEngine;

namespace Items {
	/// <summary>
	/// PetId links this shop item to the pet it grants.
	/// </summary>
	public class PetItem : Item {
		public int PetId;
		
	}
}
