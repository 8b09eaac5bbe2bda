/*
 * A Hex item with health and happiness prices and an icon sprite.
 */
using Sirenix.OdinInspector;
using UnityEngine;

namespace Items {
    [CreateAssetMenu(menuName = "SeldaRa/Hex")]
    public class HexItem : Item {
	    public int HealthPrice;
		public int HappinessPrice;
		public Sprite Icon;
    }
}
