using System.Collections.Generic;
using Items;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Data
{
	/// <summary>
	/// Assets filled from the game's text data.
	/// </summary>
	public static class LoadTextData
	{
		/// <summary>
		/// Every item of the game; ItemManager splits them into the shop lists by Source.
		/// </summary>
		[CreateAssetMenu(menuName = "Indiana/Item Storage")]
		public class ItemStorage : SerializedScriptableObject
		{
			public List<Item> Items;

			/// <summary>
			/// Null when no item has the id.
			/// </summary>
			public Item GetItem(int id)
			{
				foreach (var item in Items)
				{
					if (item.Id == id)
					{
						return item;
					}
				}

				return null;
			}
		}
	}
}
