using System.Collections.Generic;
using Events;
using Players;
using Types;
using UnityEngine;

namespace Network
{
    /// <summary>
    /// The row of emoji buttons shown in an online match. One emoji at a time is selected, by the
    /// mouse hovering it or by the keyboard stepping through the row, and clicking plays its press.
    /// </summary>
    public class EmojiCanvas : MonoBehaviour
    {
        public static EmojiCanvas Instance;

        /// <summary>
        /// The emojis in the order the keyboard steps through them.
        /// </summary>
        public List<Emoji> Emojis = new List<Emoji>();
        private Emoji _current;

        private void Awake()
        {
            Instance = this;
        }

        /// <summary>
        /// Null clears the selection.
        /// </summary>
        public void SetCurrentSelected(Emoji emoji)
        {
            if (_current != null) _current.Off();
            _current = emoji;
            if (_current != null) _current.On();
        }

        /// <summary>
        /// Steps forward through the row, wrapping from the last emoji to the first.
        /// </summary>
        public void SelectNextButton()
        {
            var index = Emojis.IndexOf(_current);
            SetCurrentSelected(Emojis[(index + 1) % Emojis.Count]);
        }

        /// <summary>
        /// Steps back through the row, wrapping from the first emoji (or none) to the last.
        /// </summary>
        public void SelectPrevButton()
        {
            var index = Emojis.IndexOf(_current);
            SetCurrentSelected(Emojis[(index <= 0 ? Emojis.Count : index) - 1]);
        }

        /// <summary>
        /// Plays the press and sends the emoji to the other players.
        /// </summary>
        public void ClickCurrentButton()
        {
            if (_current == null) return;
            _current.Click();
            EventManager.Instance.ActionReceiver.PlayerUsingEmoji((int) _current.Type, _current.TextNumber);
        }

        /// <summary>
        /// Another player's emoji: their avatar shows its mood and their talk bubble its text.
        /// </summary>
        public void ShowEmoji(PlayerManager players, Player player, EmojiType type, int textNumber)
        {
            players.TriggerPlayerEmotion(player, type == EmojiType.Positive ? EmotionType.Happy : type == EmojiType.Negative ? EmotionType.Sad : EmotionType.Confused);
            players.TriggerPlayerTalkBubble(player, "k_emoji_" + type.ToString().ToLower() + "_" + textNumber);
        }

        /// <summary>
        /// Drops the selection and hides the canvas, so no emoji stays up when the turn passes on.
        /// </summary>
        public void Hide()
        {
            SetCurrentSelected(null);
            gameObject.SetActive(false);
        }
    }
}
