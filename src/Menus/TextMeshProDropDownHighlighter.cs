/*
 * Colours a dropdown item's TextMeshPro text: pointer enter and selection set it to High, and
 * pointer exit and deselection set it back to Regular. The four handlers act on their own, so
 * moving the pointer away resets the colour even while the item stays selected.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Menus
{
    public class TextMeshProDropDownHighlighter : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
    {
        public TextMeshProUGUI Text;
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
