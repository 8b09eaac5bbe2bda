/*
 * Recolors a button's background image, and optionally its text label, when the pointer enters or
 * leaves it. On enter, the background takes HighlightedColor, or BackgroundColorAlternative when
 * both DiverseHoverStates and StateToggle are true. The label follows the same rule with its own
 * color pair when TextEffectOnHover is set. On exit, both go back to their normal colors whatever
 * StateToggle is. The ShowIf attributes only hide inspector fields that the current flags make
 * irrelevant. The select, deselect, down, up and submit handlers do nothing.
 */
using Sirenix.OdinInspector;
using Types;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Buildings.BuildingButton
{
	public class AdvancedButtonEffects : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler, IPointerDownHandler, IPointerUpHandler, ISubmitHandler
	{
		[BoxGroup("Components")][ShowIf("TextEffectOnHover", true)] public Text Label;
		[BoxGroup("Components")] public Image Background;

		[BoxGroup("Background")][ShowIf("CheckStateForColor", true)] public Color NormalColor = Color.white;
		[BoxGroup("Background")][ShowIf("CheckStateForColor", true)] public Color HighlightedColor = Color.white;
		[BoxGroup("Background")][ShowIf("DiverseHoverStates", true)] public Color BackgroundColorAlternative = Color.white;
		[BoxGroup("Text")][ShowIf("CheckTextStateForColor", true)] public Color NormalTextColor = Color.white;
		[BoxGroup("Text")][ShowIf("CheckTextStateForColor", true)] public Color HighlightedTextColor = Color.white;
		[BoxGroup("Text")][ShowIf("DiverseTextHoverStates", true)] public Color TextColorAlternative = Color.white;

		[BoxGroup("Type")] public ButtonEffectType BackgroundType;
		[BoxGroup("Type")][ShowIf("TextEffectOnHover", true)] public ButtonEffectType TextType;
		[BoxGroup("Background")][ShowIf("CheckStateForScale", true)] public GameObject Target;
		[BoxGroup("Background")][Range(0.1f, 2.0f)][ShowIf("CheckStateForScale", true)] public int Scale;
		[BoxGroup("Background")] public bool DiverseHoverStates;
		[BoxGroup("Text")] public bool TextEffectOnHover;
		[BoxGroup("Text")][ShowIf("CheckTextStateForColor", true)] public bool DiverseTextHoverStates;
		/// <summary>
		/// Picks between the highlighted and alternative hover colors. It is read only on pointer
		/// enter, so changing it while hovered shows only on the next enter.
		/// </summary>
		public bool StateToggle;
		public void OnPointerEnter(PointerEventData eventData)
		{
			Background.color = DiverseHoverStates && StateToggle ? BackgroundColorAlternative : HighlightedColor;
			// Label is touched only when this flag is set, so it may be left unassigned otherwise.
			if (TextEffectOnHover)
			{
				Label.color = DiverseTextHoverStates && StateToggle ? TextColorAlternative : HighlightedTextColor; 
			}
		}

		public void OnPointerExit(PointerEventData eventData)
		{
			Background.color = NormalColor;
			if (TextEffectOnHover)
			{
				Label.color = NormalTextColor;
			}
		}

		public void OnSelect(BaseEventData eventData)
		{
		}

		public void OnDeselect(BaseEventData eventData)
		{
		}

		public void OnPointerDown(PointerEventData eventData)
		{
		}

		public void OnPointerUp(PointerEventData eventData)
		{
		}

		public void OnSubmit(BaseEventData eventData)
		{
		}
	}
}
