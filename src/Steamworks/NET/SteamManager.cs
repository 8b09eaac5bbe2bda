using System;
using System.Text;
using Game;
using Steamworks;
using TMPro;
using Types;
using UnityEngine;
using Network;

namespace Steamworks.NET
{
    /// <summary>
    /// Manages the instance of SteamAPI.
    /// </summary>
    [DisallowMultipleComponent]
    public class SteamManager : MonoBehaviour
    {
        /// <summary>
        /// An id of 0 is passed to RestartAppIfNecessary exactly as it stands.
        /// </summary>
        private const uint SteamAppId = 0u; // Placeholder for the game's Steam app id.

        public static SteamManager Instance;
        [HideInInspector] public GameManager Game;
        [HideInInspector] public SteamHookup HookupForSteam;
        [HideInInspector] public SteamHookupForPhoton HookupForPhoton;

        public static bool Initialized { get; private set; }
        [HideInInspector] public bool UserStatsReceived;

        private SteamAPIWarningMessageHook_t _mSteamApiWarningMessageHook;
        private Steamworks.Callback<UserStatsReceived_t> _userStatsReceived;
        private Steamworks.CallResult<NumberOfCurrentPlayers_t> _getNumberOfCurrentPlayersCallResult;
        public static string CurrentCountryCode;
        public TMP_Text CountryCodeText;

        void Awake() {
            // Only the first SteamManager survives; any later copy destroys its whole GameObject.
            if (Instance != null) {
                Destroy(gameObject);
                return;
            }

            Instance = this;
            Game = GetComponent<GameManager>();
            HookupForSteam = GetComponent<SteamHookup>();
            HookupForPhoton = GetComponent<SteamHookupForPhoton>();

            // The callback is registered before Init runs, and it fires only from RunCallbacks in
            // Update.
            _userStatsReceived = Steamworks.Callback<UserStatsReceived_t>.Create(OnUserStatsReceived);

            CheckSteamForInitialization();
        }

        private void OnEnable() {
            CheckHookUp();
        }

        private void CheckSteamForInitialization() {
            // These checks only log errors; initialization goes on even if they fail.
            if (!Packsize.Test()) {
                Debug.LogError("[Steamworks.NET] Packsize Test returned false, the wrong version of Steamworks.NET is being run in this platform.", this);
            }

            if (!DllCheck.Test()) {
                Debug.LogError("[Steamworks.NET] DllCheck Test returned false, One or more of the Steamworks binaries seems to be the wrong version.", this);
            }

            try {
                // If Steam is not running or the game wasn't started through Steam, SteamAPI_RestartAppIfNecessary starts the
                // Steam client and also launches the game again.
                // Once you get a public Steam AppID assigned for this game, you need to replace k_uAppIdInvalid with it and
                // removed steam_appid.txt from the game depot.
                if (SteamAPI.RestartAppIfNecessary(new AppId_t(SteamAppId))) {
                    Application.Quit();
                    return;
                }
            } catch (System.DllNotFoundException e) { // We catch this exception here, as it will be the first occurrence of it.
                Debug.LogError("[Steamworks.NET] Could not load [lib]steam_api.dll/so/dylib. It's likely not in the correct location. Refer to the README for more details.\n" + e, this);

                Application.Quit();
                return;
            }

            // Initializes the Steamworks API.
            // If this returns false then this indicates one of the following conditions:
            // [*] The Steam client isn't running. A running Steam client is required to provide implementations of the various Steamworks interfaces.
            //	[*] The Steam client couldn't determine the App ID of game. If you're running your application from the executable or debugger directly then you must have a
            //		steam_appid.txt in your game directory next to the executable, with your app ID in it and nothing else. Steam will look for this file in the current
            //		working directory. If you are running your executable from a different directory you may need to relocate the steam_appid.txt file.
            //  [*] Your application is not running under the same OS user context as the Steam client, such as a different user or administration access level.
            //  [*] Ensure that you own a license for the App ID on the currently active Steam account. Your game must show up in your Steam library.
            //  [*] Your App ID is not completely set up, i.e. in Release State: Unavailable, or it's missing default packages.
            Initialized = SteamAPI.Init();
        }

        /// <summary>
        /// Picks Steam or Photon as the network service; if Steam is not up, both hookups are
        /// turned off and every object tagged "Feedback" is hidden.
        /// </summary>
        private void CheckHookUp() {
            if (!Initialized) {
                HookupForSteam.enabled = false;
                HookupForPhoton.enabled = false;
                foreach (var feedback in GameObject.FindGameObjectsWithTag("Feedback")) {
                    if (feedback != null) {
                        feedback.SetActive(false);
                    }
                }
                return;
            }

            // valid is always 0 here, so only the country code "CN" selects Steam and every other
            // country selects Photon.
            var valid = 0;
            CurrentCountryCode = SteamUtils.GetIPCountry(); // Example: FI = Finland, US = United States.
            if (valid != 0 || CurrentCountryCode == "CN") {
                Game.NetworkService = NetworkServiceType.Steam;
                HookupForSteam.enabled = true;
                HookupForSteam.Initialize();
            } else {
                Game.NetworkService = NetworkServiceType.Photon;
                HookupForPhoton.enabled = true;
                HookupForPhoton.Initialize();
            }
			
            // When the stats come back, OnUserStatsReceived sets UserStatsReceived, which gates
            // every achievement write.
            SteamUserStats.RequestCurrentStats();

            // The null check makes sure the warning hook is set only once, even though CheckHookUp
            // runs on every OnEnable and retry.
            if (_mSteamApiWarningMessageHook == null) {
                // Set up our callback to recieve warning messages from Steam.
                // You must launch with "-debug_steamapi" in the launch args to recieve warnings.
                _mSteamApiWarningMessageHook = new SteamAPIWarningMessageHook_t(SteamApiDebugTextHook);
                SteamClient.SetWarningMessageHook(_mSteamApiWarningMessageHook);
            }
        }

