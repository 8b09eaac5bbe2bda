using Network.Photon;
using UnityEngine;
using UnityEngine.Events;

namespace Network.Menus
{
    /// <summary>
    /// This class contains all the functionality to set up a Display Status Menu exclusively for Photon
    /// </summary>
    public class DisplayStatusMenuForPhoton : MonoBehaviour
    {
        /// <summary>
        /// Read from the same GameObject, so a DisplayStatusMenu must be attached beside this
        /// component.
        /// </summary>
        private DisplayStatusMenu Data;
        
        private void Awake()
        {
            Data = GetComponent<DisplayStatusMenu>();
        }

        // Display Status Menu's duties
        public void Show()
        {
            Data.InternalShow();
        }
        
        public void Hide()
        {
            Data.InternalHide();
        }

        // Container Specific Functionality
        public void SetMenu(string message, bool waitingForPhoton = false)
        {
            // The message is an I2 localization term key, not text to display.
            Data.StatusLabel.Term = message;
            
            // Clears listeners from earlier SetMenu calls so a single click triggers only one
            // action.
            Data.CancelButton.onClick.RemoveAllListeners();
            
            if (waitingForPhoton)
            {
                Data.CancelButton.onClick.AddListener(CancelWaitingForPhoton);
                // Overwrites any earlier master-connected callback, so only the latest waiting
                // menu moves on once connected.
                PhotonManager.OnMasterConnectedCallback = OnConnected;
            }
            else
            {
                Data.CancelButton.onClick.AddListener(GoBack);
            }
        }
        
        /// <summary>
        /// On reaching the Photon master server, the status screen is replaced by the Photon
        /// network menu.
        /// </summary>
        private void OnConnected()
        {
            Hide();
            
            Data.NetworkMenuSystemForPhoton.Enter();
        }

        public void ForcePlayerBack()
        {
            Hide();
            
            Data.NetworkMenuData.HostJoinMenuForPhoton.Show();
        }
        
        public void GoBack()
        {
            Hide();

            // Tells the Photon manager to stop an in-progress lobby entry.
            PhotonManager.CancelEnteringLobby = true;
            
            Data.NetworkMenuData.HostJoinMenuForPhoton.Show();
        }

        // This is basically the same as above, but we need the link back to the main menu as specialized.
        private void CancelWaitingForPhoton()
        {
            // Reset Data.
            Data.NetworkMenuData.Game.ExternalLobbyParams = 0;
            
            // Unlike GoBack, this goes all the way back to the main menu.
            Data.NetworkMenuSystemForPhoton.BackToMainMenu();
        }
    }
}
