/*
 * Effect sign: None at 0, then Negative, then Positive.
 */
namespace Types
{
	public enum EffectType
	{
		None,
		Negative,
		Positive
	}
}
