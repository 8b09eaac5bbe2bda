/*
 * Holds a player's degrees keyed by education type, with at most one per type, using a custom type
 * comparer. Add a degree before reading or changing its progress or finished state, because those
 * members index the dictionary directly and throw for a missing type.
 */
#region

using System.Collections.Generic;
using System.Linq;
using Educations;
using UnityEngine;

#endregion

namespace Players
{
	[System.Serializable]
	public class Educations
	{
		private readonly Dictionary<Types.EducationType, Degree> _educations;

		public Educations() => _educations = new Dictionary<Types.EducationType, Degree>(7, new Types.Comparers.EducationTypeComparer());

		public bool HasDegree(Types.EducationType educationType) => _educations.ContainsKey(educationType);

		public bool HasFinished(Types.EducationType educationType) => HasDegree(educationType) && _educations[educationType].Finished;

		/// <summary>
		/// A second degree of the same type is ignored, so the stored progress is kept.
		/// </summary>
		public void Add(Degree degree)
		{
			if (!_educations.ContainsKey(degree.Education.Type))
			{
				_educations.Add(degree.Education.Type, degree);
			}
		}

		public int GetProgress(Types.EducationType educationType) => _educations[educationType].Progress;

		/// <summary>
		/// Reads and writes the same stored Degree, so progress 2 becomes 3.
		/// </summary>
		public void AddToProgress(Types.EducationType educationType) => _educations[educationType].Progress = _educations[educationType].Progress + 1;

		public void SetFinished(Types.EducationType educationType) => _educations[educationType].Finished = true;

		public List<Degree> GetDegrees() =>
			(from educationItem in _educations
				select educationItem.Value).ToList();

		public void Clear() => _educations.Clear();
	}
}
