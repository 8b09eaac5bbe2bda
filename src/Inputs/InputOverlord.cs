namespace Inputs
{
    using System.Collections;
    using Level;
    using Menus;
    using Rewired;
    using Rewired.Integration.UnityUI;
    using UnityEngine;
    using UnityEngine.EventSystems;

    /// <summary>
    /// Holds the input modes of the level and passes every change on to the KeyboardController and
    /// MouseController on the same object.
    /// </summary>
    public class InputOverlord : MonoBehaviour
    {
        public static InputOverlord Instance { get; private set; }
        /// <summary>
        /// False after keyboard or pad navigation, true again once the mouse moves.
        /// </summary>
        public static bool MouseEnabled { get; set; } = true;

        public InGameMenuButton InGameMenuButton;
        public RewiredStandaloneInputModule RewiredInputModule;
        /// <summary>
        /// Read by the online sync. 0 means no backup state.
        /// </summary>
        public int OnlineBackupStateInfo { get; set; }

        private KeyboardController _keyboardController;
        private MouseController _mouseController;
        private LevelManager _levelManager;
        private Types.InputGameMode _currentGameMode = Types.InputGameMode.Comic;
        private Types.InputGameMode _previousGameMode = Types.InputGameMode.Comic;
        private Types.InputMenuMode _currentMenuMode;

        #region UnityCallbacks

        private void Awake() {
            Instance = this;
            _keyboardController = GetComponent<KeyboardController>();
            _mouseController = GetComponent<MouseController>();
            _levelManager = GetComponent<LevelManager>();
        }

        #endregion

        public static bool GetButtonDown(int actionId) {
            return ReInput.players.GetPlayer(0).GetButtonDown(actionId);
        }

        public void SetGameMode(Types.InputGameMode gameMode) {
            _previousGameMode = _currentGameMode;
            _currentGameMode = gameMode;
            _keyboardController.SetGameMode(gameMode);
            _mouseController.SetGameMode(gameMode);
        }

        public void RevertToPreviousGameMode() {
            SetGameMode(_previousGameMode);
        }

        public void SetMenuMode(Types.InputMenuMode menuMode) {
            _currentMenuMode = menuMode;
            _keyboardController.SetMenuMode(menuMode);
            _mouseController.SetMenuMode(menuMode);
        }

        /// <summary>
        /// Sets the mode a frame later, so the press that caused the change is not read again.
        /// </summary>
        public void SetMenuModeWithDelay(Types.InputMenuMode menuMode) {
            StartCoroutine(SetMenuModeNextFrame(menuMode));
        }

        private IEnumerator SetMenuModeNextFrame(Types.InputMenuMode menuMode) {
            yield return null;
            SetMenuMode(menuMode);
        }

        public Types.InputMenuMode GetMenuMode() {
            return _currentMenuMode;
        }

        public void SetSelectedGameObject(GameObject selected) {
            EventSystem.current.SetSelectedGameObject(selected);
        }

        /// <summary>
        /// On the board the highlighted building is cleared, elsewhere the UI selection.
        /// </summary>
        public void DeselectCurrentObject(Types.InputGameMode gameMode) {
            if (gameMode == Types.InputGameMode.Board)
                _levelManager.BuildingManager.DeHighlightBuildings();
            else
                EventSystem.current.SetSelectedGameObject(null);
        }
    }
}
