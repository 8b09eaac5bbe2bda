/*
 * An asset describing an apartment: its display name, building type, rent and happiness. Each
 * value is a serialized private field exposed through a read-only property.
 */
using Sirenix.OdinInspector;
using Types;
using UnityEngine;

namespace Items {
	[CreateAssetMenu(menuName = "Indiana/Apartment")]
	public class Apartment : ScriptableObject {

		[SerializeField]
		private string _name;
		[SerializeField]
		private BuildingType _buildingType;
		[SerializeField]
		private int _rent;
		[SerializeField]
		private int _happiness;

		public int Rent => _rent;

		public string Label => _name;

		public int Happiness => _happiness;

		public BuildingType BuildingType => _buildingType;
	}
}
