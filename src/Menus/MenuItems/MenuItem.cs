/*
 * References a menu row's localised name, extra label and price text.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

namespace Menus.MenuItems
{
    public class MenuItem : MonoBehaviour
    {
        public Localize NameLabel;
        public Localize ExtraLabel;
        public Text PriceLabel;
    }
}
