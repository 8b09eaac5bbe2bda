using Steamworks.NET;
using UnityEngine;
using UnityEngine.Events;

namespace Network.Menus
{
    /// <summary>
    /// This class contains all the functionality to set up a Display Status Menu exclusively for Steam
    /// </summary>
    public class DisplayStatusMenuForSteam : MonoBehaviour
    {
        /// <summary>
        /// Read from the same GameObject; needs a DisplayStatusMenu beside it.
        /// </summary>
        private DisplayStatusMenu Data;
        
        private void Awake()
        {
            Data = GetComponent<DisplayStatusMenu>();
        }

        private void Start()
        {
            // Added only once here, so the cancel button always leads back to the host/join menu.
            Data.CancelButton.onClick.AddListener(OnCancelButtonClicked);
        }

        // Handle this class' responsibilities
        public void Show()
        {
            Data.InternalShow();
        }
        
        public void Hide()
        {
            Data.InternalHide();
        }

        public void SetMessage(string message)
        {
            // Used as a localization term key.
            Data.StatusLabel.Term = message;
        }
        
        
        public void ForcePlayerBack()
        {
            Hide();
            
            Data.NetworkMenuData.HostJoinMenuForSteam.Show();
        }
        
        public void GoBackToMainMenu()
        {
            Hide();
            
            // Sets the Steam hookup flag to abort entering the lobby.
            SteamManager.Instance.HookupForSteam.CancelEnteringLobby = true;

            Data.NetworkMenuData.HostJoinMenuForSteam.Show();
        }
        
        private void OnCancelButtonClicked()
        {
            GoBackToMainMenu();
        }
        
    }
}
