/*
 * The item type that ItemManager files as appliances or furniture. It carries happiness and health
 * effects and a pet-item flag, grouped in one inspector box.
 */
using Sirenix.OdinInspector;
using Types;
using UnityEngine;

namespace Items {
	[CreateAssetMenu(menuName = "Indiana/Apartment Item")]
	public class ApartmentItem : Item {
		[BoxGroup("Item Effects", true, false, 0)]
		[SerializeField]
		public int Happiness;
		
		[BoxGroup("Item Effects", true, false, 0)]
		[SerializeField]
		public int HealthEffect;

		[BoxGroup("Item Effects", true, false, 0)]
		[SerializeField]
		public bool IsPetItem;
	}
}
