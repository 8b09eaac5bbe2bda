/*
 * Contract for menus that animate in and out, forwards or back.
 */
namespace Menus
{
	public interface IGameMenu
	{
		void AnimateIn();
		void AnimateOut(IGameMenu newMenu);
		void AnimateOutBack(IGameMenu prevMenu);
		void AnimateInBack();
		void SetMenuActive(bool isActive);
		void OnBackButtonClicked();
	}
}
