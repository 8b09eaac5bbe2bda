/*
 * Turns keyboard input from the first Rewired player into game actions. Each frame it dispatches
 * on two modes that outside code sets through SetMenuMode and SetGameMode. The menu mode is
 * handled first: with no menu open it watches for the keys that open the in-game menu and, online,
 * drives the emoji picker; otherwise it forwards input to the open menu, settings or score screen.
 * Game-mode handlers run only with no menu open and on the local player's turn, so another
 * player's turn gets no board or building input here. Any navigation key clears
 * InputOverlord.MouseEnabled, which MouseController uses to hide the cursor.
 */
namespace Inputs
{
    using System;
    using System.Collections;
    using Buildings;
    using Events;
    using Game;
    using Level;
    using Maps;
    using Menus;
    using Network;
    using Players;
    using Rewired;
    using Settings;
    using UnityEngine;
    using UnityEngine.EventSystems;

    public class KeyboardController : MonoBehaviour
    {
        private BuildingManager _buildingManager;
        private LevelManager _levelManager;
        private InputOverlord _inputManager;
        private Rewired.Player _playerControls;
        /// <summary>
        /// Starts in Comic mode, so until another mode is set the only game-mode input handled is
        /// the offline comic skip in ComicUpdate.
        /// </summary>
        private Types.InputGameMode _currentGameMode = Types.InputGameMode.Comic;
        private Types.InputMenuMode _currentMenuMode;
        /// <summary>
        /// Latches for SelectBuildingsUpdate: true means that axis is back inside the dead zone and
        /// the next push may step the highlight.
        /// </summary>
        private bool _readyToMoveX = true;
        private bool _readyToMoveY = true;
        private bool _readyToMoveEmoji = true;
        private bool _anyAxis; //Used for rewired keyboards that have axis for menus
        /// <summary>
        /// Only CheckIfComicTimedOut sets this, and nothing resets it; once true it lets the
        /// in-game menu open while the loading screen is still up.
        /// </summary>
        private bool _comicTimedOut; //If comic didn't disappear for some reason.

        #region UnityCallbacks

        /// <summary>
        /// The LevelManager is looked up on this same GameObject, and Start reads the other
        /// managers from it.
        /// </summary>
        private void Awake() {
            _playerControls = ReInput.players.GetPlayer(0);
            _levelManager = GetComponent<LevelManager>();
        }

        /// <summary>
        /// Reads the managers in Start, after every Awake has run, rather than in Awake.
        /// </summary>
        private void Start() {
            _inputManager = _levelManager.InputOverlord;
            _buildingManager = _levelManager.BuildingManager;
            if (GameManager.IsOnline)
                StartCoroutine(CheckIfComicTimedOut());
        }

        /// <summary>
        /// Online, this gives the comic 30 seconds. After that the flag lets Update open the
        /// in-game menu even though the loading screen is still shown, and the in-game menu button
        /// is made visible.
        /// </summary>
        private IEnumerator CheckIfComicTimedOut() {
            yield return new WaitForSeconds(30f);
            _comicTimedOut = true;
            _inputManager.InGameMenuButton.gameObject.SetActive(true);
        }

