/*
 * Character emotions, including three stress stages named Stress1 to Stress3.
 */
namespace Types
{
	public enum EmotionType
	{
		Happy,
		Sad,
		Shock,
		Angry,
		Puking,
		Sick,
		Confused,
		Stress1,
		Stress2,
		Stress3
	}
}
