/*
 * Pet variants: None at 0, then Type1 to Type35, so each TypeN has the value N.
 */
namespace Types
{
	public enum PetSubType
	{
		None,
		Type1,
		Type2,
		Type3,
		Type4,
		Type5,
		Type6,
		Type7,
		Type8,
		Type9,
		Type10,
		Type11,
		Type12,
		Type13,
		Type14,
		Type15,
		Type16,
		Type17,
		Type18,
		Type19,
		Type20,
		Type21,
		Type22,
		Type23,
		Type24,
		Type25,
		Type26,
		Type27,
		Type28,
		Type29,
		Type30,
		Type31,
		Type32,
		Type33,
		Type34,
		Type35,
	}
}