        private void Update() {
            // The select axis is read once per frame. _anyAxis is true for any nonzero value in
            // either direction, and the menu, settings, score screen and building handlers use it
            // to decide when focus needs a starting point.
            Vector2 axis = _playerControls.GetAxis2D((int) InputActionType.UISelectAxis,
                (int) ControllerGroupID.OldKeyboard);
            _anyAxis = axis.x > 0 || axis.x < 0 || axis.y < 0 || axis.y > 0;
            switch(_currentMenuMode) {
                case Types.InputMenuMode.Hidden:
                    // In Hidden mode, Start opens the in-game menu only in two cases: the loading
                    // screen is gone and it is not the local player's turn, or the screen is still
                    // up but the online comic timed out. On the local player's own turn, Start is
                    // handled by BoardUpdate or BuildingUpdate further down instead.
                    if (((LoadingScreenHider.Instance.IsHidden && !_levelManager.PlayerManager.CurrentPlayer.IsMe) ||
                         (!LoadingScreenHider.Instance.IsHidden && _comicTimedOut))) { //Normal show in game menu
                        if (_playerControls.GetButtonDown((int) KeyboardControlsIndexes.Start))
                            _levelManager.InGameMenu.Show();
                        // Emojis are offered only online and only when the setting allows it.
                        if (GameManager.IsOnline && CurrentSettings.Instance.EnabledOnlineEmojis)
                            EmojiUpdate();
                    }

                    // MenuHide opens the menu in any game mode and on either player's turn.
                    // Offline it works at once; online it works once the loading screen is gone or
                    // the comic has timed out.
                    if ((!GameManager.IsOnline ||
                         (GameManager.IsOnline && (_comicTimedOut || LoadingScreenHider.Instance.IsHidden))) &&
                        _playerControls.GetButtonDown((int) KeyboardControlsIndexes.MenuHide))
                        _levelManager.InGameMenu.Show();
                    break;
                case Types.InputMenuMode.Menu:
                    MenuUpdate();
                    break;
                case Types.InputMenuMode.Settings:
                    SettingsUpdate();
                    break;
                case Types.InputMenuMode.ScoreScreen:
                    ScoreScreenUpdate();
                    break;
                // An enum value not listed here throws on every frame; Freeze is listed after
                // default and simply ignores input.
                default:
                    throw new ArgumentOutOfRangeException();
                case Types.InputMenuMode.Freeze:
                    break;
            }

            if (_currentMenuMode == Types.InputMenuMode.Hidden &&
                _levelManager.PlayerManager.CurrentPlayer.IsMe) {
                switch(_currentGameMode) {
                    case Types.InputGameMode.Freeze:
                        break;
                    case Types.InputGameMode.Board:
                        BoardUpdate();
                        break;
                    case Types.InputGameMode.Building:
                        BuildingUpdate();
                        break;
                    case Types.InputGameMode.Weekend:
                        WeekendUpdate();
                        break;
                    case Types.InputGameMode.PlayerInformation:
                        InformationUpdate();
                        break;
                    case Types.InputGameMode.Tutorial:
                        TutorialUpdate();
                        break;
                    case Types.InputGameMode.Comic:
                        ComicUpdate();
                        break;
                    case Types.InputGameMode.Newspaper:
                        NewspaperUpdate();
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            //Hide the mouse if we use any buttons
            if (_anyAxis || InputOverlord.GetButtonDown((int) KeyboardControlsIndexes.MenuUp) ||
                InputOverlord.GetButtonDown((int) KeyboardControlsIndexes.MenuDown) ||
                InputOverlord.GetButtonDown((int) KeyboardControlsIndexes.MenuSelect) ||
                InputOverlord.GetButtonDown((int) KeyboardControlsIndexes.Start) ||
                InputOverlord.GetButtonDown((int) KeyboardControlsIndexes.Help) ||
                InputOverlord.GetButtonDown((int) KeyboardControlsIndexes.MenuHide) ||
                InputOverlord.GetButtonDown((int) KeyboardControlsIndexes.Inventory) ||
                InputOverlord.GetButtonDown((int) KeyboardControlsIndexes.ChangeLetter)) {
                // Any of these keys, read through InputOverlord rather than the local player,
                // marks the mouse as not in use. MouseController.Update then hides the cursor, and
                // MouseController.FixedUpdate turns it back on when the pointer moves.
                InputOverlord.MouseEnabled = false;
            }
        }
        #endregion

        #region GameModeUpdates

        private void NewspaperUpdate() {
            if (_playerControls.GetButtonDown((int) KeyboardControlsIndexes.MenuSelect) ||
                _playerControls.GetButtonDown((int) KeyboardControlsIndexes.Start))
                Newspaper.Instance.Hide(0.5f);
        }

        private void EmojiUpdate() {
            Vector2 axis = _playerControls.GetAxis2DRaw((int) InputActionType.UINavigationFourAxis,
                (int) ControllerGroupID.OldKeyboard);
            // Rounds away from zero so any nonzero push counts as a full step: 0.2 becomes 1 and
            // -0.2 becomes -1. Only an exact 0 stays 0, and that is what re-arms
            // _readyToMoveEmoji.
            axis.x = axis.x <= 0 ? Mathf.Floor(axis.x) : Mathf.Ceil(axis.x);
            axis.y = axis.y <= 0 ? Mathf.Floor(axis.y) : Mathf.Ceil(axis.y);
            // Up and right both move forward, down and left both move back. Like the board's
            // latches, a held direction steps once and must be let go before it steps again.
            if (_readyToMoveEmoji && (axis.y > 0 || axis.x > 0))
                EmojiCanvas.Instance.SelectNextButton();
            else if (_readyToMoveEmoji && (axis.y < 0 || axis.x < 0))
                EmojiCanvas.Instance.SelectPrevButton();
            _readyToMoveEmoji = axis.x == 0 && axis.y == 0;
            // Select clicks the currently selected emoji button, whether or not the move latch is
            // armed.
            if (_playerControls.GetButtonDown((int) KeyboardControlsIndexes.MenuSelect))
                EmojiCanvas.Instance.ClickCurrentButton();
        }

        /// <summary>
        /// Only one branch fires per frame, in the order Start, info, Help, then navigation, so
        /// building selection is skipped on any frame where one of those keys is used.
        /// </summary>
        private void BoardUpdate() {
            if (_playerControls.GetButtonDown((int) KeyboardControlsIndexes.Start)) {
                // Start opens the menu only when the keyboard is the current source of the Start
                // action, so a press credited to another controller type does nothing here.
                if (_playerControls.IsCurrentInputSource((int) InputActionType.Start, ControllerType.Keyboard))
                    _levelManager.InGameMenu.Show();
            } else if (_playerControls.GetButtonDown((int) KeyboardControlsIndexes.Inventory) ||
                       _playerControls.GetButtonDown((int) InputActionType.ToggleInfo)) {
                _levelManager.PlayerManager.ShowInformationWindow();
                _levelManager.EventManager.ActionReceiver.ShowPlayerInfo();
            } else if (_playerControls.GetButtonUp((int) KeyboardControlsIndexes.Help)) {
                ShowTutorial();
            } else {
                SelectBuildingsUpdate();
            }
        }

        /// <summary>
        /// Closes with the same keys that open it from BoardUpdate, plus Start.
        /// </summary>
        private void InformationUpdate() {
            if (_playerControls.GetButtonDown((int) KeyboardControlsIndexes.Inventory) ||
                _playerControls.GetButtonDown((int) InputActionType.ToggleInfo) ||
                _playerControls.GetButtonDown((int) KeyboardControlsIndexes.Start)) {
                _levelManager.PlayerManager.HideInformationWindow();
            }
        }

        /// <summary>
        /// A direction with nothing focused selects the first element, so keyboard navigation
        /// always has a target; no other score screen input is handled here.
        /// </summary>
        private void ScoreScreenUpdate() {
            if (_anyAxis && EventSystem.current.currentSelectedGameObject == null)
                _levelManager.EndScreenController.SetFirstSelectableElement();
        }

        private void BuildingUpdate() {
            // All building input needs an open building menu; with none, this mode ignores the
            // keyboard.
            if (_buildingManager.CurrentOpenBuildingMenu) {
                if (_playerControls.GetButtonUp((int) KeyboardControlsIndexes.Help)) {
                    ShowTutorial();
                } else if (InputOverlord.GetButtonDown((int) InputActionType.TabForward) ||
                           InputOverlord.GetButtonDown((int) InputActionType.TabBack) ||
                           InputOverlord.GetButtonDown((int) KeyboardControlsIndexes.UISwitchForward) ||
                           InputOverlord.GetButtonDown((int) KeyboardControlsIndexes.UISwitchBack)) {
                    // Tab keys page through a tabbed work building. Investments and Bank have no
                    // tabs, so either tab direction swaps to the other one of the pair; for
                    // example, TabBack in Investments opens Bank.
                    if (_buildingManager.CurrentOpenBuildingMenu is WorkBuildingTabs tabs) {
                        if (InputOverlord.GetButtonDown((int) InputActionType.TabForward) ||
                            InputOverlord.GetButtonDown((int) KeyboardControlsIndexes.UISwitchForward)) {
                            tabs.TabForward();
                        } else if (InputOverlord.GetButtonDown((int) InputActionType.TabBack) ||
                                   InputOverlord.GetButtonDown((int) KeyboardControlsIndexes.UISwitchBack)) {
                            tabs.TabBack();
                        }
                    } else if (_buildingManager.CurrentOpenBuildingMenu.Type ==
                               Types.BuildingType.Investments) {
                        if (InputOverlord.GetButtonDown((int) InputActionType.TabForward) ||
                            InputOverlord.GetButtonDown((int) KeyboardControlsIndexes.UISwitchForward) ||
                            InputOverlord.GetButtonDown((int) InputActionType.TabBack) ||
                            InputOverlord.GetButtonDown((int) KeyboardControlsIndexes.UISwitchBack)) {
                            _buildingManager.CurrentOpenBuildingMenu.OnSwitchBuildingClicked(
                                Types.BuildingType.Bank);
                        }
                    } else if (_buildingManager.CurrentOpenBuildingMenu.Type == Types.BuildingType.Bank) {
                        if (InputOverlord.GetButtonDown((int) InputActionType.TabForward) ||
                            InputOverlord.GetButtonDown((int) KeyboardControlsIndexes.UISwitchForward) ||
                            InputOverlord.GetButtonDown((int) InputActionType.TabBack) ||
                            InputOverlord.GetButtonDown((int) KeyboardControlsIndexes.UISwitchBack)) {
                            _buildingManager.CurrentOpenBuildingMenu.OnSwitchBuildingClicked(
                                Types.BuildingType.Investments);
                        }
                    }
                } else if (_anyAxis && EventSystem.current.currentSelectedGameObject == null)
                    _buildingManager.CurrentOpenBuildingMenu.SelectFirstObject();
                else if (_playerControls.GetButtonDown((int) KeyboardControlsIndexes.Start))
                    _buildingManager.CurrentOpenBuildingMenu.Exit();
            }
        }

        /// <summary>
        /// Offline, any positive or negative button dismisses the loading screen. Online this
        /// handler takes no input, leaving CheckIfComicTimedOut as the route to the menu.
        /// </summary>
        private void ComicUpdate() {
            if (!GameManager.IsOnline) {
                if (_playerControls.GetAnyButton() || _playerControls.GetAnyNegativeButton())
                    LoadingScreenHider.Instance.Hide();
            }
        }

        /// <summary>
        /// Start and Select both advance the weekend activity, as left and right click do in
        /// MouseController.
        /// </summary>
        private void WeekendUpdate() {
            if (_playerControls.GetButtonDown((int) KeyboardControlsIndexes.Start) ||
                _playerControls.GetButtonDown((int) KeyboardControlsIndexes.MenuSelect)) {
                _levelManager.ActivityManager.OnActionDown();
            }
        }

        private void MenuUpdate() {
            if (_anyAxis && EventSystem.current.currentSelectedGameObject == null)
                _levelManager.InGameMenu.SelectFirstObject();
            // Closes on Start or MenuHide, the same keys that open the menu in Hidden mode.
            if (_playerControls.GetButtonDown((int) KeyboardControlsIndexes.Start) ||
                _playerControls.GetButtonDown((int) KeyboardControlsIndexes.MenuHide))
                _levelManager.HideInGameMenu();
        }

        /// <summary>
        /// Moves the board highlight one building per push. The raw axis must pass 0.5 in either
        /// direction, and values in between re-arm that axis. A step needs both latches armed, and
        /// the vertical axis is checked first. For example, pushing up-right from rest with (0.8,
        /// 0.9) highlights NextBuildingUp and clears both latches, so no right step follows.
        /// Neither axis moves again until both return inside ±0.5.
        /// </summary>
        private void SelectBuildingsUpdate() {
            Vector2 axis = _playerControls.GetAxis2DRaw((int) InputActionType.UINavigationFourAxis,
                (int) ControllerGroupID.OldKeyboard);
            if (axis.y > 0 && axis.y > .5f) {
                if (_readyToMoveX && _readyToMoveY)
                    _buildingManager.HighlightBuilding(_buildingManager.GetSelectedSquare()
                        .NextBuildingUp);
                _readyToMoveY = false;
            } else if (axis.y < 0 && axis.y < -.5f) {
                if (_readyToMoveX && _readyToMoveY)
                    _buildingManager.HighlightBuilding(_buildingManager.GetSelectedSquare()
                        .NextBuildingDown);
                _readyToMoveY = false;
            } else
                _readyToMoveY = true;
            if (axis.x < 0 && axis.x < -.5f) {
                if (_readyToMoveX && _readyToMoveY)
                    _buildingManager.HighlightBuilding(_buildingManager.GetSelectedSquare()
                        .NextBuildingLeft);
                _readyToMoveX = false;
            } else if (axis.x > 0 && axis.x > .5f) {
                if (_readyToMoveX && _readyToMoveY)
                    _buildingManager.HighlightBuilding(_buildingManager.GetSelectedSquare()
                        .NextBuildingRight);
                _readyToMoveX = false;
            } else
                _readyToMoveX = true;
            // Select commits the move to whichever building is highlighted, and is ignored when
            // none is.
            if (_playerControls.GetButtonDown((int) KeyboardControlsIndexes.MenuSelect) &&
                _buildingManager.CurrentSelectedBuilding != null)
                EventManager.Instance.PlayerMoving(_buildingManager.CurrentSelectedBuilding.Type);
        }

        private void SettingsUpdate() {
            if (_anyAxis &&
                EventSystem.current.currentSelectedGameObject ==
                null) //Just in case there's nothing already set in menu
                _levelManager.Game.SettingsWindowShower.SetFirstSelectedObjectInSettings();
            // Start goes back to the in-game menu rather than straight to the game.
            if (_playerControls.GetButtonDown((int) KeyboardControlsIndexes.Start)) {
                _levelManager.InGameMenu.Show();
                _levelManager.Game.OnCloseSettingsButtonClicked();
            }
        }

        /// <summary>
        /// Closes on release of Help, Start or the right mouse binding. It hides the page for the
        /// open building's type, or None when no building is open, then asks InputOverlord to
        /// revert the game mode.
        /// </summary>
        private void TutorialUpdate() {
            if (_playerControls.GetButtonUp((int) KeyboardControlsIndexes.Help) ||
                _playerControls.GetButtonUp((int) KeyboardControlsIndexes.Start) ||
                _playerControls.GetButtonUp((int) ActionElementMap.MouseBindings.RightClick)) {
                var building = _levelManager.BuildingManager.CurrentOpenBuildingMenu;
                _levelManager.TutorialManager.ToggleTutorial(
                    building == null ? Types.BuildingType.None : building.Type, false);
                _levelManager.InputOverlord.RevertToPreviousGameMode();
            }
        }

        #endregion

        /// <summary>
        /// Uses the open building's type, or None when no building menu is open; Hex returns before
        /// anything changes. The mode is set to Tutorial through InputOverlord before the page
        /// opens, and the achievement is requested on every opening.
        /// </summary>
        public void ShowTutorial() {
            var building = _levelManager.BuildingManager.CurrentOpenBuildingMenu;
            Types.BuildingType type = building == null ? Types.BuildingType.None : building.Type;
            if(type == Types.BuildingType.Hex) return;
            _inputManager.SetGameMode(Types.InputGameMode.Tutorial);
            _levelManager.TutorialManager.ToggleTutorial(type, true);
            AchievementManager.Instance.SetAchievement("enlightened_one");
        }

        /// <summary>
        /// Stored only and read by the next Update; unlike MouseController.SetGameMode, nothing
        /// else is reset.
        /// </summary>
        public void SetGameMode(Types.InputGameMode gameMode) {
            _currentGameMode = gameMode;
        }

        public void SetMenuMode(Types.InputMenuMode menuMode) {
            _currentMenuMode = menuMode;
        }
    }
}
