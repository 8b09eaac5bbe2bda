using System.Collections.Generic;

namespace Types.Comparers
{
	/// <summary>
	/// Compares EducationType keys without boxing the enum in dictionary lookups.
	/// </summary>
	public class EducationTypeComparer : IEqualityComparer<EducationType>
	{
		public bool Equals(EducationType x, EducationType y) => x == y;

		public int GetHashCode(EducationType obj) => (int) obj;
	}
}
