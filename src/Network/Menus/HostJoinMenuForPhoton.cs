/*
 * Binds the host/join screen to Photon. Host and Find open the Photon host options or game
 * browser, Join enters a room by invite code, and Back returns to the main menu. While the invite
 * field has focus, Update reads Rewired input from player 0 and moves the selection out of the
 * field to a neighbouring button.
 */
using System.Collections;
using System.Collections.Generic;
using Inputs;
using Menus;
using Photon.Pun;
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Network.Menus
{
	public class HostJoinMenuForPhoton : MonoBehaviour
	{
		HostJoinMenu _data;

		Player _playerControls;

		/// <summary>
		/// True only while the invite field is selected; it is set by the field's select and
		/// deselect events wired in Start.
		/// </summary>
		bool _selected = false;

		void Awake()
		{
			_data = GetComponent<HostJoinMenu>();
			_playerControls = ReInput.players.GetPlayer(0);
		}

		void Start()
		{
			_data.HostButton.onClick.AddListener(OnHostButtonClicked);
			_data.FindButton.onClick.AddListener(OnFindButtonClicked);
			_data.JoinButton.onClick.AddListener(OnJoinButtonClicked);
			_data.BackButton.onClick.AddListener(OnBackButtonClicked);
			_data.InviteCode.onSelect.AddListener(OnInviteCodeSelect);
			_data.InviteCode.onDeselect.AddListener(OnInviteCodeDeselect);
		}

		/// <summary>
		/// While typing in the field, gamepad input moves the selection: up goes to Find, down to
		/// Back, right or the Start button to Join.
		/// </summary>
		public void Update()
		{
			if (_selected)
			{
				// Start is checked first, then vertical before horizontal, with a 0.1 dead zone. A
				// stick at (0.5, 0.5) therefore goes to Find, not Join.
				if (_playerControls.GetButtonDown((int) InputActionType.Start))
				{
					MoveFromInputToButton(_data.JoinButton.gameObject);
				}
				else
				{
					Vector2 dir = _playerControls.GetAxis2D((int) Actions.UIHorizontal, (int) Actions.UIVertical);
					if (dir.y > 0.1f)
					{
						MoveFromInputToButton(_data.FindButton.gameObject);
					}
					else if (dir.y < -0.1f)
					{
						MoveFromInputToButton(_data.BackButton.gameObject);
					}
					else if (dir.x > 0.1f)
					{
						MoveFromInputToButton(_data.JoinButton.gameObject);
					}
				}
			}
		}

		void MoveFromInputToButton(GameObject obj)
		{
			// The EventSystem refuses a new selection while it is already mid-selection. In that
			// case the field is deactivated and the selection is made 0.1 s later from a
			// coroutine.
			if (EventSystem.current.alreadySelecting)
			{
				_data.InviteCode.DeactivateInputField();
				StartCoroutine(SelectJoinButtonAfterDelay());
			}
			else
			{
				EventSystem.current.SetSelectedGameObject(obj);
			}
		}

		public void Show()
		{
			_data.InternalShow();
		}

		public void Hide()
		{
			_data.InternalHide();
		}

		void OnHostButtonClicked()
		{
			Hide();

			_data.NetworkMenuData.HostOptionsMenuForPhoton.Show();
		}

		void OnFindButtonClicked()
		{
			Hide();

			_data.NetworkMenuData.GameBrowserMenuForPhoton.Show();
		}

		void OnJoinButtonClicked()
		{
			// Codes shorter than NetworkManager.InviteCodeLength are ignored and the screen stays
			// open; longer codes pass.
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
			// Waits the menu animation time so the hide and status tweens finish before joining.
			// The code is upper-cased, so "ab12cd" joins room "AB12CD".
			yield return new WaitForSeconds(NetworkMenuSystem.AnimationTime);

			PhotonNetwork.JoinRoom(_data.InviteCode.text.ToUpper());
		}

		void OnBackButtonClicked()
		{
			_data.NetworkMenuSystemForPhoton.BackToMainMenu();
		}

		IEnumerator SelectJoinButtonAfterDelay()
		{
			yield return new WaitForSeconds(0.1f);
			EventSystem.current.SetSelectedGameObject(_data.JoinButton.gameObject);
		}

		void OnInviteCodeSelect(string s)
		{
			_selected = true;
		}

		void OnInviteCodeDeselect(string s)
		{
			_selected = false;
		}
	}
}
