/*
 * Menu screen for picking the player count: a click stores the count on the GameManager, creates
 * the local players, then switches the MenuController to avatar selection.
 */
using UnityEngine;

namespace Menus
{
  public class PlayerSelection : GameMenu
  {

    protected void Start()
    {
      _contentInPos = new Vector2(0, _contentRect.anchoredPosition.y);
      _logoOutPos = new Vector2(0f, _headerRect.sizeDelta.y + 25);
      _logoInPos = new Vector2(0f, _headerRect.anchoredPosition.y);
    }

    public void OnPlayerCountClicked(int playerCount)
    {
      Menu.Game.PlayerCount = playerCount;
      Menu.Game.CreateLocalPlayers(false);
      Menu.SwitchMenu(Types.GameMenuType.AvatarSelection);
    }

    protected override void AnimationFinished()
    {

    }
  }
}
