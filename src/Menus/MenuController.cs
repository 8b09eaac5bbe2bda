/*
 * Coordinates the front-end menus. Awake finds the GameManager by its "Game" tag and hands itself
 * to seven of its screens as their Menu. A stack of IGameMenu, seeded with the main menu in Start,
 * holds the navigation history: SwitchMenu animates the top out and pushes the new screen, and
 * GoBackInMenu pops and animates back. Each frame, Update restores a lost UI selection on
 * directional input and routes cancel to the network menus first, then to settings, then to the
 * stacked menu.
 */
using System;
using System.Collections.Generic;
using Game;
using I2.Loc;
using Network;
using Network.Menus;
using Photon.Pun;
using Rewired;
using Sirenix.OdinInspector;
using Sirenix.Utilities;
using Spine.Unity;
using Types;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Player = Rewired.Player;

namespace Menus
{
  public class MenuController : MonoBehaviour
  {
    public const int MainAction = 3;

    /// <summary>
    /// Rewired action id that Update polls with GetButtonDown to drive back and cancel.
    /// </summary>
    public const int CancelAction = 7;

    [Required]
    [SerializeField]
    private MainMenu _mainMenu;

    /// <summary>
    /// While its TheGuard object is active in the hierarchy, Update gives stacked menus neither a
    /// restored selection nor cancel.
    /// </summary>
    public AnimationGuard AnimationGuard;

    /// <summary>
    /// When its CurrentMenu is not None, Update sends selection and cancel to that network screen
    /// ahead of settings and the stack.
    /// </summary>
    public NetworkMenuSystem NetworkMenuData;

    public NetworkMenuSystemForPhoton NetworkMenuSystemForPhoton;

    public NetworkMenuSystemForSteam NetworkMenuSystemForSteam;

    [Required]
    [SerializeField]
    private PlayerSelection _selectPlayers;

    [Required]
    [SerializeField]
    private AvatarSelection _selectAvatar;

    [Required]
    [SerializeField]
    private TimeLimitSelection _selectTimeLimit;

    [Required]
    [SerializeField]
    private DifficultySelection _selectDifficulty;

    [Required]
    [SerializeField]
    private GameModeSelection _selectGameMode;

    [Required]
    [SerializeField]
    private ChallengeCpu _challengeCpu;

    [Required]
    [SerializeField]
    private LoadingScreen _loadingScreen;

    public SkeletonGraphic MenuSpine;

    /// <summary>
    /// Navigation history with the visible menu on top; the Peek calls in Update throw if it is
    /// ever empty.
    /// </summary>
    private Stack<IGameMenu> _menuStack;

    private GameManager _gameManager;
    private Player _playerControls;

    public GameManager Game
    {
      get { return _gameManager; }
    }

    public MainMenu MainMenu
    {
      get { return _mainMenu; }
    }

    private void Awake()
    {
      _gameManager = GameObject.FindGameObjectWithTag("Game").GetComponent<GameManager>();
      _mainMenu.Menu = this;
      _selectPlayers.Menu = this;
      _selectAvatar.Menu = this;
      _selectDifficulty.Menu = this;
      _selectGameMode.Menu = this;
      _challengeCpu.Menu = this;
      _selectTimeLimit.Menu = this;
      _playerControls = ReInput.players.GetPlayer(0);
    }

    private void Start()
    {
      _mainMenu.gameObject.SetActive(true);

      _menuStack = new Stack<IGameMenu>(5);
      _menuStack.Push(_mainMenu);
      AnimationGuard.Show(false);
      
      Settings.CurrentSettings.ResetAmbiance();
      Game.ChangeGameSkin(Game.GameSkin);
    }

