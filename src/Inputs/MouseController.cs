/*
 * Turns mouse clicks and hover from the first Rewired player into game actions, gated like the
 * keyboard: game-mode handlers run only with no menu open and on the local player's turn. Clicks
 * are handled in Update. FixedUpdate samples the pointer and runs the board hover, which stores
 * the object under the cursor in _lastObject for later board clicks. FixedUpdate also re-enables
 * the mouse when the pointer moves after keyboard use cleared InputOverlord.MouseEnabled, and
 * Update hides the cursor while it stays cleared. UI hits come from serialized GraphicRaycasters;
 * world hits come from a 2D physics point raycast.
 */
namespace Inputs
{
    using Buildings;
    using Events;
    using Level;
    using Maps;
    using Network;
    using Rewired;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;

    public class MouseController : MonoBehaviour
    {
        private Types.InputGameMode _currentGameMode = Types.InputGameMode.Comic;
        [SerializeField] private GraphicRaycaster _buildingMenuRaycaster;
        [SerializeField] private GraphicRaycaster _avatarWidgetRaycaster;
        [SerializeField] private GraphicRaycaster _nonPlayerOverlayRaycaster;
        private PointerEventData _pointerEventData;
        private Vector3 _lastMousePosition;
        /// <summary>
        /// The transform under the cursor at the last hover step, or null. Hover compares against
        /// it to act only on change, and board clicks read it to pick a creature.
        /// </summary>
        private Transform _lastObject;
        private Player _playerControls;
        private Camera _mainCamera;
        private EventSystem _eventSystem;
        private LevelManager _levelManager;
        private InputOverlord _inputManager;
        private const float CursorHideTime = 10f;
        /// <summary>
        /// Sampled in FixedUpdate; building raycasts use this value, while UI raycasts read
        /// Input.mousePosition directly.
        /// </summary>
        private Vector3 _currentMousePosition;
        private Types.InputMenuMode _currentMenuMode;

        #region UnityCallbacks

        /// <summary>
        /// The camera and EventSystem are cached once here and not looked up again.
        /// </summary>
        private void Awake() {
            _playerControls = ReInput.players.GetPlayer(0);
            _mainCamera = Camera.main;
            _eventSystem = EventSystem.current;
            _levelManager = GetComponent<LevelManager>();
        }

        private void Start() {
            _inputManager = _levelManager.InputOverlord;
        }

        private void Update() {
            if(_currentMenuMode == Types.InputMenuMode.Hidden &&
               _levelManager.PlayerManager.CurrentPlayer.IsMe) {
                switch(_currentGameMode) {
                    case Types.InputGameMode.Freeze:
                        break;
                    case Types.InputGameMode.Board:
                        MouseBoardClickUpdate();
                        break;
                    case Types.InputGameMode.Building:
                        MouseBuildingClickUpdate();
                        break;
                    case Types.InputGameMode.Weekend:
                        MouseWeekendClickUpdate();
                        break;
                    case Types.InputGameMode.PlayerInformation:
                        MouseInformationClickUpdate();
                        break;
                    case Types.InputGameMode.Newspaper:
                        NewspaperClickUpdate();
                        break;
                    // Tutorial and Comic get no mouse handling; an unknown mode is logged instead
                    // of thrown.
                    case Types.InputGameMode.Tutorial:
                        break;
                    case Types.InputGameMode.Comic:
                        break;
                    default:
                        Debug.LogError("Unknown mouse mode " + _currentGameMode + " received in MouseController");
                        break;
                }
            }

            // Hides the cursor once keyboard input has cleared MouseEnabled; the Cursor.visible
            // check stops this from repeating every frame.
            if(!InputOverlord.MouseEnabled && Cursor.visible)
                ShowMouseCursor(false);
        }

        private void NewspaperClickUpdate() {
            if(_playerControls.GetButtonDown((int)ActionElementMap.MouseBindings.LeftClick) ||
                _playerControls.GetButtonDown((int)ActionElementMap.MouseBindings.RightClick))
                Newspaper.Instance.Hide(0.5f);
        }

