/*
 * Colours a Text with High while it is hovered or selected, and with Regular on exit or deselect.
 * Hover and selection share one colour with no separate state, so whichever of the four events
 * came last decides what shows.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Text = UnityEngine.UI.Text;

namespace Menus
{
    public class DropDownHighlighter : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, ISelectHandler,
        IDeselectHandler
    {
        public Text Text;

        public Color Regular;
        public Color High;

        public void OnPointerEnter(PointerEventData eventData)
        {
            Text.color = High;
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            Text.color = Regular;
        }

        public void OnSelect(BaseEventData eventData)
        {
            Text.color = High;
        }

        public void OnDeselect(BaseEventData eventData)
        {
            Text.color = Regular;
        }
    }
}
