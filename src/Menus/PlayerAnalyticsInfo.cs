/*
 * Value struct carrying a player's index, name, nickname and avatar.
 */
using Types;

namespace Menus
{
	public struct PlayerAnalyticsInfo
	{
		public int Index;
		public string Name;
		public string NickName;
		public AvatarType Avatar;
	}
}