        private void FixedUpdate() {
            _currentMousePosition = Input.mousePosition;
            if(_currentGameMode == Types.InputGameMode.Board &&
               _levelManager.PlayerManager.CurrentPlayer.IsMe &&
               _currentMenuMode == Types.InputMenuMode.Hidden) {
                MouseBoardHoverUpdate();
            }

            // Any change in pointer position between fixed steps while the mouse is disabled hands
            // control back to it. The cursor is shown, MouseEnabled is set, and the emoji picker's
            // keyboard selection is cleared.
            if(!InputOverlord.MouseEnabled && _lastMousePosition != _currentMousePosition) {
                ShowMouseCursor(true);
                InputOverlord.MouseEnabled = true;

                EmojiCanvas.Instance.SetCurrentSelected(null);
            }

            // Stored after the check so the next step compares against this one; ResetCursorState
            // overwrites it to force a change.
            _lastMousePosition = _currentMousePosition;
        }

        #endregion

        private void MouseWeekendClickUpdate() {
            if(_playerControls.GetButtonDown((int)ActionElementMap.MouseBindings.LeftClick) ||
               _playerControls.GetButtonDown((int)ActionElementMap.MouseBindings.RightClick)) {
                _levelManager.ActivityManager.OnActionDown();
            }
        }

        public void SetGameMode(Types.InputGameMode gameMode) {
            _currentGameMode = gameMode;
            // Dropping the hover target makes the next hover act on whatever is under the cursor,
            // even if it did not move. It also keeps a board click from acting on an object
            // tracked in the previous mode.
            _lastObject = null;
        }

        public void SetMenuMode(Types.InputMenuMode menuMode) {
            _currentMenuMode = menuMode;
        }

        private void MouseBuildingClickUpdate() {
            if(_levelManager.BuildingManager.CurrentOpenBuildingMenu) { //If we're in a building
                if(_playerControls.GetButtonDown((int)ActionElementMap.MouseBindings.LeftClick)) {
                    // Only the first UI hit is examined. A talk bubble is hidden on click, and the
                    // apartment easter egg shows only when the current player lives in fancy
                    // housing.
                    List<RaycastResult> raycastResults = GetRaycastResults(_buildingMenuRaycaster);
                    if(raycastResults.Count > 0) {
                        GameObject clickedObject = raycastResults[0].gameObject;
                        if(clickedObject.CompareTag("TalkBubble")) {
                            clickedObject.SetActive(false);
                        } else if(clickedObject.CompareTag("FancyApartmentEasterEgg")) {
                            if(_levelManager.PlayerManager.CurrentPlayer.CurrentApartment.BuildingType ==
                               Types.BuildingType.FancyHousing)
                                _levelManager.BuildingManager.ShowEasterEgg(Types.BuildingType.FancyHousing);
                        }
                    }
                } else if(_playerControls.GetButtonDown((int)ActionElementMap.MouseBindings.RightClick)) {
                    // Right click leaves the building; left click wins if both go down in the same
                    // frame.
                    _levelManager.BuildingManager.CurrentOpenBuildingMenu.Exit();
                }
            }
        }

        private void MouseBoardClickUpdate() {
            if(_playerControls.GetButtonDown((int)ActionElementMap.MouseBindings.LeftClick)) {
                // Any UI hit, even one not tagged AvatarWidget, skips the building and creature
                // handling below.
                List<RaycastResult> raycastResults = GetRaycastResults(_avatarWidgetRaycaster);
                if(raycastResults.Count > 0) {
                    if(raycastResults[0].gameObject.CompareTag("AvatarWidget")) {
                        _levelManager.PlayerManager.ShowInformationWindow();
                        _levelManager.EventManager.ActionReceiver.ShowPlayerInfo();
                    }
                } else if(_levelManager.BuildingManager.CurrentSelectedBuilding != null) {
                    //Is there a building that we can link it to?
                    BuildingSquare buildingSquare = RaycastBuildings();
                    if(buildingSquare == null)
                        _levelManager.BuildingManager.DeHighlightBuildings();
                    else {
                        if(buildingSquare.Type != _levelManager.BuildingManager.CurrentSelectedBuilding.Type) {
                            _levelManager.BuildingManager.DeHighlightBuildings();
                            _levelManager.BuildingManager.HighlightBuilding(buildingSquare);
                        }

                        EventManager.Instance.PlayerMoving(_levelManager.BuildingManager.CurrentSelectedBuilding.Type);
                    }
                }

                // Creatures are clicked through the hover target, not with a fresh raycast. This
                // works only while hover is tracking, that is, while the mouse is enabled, and not
                // through the avatar UI.
                if(raycastResults.Count == 0 && InputOverlord.MouseEnabled && _lastObject != null) {
                    if(_lastObject.CompareTag("Peep")) {
                        _lastObject.GetComponentInParent<Peep>().Kill();
                    } else if(_lastObject.CompareTag("Zombie")) {
                        _lastObject.GetComponent<Zombie>().Kill();
                    } else if(_lastObject.CompareTag("TRex")) {
                        _lastObject.GetComponent<Trex>().Show();
                    }
                }
            }
        }

