/*
 * A clothing item carrying its ClothesType tier and a durability value. ItemManager can also find
 * it by tier.
 */
using Sirenix.OdinInspector;
using Types;
using UnityEngine;

namespace Items {
	[CreateAssetMenu(menuName = "Indiana/Clothes")]
	public class ClothesItem : Item {
		[BoxGroup("Clothes Effects", true, false, 0)]
		[SerializeField]
		public ClothesType Type;
		
		[BoxGroup("Clothes Effects", true, false, 0)]
		[SerializeField]
		public int Durability;
	}
}
