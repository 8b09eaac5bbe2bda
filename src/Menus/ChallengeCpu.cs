/*
 * Asks whether to face a computer opponent before loading. The answer sets IsAiGame, and a yes
 * adds one CPU Player with 200 funds to the game's player list. Either answer moves on to the
 * loading screen, and going back clears IsAiGame.
 */
using Players;
using Types;
using UnityEngine;

namespace Menus
{
    public class ChallengeCpu : GameMenu
    {
        private void Start()
        {
            // These record the content and header positions in the GameMenu fields; the logo's out
            // position is the header height plus 25 above.
            var y = _contentRect.anchoredPosition.y;
            _contentInPos = new Vector2(0, y);
            _logoOutPos = new Vector2(0, _headerRect.sizeDelta.y + 25f);
            _logoInPos = new Vector2(0, _headerRect.anchoredPosition.y);
        }

        public void CpuChallengeButtonClicked(bool challengeCpu)
        {
            Menu.Game.IsAiGame = challengeCpu;

            if (challengeCpu)
            {
                // The current count becomes the new player's id and order. For example, with one
                // human the CPU gets id "1", order 1 and nickname "Player 2", and PlayerCount then
                // becomes 2.
                var count = Menu.Game.PlayerCount;
                var player = new Player
                {
                    Id = "" + count,
                    Name = "CPU Player",
                    NickName = "Player " + (count + 1),
                    CurrentLocation = BuildingType.CheapHousing,
                    AvatarType = AvatarType.AvatarCpu,
                    IsHuman = false,
                    Order = count,
                    IsMe = false
                };
                
                player.Wallet.AddFunds(200);

                Menu.Game.PlayerShepherd.AddPlayer(player);
                
                Menu.Game.PlayerCount++;
            }
            Menu.SwitchMenu(GameMenuType.LoadingScreen);
        }

        public override void OnBackButtonClicked()
        {
            Menu.Game.IsAiGame = false;
            
            base.OnBackButtonClicked();
        }

        protected override void AnimationFinished()
        {
        }
    }
}
