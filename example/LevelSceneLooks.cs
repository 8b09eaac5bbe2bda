using Settings;
using Spines;
using Types;
using UnityEngine;

namespace Example
{
	public static partial class LevelScene
	{
		/// <summary>
		/// The level's skinned art: the town's backdrop (a blank sprite per game skin), and the player
		/// widgets' avatars re-dressed when the skin changes.
		/// </summary>
		private static void BuildLooks(GameObject level, GameObject canvas)
		{
			var skins = level.GetComponent<SceneSkinManager>();
			var backdrop = Child(GameObject.Find("Town"), "Backdrop").AddComponent<SpriteSkinner>();
			backdrop.SpriteRenderer = backdrop.GetComponent<SpriteRenderer>();
			backdrop.Sprites = new System.Collections.Generic.Dictionary<GameSkin, Sprite>();
			foreach (GameSkin skin in System.Enum.GetValues(typeof(GameSkin)))
				backdrop.Sprites[skin] = new Sprite { name = "Backdrop " + skin };
			skins.SpriteSkinners.Add(backdrop);
			skins.AvatarSkinControllers.AddRange(canvas.GetComponentsInChildren<AvatarSkinController>(true));
		}
	}
}
