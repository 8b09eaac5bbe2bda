/*
 * Time-limit menu: Start records positions for the content and header, including a header position
 * set 25 units beyond the header's height, and a click stores the chosen limit and opens
 * difficulty selection.
 */
using Types;

namespace Menus
{
    public class TimeLimitSelection : GameMenu
    {

        protected void Start ()
        {
            _contentInPos = new UnityEngine.Vector2(0, _contentRect.anchoredPosition.y);
            _logoOutPos = new UnityEngine.Vector2(0, _headerRect.sizeDelta.y + 25);
            _logoInPos = new UnityEngine.Vector2(0, _headerRect.anchoredPosition.y);
        }

        public void OnTimeLimitClicked(int value)
        {
            // Button values map 1 to Medium, 2 to Short and 3 to NoLimit; any other value, such as
            // 0, gives Long.
            switch (value)
            {
                    case 1:
                        Menu.Game.TimeLimit = TimeLimitType.Medium;
                        break;
                    case 2:
                        Menu.Game.TimeLimit = TimeLimitType.Short;
                        break;
                    case 3:
                        Menu.Game.TimeLimit = TimeLimitType.NoLimit;
                        break;
                    default:
                        Menu.Game.TimeLimit = TimeLimitType.Long;
                        break;
            }
            
            Menu.SwitchMenu(GameMenuType.DifficultySelection);
        }

        /// <summary>
        /// An empty override, so this menu does nothing extra when AnimationFinished is called.
        /// </summary>
        protected override void AnimationFinished()
        {
        }
    }
}
