/*
 * Game length choices, from Short at 0 to Marathon at 3.
 */
namespace Types
{
	public enum DifficultyType
	{
		Short,
		Medium,
		Long,
		Marathon
	}
}
