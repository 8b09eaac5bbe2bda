using Sirenix.OdinInspector;
using UnityEngine;

namespace Items {
	[CreateAssetMenu(menuName = "Indiana/Refrigerator Item")]
	public class RefrigeratorFoodItem : Item {
		
		[BoxGroup("Food Effects", true, false, 0)]
		[SerializeField]
		public int Quantity;
		
		[BoxGroup("Food Effects", true, false, 0)]
		[SerializeField]
		public int HealthEffect;
		
	}
}