    private void Update()
    {
      Vector2 moveInput = _playerControls.GetAxis2D((int) Actions.UIHorizontal, (int) Actions.UIVertical);

      if (moveInput.x != 0 || moveInput.y != 0)
      {
        // Selection is restored only when none exists; an existing selection is left to the
        // EventSystem's own navigation.
        if (EventSystem.current.currentSelectedGameObject == null)
        {
          if (NetworkMenuData.CurrentMenu != NetworkMenuType.None)
          {
            switch (NetworkMenuData.CurrentMenu)
            {
              case NetworkMenuType.Animating:
                break;
              case NetworkMenuType.GameBrowser:
                EventSystem.current.SetSelectedGameObject(NetworkMenuData.GameBrowserMenu.FirstSelectedObject);
                break;
              case NetworkMenuType.HostOptions:
                EventSystem.current.SetSelectedGameObject(NetworkMenuData.HostOptionsMenu.FirstSelectedObject);
                break;
              case NetworkMenuType.HostOrJoin:
                EventSystem.current.SetSelectedGameObject(NetworkMenuData.HostJoinMenu.FirstSelectedObject);
                break;
              case NetworkMenuType.Lobby:
                EventSystem.current.SetSelectedGameObject(NetworkMenuData.LobbyMenu.FirstSelectedObject);
                break;
              case NetworkMenuType.StatusMessage:
                EventSystem.current.SetSelectedGameObject(NetworkMenuData.DisplayStatusMenu.FirstSelectedObject);
                break;
              default:
                break;
            }
          }
          else if (_gameManager.SettingsVisibility)
          {
            _gameManager.SettingsWindowShower.SetFirstSelectedObjectInSettings();
          }
          else if (!AnimationGuard.TheGuard.gameObject.activeInHierarchy)
          {
            // Only a GameMenu can pick its first item; any other IGameMenu on top is left
            // unselected.
            if (_menuStack.Peek() is GameMenu menu)
            {
              menu.SetFirstSelectedItem();
            }
          }
        }
      }

      if (_playerControls.GetButtonDown(CancelAction))
      {
        if (NetworkMenuData.CurrentMenu != NetworkMenuType.None)
        {
          switch(NetworkMenuData.CurrentMenu)
          {
            // None cannot reach this switch because of the outer check; None, Animating and
            // unknown values do nothing.
            case NetworkMenuType.None:
              break;
            case NetworkMenuType.Animating:
              break;
            default:
              break;
            case NetworkMenuType.GameBrowser:
              NetworkMenuData.GameBrowserMenu.BackButton.onClick.Invoke();
              break;
            case NetworkMenuType.HostOptions:
              NetworkMenuData.HostOptionsMenu.BackButton.onClick.Invoke();
              break;
            case NetworkMenuType.HostOrJoin:
              NetworkMenuData.HostJoinMenu.BackButton.onClick.Invoke();
              break;
            case NetworkMenuType.Lobby:
              // In the lobby, cancel invokes LeaveLobby rather than a back button.
              NetworkMenuData.LobbyMenu.LeaveLobby.onClick.Invoke();
              break;
            case NetworkMenuType.StatusMessage:
              NetworkMenuData.DisplayStatusMenu.CancelButton.onClick.Invoke();
              break;
          }
        }
        else if (_gameManager.SettingsVisibility)
        {
          // Hides settings and notifies the main menu, so one cancel press closes only the
          // settings window and leaves the stack untouched.
          _gameManager.SettingsVisibility = false;
          _mainMenu.OnSettingsWindowClosed();
        }
        else if (!AnimationGuard.TheGuard.gameObject.activeInHierarchy)
        {
          // The top menu decides what back means; nothing is popped here.
          _menuStack.Peek().OnBackButtonClicked();
        }
      }
    }

    /// <summary>
    /// Pops the current menu and animates it out toward the one beneath: stack [Main, Players,
    /// Avatar] becomes [Main, Players], with Avatar animating back to Players. Popping the last
    /// entry animates nothing, and an empty stack is left alone.
    /// </summary>
    public void GoBackInMenu()
    {
      if (_menuStack.Count > 0)
      {
        IGameMenu oldMenu = _menuStack.Pop();
        if (_menuStack.Count > 0)
        {
          oldMenu.AnimateOutBack(_menuStack.Peek());
        }
      }
    }

    /// <summary>
    /// Picks the target screen, has the current top animate out to it, then pushes it: from [Main],
    /// PlayerSelection animates Main out toward _selectPlayers and leaves [Main, PlayerSelection].
    /// Unknown values throw before the stack changes; both multiplayer types keep the target null
    /// and push that.
    /// </summary>
    public void SwitchMenu(GameMenuType newMenuType)
    {
      IGameMenu menuToSwitchTo = null;
      switch (newMenuType)
      {
        case GameMenuType.MainMenu:
          menuToSwitchTo = _mainMenu;
          break;
        case GameMenuType.PlayerSelection:
          menuToSwitchTo = _selectPlayers;
          break;
        case GameMenuType.AvatarSelection:
          menuToSwitchTo = _selectAvatar;
          break;
        case GameMenuType.DifficultySelection:
          menuToSwitchTo = _selectDifficulty;
          break;
        case GameMenuType.GameModeSelection:
          menuToSwitchTo = _selectGameMode;
          break;
        case GameMenuType.LoadingScreen:
          menuToSwitchTo = _loadingScreen;
          // Entering the loading screen marks the game offline and drops any Photon connection.
          GameManager.IsOnline = false;
          if (PhotonNetwork.IsConnected)
          {
            PhotonNetwork.Disconnect();
          }
          break;
        case GameMenuType.ChallengeCpuScreen:
          menuToSwitchTo = _challengeCpu;
          break;
        case GameMenuType.TimeLimitSelection:
          menuToSwitchTo = _selectTimeLimit;
          break;
        default:
          throw new ArgumentOutOfRangeException(nameof(newMenuType), newMenuType, null);
        case GameMenuType.MultiplayerAuthenticate:
        case GameMenuType.MultiplayerMatchmaking:
          break;
      }

      if (_menuStack.Count > 0)
      {
        _menuStack.Peek().AnimateOut(menuToSwitchTo);
      }
      _menuStack.Push(menuToSwitchTo);
    }

    /// <summary>
    /// Selects the first interactable, active Button found by GetComponentsInChildren, parent
    /// included; if there is none, the current selection stays.
    /// </summary>
    public void SelectFirstButtonInParent(GameObject parent)
    {
      Button[] buttons = parent.GetComponentsInChildren<Button>();
      foreach (Button button in buttons)
      {
        if (!button.interactable)
        {
          continue;
        }
        EventSystem.current.SetSelectedGameObject(button.gameObject);
        return;
      }
    }

    public void SetDifficulty(DifficultyType difficulty)
    {
      GameManager.Difficulty = difficulty;
    }

    public void ShowSettingsMenu()
    {
      // Update reads this flag to route cancel and selection to the settings window.
      _gameManager.SettingsVisibility = true;
    }

    public void ShowLoadingScreen()
    {
      // Animates the loading screen in without pushing it onto the menu stack.
      _loadingScreen.AnimateIn();
    }
  }
}
