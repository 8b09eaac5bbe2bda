/*
 * Holds inspector references to a Button and its TextMeshProButtonEffects. It has no behavior of
 * its own.
 */
using Menus;
using UnityEngine;
using UnityEngine.UI;

namespace Buildings.BuildingButton
{
	public class BankButton : MonoBehaviour
	{
		public Button Button;
		public TextMeshProButtonEffects ButtonEffects;
	}
}
