using Network;
using Types;
using UnityEngine.UI;

namespace Example
{
	public static partial class LevelScene
	{
		/// <summary>The emoji row of an online match: one emoji per mood, each saying its first text.</summary>
		private static void BuildEmojis(UnityEngine.GameObject canvas)
		{
			var emojis = Child(canvas, "EmojiCanvas").AddComponent<EmojiCanvas>();
			foreach (var type in new[] { EmojiType.Positive, EmojiType.Negative, EmojiType.Neutral })
			{
				var button = Child(emojis.gameObject, "Emoji " + type);
				button.AddComponent<Button>();
				var emoji = button.AddComponent<Emoji>();
				emoji.Type = type;
				emoji.TextNumber = 1;
				emojis.Emojis.Add(emoji);
			}
		}
	}
}
