/*
 * Activity card tone: Positive, Negative or Neutral, valued 0 to 2.
 */
namespace Types
{
	public enum ActivityCardType
	{
		Positive,
		Negative,
		Neutral
	}
}
