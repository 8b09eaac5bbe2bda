/*
 * UI button for one investment. Awake caches the button's Image and Button and their default
 * sprites. Selecting or clicking the button passes its Id to the Buildings.Investments panel, and
 * selecting also reports the Id to the event manager's action receiver. Id and Investments are
 * hidden from the inspector, so they must be set before any pointer or select event reaches the
 * button.
 */
using Buildings;
using Items;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Investments {
	public class InvestmentButton : MonoBehaviour, ISelectHandler, IPointerClickHandler, IPointerEnterHandler {

		public InvestmentItem Investment;
		public Image Checkmark;

		[HideInInspector]
		public Button Button;
		
		[HideInInspector]
		public int Id;
		
		[HideInInspector]
		public Buildings.Investments Investments;

		[HideInInspector]
		public Sprite DefaultSprite;
		
		[HideInInspector]
		public Sprite DefaultHightlightedSprite;

		[HideInInspector]
		public Image Image;

		public Buildings.BuildingButton.ButtonEffects ButtonEffects;

		private void Awake() {
			Image = GetComponent<Image>();
			Button = GetComponent<Button>();
			DefaultSprite = Image.sprite;
			DefaultHightlightedSprite = Button.spriteState.highlightedSprite;
		}

		public void OnSelect(BaseEventData eventData) {
			Investments.OnInvestmentSelect(Id);

			Events.EventManager.Instance.ActionReceiver.PlayerSelectingInvestment(Id);
		}

		public void OnPointerClick(PointerEventData eventData) {
			Investments.OnInvestmentSelect(Id);
		}

		/// <summary>
		/// Hover is routed through OnSelect, so it both updates the panel and notifies the action
		/// receiver, while a click only updates the panel.
		/// </summary>
		public void OnPointerEnter(PointerEventData eventData) {
			OnSelect(eventData);
		}
	}
}
