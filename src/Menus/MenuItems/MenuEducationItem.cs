/*
 * Holds references to an education menu row's two localised labels, level text and background
 * image.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

namespace Menus.MenuItems
{
    public class MenuEducationItem : MonoBehaviour
    {
        public Localize NameLabel;
        public Localize ExtraLabel;
        public Text LevelLabel;
        public Image Background;
        
        private string _name;
        private int _price;
        private int _id;
    }
}
