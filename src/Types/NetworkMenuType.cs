/*
 * Online menu screens, plus None and an Animating state.
 */
namespace Types
{
	public enum NetworkMenuType
	{
		GameBrowser,
		HostOptions,
		HostOrJoin,
		Lobby,
		None,
		StatusMessage,
		Animating
	}
}
