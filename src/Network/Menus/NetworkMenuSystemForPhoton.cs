/*
 * Connects the Photon network callbacks to the Photon variants of the menus held by a sibling
 * NetworkMenuSystem. Awake fetches that component, and OnEnable switches on its five Photon menu
 * components. Start points the leave-match hook and PhotonManager's static lobby delegates at this
 * object's handlers, and OnDestroy clears those delegates. The handlers swap between the status,
 * host/join and lobby menus, and membership changes are forwarded only while the lobby menu is
 * current. Enter picks the first menu to show, and BackToMainMenu hides whichever network menu is
 * open and returns to the main menu.
 */
using System.Collections.Generic;
using Network.Photon;
using Types;
using UnityEngine;

namespace Network.Menus
{
    public class NetworkMenuSystemForPhoton : MonoBehaviour
    {
        private NetworkMenuSystem _data;
        
        private void Awake()
        {
            _data = GetComponent<NetworkMenuSystem>();
        }

        private void OnEnable()
        {
            _data.HostJoinMenuForPhoton.enabled = true;
            _data.HostOptionsMenuForPhoton.enabled = true;
            _data.LobbyMenuForPhoton.enabled = true;
            _data.GameBrowserMenuForPhoton.enabled = true;
            _data.DisplayStatusMenuForPhoton.enabled = true;
        }

        private void Start()
        {
            NetworkManager.Instance.OnLeaveMatch = PhotonManager.LeaveMatch;
            
            // Each assignment replaces any earlier handler rather than adding one, so only this
            // object receives these events.
            PhotonManager.LobbyCreated = OnLobbyCreated;
            PhotonManager.LobbyJoined = OnLobbyJoined;
            PhotonManager.PlayerJoinedLobby = OnPlayerJoined;
            PhotonManager.PlayerLeftLobby = OnPlayerLeft;
            PhotonManager.UnableToJoinLobby = UnableToJoinLobby;
        }

        private void UnableToJoinLobby()
        {
            _data.DisplayStatusMenuForPhoton.Hide();
            _data.HostJoinMenuForPhoton.Show();
        }

        private void OnPlayerJoined(NetworkPlayer player)
        {
            // Events that arrive while another menu is shown are dropped, not queued.
            if (_data.CurrentMenu == NetworkMenuType.Lobby)
            {
                _data.LobbyMenuForPhoton.PlayerJoinedLobby(player);
            }
        }

        private void OnPlayerLeft(string id, string playerName)
        {
            if (_data.CurrentMenu == NetworkMenuType.Lobby)
            {
                _data.LobbyMenuForPhoton.PlayerLeftLobby(id, playerName);
            }
        }

        private void OnLobbyCreated(NetworkPlayer host)
        {
            // If the user cancelled while the lobby was being created, the match is left and no
            // lobby menu appears.
            if (PhotonManager.CancelEnteringLobby)
            {
                PhotonManager.LeaveMatch();
                return;
            }
            
            _data.DisplayStatusMenuForPhoton.Hide();
            _data.LobbyMenuForPhoton.Show();
            _data.LobbyMenuForPhoton.InitializeForHost(host);
        }

        private void OnLobbyJoined(List<NetworkPlayer> players)
        {
            if (PhotonManager.CancelEnteringLobby)
            {
                PhotonManager.LeaveMatch();
                return;
            }
            
            _data.DisplayStatusMenuForPhoton.Hide();
            _data.LobbyMenuForPhoton.Show();
            _data.LobbyMenuForPhoton.InitializeForPlayer(players);
        }

        private void OnDestroy()
        {
            // Clearing the static delegates stops PhotonManager from calling into a destroyed
            // component.
            PhotonManager.LobbyCreated = null;
            PhotonManager.LobbyJoined = null;
            PhotonManager.PlayerJoinedLobby = null;
            PhotonManager.PlayerLeftLobby = null;
            PhotonManager.UnableToJoinLobby = null;
        }

        public void Enter()
        {
            // A value of 0 means no lobby was passed in from outside, so the user chooses whether
            // to host or join.
            if (_data.MenuController.Game.ExternalLobbyParams == 0)
            {
                _data.MenuController.NetworkMenuData.HostJoinMenuForPhoton.Show();
            }
            else
            {   
                _data.MenuController.NetworkMenuData.DisplayStatusMenuForPhoton.SetMenu("k_mp_getting_match_data", false);
                _data.MenuController.NetworkMenuData.DisplayStatusMenuForPhoton.Show();
                // The stored value is read as a Steam lobby id and joined through the Photon
                // hookup while a status message shows.
                Steamworks.NET.SteamManager.Instance.HookupForPhoton.JoinLobby(new Steamworks.CSteamID(_data.MenuController.Game.ExternalLobbyParams));
                // This is reset to 0 so the next Enter falls back to the host/join menu.
                _data.MenuController.Game.ExternalLobbyParams = 0;
            }
        }
        
        public void BackToMainMenu()
        {
            // Any pending master-server callback is dropped so it can't act after the user has
            // left.
            PhotonManager.OnMasterConnectedCallback = null;

            switch (_data.CurrentMenu)
            {
                case NetworkMenuType.GameBrowser:
                    _data.GameBrowserMenuForPhoton.Hide();
                    break;
                case NetworkMenuType.HostOptions:
                    _data.HostOptionsMenuForPhoton.Hide();
                    break;
                case NetworkMenuType.HostOrJoin:
                    _data.HostJoinMenuForPhoton.Hide();
                    break;
                case NetworkMenuType.Lobby:
                    _data.LobbyMenuForPhoton.Hide();
                    break;
                case NetworkMenuType.StatusMessage:
                    _data.DisplayStatusMenuForPhoton.Hide();
                    break;
            }

            // None marks that no network menu is open; it must be set after the switch, which
            // reads the old value.
            _data.CurrentMenu = NetworkMenuType.None;
            _data.MenuController.MainMenu.Show();
        }
    }
}
