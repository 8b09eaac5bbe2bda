/*
 * Holds the UI and state that the Photon and Steam lobby browsers on the same object share: the
 * entry widgets, the paging, refresh and back buttons, the spinner, the found lobbies and the
 * current page. Awake records where the header and content rest, finds the shadow text on
 * PageNumber's parent and starts the spinner. InternalShow slides the header in from above and the
 * content from below. InternalHide slides them back out and disables Back.
 */
using System.Collections.Generic;
using DG.Tweening;
using I2.Loc;
using Steamworks;
using Steamworks.NET;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Types;
using Utils;
using DifficultyUtils = Utils.DifficultyUtils;

namespace Network.Menus
{
    /// <summary>
    /// This class contains all the data that the other game browser menu classes need to function correctly.
    /// </summary>
    public class GameBrowserMenu : BaseOnlineMenu
    {
        public GameObject       Header;
        public GameObject       Content;

        public Transform        EntryList;
        /// <summary>
        /// Widgets shown per page. The platform components grow FoundGameWidgets to this many and
        /// use it to find where each page starts in PublicMatches.
        /// </summary>
        public const int                     EntryCount = 5;
        
        public Button           PrevPageButton;
        public Button           NextPageButton;
        public Button           RefreshButton;
        public Button           BackButton;
        public TextMeshProUGUI  PageNumber;
        /// <summary>
        /// Begins with one template widget in the scene; each platform component's Start clones it
        /// into EntryList.
        /// </summary>
        public List<GameEntryWidget> FoundGameWidgets;
        [HideInInspector]
        public int PageCount;

        public RectTransform LoadingImage;
        public TextMeshProUGUI NoGamesFoundText;
        [HideInInspector]
        public GameEntryWidget _selectedGameEntryWidget;

        [HideInInspector]
        public List<LobbyData> PublicMatches = new List<LobbyData>();
        
        [HideInInspector]
        public int CurrentPage = 1;

        private Vector3 _headerOriginalPosition;
        private Vector3 _contentOriginalPosition;

        [HideInInspector]
        public TextMeshProUGUI _pageNumberShadow;

        /// <summary>
        /// The delayed search that is waiting to run. A new search stops the old one first, and the
        /// routine clears this field when it finishes, so at most one search waits at a time.
        /// </summary>
        public Coroutine _refreshRoutine;
        
        private void Awake()
        {
            _headerOriginalPosition = Header.transform.localPosition;
            _contentOriginalPosition = Content.transform.localPosition;
            
            // PageNumber's parent must have its own TextMeshProUGUI, and both get the same page
            // text.
            _pageNumberShadow = PageNumber.transform.parent.GetComponent<TextMeshProUGUI>();

            LoadingImage.DORotate(new Vector3(0f, 0.0f, 180), 1).SetLoops(-1, LoopType.Incremental).SetEase(Ease.Linear).Play(); 
        }
        public void InternalShow()
        {
            base.InternalShow();
        
            BackButton.interactable = true;
            
            Header.transform.localPosition = new Vector3( _headerOriginalPosition.x, 1000, 0);
            Header.transform.DOLocalMove(_headerOriginalPosition, 0.5f, false).SetEase(Ease.InOutBack);

            Content.transform.localPosition = new Vector3( _contentOriginalPosition.x, -1500, 0);
            Content.transform.DOLocalMove(_contentOriginalPosition, 0.5f, false).SetEase(Ease.InOutBack);
        }

        public void InternalHide()
        {
            base.InternalHide();

            BackButton.interactable = false;
            Header.transform.DOLocalMove(new Vector3(_headerOriginalPosition.x, 1000, 0), 0.5f, false).SetEase(Ease.InOutBack);
            Content.transform.DOLocalMove(new Vector3(_contentOriginalPosition.x, -1500, 0), 0.5f, false).SetEase(Ease.InOutBack);
        }
    }
}
