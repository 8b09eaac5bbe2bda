/*
 * Keeps a settings panel reference and finds the child SettingsMenu in Awake, including inactive
 * children. The forwarding method needs Awake to have run first.
 */
using Menus;
using UnityEngine;

namespace Settings
{
    public class SettingsWindowShower : MonoBehaviour
    {
        public GameObject SettingsPanel;
        private SettingsMenu _settingsMenu;

        private void Awake()
        {
            _settingsMenu = GetComponentInChildren<SettingsMenu>(true);
        }

        public void SetFirstSelectedObjectInSettings()
        {
            _settingsMenu.SetFirstSelectedObject();
        }
    }
}
