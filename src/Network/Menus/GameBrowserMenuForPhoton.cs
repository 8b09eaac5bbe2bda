/*
 * Runs the lobby browser over Photon. Show clears PhotonManager.LobbyInfos, joins the Photon lobby
 * and, after 3 s, loads whatever LobbyInfos then holds; Refresh does the same after 1 s. Entries
 * are shown five per page, and paging wraps around. Clicking an entry hides the browser, shows the
 * Photon status menu, waits for the animation time and joins the room if the version and branch
 * check passes. If the check fails, the browser is reopened.
 */
using System.Collections;
using System.Collections.Generic;
using Network.Photon;
using Photon.Pun;
using Steamworks;
using Steamworks.NET;
using UnityEngine;
using UnityEngine.UI;
using Types;
using Utils;
using Random = UnityEngine.Random;

namespace Network.Menus
{
    /// <summary>
    /// This class contains all the functionality to set up a Game Browser Menu exclusively for Photon
    /// </summary>
    public class GameBrowserMenuForPhoton : MonoBehaviour
    {
        private GameBrowserMenu Data;
        
        private void Awake()
        {
            Data = GetComponent<GameBrowserMenu>();
        }
        
        // Game Browser Menu's responsibilities

        public void Show()
        {
            // Joins the Photon lobby to receive room lists, the first with every room; Hide leaves
            // it again.
            PhotonManager.LobbyInfos.Clear();
            PhotonNetwork.JoinLobby();

            // AddMatchesLate reads LobbyInfos only when this 3 s wait ends, so rooms that arrive
            // after that don't show until a refresh.
            FindMatches(3f);

            Data.InternalShow();
        }
        
        public void Hide()
        {
            Data.InternalHide();
            
            // Show joins the lobby again and clears LobbyInfos before its next search.
            PhotonNetwork.LeaveLobby();
        }

        // Container specific functionality

        private void Start()
        {
            // Duplicate the already existing game widgets so that there's 5 to show for each page
            Data.FoundGameWidgets[0].gameObject.SetActive(false);
            
            // With one widget in the list at first, the loop hides it and then clones it four
            // times (i = 1..4), so every clone starts hidden and the widgets sit at indices 0-4.
            for (int i = 0; i < GameBrowserMenu.EntryCount; i++)
            {
                if (i > 0)
                {
                    Data.FoundGameWidgets.Add(Instantiate(Data.FoundGameWidgets[0], Data.EntryList));
                }

                GameEntryWidget gameEntryWidget = Data.FoundGameWidgets[i];
                
                gameEntryWidget.Button = gameEntryWidget.GetComponent<Button>();
                // gameEntryWidget is declared inside the loop, so each lambda captures its own
                // widget and each button reports the entry it belongs to.
                gameEntryWidget.Button.onClick.AddListener( () => OnGameWidgetClicked(gameEntryWidget) );
            }

            Data.PrevPageButton.onClick.AddListener(OnPrevPageButtonClicked);
            Data.NextPageButton.onClick.AddListener(OnNextPageButtonClicked);
            Data.RefreshButton.onClick.AddListener(OnRefreshButtonClicked);
            Data.BackButton.onClick.AddListener(OnBackButtonClicked);
        }
        
        private void OnGameWidgetClicked(GameEntryWidget gameEntryWidget)
        {
            Hide();

            // waitingForPhoton is false, so the status menu's Cancel runs GoBack: it flags
            // PhotonManager.CancelEnteringLobby and reopens the host/join menu.
            Data.NetworkMenuData.DisplayStatusMenuForPhoton.SetMenu("k_mp_getting_match_data", false);
            Data.NetworkMenuData.DisplayStatusMenuForPhoton.Show();

            StartCoroutine(JoinLate(gameEntryWidget));
        }

        private IEnumerator JoinLate(GameEntryWidget gameEntryWidget)
        {
            yield return new WaitForSeconds(NetworkMenuSystem.AnimationTime);

            // The widget's lobby id, branch and version are read only when the wait ends. On
            // failure, calling Show rejoins the lobby and starts a new 3 s search.
            bool successfullyJoined = TryToJoinLobby(gameEntryWidget.LobbyId, gameEntryWidget.Branch, gameEntryWidget.Version);
            
            if (successfullyJoined == false)
            {
                Data.NetworkMenuData.DisplayStatusMenuForPhoton.Hide();
                Show();
            }
        }
        
        /// <summary>
        /// Internal helper function to set the version information. It saves us from doing this twice.
        /// </summary>
        public bool TryToJoinLobby(string id, OnlineType branch, int version)
        {
            // The result only says whether the version and branch check passed. The bool from
            // PhotonNetwork.JoinRoom is not used.
            var result = NetworkManager.Instance.CheckLobbyVersionAndBranch(branch, version);
            
            if (result)
            {
                PhotonNetwork.JoinRoom(id);
            }
            
            return result;
        }
        
