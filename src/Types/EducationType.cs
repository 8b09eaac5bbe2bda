/*
 * Degree and study kinds, with None at 0 followed by ten others.
 */
namespace Types
{
	public enum EducationType
	{
		None,
		JuniorCollege,
		GradSchool,
		EngineeringBachelor,
		EngineeringMaster,
		BusinessBachelor,
		BusinessMaster,
		Phd,
		PostDoctoral,
		Research,
		Publishing
	}
}
