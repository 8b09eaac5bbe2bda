/*
 * Drives the host-options screen for the Photon path. It fetches the HostOptionsMenu on the same
 * object, wires every option button and Back/Submit in Start, and keeps one highlighted option per
 * group in step with the Current indices stored on that component. Back returns to the Photon
 * host/join menu. Submit hides this screen, shows a status screen and waits for the menu animation
 * time. It then copies the selections into PhotonManager's static settings and the shared Game
 * data before asking PhotonManager to create the lobby.
 */
using System.Collections;
using UnityEngine;

namespace Network.Menus
{
    public class HostOptionsMenuForPhoton : MonoBehaviour
    {
        private HostOptionsMenu _data;

        private void Awake()
        {
            // A HostOptionsMenu must be on this GameObject, because every other member
            // dereferences _data.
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
        /// Runs after every Awake, so _data is already set. The hard-coded indices need at least 2
        /// Privacy, 4 GameLength, 3 PlayerCount, 2 GameMode and 4 TimeLimit entries, each with a
        /// Button component; otherwise this throws. Each lambda captures a literal, so each button
        /// always reports its own index.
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
            
            // Lights the first option of each group, with no old button to clear. This matches a
            // Current value of 0, the field default.
            ChangeButtonActivation(null, _data.Privacy[0]);
            ChangeButtonActivation(null, _data.GameLength[0]);
            ChangeButtonActivation(null, _data.PlayerCount[0]);
            ChangeButtonActivation(null, _data.GameMode[0]);
            ChangeButtonActivation(null, _data.TimeLimit[0]);
        }

        public void OnBackButtonClicked()
        {
            Hide();
            _data.NetworkMenuData.HostJoinMenuForPhoton.Show();
        }

        public void OnSubmitButtonClicked()
        {
            Hide();
            // The status screen is set up and shown before the delay, so the player sees feedback
            // while this screen slides out.
            _data.NetworkMenuData.DisplayStatusMenuForPhoton.SetMenu("k_mp_creating_realtime_match", false);
            _data.NetworkMenuData.DisplayStatusMenuForPhoton.Show();
            // Lobby creation is deferred to the coroutine, so it starts only after the animation
            // time has passed.
            StartCoroutine(SubmitLate());
        }

        private IEnumerator SubmitLate()
        {
            yield return new WaitForSeconds(NetworkMenuSystem.AnimationTime);
            // Every setting is written to static PhotonManager fields or the shared Game data
            // before CreateLobby, which takes no arguments.
            Network.Photon.PhotonManager.CancelEnteringLobby = false;
            Network.Photon.PhotonManager.IsPublicLobby = _data.CurrentPrivacy == HostOptions.Public;
            // Index 0, 1 and 2 give 2, 3 and 4 players.
            Network.Photon.PhotonManager.MaxPlayers = _data.CurrentPlayerCount + 2;
            // These casts rely on each array's order matching the enum's numeric values; for
            // example, GameLength index 1 becomes DifficultyType value 1.
            _data.NetworkMenuData.Game.GameMode = (Types.GameMode)_data.CurrentGameMode;
            Game.GameManager.Difficulty = (Types.DifficultyType)_data.CurrentGameLength;
            _data.NetworkMenuData.Game.TimeLimit = (Types.TimeLimitType)_data.CurrentTimeLimit;
            Photon.PhotonManager.CreateLobby();
        }

        /// <summary>
        /// Clears the sprite of the previously selected button, lights the clicked one, then
        /// records the index. Clicking the current choice sets Off and then On on the same Image,
        /// so it stays lit. The four handlers below follow the same pattern for their groups.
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
        /// Off is applied before On, which keeps a re-clicked button lit. Unity's object truth test
        /// skips a null or destroyed Image, which lets Start pass null as the old button.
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
