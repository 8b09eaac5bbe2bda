/*
 * Handles the difficulty choice and labels the three difficulty buttons with their game length. A
 * single player gets Peaceful mode and goes to the CPU challenge screen; two or more players go on
 * to game mode selection.
 */
using I2.Loc;
using Types;
using UnityEngine;

namespace Menus
{
    /// <summary>
    /// Allows the user to select the game difficulty.
    /// </summary>
    public class DifficultySelection : GameMenu
    {
        private void Start()
        {
            var y = _contentRect.anchoredPosition.y;
            _contentInPos = new Vector2(0, y);
            _logoOutPos = new Vector2(0, _headerRect.sizeDelta.y + 25f);
            _logoInPos = new Vector2(0, _headerRect.anchoredPosition.y);
        }

        /// <summary>
        /// Set the selected difficulty.
        /// </summary>
        /// <param name="difficultyValue">The difficulty that was set.</param>
        public void SelectDifficulty(int difficultyValue)
        {
            // The int comes straight from the button event, so it must be a valid DifficultyType
            // value.
            var difficulty = (DifficultyType) difficultyValue;

            Menu.SetDifficulty(difficulty);
            
            if (Menu.Game.PlayerCount == 1)
            {
                Menu.Game.GameMode = GameMode.Peaceful;
                Menu.SwitchMenu(GameMenuType.ChallengeCpuScreen);
            }
            else
            {
                Menu.SwitchMenu(GameMenuType.GameModeSelection);
            }
        }

        protected override void AnimationFinished()
        {
            for (var i = 0; i < 3; i++)
            {
                // Buttons 0, 1 and 2 show 10, 20 and 30 weeks. The time estimate multiplies by the
                // player count, so 2 players on button 1 see about 40 minutes.
                var minutes = (i + 1) * 10;

                var weeks = LocalizationManager.GetTranslation("k_ui_weeks").ToLower();
                var time = LocalizationManager.GetTranslation("k_mp_time_minutes").Replace("{[TIME]}", "" + (Menu.Game.PlayerCount * minutes));

                // This writes to the button's second child, which must hold a TextMeshProUGUI.
                _menuButtons[i].transform.GetChild(1).GetComponent<TMPro.TextMeshProUGUI>().text = minutes + " " + weeks + "\n~" + time;
            }
        }
    }
}
