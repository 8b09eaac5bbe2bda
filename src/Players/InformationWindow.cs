/*
 * A Unity component holding references to a player information panel's texts and images. Two
 * inspector buttons switch the panel between a paper look and a screen look. Each switch shows one
 * background, hides the other and recolours every text in AllText.
 */
#region

using Sirenix.OdinInspector;
using TextMeshProUGUI = TMPro.TextMeshProUGUI;

#region

using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

#endregion

#endregion

namespace Players
{
	public class InformationWindow :MonoBehaviour
	{
		public RectTransform RectTransform;
		[HideInInspector]
		public Vector3 FirstPosition;
		public float OffscreenXPosition = 2000;

		/// <summary>
		/// Only texts listed here are recoloured, so a named text field keeps its colour unless it
		/// is also listed.
		/// </summary>
		public TextMeshProUGUI[] AllText;
		public TextMeshProUGUI PlayerName;
		public TextMeshProUGUI JobText;
		public TextMeshProUGUI DepositValue;
		public TextMeshProUGUI RentValue;
		public TextMeshProUGUI LoanValue;
		public TextMeshProUGUI SalaryValue;
		public TextMeshProUGUI WorkXpValue;
		public Localize EducationValue;
		public TextMeshProUGUI StressValue;
		public Image StressArrow;
		public Sprite IncreasingStressArrow;
		public Sprite DecreasingStressArrow;
		public TextMeshProUGUI FridgeValue;

		public Image PaperBackground;
		public Image ScreenBackground;
		public Color PaperTextColor;
		public Color ScreenTextColor;

		/// <summary>
		/// Button lets this run from the inspector as well as from code.
		/// </summary>
		[Button]
		public void SetAsPaper()
		{
			PaperBackground.gameObject.SetActive(true);
			ScreenBackground.gameObject.SetActive(false);
			foreach (var text in AllText)
			{
				text.color = PaperTextColor;
			}
		}
		[Button]
		public void SetAsScreen()
		{
			ScreenBackground.gameObject.SetActive(true);
			PaperBackground.gameObject.SetActive(false);
			foreach (var text in AllText)
			{
				text.color = ScreenTextColor;
			}
		}
	}
}
