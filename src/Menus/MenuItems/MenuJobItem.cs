/*
 * References a job menu row's localised title, salary text and click-to-apply label.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

namespace Menus.MenuItems
{
    public class MenuJobItem : MonoBehaviour
    {
        public Localize JobLabel;
        public Text SalaryLabel;
        public GameObject ClickToApplyLabel;
    }
}