        private BuildingSquare RaycastBuildings() {
            // A zero-direction 2D raycast acts as a point test at the world position under the
            // cursor. It returns the BuildingSquare only when the hit collider is tagged Building,
            // and null otherwise.
            RaycastHit2D raycast = Physics2D.Raycast(_mainCamera.ScreenToWorldPoint(_currentMousePosition), Vector2.zero);
            if(raycast.collider != null && raycast.transform != null) {
                Transform target = raycast.transform;
                if(target.CompareTag("Building")) {
                    return target.GetComponent<BuildingSquare>();
                }
            }

            return null;
        }

        private void MouseBoardHoverUpdate() {
            // Runs only while the mouse is enabled, so keyboard use leaves the highlight and
            // _lastObject untouched. A new building under the cursor is highlighted, and any other
            // new object deselects. Empty space deselects on every step, and _lastObject becomes
            // the hit transform or null.
            if(InputOverlord.MouseEnabled) {
                RaycastHit2D raycast = Physics2D.Raycast(_mainCamera.ScreenToWorldPoint(_currentMousePosition),
                    Vector2.zero);
                Transform target = null;
                if(raycast.collider != null) {
                    target = raycast.transform;
                    if(_lastObject != target) {
                        if(target.CompareTag("Building")) {
                            _levelManager.BuildingManager.HighlightBuilding(target.GetComponent<BuildingSquare>());
                        } else {
                            _inputManager.DeselectCurrentObject(Types.InputGameMode.Board);
                        }
                    }
                } else {
                    _inputManager.DeselectCurrentObject(Types.InputGameMode.Board);
                }

                _lastObject = target;
            }
        }

        private void MouseInformationClickUpdate() {
            if(_playerControls.GetButtonDown((int)ActionElementMap.MouseBindings.LeftClick) ||
               _playerControls.GetButtonDown((int)ActionElementMap.MouseBindings.RightClick)) {
                // Either button closes the information window and also notifies the action
                // receiver.
                _levelManager.PlayerManager.HideInformationWindow();
                _levelManager.EventManager.ActionReceiver.HidePlayerInfo();
            }
        }

        private List<RaycastResult> GetRaycastResults(GraphicRaycaster raycaster) {
            // Builds a fresh pointer event and list on each call, so the caller owns the results
            // and they reflect the current mouse position.
            _pointerEventData = new PointerEventData(_eventSystem) { position = Input.mousePosition };
            List<RaycastResult> results = new List<RaycastResult>();
            raycaster.Raycast(_pointerEventData, results);
            return results;
        }

        public void ResetCursorState() {
            // No real position equals infinity, so the next FixedUpdate sees a change and
            // re-enables the mouse if it is disabled.
            _lastMousePosition = Vector3.positiveInfinity;
        }

        private void ShowMouseCursor(bool value) {
            Cursor.visible = value;
            // Also switches mouse input on the Rewired UI module, so a hidden cursor cannot click
            // UI. The null checks cover calls made before Start has fetched InputOverlord.
            if(_inputManager != null && _inputManager.RewiredInputModule != null)
                _inputManager.RewiredInputModule.allowMouseInput = value;
        }

        private void OnDestroy() {
            // Leaves the cursor visible when this controller is destroyed.
            ShowMouseCursor(true);
        }
    }
}
