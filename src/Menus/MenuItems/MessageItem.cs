/*
 * A menu row that also carries a game event.
 */
using Events;
using I2.Loc;
using UnityEngine.UI;

namespace Menus.MenuItems
{
    public class MessageItem : MenuItem
    {
        public GameEvent Event;
    }
}
