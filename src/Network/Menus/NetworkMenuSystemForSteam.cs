/*
 * Enables the five Steam menu components on a sibling NetworkMenuSystem. In Start, it routes the
 * leave-match hook and SteamManager's HookupForSteam callbacks to handlers that swap between the
 * status, host/join, lobby and game browser menus. A failed join returns from the status message
 * to host/join. OnDestroy clears the callbacks.
 */
using System.Collections.Generic;
using Steamworks.NET;
using Types;
using UnityEngine;

namespace Network.Menus
{
    public class NetworkMenuSystemForSteam : MonoBehaviour
    {
        private NetworkMenuSystem _data;
        
        private void Awake()
        {
            _data = GetComponent<NetworkMenuSystem>();
        }

        private void OnEnable()
        {
            _data.HostJoinMenuForSteam.enabled = true;
            _data.HostOptionsMenuForSteam.enabled = true;
            _data.LobbyMenuForSteam.enabled = true;
            _data.GameBrowserMenuForSteam.enabled = true;
            _data.DisplayStatusMenuForSteam.enabled = true;
        }

        private void Start()
        {
            NetworkManager.Instance.OnLeaveMatch = SteamManager.Instance.HookupForSteam.LeaveMatch;
            
            SteamManager.Instance.HookupForSteam.LobbyCreated = OnLobbyCreated;
            SteamManager.Instance.HookupForSteam.LobbyJoined = OnLobbyJoined;
            // Found lobbies go straight to the game browser list, whatever menu is current.
            SteamManager.Instance.HookupForSteam.LobbiesFound = OnLobbiesFound;
            SteamManager.Instance.HookupForSteam.PlayerJoinedLobby = OnPlayerJoined;
            SteamManager.Instance.HookupForSteam.PlayerLeftLobby = OnPlayerLeft;
            SteamManager.Instance.HookupForSteam.unableToJoinLobby = UnableToJoinLobby;
        }

        private void UnableToJoinLobby()
        {
            _data.DisplayStatusMenuForSteam.Hide();
            _data.HostJoinMenuForSteam.Show();
        }
        
        private void OnPlayerJoined(NetworkPlayer player)
        {
            // Only the open lobby menu hears about joins and leaves; otherwise they are dropped.
            if (_data.CurrentMenu == NetworkMenuType.Lobby)
            {
                _data.LobbyMenuForSteam.PlayerJoinedLobby(player);
            }
        }

        private void OnPlayerLeft(string id, string playerName)
        {
            if (_data.CurrentMenu == NetworkMenuType.Lobby)
            {
                _data.LobbyMenuForSteam.PlayerLeftLobby(id, playerName);
            }
        }

        private void OnLobbiesFound(List<LobbyData> lobbies)
        {
            _data.GameBrowserMenuForSteam.AddFoundMatches(lobbies);
        }

        private void OnLobbyCreated(NetworkPlayer host)
        {
            // A cancel made during creation leaves the Steam lobby instead of showing it.
            if (SteamManager.Instance.HookupForSteam.CancelEnteringLobby)
            {
                SteamManager.Instance.HookupForSteam.LeaveCurrentLobby();
                return;
            }
            
            _data.DisplayStatusMenuForSteam.Hide();
            _data.LobbyMenuForSteam.Show();
            _data.LobbyMenuForSteam.InitializeForHost(host);
        }

        private void OnLobbyJoined(List<NetworkPlayer> players)
        {
            if (SteamManager.Instance.HookupForSteam.CancelEnteringLobby)
            {
                SteamManager.Instance.HookupForSteam.LeaveCurrentLobby();
                return;
            }
            
            _data.DisplayStatusMenuForSteam.Hide();
            _data.LobbyMenuForSteam.Show();
            _data.LobbyMenuForSteam.InitializeForPlayer(players);
        }

        private void OnDestroy()
        {
            // A missing or destroyed SteamManager tests false as a Unity object, so clearing is
            // then skipped.
            if (SteamManager.Instance)
            {
                // Clearing these stops the hookup from calling into a destroyed component.
                SteamManager.Instance.HookupForSteam.LobbyCreated = null;
                SteamManager.Instance.HookupForSteam.LobbyJoined = null;
                SteamManager.Instance.HookupForSteam.LobbiesFound = null;
                SteamManager.Instance.HookupForSteam.PlayerJoinedLobby = null;
                SteamManager.Instance.HookupForSteam.PlayerLeftLobby = null;
                SteamManager.Instance.HookupForSteam.unableToJoinLobby = null;
            }
        }
    }
}
