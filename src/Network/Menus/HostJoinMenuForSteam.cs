/*
 * Binds the host/join screen to Steam: Host and Find open the Steam menus, Join looks up a lobby
 * by invite code, and Back returns to the main menu.
 */
using System.Collections;
using Types;
using Steamworks.NET;
using UnityEngine;
using UnityEngine.UI;

namespace Network.Menus
{
	public class HostJoinMenuForSteam : MonoBehaviour
	{
		HostJoinMenu _data;

		void Awake()
		{
			_data = GetComponent<HostJoinMenu>();
		}

		public void Show()
		{
			_data.InternalShow();
			// The invite field is hidden after the show animation starts, so no code can be typed
			// on this screen.
			_data.InviteWrapper.gameObject.SetActive(false);
		}

		public void Hide()
		{
			_data.InternalHide();
		}

		void Start()
		{
			_data.HostButton.onClick.AddListener(OnHostButtonClicked);
			_data.FindButton.onClick.AddListener(OnFindButtonClicked);
			_data.JoinButton.onClick.AddListener(OnJoinButtonClicked);
			_data.BackButton.onClick.AddListener(OnBackButtonClicked);
		}

		void OnHostButtonClicked()
		{
			Hide();

			_data.NetworkMenuData.HostOptionsMenuForSteam.Show();
		}

		void OnFindButtonClicked()
		{
			Hide();

			_data.NetworkMenuData.GameBrowserMenuForSteam.Show();
		}

		void OnJoinButtonClicked()
		{
			if (_data.InviteCode.text.Length < NetworkManager.InviteCodeLength)
			{
				return;
			}

			Hide();

			_data.NetworkMenuData.DisplayStatusMenuForPhoton.SetMenu("k_mp_getting_match_data", false);
			_data.NetworkMenuData.DisplayStatusMenuForPhoton.Show();

			StartCoroutine(JoinLate());
		}

		IEnumerator JoinLate()
		{
			// The delay lets the hide animation finish before the lobby lookup; the code is
			// upper-cased first.
			yield return new WaitForSeconds(NetworkMenuSystem.AnimationTime);

			SteamManager.Instance.HookupForSteam.JoinLobbyWithInviteCode(_data.InviteCode.text.ToUpper());
		}

		void OnBackButtonClicked()
		{
			// Clearing the current menu type before showing the main menu marks that no online
			// menu is open.
			_data.NetworkMenuData.CurrentMenu = NetworkMenuType.None;

			Hide();

			_data.MainMenu.Show();
		}
	}
}
