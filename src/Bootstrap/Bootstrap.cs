/*
 * On start, shows the language selection canvas if saved settings lack the first-time language
 * key; otherwise it shows the loading canvas, so only one of the two is active.
 */
using Game;
using Menus;
using Rewired.Integration.UnityUI;
using UnityEngine;

namespace Bootstrap
{
	public class Bootstrap : MonoBehaviour
	{
		public LanguageSelectionCanvas LanguageSelectionCanvas;
		public LoadingCanvas LoadingCanvas;
		public RewiredStandaloneInputModule RewiredInputModule;

		private void Awake()
		{
		}
		
		private void Start()
		{
			// The key's presence alone decides the branch; its stored value is never read.
			if (!SaveManager.HasKey(SettingsConstants.HasSetLanguageFirstTime))
			{
				LoadingCanvas.gameObject.SetActive(false);
				LanguageSelectionCanvas.gameObject.SetActive(true);
			}
			else
			{
				LanguageSelectionCanvas.gameObject.SetActive(false);
				LoadingCanvas.gameObject.SetActive(true);
			}
		}
	}
}
