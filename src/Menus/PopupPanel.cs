/*
 * Shows a dismissable message: Show sets the header and body localization terms and activates the
 * object, and the OK button, wired in Awake, hides it again.
 */
using I2.Loc;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

namespace Menus
{
	public class PopupPanel : MonoBehaviour
	{
		[Required]
		[SerializeField]
		private Localize _header;

		[Required]
		[SerializeField]
		private Localize _text;

		[Required]
		[SerializeField]
		private Button _okButton;

		void Awake()
		{
			_okButton.onClick.AddListener(Hide);
		}

		public void Show(string headerTerm, string textTerm)
		{
			_header.Term = headerTerm;
			_text.Term = textTerm;
			gameObject.SetActive(true);
		}

		public void Hide()
		{
			gameObject.SetActive(false);
		}
	}
}
