/*
 * Holds references to every network menu screen in its generic, Photon and Steam forms, plus the
 * game manager, animation guard and ping label. Awake finds the GameManager by the "Game" tag and
 * hides the ping label. It also lets NetworkManager ask which network menu is showing.
 */
using TMPro;
using UnityEngine;
using Types;
using Menus;

namespace Network.Menus {
    public class NetworkMenuSystem : MonoBehaviour {

        public const float AnimationTime = 0.5f;

        public MenuController MenuController;
        public HostJoinMenu HostJoinMenu;
        public HostJoinMenuForPhoton HostJoinMenuForPhoton;
        public HostJoinMenuForSteam HostJoinMenuForSteam;
        public HostOptionsMenu HostOptionsMenu;
        public HostOptionsMenuForPhoton HostOptionsMenuForPhoton;
        public HostOptionsMenuForSteam HostOptionsMenuForSteam;
        public LobbyMenu LobbyMenu;
        public LobbyMenuForPhoton LobbyMenuForPhoton;
        public LobbyMenuForSteam LobbyMenuForSteam;
        public GameBrowserMenu GameBrowserMenu;
        public GameBrowserMenuForPhoton GameBrowserMenuForPhoton;
        public GameBrowserMenuForSteam GameBrowserMenuForSteam;
        public DisplayStatusMenu DisplayStatusMenu;
        public DisplayStatusMenuForPhoton DisplayStatusMenuForPhoton;
        public DisplayStatusMenuForSteam DisplayStatusMenuForSteam;
        public Game.GameManager Game;
        public AnimationGuard AnimationGuard;
        public TextMeshProUGUI PingValue;

        /// <summary>
        /// Read by NetworkManager through the callback set in Awake; it stays None until a menu
        /// assigns it.
        /// </summary>
        public NetworkMenuType CurrentMenu = NetworkMenuType.None;

        public void Awake() {
            // Throws if no object tagged "Game" exists when this Awake runs.
            this.Game = GameObject.FindGameObjectWithTag("Game").GetComponent<Game.GameManager>();
            this.PingValue.gameObject.SetActive(false);
            NetworkManager.Instance.getCurrentMenuType = () => {
                return this.CurrentMenu;
            };
        }
    }
}
