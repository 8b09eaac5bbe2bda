/*
 * Lets the player pick the game language from a set of buttons, then hands off to the loading
 * screen. Start wires each button to SetLanguagePrefs with a localization name and a stored
 * integer code. That call applies the language, saves the code and a first-time flag, hides this
 * canvas, and activates LoadingCanvas. Update helps controller users: any UI axis input while
 * nothing is selected moves the selection to the English button.
 */
using I2.Loc;
using Menus;
using Rewired;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

namespace Bootstrap
{
    public class LanguageSelectionCanvas : MonoBehaviour
    {
        public Button EnglishButton;
        public Button GermanButton;
        public Button SimplifiedChineseButton;
        public Button FrenchButton;
        public Button BrazilianPortugueseButton;
        public Button RussianButton;
        public Button JapaneseButton;
        public Button IcelandicButton;
        public LoadingCanvas LoadingCanvas;
        
        private Player _playerControls;

        #region Messages

        private void Start()
        {
            // Player 0's input is cached here and read every frame in Update, which relies on
            // Start having run first.
            _playerControls = ReInput.players.GetPlayer(0);
            
            EnglishButton.onClick.AddListener(() => 
            {
                SetLanguagePrefs("English", SettingsConstants.EnglishValue);
            });

            GermanButton.onClick.AddListener(() => 
            {
                SetLanguagePrefs("German", SettingsConstants.GermanValue);
            });

            SimplifiedChineseButton.onClick.AddListener(() => 
            {
                SetLanguagePrefs("Simplified Chinese", SettingsConstants.SimplifiedChineseValue);
            });

            FrenchButton.onClick.AddListener(() => 
            {
                SetLanguagePrefs("French", SettingsConstants.FrenchValue);
            });

            BrazilianPortugueseButton.onClick.AddListener(() => 
            {
                SetLanguagePrefs("Portuguese Brazil", SettingsConstants.BrazilianPortugueseValue);
            });

            RussianButton.onClick.AddListener(() => 
            {
                SetLanguagePrefs("Russian", SettingsConstants.RussianValue);
            });

            JapaneseButton.onClick.AddListener(() => 
            {
                SetLanguagePrefs("Japanese", SettingsConstants.JapaneseValue);
            });

            IcelandicButton.onClick.AddListener(() => 
            {
                SetLanguagePrefs("Icelandic", SettingsConstants.IcelandicValue);
            });
        }

        private void Update()
        {
            var axis = _playerControls.GetAxis2D((int) Actions.UIHorizontal, (int) Actions.UIVertical);

            if (axis.x != 0 || axis.y != 0)
            {
                // This only runs when nothing is selected, so axis input never overrides a
                // selection the player already made. Once English is selected, normal UI
                // navigation takes over.
                if(UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject == null)
                    UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(EnglishButton.gameObject);
            }
        }

        #endregion
        
        #region Helpers

        private void SetLanguagePrefs(string localizationName, int languageValue)
        {
            LocalizationManager.CurrentLanguage = localizationName;
            // The name is applied at once, but only the integer code is saved. LoadingCanvas maps
            // that code back to a name in its own Start.
            Game.SaveManager.SetInt(SettingsConstants.LanguageKey, languageValue);
            Game.SaveManager.SetInt(SettingsConstants.HasSetLanguageFirstTime, 1);
            Game.SaveManager.Save();
            
            // Enabling LoadingCanvas runs its Start if it has not run yet, and that Start begins
            // loading the Menu scene.
            gameObject.SetActive(false);
            LoadingCanvas.gameObject.SetActive(true);
        }

        #endregion
    }
}
