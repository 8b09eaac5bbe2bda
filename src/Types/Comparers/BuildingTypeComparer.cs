using System.Collections.Generic;

namespace Types.Comparers
{
	/// <summary>
	/// Compares BuildingType keys without boxing the enum in dictionary lookups.
	/// </summary>
	public class BuildingTypeComparer : IEqualityComparer<BuildingType>
	{
		public bool Equals(BuildingType x, BuildingType y) => x == y;

		public int GetHashCode(BuildingType obj) => (int) obj;
	}
}