        private void OnUserStatsReceived(UserStatsReceived_t userStats) {
            UserStatsReceived = userStats.m_eResult == EResult.k_EResultOK;
        }

        private static void SteamApiDebugTextHook(int nSeverity, StringBuilder pchDebugText) {
            Debug.LogWarning(pchDebugText);
        }

        void Update() {
            if (!Initialized) {
                return;
            }

            // Run Steam client callbacks
            SteamAPI.RunCallbacks();
        }

        /// <summary>
        /// Only the live instance clears Instance and shuts Steam down, so a destroyed duplicate
        /// cannot end the session.
        /// </summary>
        void OnDestroy() {
            if (Instance != this) {
                return;
            }
            
            Instance = null;

            if (!Initialized) {
                return;
            }

            SteamAPI.Shutdown();
        }

        // Steam specific stuff
        
        public static void OpenInviteDialog() {
            SteamFriends.ActivateGameOverlay("friends");
        }

        /// <returns>Return's true if Steam manager is initialized (i.e. steam service process connected)</returns>
        public static bool CheckSteamConnection() {
            // Throws if no SteamManager instance exists yet. A retry can switch the service from
            // Photon to Steam.
            if (!Initialized) { 
                // This code specifically tries to fix the edge case issue where game is started up while device has no internet access.
                // Once connection is made via some mechanism (be it wifi CNA or shitty 3G), we'll try to fix the incomplete
                // steam initialization and focus on Steam instead of Photon.
                
                Instance.CheckSteamForInitialization();
                Instance.CheckHookUp();

                if (!Initialized) {
                    MessageQueue.Instance.AddMessage("k_mp_unable_to_connect_to_steam_service", false);
                }
            }
            return Initialized;
        }

        /// <summary>
        /// Nothing is written until the stats have arrived, and an achievement already held is
        /// never set again.
        /// </summary>
        public void SetAchievement(string key) {
            if (Initialized && !HasAchievement(key) && UserStatsReceived)
            {
                SteamUserStats.SetAchievement(key);
                SteamUserStats.StoreStats();
            }
        }

        /// <summary>
        /// Adds to the stored float stat and unlocks the achievement once the total reaches
        /// maxProgress. For example, 8 + 2 with a max of 10 unlocks it.
        /// </summary>
        public void AddToAchievementProgress(string key, string stat, float addToValue, float maxProgress) {
            if (Initialized && !HasAchievement(key) && UserStatsReceived) {
                SteamUserStats.GetStat(stat, out float progress);
                progress += addToValue;
                SteamUserStats.SetStat(stat, progress);
                SteamUserStats.StoreStats();
                // Stats stop growing once the achievement is held, because the guard above skips
                // any further calls.
                if (progress >= maxProgress) {
                    SetAchievement(key);
                }
            }
        }
        
        public void AddToAchievementProgress(string key, string stat, int addToValue, int maxProgress) {
            if (Initialized && !HasAchievement(key) && UserStatsReceived) {
                SteamUserStats.GetStat(stat, out int progress);
                progress += addToValue;
                SteamUserStats.SetStat(stat, progress);
                SteamUserStats.StoreStats();
                if (progress >= maxProgress) {
                    SetAchievement(key);
                }
            }
        }

        private static bool HasAchievement(string key) {
            if (!Initialized) {
                return false;
            }

            SteamUserStats.GetAchievement(key, out var has);
            return has;
        }

        /// <summary>
        /// Any string that is not a valid unsigned 64-bit number, including null-like bad input and
        /// overflowing values, returns 0.
        /// </summary>
        public static ulong ConvertToSteamId(string id) {
            try {
                return Convert.ToUInt64(id);
            }
            catch {
                return 0;
            }
        }

        // Arbitrary playerStats

        /// <summary>
        /// Gets stat with current accountId, or with 0, if Steam is Uninitialized.<br />
        /// </summary>
        public static int GetStat(string name) {
            if (!Initialized) {
                return 0;
            }
            SteamUserStats.GetStat(name, out int value);
            return value;
        }

        /// <summary>
        /// Sets a stat with the accountID of Steam. Does nothing, if Steam is Uninitialized.<br />
        /// Call StorePlayerStats to sync arbitrary stats to Steam Profile.
        /// </summary>
        public static bool SetStat(string name, int value) {
            return !Initialized ? false : SteamUserStats.SetStat(name, value);
        }

        /// <summary>
        /// Stores arbitrary stats to Players Profile. Note, this is not achievemnt related.
        /// </summary>
        public static bool StoreStats() {
            return !Initialized ? false : SteamUserStats.StoreStats();
        }
    }
}
