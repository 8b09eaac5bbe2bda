/*
 * Drives the host-options screen for the Steam path, using the same HostOptionsMenu data and
 * selection logic as the Photon class. Start wires every option button and Back/Submit, then
 * highlights the first option of each group. The click handlers move the highlight and store the
 * chosen index on the shared component. Submit hides the screen, shows a status message, waits for
 * the menu animation time and then passes the stored selections as arguments to the Steam hook's
 * CreateLobby.
 */
using System.Collections;
using UnityEngine;

namespace Network.Menus
{
    public class HostOptionsMenuForSteam : MonoBehaviour
    {
        private HostOptionsMenu _data;

        private void Awake()
        {
            // Every member below reads through _data, so a HostOptionsMenu must sit on the same
            // GameObject.
            _data = GetComponent<HostOptionsMenu>();
        }

        public void Show()
        {
            _data.InternalShow();
        }

        public void Hide()
        {
            _data.InternalHide();
        }

        /// <summary>
        /// Called after Awake, so _data is set. The fixed indices need arrays of at least 2, 4, 3,
        /// 2 and 4 entries for privacy, game length, player count, game mode and time limit, each
        /// carrying a Button.
        /// </summary>
        private void Start()
        {
            _data.BackButton.onClick.AddListener(OnBackButtonClicked);
            _data.SubmitButton.onClick.AddListener(OnSubmitButtonClicked);
            _data.Privacy[0].GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() => OnPrivacyButtonClicked(0));
            _data.Privacy[1].GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() => OnPrivacyButtonClicked(1));
            _data.GameLength[0].GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() => OnGameLengthButtonClicked(0));
            _data.GameLength[1].GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() => OnGameLengthButtonClicked(1));
            _data.GameLength[2].GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() => OnGameLengthButtonClicked(2));
            _data.GameLength[3].GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() => OnGameLengthButtonClicked(3));
            _data.PlayerCount[0].GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() => OnCurrentPlayerButtonClicked(0));
            _data.PlayerCount[1].GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() => OnCurrentPlayerButtonClicked(1));
            _data.PlayerCount[2].GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() => OnCurrentPlayerButtonClicked(2));
            _data.GameMode[0].GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() => OnCurrentGameModeButtonClicked(0));
            _data.GameMode[1].GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() => OnCurrentGameModeButtonClicked(1));
            _data.TimeLimit[0].GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() => OnCurrentTimeLimitButtonClicked(0));
            _data.TimeLimit[1].GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() => OnCurrentTimeLimitButtonClicked(1));
            _data.TimeLimit[2].GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() => OnCurrentTimeLimitButtonClicked(2));
            _data.TimeLimit[3].GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() => OnCurrentTimeLimitButtonClicked(3));
            
            // Starts with index 0 lit in every group, the value the Current fields hold by
            // default.
            ChangeButtonActivation(null, _data.Privacy[0]);
            ChangeButtonActivation(null, _data.GameLength[0]);
            ChangeButtonActivation(null, _data.PlayerCount[0]);
            ChangeButtonActivation(null, _data.GameMode[0]);
            ChangeButtonActivation(null, _data.TimeLimit[0]);
        }

        public void OnBackButtonClicked()
        {
            Hide();
            _data.NetworkMenuData.HostJoinMenuForSteam.Show();
        }

        public void OnSubmitButtonClicked()
        {
            Hide();
            // The status text is set from this key and shown before the delay, so there is
            // feedback while the screen slides out.
            _data.NetworkMenuData.DisplayStatusMenuForSteam.SetMessage("k_mp_creating_realtime_match");
            _data.NetworkMenuData.DisplayStatusMenuForSteam.Show();
            StartCoroutine(SubmitLate());
        }

        private IEnumerator SubmitLate()
        {
            // Waits the menu animation time, so CreateLobby runs only after the hide tweens have
            // had that long to play.
            yield return new WaitForSeconds(NetworkMenuSystem.AnimationTime);
            // The settings go in as arguments rather than through static fields. Players = index +
            // 2 (0 gives 2, 2 gives 4); the game length is cast to DifficultyType; privacy is true
            // only when the index equals HostOptions.Public. Game mode and time limit are cast by
            // numeric value.
            Steamworks.NET.SteamManager.Instance.HookupForSteam.CreateLobby(_data.CurrentPlayerCount + 2, (Types.DifficultyType)_data.CurrentGameLength, _data.CurrentPrivacy == HostOptions.Public, (Types.GameMode)_data.CurrentGameMode, (Types.TimeLimitType)_data.CurrentTimeLimit);
            // On this path, the cancel flag is cleared after the CreateLobby call returns.
            Steamworks.NET.SteamManager.Instance.HookupForSteam.CancelEnteringLobby = false;
        }
        
        /// <summary>
        /// Un-highlights the old selection, highlights the new one, then stores the index.
        /// Re-clicking the current option leaves it lit. The four handlers below repeat this for
        /// their own groups.
        /// </summary>
        public void OnPrivacyButtonClicked(int index)
        {
            ChangeButtonActivation(_data.Privacy[_data.CurrentPrivacy], _data.Privacy[index]);
            _data.CurrentPrivacy = index;
        }

        public void OnGameLengthButtonClicked(int index)
        {
            ChangeButtonActivation(_data.GameLength[_data.CurrentGameLength], _data.GameLength[index]);
            _data.CurrentGameLength = index;
        }

        public void OnCurrentPlayerButtonClicked(int index)
        {
            ChangeButtonActivation(_data.PlayerCount[_data.CurrentPlayerCount], _data.PlayerCount[index]);
            _data.CurrentPlayerCount = index;
        }

        public void OnCurrentGameModeButtonClicked(int index)
        {
            ChangeButtonActivation(_data.GameMode[_data.CurrentGameMode], _data.GameMode[index]);
            _data.CurrentGameMode = index;
        }

        public void OnCurrentTimeLimitButtonClicked(int index)
        {
            ChangeButtonActivation(_data.TimeLimit[_data.CurrentTimeLimit], _data.TimeLimit[index]);
            _data.CurrentTimeLimit = index;
        }
        
        /// <summary>
        /// Off is applied before On, so passing the same Image twice leaves it lit. Unity's object
        /// check skips a null or destroyed Image, which Start relies on when it passes null.
        /// </summary>
        private void ChangeButtonActivation(UnityEngine.UI.Image oldButton, UnityEngine.UI.Image newButton)
        {
            if (oldButton)
            {
                oldButton.sprite = _data.ButtonOff;
            }

            if (newButton)
            {
                newButton.sprite = _data.ButtonOn;
            }
        }
    }
}
