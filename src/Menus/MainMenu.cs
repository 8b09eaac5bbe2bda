using DG.Tweening;
using Network;
using Network.Photon;
using Steamworks;
using Steamworks.NET;
using Types;
using UnityEngine;
using UnityEngine.UI;

namespace Menus
{
    public class MainMenu : GameMenu, SettingsMenu.ISettingsCloseReceiver
    {
        [SerializeField] private Button             _quitButton;
        public Image LogoImage;
        public Sprite DefaultLogo;
        public Sprite IcelandicLogo;
        public Sprite JapaneseLogo;
        
        private void Awake()
        {
            GameObject settingsGameObject = GameObject.FindGameObjectWithTag("Settings");
            SettingsMenu settingsMenu = settingsGameObject.GetComponentInChildren<SettingsMenu>(true);
            settingsMenu.CloseReceiver = this;
        }

        protected void Start()
        {
            // MainMenu keeps the base _contentInPos, which is zero.
            _logoOutPos = new Vector2(0, _headerRect.sizeDelta.y + 25);
            _logoInPos = new Vector2(0, _headerRect.anchoredPosition.y);
            Menu.Game.IsAiGame = false;
            SetFirstSelectedItem();
            // An accepted Steam invite reloads this scene with the lobby to join: it goes online at once.
            if (Menu.Game.ExternalLobbyParams != 0) ButtonOnlineGame();
        }

        private void OnEnable()
        {
            // Runs every time the menu is enabled, so the logo follows the current language.
            ChangeLogo();
        }

        public void Show()
        {
            // Show locks the buttons itself, because AnimateInBack unlocks them but does not lock
            // them.
            ButtonGuardingOn();
            // A slide-out still running (a failed connect) would hide the menu again as it ends.
            _contentRect.DOKill();
            _headerRect.DOKill();
            AnimateInBack();
        }

        public void Hide()
        {
            AnimateOut(null);
        }

        public void ButtonLocalGame()
        {
            Game.GameManager.IsOnline = false;
            Menu.SwitchMenu(GameMenuType.PlayerSelection);
        }

        public void ButtonOnlineGame()
        {
            // The main menu slides away only once Steam is there; without it the menu stays with
            // the message.
            bool success = SteamManager.CheckSteamConnection();
            if (success) Hide();
            ContinueConnection(success);
        }

        public void ContinueConnection(bool isConnected)
        {
            if (!isConnected)
            {
                // Without a connection, any pending lobby to join is dropped.
                Menu.Game.ExternalLobbyParams = 0;
                return;
            }
            
            Game.GameManager.IsOnline = true;
            
            if (Menu.Game.NetworkService == NetworkServiceType.Steam)
            {
                Menu.NetworkMenuSystemForSteam.enabled  = true;
                NetworkManager.CurrentUserId            = SteamUser.GetSteamID().ToString();
                // A non-zero ExternalLobbyParams is a lobby ID to join directly, skipping
                // host/join. It is cleared after use so it is joined only once.
                if (Menu.Game.ExternalLobbyParams == 0)
                {
                    Menu.NetworkMenuData.HostJoinMenuForSteam.Show();
                }
                else
                {
                    Menu.NetworkMenuData.DisplayStatusMenuForSteam.Show();
                    SteamManager.Instance.HookupForSteam.JoinLobby(new CSteamID(Menu.Game.ExternalLobbyParams));
                    Menu.Game.ExternalLobbyParams = 0;
                }
            }
                            
            if (Menu.Game.NetworkService == NetworkServiceType.Photon)
            {
                Menu.NetworkMenuSystemForPhoton.enabled = true;

                // If already connected to the master server, the menu skips the connecting status
                // screen.
                if (PhotonManager.ConnectedToMaster)
                {
                    Menu.NetworkMenuSystemForPhoton.Enter();
                    return;
                }
                    
                // The Photon user ID is "steam" followed by the Steam ID, and the Steam persona
                // name is used as the display name.
                PhotonManager.Connect($"steam{SteamUser.GetSteamID()}", SteamFriends.GetFriendPersonaName(SteamUser.GetSteamID()));
                Menu.NetworkMenuData.DisplayStatusMenuForPhoton.Show();
                Menu.NetworkMenuData.DisplayStatusMenuForPhoton.SetMenu("k_mp_connecting", true);
            }
        }

        public void OnSettingsButtonClicked()
        {
            Menu.ShowSettingsMenu();
            _content.SetActive(false);
            _header.SetActive(false);
        }

        public void OnQuitButtonClicked()
        {
            Application.Quit();
        }

        /// <summary>
        /// Left empty because this is the root menu.
        /// </summary>
        public override void OnBackButtonClicked()
        {
            // Prevent the game from going back to a previous menu    
        }
        
        protected override void AnimationFinished() {}

        public void OnSettingsWindowClosed()
        {
            _content.SetActive(true);
            _header.SetActive(true);
            // Only the children were hidden, so OnEnable does not run: the logo follows a language
            // changed in settings here.
            ChangeLogo();
            SetFirstSelectedItem();
        }
        
        public void ChangeLogo()
        {
            // Compares I2 Localization's current language name, and any other language uses the
            // default logo.
            switch (I2.Loc.LocalizationManager.CurrentLanguage)
            {
                case "Icelandic":
                    LogoImage.sprite = IcelandicLogo;
                    break;
                
                case "Japanese":
                    LogoImage.sprite = JapaneseLogo;
                    break;

                default:
                    LogoImage.sprite = DefaultLogo;
                    break;
            }
        }
    }
}
