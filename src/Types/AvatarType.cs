/*
 * Avatar choices: six player avatars, a CPU avatar and None.
 */
namespace Types
{
	public enum AvatarType
	{
		Avatar1,
		Avatar2,
		Avatar3,
		Avatar4,
		Avatar5,
		Avatar6,
		AvatarCpu,
		None
	}
}
