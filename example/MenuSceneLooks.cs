using Menus;
using Settings;
using Spine.Unity;
using TMPro;
using Types;
using UnityEngine;
using UnityEngine.UI;
using static Example.BootstrapScene;

namespace Example
{
	/// <summary>
	/// The Menu scene's skinned art and its feedback form: a background image and a spine re-skinned
	/// per game skin (blank placeholders), the Feedback and Discord buttons (on the main menu) and the
	/// feedback form.
	/// </summary>
	public static class MenuSceneLooks
	{
		/// <summary>Where the feedback form sends its mail: this machine, where nothing listens.</summary>
		public const string FeedbackHost = "http://127.0.0.1:9";

		public static void Build(GameObject root)
		{
			var skins = root.GetComponent<SceneSkinManager>();
			var background = Child(root, "Background");
			var image = background.AddComponent<ImageSkinner>();
			image.Image = background.GetComponent<Image>();
			image.Sprites = new System.Collections.Generic.Dictionary<GameSkin, Sprite>();
			foreach (GameSkin skin in System.Enum.GetValues(typeof(GameSkin)))
				image.Sprites[skin] = new Sprite { name = "Background " + skin };
			skins.ImageSkinners.Add(image);
			var spine = Child(root, "MenuSpine").AddComponent<SpineSkelSkinner>();
			spine.SkeletonAnimation = spine.GetComponent<SkeletonAnimation>();
			foreach (GameSkin skin in System.Enum.GetValues(typeof(GameSkin)))
				spine.SpineSkin[skin] = skin.ToString();
			skins.SpineSkelSkinners.Add(spine);

			root.transform.Find("Feedback").tag = "Feedback";
			var feedback = Child(root, "FeedbackCanvas").AddComponent<FeedbackCanvas>();
			feedback.Host = FeedbackHost;
			var form = Child(feedback.gameObject, "Form");
			form.SetActive(false);
			feedback.Form = form.AddComponent<RectTransform>();
			feedback.InputField = Child(form, "InputField").AddComponent<TMP_InputField>();
			feedback.SendButton = Child(form, "Send").AddComponent<Button>();
			feedback.CloseButton = Child(form, "Close").AddComponent<Button>();
			feedback.LoadingImage = Child(form, "Loading").AddComponent<RectTransform>();
			foreach (var (name, click) in new (string, UnityEngine.Events.UnityAction)[] { ("Feedback", feedback.Show), ("Discord", feedback.OnClickDiscordButton) })
			{
				var button = root.transform.Find(name).gameObject;
				button.transform.SetParent(root.transform.Find("MainMenu").Find("Content"), false);
				// Below the main menu's own buttons.
				button.transform.localPosition = new Vector3(0, -60 * (button.transform.parent.childCount - 1), 0);
				button.AddComponent<Button>().onClick.AddListener(click);
			}
		}
	}
}
