using System.Collections;
using System.Collections.Generic;
using Steamworks.NET;
using UnityEngine;
using UnityEngine.UI;
using Utils;

namespace Network.Menus
{
	/// <summary>
	/// Steam-side logic for the public match browser; layout and state live on the sibling
	/// GameBrowserMenu component, fetched in Awake.
	/// </summary>
	public class GameBrowserMenuForSteam : MonoBehaviour
	{
		GameBrowserMenu _data;

		void Awake()
		{
			_data = GetComponent<GameBrowserMenu>();
		}

		void Start()
		{
			// The scene holds one template widget; it starts hidden and is cloned into EntryList
			// so every page shows exactly five rows.
			_data.FoundGameWidgets[0].gameObject.SetActive(false);

			for (int i = 0; i < 5; ++i)
			{
				if (i > 0)
				{
					// Index 0 is the template itself, so only four clones are added, giving five
					// widgets in all.
					_data.FoundGameWidgets.Add(Instantiate(_data.FoundGameWidgets[0], _data.EntryList));
				}

				var gameWidget = _data.FoundGameWidgets[i];
				gameWidget.Button = gameWidget.GetComponent<Button>();
				// Each closure captures its own widget because gameWidget is declared inside the
				// loop body.
				gameWidget.Button.onClick.AddListener(() => OnGameWidgetClicked(gameWidget));
			}

			_data.PrevPageButton.onClick.AddListener(OnPrevPageButtonClicked);
			_data.NextPageButton.onClick.AddListener(OnNextPageButtonClicked);
			_data.RefreshButton.onClick.AddListener(OnRefreshButtonClicked);
			_data.BackButton.onClick.AddListener(OnBackButtonClicked);
		}

		public void Show()
		{
			_data.InternalShow();
			FindMatches();
		}

		public void Hide()
		{
			_data.InternalHide();
		}

		void OnGameWidgetClicked(GameEntryWidget gameEntryWidget)
		{
			Hide();

			_data.NetworkMenuData.DisplayStatusMenuForSteam.SetMessage("k_mp_getting_match_data");
			_data.NetworkMenuData.DisplayStatusMenuForSteam.Show();

			StartCoroutine(JoinLate(gameEntryWidget));
		}

		IEnumerator JoinLate(GameEntryWidget gameEntryWidget)
		{
			// The half-second wait lets the status menu appear before the join attempt runs.
			yield return new WaitForSeconds(0.5f);

			// When the join cannot start, the status menu is hidden and the browser reopened,
			// which also triggers a fresh search.
			if (!SteamManager.Instance.HookupForSteam.TryToJoinLobby(new Steamworks.CSteamID(SteamManager.ConvertToSteamId(gameEntryWidget.LobbyId))))
			{
				_data.NetworkMenuData.DisplayStatusMenuForSteam.Hide();
				Show();
			}
		}

		public void AddFoundMatches(List<LobbyData> matches)
		{
			// A new result set always resets to page 1.
			_data.CurrentPage = 1;
			_data.PublicMatches = matches;
			// At least one page even for an empty list; for example 11 matches give ceil(11 / 5.0)
			// = 3 pages.
			_data.PageCount = Mathf.Max(1, (int)Mathf.Ceil(_data.PublicMatches.Count / 5.0f));

			bool pagingControlsVisible = _data.PageCount > 1;
			_data.PrevPageButton.gameObject.SetActive(pagingControlsVisible);
			_data.NextPageButton.gameObject.SetActive(pagingControlsVisible);
			_data.NoGamesFoundText.gameObject.SetActive(_data.PublicMatches.Count == 0);

			_data.LoadingImage.gameObject.SetActive(false);

			UpdateGamesList();
		}

		void FindMatches()
		{
			// Clears the previous results while the search runs; AddFoundMatches restores these
			// once results arrive.
			_data.LoadingImage.gameObject.SetActive(true);
			_data.NoGamesFoundText.gameObject.SetActive(false);
			_data.PrevPageButton.gameObject.SetActive(false);
			_data.NextPageButton.gameObject.SetActive(false);

			for (int i = 0; i < 5; ++i)
			{
				_data.FoundGameWidgets[i].gameObject.SetActive(false);
			}

			SteamManager.Instance.HookupForSteam.FindAvailableGames();
		}

		public void UpdateGamesList()
		{
			// First match index on the current page; page 3 starts at index 10.
			int modIndex = (_data.CurrentPage - 1) * 5;

			string pageNumberString = _data.CurrentPage + "/" + _data.PageCount;
			_data.PageNumber.text = pageNumberString;
			_data._pageNumberShadow.text = pageNumberString;

			for (int i = 0; i < 5; ++i)
			{
				var gameWidget = _data.FoundGameWidgets[i];
				int index = modIndex + i;

				// Widgets past the end of the list are hidden, so the last page may show fewer
				// than five rows.
				if (index > _data.PublicMatches.Count - 1)
				{
					gameWidget.gameObject.SetActive(false);
					continue;
				}

				var match = _data.PublicMatches[index];
				gameWidget.gameObject.SetActive(true);
				gameWidget.LobbyId = match.LobbyId;

				// Numbering is one-based across all pages, so the first row of page 2 reads "6. ".
				gameWidget.NumberLabel.text = (index + 1) + ". ";
				gameWidget.HostNameLabel.text = match.HostName;
				gameWidget.PlayerCountLabel.text = match.CurrPlayers + "/" + match.MaxPlayers;
				// Full matches stay listed but cannot be clicked.
				gameWidget.Button.interactable = match.CurrPlayers < match.MaxPlayers;

				//Load labels from data
				string gameLengthTerm = DifficultyUtils.GetDifficultyTerm(match.GameLength);
				gameWidget.GameLengthLabel.Term = gameLengthTerm;
				string gameModeTerm = GameModeUtils.GetGameModeTerm(match.GameMode);
				gameWidget.GameModeLabel.Term = gameModeTerm;
				int timeLimitInt = TimeLimitUtils.GetTimeLimitNumber(match.TimeLimit);
				string timeLimitString = TimeLimitUtils.GetTimeLimitString(match.TimeLimit);
				gameWidget.TimeLimitLabel.Term = timeLimitString;

				// The TIME parameter is only set for a positive limit.
				if (timeLimitInt > 0)
				{
					gameWidget.ParamsManager.SetParameterValue("TIME", timeLimitInt.ToString());
				}
			}
		}

		void OnPrevPageButtonClicked()
		{
			_data.CurrentPage--;
			// Paging wraps: going back from page 1 lands on the last page.
			if (_data.CurrentPage == 0)
			{
				_data.CurrentPage = _data.PageCount;
			}

			UpdateGamesList();
		}

		void OnNextPageButtonClicked()
		{
			_data.CurrentPage++;
			// Going forward from the last page wraps to page 1.
			if (_data.CurrentPage > _data.PageCount)
			{
				_data.CurrentPage = 1;
			}

			UpdateGamesList();
		}

		void OnRefreshButtonClicked()
		{
			FindMatches();
		}

		void OnBackButtonClicked()
		{
			Hide();

			_data.NetworkMenuData.HostJoinMenuForSteam.Show();
		}
	}
}