        public void AddFoundMatches(List<LobbyData> matches)
        {
            Data.CurrentPage   = 1;
            // Stores the caller's list object. From AddMatchesLate that is
            // PhotonManager.LobbyInfos itself.
            Data.PublicMatches = matches;
            
            // ceil(count / 5) with a floor of 1: 0 matches gives 1 page, 5 gives 1, 6 gives 2 and
            // 12 gives 3.
            Data.PageCount = Mathf.Max(1, (int)Mathf.Ceil((float)Data.PublicMatches.Count / GameBrowserMenu.EntryCount));

            bool needPagination = Data.PageCount > 1;

            Data.PrevPageButton.gameObject.SetActive(needPagination);
            Data.NextPageButton.gameObject.SetActive(needPagination);
            Data.LoadingImage.gameObject.SetActive(false);
            // With no matches the page label still reads 1/1, and all widgets are hidden by
            // UpdateGamesList.
            Data.NoGamesFoundText.gameObject.SetActive(Data.PublicMatches.Count == 0);
            
            UpdateGamesList();
        }
        
        private void FindMatches(float delay)
        {
            // The spinner stays on and every widget and paging button stays hidden until
            // AddFoundMatches runs after the delay.
            Data.LoadingImage.gameObject.SetActive(true);
            Data.NoGamesFoundText.gameObject.SetActive(false);
            
            Data.PrevPageButton.gameObject.SetActive(false);
            Data.NextPageButton.gameObject.SetActive(false);
            
            for (int i = 0; i < GameBrowserMenu.EntryCount; i++)
            {
                Data.FoundGameWidgets[i].gameObject.SetActive(false);
            }

            // Stopping the waiting routine means repeated refresh clicks restart the wait instead
            // of loading results once per click.
            if (Data._refreshRoutine != null)
            {
                StopCoroutine(Data._refreshRoutine);
            }

            Data._refreshRoutine = StartCoroutine(AddMatchesLate(delay));
        }
        
        private IEnumerator AddMatchesLate(float delay)
        {
            yield return new WaitForSeconds(delay);

            AddFoundMatches(PhotonManager.LobbyInfos);

            Data._refreshRoutine = null;
        }
        
        public void UpdateGamesList()
        {
            // Example: on page 2 with 7 matches, widgets 0-1 show indices 5 and 6 (labelled "6. "
            // and "7. ") and widgets 2-4 are hidden.
            int indexStart = (Data.CurrentPage - 1) * GameBrowserMenu.EntryCount;

            string pageNumberString = Data.CurrentPage + "/" + Data.PageCount;

            Data.PageNumber.text = pageNumberString;
            Data._pageNumberShadow.text = pageNumberString;

            for (int i = 0; i < GameBrowserMenu.EntryCount; i++)
            {
                GameEntryWidget gameWidget = Data.FoundGameWidgets[i];
                int numberIndex = indexStart + i;

                if (numberIndex > (Data.PublicMatches.Count-1))
                {
                    gameWidget.gameObject.SetActive(false);
                }
                else
                {
                    LobbyData matchInfo = Data.PublicMatches[numberIndex];

                    gameWidget.gameObject.SetActive(true);

                    gameWidget.LobbyId = matchInfo.Id;
                    gameWidget.NumberLabel.text = (numberIndex + 1) + ". ";
                    gameWidget.HostNameLabel.text = matchInfo.HostName;
                    gameWidget.PlayerCountLabel.text = matchInfo.CurrPlayers + "/" + matchInfo.MaxPlayers;
                    gameWidget.Branch = matchInfo.OnlineType; 
                    gameWidget.Version = matchInfo.Version;

                    // Can't join if lobby is not open or if lobby is full
                    gameWidget.Button.interactable = matchInfo.IsOpen && matchInfo.CurrPlayers < matchInfo.MaxPlayers;

                    string gameLengthTerm = DifficultyUtils.GetDifficultyTerm(matchInfo.GameLength);
                    gameWidget.GameLengthLabel.Term = gameLengthTerm;

                    string gameModeTerm = GameModeUtils.GetGameModeTerm(matchInfo.GameMode);
                    gameWidget.GameModeLabel.Term   = gameModeTerm;

                    // TimeLimit gives both a term and a number, and the TIME parameter is set only
                    // when the number is positive.
                    int timeLimit         = TimeLimitUtils.GetTimeLimitNumber(matchInfo.TimeLimit);
                    string timeLimitTerm  = TimeLimitUtils.GetTimeLimitString(matchInfo.TimeLimit);

                    gameWidget.TimeLimitLabel.Term = timeLimitTerm;
                    if (timeLimit > 0) gameWidget.ParamsManager.SetParameterValue("TIME", timeLimit.ToString(), true);
                }
            }
        }
        
        private void OnPrevPageButtonClicked()
        {
            Data.CurrentPage--;

            // Going back from page 1 wraps to the last page: with 3 pages, 1 becomes 0 and then 3.
            if (Data.CurrentPage == 0)
            {
                Data.CurrentPage = Data.PageCount;
            }

            UpdateGamesList();
        }

        private void OnNextPageButtonClicked()
        {
            Data.CurrentPage++;
            
            // Going forward from the last page wraps to page 1.
            if (Data.CurrentPage > Data.PageCount)
            {
                Data.CurrentPage = 1;
            }
            
            UpdateGamesList();
        }
        
        private void OnRefreshButtonClicked()
        {
            // A manual refresh waits 1 s, not 3 s. It neither clears LobbyInfos nor rejoins the
            // lobby, so it reloads the list that is already being collected.
            FindMatches(1f);
        }
        
        private void OnBackButtonClicked()
        {
            // Hide also leaves the Photon lobby.
            Hide();
            
            Data.NetworkMenuData.HostJoinMenuForPhoton.Show();
        }
        
    }
}
