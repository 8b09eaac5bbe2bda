/*
 * Pause menu used during a level. Show and Hide toggle the background and content and set the
 * input overlord's menu mode. The two exit buttons store a quit action and the button to return
 * to, then open a confirmation; Yes runs the stored action and No restores the content. Awake
 * registers this as the settings close receiver, so closing settings calls Show again. Selection
 * is set only when the mouse is disabled.
 */
using Events;
using Game;
using Inputs;
using Level;
using Players;
using Steamworks.NET;
using Types;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Menus
{
    public class InGameMenu : MonoBehaviour, SettingsMenu.ISettingsCloseReceiver
    {
        [SerializeField] private Button         _settingsButton;
        [SerializeField] private Button         _exitToMainMenuButton;
        [SerializeField] private Button         _exitGameButton;
        [SerializeField] private Button         _continueButton;
        [SerializeField] private GameObject     _background;
        [SerializeField] private GameObject     _content;
        [SerializeField] private LevelManager   _levelManager;
        
        [SerializeField] private GameObject     _quitConfirmation;
        [SerializeField] private Button         _yesButton;
        [SerializeField] private Button         _noButton;

        private Button _lastSelectedButton;
        
        public GameObject QuitConfirmation => _quitConfirmation;

        /// <summary>
        /// Set by ExitGame or ExitToMainMenu before the confirmation opens; ConfirmationYes calls
        /// it.
        /// </summary>
        private QuitAction _quitFunction;

        private delegate void QuitAction();

        private void Awake()
        {
            // Needs an object tagged "Settings" in the scene; the true argument also finds the
            // menu on inactive children.
            GameObject settingsGameObject = GameObject.FindGameObjectWithTag("Settings");
            SettingsMenu settingsMenu = settingsGameObject.GetComponentInChildren<SettingsMenu>(true);
            settingsMenu.CloseReceiver = this;
        }

        public void ShowSettings()
        {
            // Only the content is hidden; the background stays up behind the settings window.
            _content.SetActive(false);
            _levelManager.InputOverlord.SetMenuMode(InputMenuMode.Settings);
            _levelManager.Game.SettingsVisibility = true;
        }

        private void QuitGame()
        {
            EventManager.Instance.ActionReceiver.PlayerQuitGame(_levelManager.Game.PlayerCount, _levelManager.WeekManager.WeekCount);
            SaveManager.SetIntOnce("Tutorial", 0);
            Application.Quit();
        }

        public void ExitGame()
        {
            _quitFunction = QuitGame;
            _lastSelectedButton = _exitGameButton;
            OpenConfirmation();
        }

        public void ExitToMainMenu()
        {
            // Method group for a static method.
            _quitFunction = LevelManager.QuitToMenu;
            _lastSelectedButton = _exitToMainMenuButton;
            OpenConfirmation();
        }

        private void OpenConfirmation()
        {
            QuitConfirmation.SetActive(true);
            _content.SetActive(false);

            // With keyboard or gamepad the No button starts selected, so an immediate submit
            // cancels.
            if (!InputOverlord.MouseEnabled)
                EventSystem.current.SetSelectedGameObject(_noButton.gameObject);
            else
                EventSystem.current.SetSelectedGameObject(null);
        }

        public void ConfirmationYes()
        {
            // The confirmation only opens through ExitGame or ExitToMainMenu, which set this
            // first.
            _quitFunction();
        }

        public void ConfirmationNo()
        {
            QuitConfirmation.SetActive(false);
            _content.SetActive(true);

            // Selection returns to whichever exit button opened the confirmation.
            if (!InputOverlord.MouseEnabled)
                EventSystem.current.SetSelectedGameObject(_lastSelectedButton.gameObject);
        }

        public void Show()
        {
            _background.SetActive(true);
            _content.SetActive(true);
            QuitConfirmation.SetActive(false);

            _levelManager.InputOverlord.SetMenuMode(InputMenuMode.Menu);

            // Tag search returns only active objects, so hidden feedback buttons stay hidden;
            // active ones remain only when Steam is initialized.
            GameObject[] feedbackButtons = GameObject.FindGameObjectsWithTag("Feedback");

            foreach (var feedbackButton in feedbackButtons)
            {
                if (feedbackButton != null && feedbackButton.activeInHierarchy)
                {
                    feedbackButton.SetActive(SteamManager.Initialized);
                }
            }
            

            if (!InputOverlord.MouseEnabled)
                SelectFirstObject();
        }

        public void Hide()
        {
            _background.SetActive(false);
            _content.SetActive(false);
            QuitConfirmation.SetActive(false);

            _levelManager.InputOverlord.SetMenuMode(InputMenuMode.Freeze);
            // Input is frozen at once and set to Hidden later through SetMenuModeWithDelay.
            _levelManager.InputOverlord.SetMenuModeWithDelay(InputMenuMode.Hidden);

            // An open building menu of the local player gets focus back; otherwise a
            // still-selected settings button is cleared.
            if (_levelManager.BuildingManager.CurrentOpenBuildingMenu && _levelManager.PlayerManager.CurrentPlayer.IsMe)
            {
                _levelManager.BuildingManager.CurrentOpenBuildingMenu.SelectFirstObject();
            }
            else if(EventSystem.current.currentSelectedGameObject == _settingsButton.gameObject)
            {
                EventSystem.current.SetSelectedGameObject(null);
            }
        }

        public void SelectFirstObject()
        {
            // The No button while the confirmation is open, else the settings button.
            GameObject obj = QuitConfirmation.activeSelf ? _noButton.gameObject : _settingsButton.gameObject;
            EventSystem.current.SetSelectedGameObject(obj);
        }

        public void OnSettingsWindowClosed()
        {
            // Closing settings reopens the whole pause menu, content included.
            Show();
        }
    }
}
