/*
 * Time limits, from Long at 0 to NoLimit at 3.
 */
namespace Types
{
	public enum TimeLimitType
	{
		Long,
		Medium,
		Short,
		NoLimit
	}
}
