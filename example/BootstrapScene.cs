using Bootstrap;
using I2.Loc;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Example
{
	/// <summary>
	/// Builds the Bootstrap scene's objects and wires their fields as the scene does: both canvases
	/// start inactive until Bootstrap.Start picks one.
	/// </summary>
	public static class BootstrapScene
	{
		public static readonly string[] LanguageButtons =
		{
			"English", "German", "SimplifiedChinese", "French", "BrazilianPortuguese", "Russian", "Japanese", "Icelandic"
		};

		public static Bootstrap.Bootstrap Build()
		{
			new GameObject("EventSystem", typeof(EventSystem));
			var bootstrap = new GameObject("Bootstrap").AddComponent<Bootstrap.Bootstrap>();

			var loading = Canvas(bootstrap, "LoadingCanvas").AddComponent<LoadingCanvas>();
			loading.LoadingValue = Child(loading.gameObject, "LoadingValue").AddComponent<TextMeshProUGUI>();
			loading.LoadingFries = Child(loading.gameObject, "LoadingFries").AddComponent<SkeletonGraphic>();

			var languages = Canvas(bootstrap, "LanguageSelectionCanvas").AddComponent<LanguageSelectionCanvas>();
			var buttons = new Button[LanguageButtons.Length];
			for (var i = 0; i < buttons.Length; i++)
				buttons[i] = Child(languages.gameObject, LanguageButtons[i]).AddComponent<Button>();
			languages.EnglishButton = buttons[0];
			languages.GermanButton = buttons[1];
			languages.SimplifiedChineseButton = buttons[2];
			languages.FrenchButton = buttons[3];
			languages.BrazilianPortugueseButton = buttons[4];
			languages.RussianButton = buttons[5];
			languages.JapaneseButton = buttons[6];
			languages.IcelandicButton = buttons[7];
			languages.LoadingCanvas = loading;

			bootstrap.LanguageSelectionCanvas = languages;
			bootstrap.LoadingCanvas = loading;
			return bootstrap;
		}

		/// <summary>Clicks the active button of that name, as a pointer click does.</summary>
		public static bool Click(Bootstrap.Bootstrap bootstrap, string name)
		{
			foreach (var button in bootstrap.LanguageSelectionCanvas.GetComponentsInChildren<Button>())
			{
				if ( !string.Equals(button.name, name, System.StringComparison.OrdinalIgnoreCase))
					continue;
				button.OnPointerClick(new PointerEventData(EventSystem.current));
				return true;
			}
			return false;
		}

		/// <summary>What the screen shows: the active canvas and its text.</summary>
		public static string Describe(Bootstrap.Bootstrap bootstrap)
		{
			if (!bootstrap) return null;
			if (bootstrap.LanguageSelectionCanvas.gameObject.activeInHierarchy)
				return "Choose a language: " + string.Join(" | ", LanguageButtons);
			if (!bootstrap.LoadingCanvas.gameObject.activeInHierarchy) return null;
			var blink = bootstrap.LoadingCanvas.LoadingFries.AnimationState.GetCurrent(0)?.Animation.Name;
			return $"[{LocalizationManager.CurrentLanguage}] Loading{bootstrap.LoadingCanvas.LoadingValue.text}" +
			       (blink == null ? "" : $" (fries: {blink})");
		}

		private static GameObject Canvas(Component bootstrap, string name)
		{
			var canvas = new GameObject(name);
			canvas.SetActive(false);
			canvas.transform.SetParent(bootstrap.transform, false);
			return canvas;
		}

		private static GameObject Child(GameObject parent, string name)
		{
			var child = new GameObject(name);
			child.transform.SetParent(parent.transform, false);
			return child;
		}
	}
}
