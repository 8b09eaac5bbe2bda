/*
 * Reports selection and deselection of a close-building button, tagged with its BuildingType, to
 * the event manager's action receiver. This happens only while GameManager reports online play;
 * offline, both handlers do nothing.
 */
using Events;
using Game;
using Types;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Buildings.BuildingButton
{
	public class CloseBuildingButton : MonoBehaviour, ISelectHandler, IDeselectHandler
	{
		public Button Button;
		public Image Icon;
		public BuildingType BuildingType;

		public void OnSelect(BaseEventData eventData)
		{
			if (GameManager.IsOnline)
			{
				EventManager.Instance.ActionReceiver.OnCloseBuildingButtonSelected(BuildingType);
			}
		}

		public void OnDeselect(BaseEventData eventData)
		{
			if (GameManager.IsOnline)
			{
				EventManager.Instance.ActionReceiver.OnCloseBuildingButtonDeselected(BuildingType);
			}
		}
	}
}
