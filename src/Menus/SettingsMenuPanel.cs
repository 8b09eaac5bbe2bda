/*
 * Marks the first and last selectable controls of a settings panel.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Menus
{
    public class SettingsMenuPanel : MonoBehaviour
    {
        public Selectable FirstSelectedObject;
        public Selectable LastSelectedObject;
    }
}
