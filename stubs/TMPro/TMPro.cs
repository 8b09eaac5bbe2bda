// Stand-in for TextMeshPro: text components hold their text and draw nothing; an input field holds
// its text and raises onSelect / onDeselect (with its text) when the event system selects it.
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public enum FontStyles { Normal = 0, Bold = 1, Italic = 2 }

    public abstract class TMP_Text : Graphic
    {
        public virtual string text { get; set; } = "";
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TMP_InputField : Selectable, ISelectHandler, IDeselectHandler
    {
        public class SelectionEvent : UnityEvent<string> { }

        public SelectionEvent onSelect { get; set; } = new SelectionEvent();
        public SelectionEvent onDeselect { get; set; } = new SelectionEvent();
        public string text { get; set; } = "";

        public void OnSelect(BaseEventData eventData) => onSelect.Invoke(text);
        public void OnDeselect(BaseEventData eventData) => onDeselect.Invoke(text);

        /// <summary>Ends editing; the stand-in does not model editing, so nothing changes.</summary>
        public void DeactivateInputField(bool clearSelection = false) { }
    }
}
