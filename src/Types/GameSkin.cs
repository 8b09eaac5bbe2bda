/*
 * Visual skins; the values match the SettingsConstants skin indexes 0 to 3.
 */
namespace Types
{
	public enum GameSkin
	{
		Default,
		Halloween,
		Christmas,
		Icelandic
	}
}
