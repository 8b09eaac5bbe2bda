/*
 * Job categories; Any is 0 and None is 7, before Tech and Service.
 */
namespace Types
{
	public enum JobType
	{
		Any,
		Academic,
		Business,
		Clerk,
		Food,
		Office,
		Management,
		None,
		Tech,
		Service
	}
}
