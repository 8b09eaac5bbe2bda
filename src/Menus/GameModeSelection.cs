/*
 * Sets the game mode on Menu.Game and switches menus. Start stores the placed content and header
 * positions as in positions and puts the header's out position 25 units above its height.
 * Competitive mode also picks a random first player.
 */
using System.Collections.Generic;
using Players;
using Types;
using UnityEngine;

namespace Menus
{
    public class GameModeSelection : GameMenu
    {
        private void Start()
        {
            float y = _contentRect.anchoredPosition.y;
            _contentInPos = new Vector2(0, y);

            // A header 200 high gives an out y of 225.
            _logoOutPos = new Vector2(0, _headerRect.sizeDelta.y + 25);
            _logoInPos = new Vector2(0, _headerRect.anchoredPosition.y);
        }

        public void OnGameModePeacefulClicked()
        {
            Menu.Game.GameMode = GameMode.Peaceful;
             
            // Four players go straight to loading; fewer go to the CPU challenge screen.
            if (Menu.Game.PlayerCount == 4)
            {
                Menu.SwitchMenu(GameMenuType.LoadingScreen);
            }
            else
            { 
                Menu.SwitchMenu(GameMenuType.ChallengeCpuScreen);
            }
        }

        public void OnGameModeCompetitiveClicked()
        {
            List<Player> players = Menu.Game.PlayerShepherd.GetPlayers();

            // Integer Random.Range excludes its upper bound, so the index is 0 to Count - 1; the
            // list must not be empty.
            Player randomFirstPlayer = players[Random.Range(0, players.Count)];

            Menu.Game.PlayerShepherd.SetFirstPlayer(randomFirstPlayer.Id);
            Menu.Game.GameMode = GameMode.Competitive;

            Menu.SwitchMenu(GameMenuType.LoadingScreen);
        }

        protected override void AnimationFinished()
        {
            
        }
    }
}
