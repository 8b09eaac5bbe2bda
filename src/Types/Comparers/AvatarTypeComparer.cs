using System.Collections.Generic;

namespace Types.Comparers
{
	/// <summary>
	/// Compares AvatarType keys without boxing the enum in dictionary lookups.
	/// </summary>
	public class AvatarTypeComparer : IEqualityComparer<AvatarType>
	{
		public bool Equals(AvatarType x, AvatarType y) => x == y;

		public int GetHashCode(AvatarType obj) => (int) obj;
	}
}
