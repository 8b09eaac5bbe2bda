/*
 * Emoji moods: Positive, Negative or Neutral, valued 0 to 2.
 */
namespace Types
{
	public enum EmojiType
	{
		Positive,
		Negative,
		Neutral
	}
}
