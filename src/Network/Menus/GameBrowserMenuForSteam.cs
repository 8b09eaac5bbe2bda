/*
 * Runs the lobby browser over Steam. Show and Refresh start a delayed search (3 s and 1 s), which
 * asks SteamManager's HookupForSteam to find games. The results come back separately through
 * AddFoundMatches, which resets to page 1 and fills the widgets page by page with wrap-around
 * paging. Clicking an entry hides the browser, shows the Steam status menu and, after 1 s, tries
 * to join the lobby by its Steam ID. Analytics are logged for the attempt and for a failure, and a
 * failed join reopens the browser.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using Network.Photon;
using Steamworks;
using Steamworks.NET;
using Types;
using Tools.Runtime.DataStructures;
using UnityEngine;
using UnityEngine.UI;
using Utils;

namespace Network.Menus
{
    /// <summary>
    /// This class contains all the functionality to set up a Game Browser Menu exclusively for Steam
    /// </summary>
    public class GameBrowserMenuForSteam : MonoBehaviour
    {
        private GameBrowserMenu Data;
        
        void Awake()
        {
            Data = GetComponent<GameBrowserMenu>();
        }

        void Start()
        {
            // Duplicate the already existing game widgets so that there's 5 to show for each page
            Data.FoundGameWidgets[0].gameObject.SetActive(false);

            // As in the Photon browser, a single template widget at index 0 is hidden and cloned
            // four times, so indices 0-4 exist before paging uses them.
            for (int i = 0; i < GameBrowserMenu.EntryCount; i++)
            {
                if (i > 0)
                {
                    Data.FoundGameWidgets.Add(Instantiate(Data.FoundGameWidgets[0], Data.EntryList));
                }

                GameEntryWidget gameEntryWidget = Data.FoundGameWidgets[i];
                
                gameEntryWidget.Button = gameEntryWidget.GetComponent<Button>();
                // The widget is declared inside the loop body, so each click handler keeps its own
                // entry.
                gameEntryWidget.Button.onClick.AddListener( () => OnGameWidgetClicked(gameEntryWidget) );
            }

            Data.PrevPageButton.onClick.AddListener(OnPrevPageButtonClicked);
            Data.NextPageButton.onClick.AddListener(OnNextPageButtonClicked);
            
            Data.RefreshButton.onClick.AddListener(OnRefreshButtonClicked);
            Data.BackButton.onClick.AddListener(OnBackButtonClicked);
        }

        // Game Browser Menu's responsibilities

        public void Show()
        {
            // Waits 3 s before asking Steam for the lobby list; the results come back through
            // AddFoundMatches.
            FindMatches(3f);

            Data.InternalShow();
        }
        
        
        
        /// <summary>
        /// Hide leaves no Steam lobby and doesn't stop a waiting search coroutine.
        /// </summary>
        public void Hide()
        {
            Data.InternalHide();
        }
        
        // Container specific functionality
        
        private void OnGameWidgetClicked(GameEntryWidget gameEntryWidget)
        {
            Hide();
            
            // The status menu's Cancel is wired once in DisplayStatusMenuForSteam.Start: it flags
            // CancelEnteringLobby and returns to the host/join menu.
            Data.NetworkMenuData.DisplayStatusMenuForSteam.SetMessage("k_mp_getting_match_data");
            Data.NetworkMenuData.DisplayStatusMenuForSteam.Show();
            
            StartCoroutine( JoinLate(gameEntryWidget) );
        }
        
        /// <summary>
        /// This function delay the host join for one second, because we want to give some time for request to come through since they take some time.
        /// </summary>
        private IEnumerator JoinLate(GameEntryWidget gameEntryWidget)
        {
            yield return new WaitForSeconds(1f);

            AnalysisManager.Instance.AnalyticsService.OnCalled(AnalyticsApi.NetworkJoinGameSync);
            // The widget's string LobbyId is turned by ConvertToSteamId into the value for
            // CSteamID. A false result is logged as an unsynced join and reopens the browser,
            // which starts a new 3 s search.
            bool successfullyJoined = SteamManager.Instance.HookupForSteam.TryToJoinLobby(new CSteamID(SteamManager.ConvertToSteamId(gameEntryWidget.LobbyId)));
            if (!successfullyJoined)
            {
                AnalysisManager.Instance.AnalyticsService.OnCalled(AnalyticsApi.NetworkJoinGameUnsync);
                Data.NetworkMenuData.DisplayStatusMenuForSteam.Hide();
                Show();
            }
        }

        /// <summary>
        /// Called from our SteamMatchmaking manager.
        /// </summary>
        /// <param name="matches"></param>
        public void AddFoundMatches(List<LobbyData> matches)
        {
            Data.CurrentPage = 1;
            // Keeps the caller's list object.
            Data.PublicMatches = matches;
            
            // Page size here is FoundGameWidgets.Count, while UpdateGamesList steps by EntryCount.
            // After Start both are 5 when the list began with one widget, so 11 matches give 3
            // pages.
            Data.PageCount = Mathf.Max(1, (int)Mathf.Ceil((float)Data.PublicMatches.Count / Data.FoundGameWidgets.Count));

            bool needPagination = Data.PageCount > 1;

            Data.PrevPageButton.gameObject.SetActive(needPagination);
            Data.NextPageButton.gameObject.SetActive(needPagination);

            Data.LoadingImage.gameObject.SetActive(false);
            Data.NoGamesFoundText.gameObject.SetActive(Data.PublicMatches.Count == 0);
            
            UpdateGamesList();
        }

        private void FindMatches(float delay)
        {
            // The spinner stays on, and the widgets and paging stay hidden, until AddFoundMatches
            // turns them back on.
            Data.LoadingImage.gameObject.SetActive(true);
            Data.NoGamesFoundText.gameObject.SetActive(false);

            for (int i = 0; i < GameBrowserMenu.EntryCount; i++)
            {
                Data.FoundGameWidgets[i].gameObject.SetActive(false);
            }

            Data.PrevPageButton.gameObject.SetActive(false);
            Data.NextPageButton.gameObject.SetActive(false);

            // Stopping the waiting routine makes repeated refreshes restart the wait instead of
            // sending several searches.
            if (Data._refreshRoutine != null)
            {
                StopCoroutine(Data._refreshRoutine);
            }
            
            Data._refreshRoutine = StartCoroutine(AddMatchesLate(delay));
        }
        
        private IEnumerator AddMatchesLate(float delay)
        {
            yield return new WaitForSeconds(delay);

            // This only starts the search. The field is cleared right after, so a later refresh
            // can't stop results that are already on the way.
            SteamManager.Instance.HookupForSteam.FindAvailableGames();

            Data._refreshRoutine = null;
        }
        public void UpdateGamesList()
        {
            // Example: on page 3 with 12 matches, widgets 0-1 show indices 10 and 11 (labelled
            // "11. " and "12. ") and widgets 2-4 are hidden.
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

                    // Steam entries store LobbyData.LobbyId, which JoinLate later turns into a
                    // Steam ID.
                    gameWidget.LobbyId = matchInfo.LobbyId;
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

                    // The TIME parameter is set only when the time-limit number is positive.
                    int timeLimit         = TimeLimitUtils.GetTimeLimitNumber(matchInfo.TimeLimit);
                    string timeLimitTerm  = TimeLimitUtils.GetTimeLimitString(matchInfo.TimeLimit);

                    gameWidget.TimeLimitLabel.Term = timeLimitTerm;
                    if (timeLimit > 0) gameWidget.ParamsManager.SetParameterValue("TIME", timeLimit.ToString());
                }
            }
        }
        
        private void OnPrevPageButtonClicked()
        {
            Data.CurrentPage--;

            // Going back from page 1 wraps to the last page.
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
            // A manual refresh waits 1 s before asking Steam, not 3 s.
            FindMatches(1f);
        }
        
        private void OnBackButtonClicked()
        {
            Hide();
            
            Data.NetworkMenuData.HostJoinMenuForSteam.Show();
        }
        
    }
}
