/*
 * Stores mission assets as a serialized list plus an id-keyed dictionary kept in step by AddItem
 * and Overwrite; lookups go through the dictionary, while Items and IsEmpty read the list.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Level
{
	[CreateAssetMenu(menuName = "Indiana/Mission Storage")]
	public class MissionStorage : SerializedScriptableObject
	{
		/*-----------------------------------*/
		/* ---------  PROPERTIES ----------- */
		/*-----------------------------------*/
		public List<GameMission> Items
		{
			// A null list yields a new empty list on each call that is not stored, so adding to it
			// changes nothing.
			get { return _items ?? new List<GameMission>(); }
		}

		[SerializeField]
		private List<GameMission> _items;

		[SerializeField]
		private Dictionary<int, GameMission> _itemDictionary;

		/*-----------------------------------*/
		/* -------------- EDITOR ------------ */
		/*-----------------------------------*/
		[Button("Clear Storage", ButtonSizes.Gigantic)]
		private void ClearStorage()
		{
			// Creates either missing collection before clearing so the button works on a fresh
			// asset.
			if (_items == null)
			{
				_items = new List<GameMission>();
			}

			if (_itemDictionary == null)
			{
				_itemDictionary = new Dictionary<int, GameMission>();
			}

			_items.Clear();
			_itemDictionary.Clear();
		}

		/*-----------------------------------*/
		/* ----------- METHODS ------------ */
		/*-----------------------------------*/
		public bool ContainsItem(int id)
		{
			return _itemDictionary != null && _itemDictionary.ContainsKey(id);
		}

		public GameMission GetItem(int id)
		{
			if (_itemDictionary != null && _itemDictionary.ContainsKey(id))
			{
				return _itemDictionary[id];
			}

			return null;
		}

		/// <summary>
		/// Returns a list of any items missing between the two.
		/// </summary>
		public List<GameMission> RemoveMissingItems(List<GameMission> newItems)
		{
			// Assuming we'll have around 3 removed
			List<GameMission> missingItems = new List<GameMission>(4);
		
			// Find any items not in the new list and store them in temp
			for (int i = 0; i < _items.Count; i++)
			{
				// Returns old items whose Id appears nowhere in newItems, comparing every pair;
				// neither list is changed.
				GameMission oldItem = _items[i];
			
				// Find the match
				bool missing = true;
				for (int j = 0; j < newItems.Count; j++)
				{
					GameMission newItem = newItems[j];
					if (oldItem.Id == newItem.Id)
					{
						missing = false;
						break;
					}
				}

				if (missing)
				{
					missingItems.Add(oldItem);
				}
			}

			return missingItems;
		}

		public void AddItem(GameMission item)
		{
			if (_itemDictionary == null)
			{
				_itemDictionary = new Dictionary<int, GameMission>();
			}
			if (_items == null)
			{
				_items = new List<GameMission>();
			}

			// A repeated Id is logged and rejected from both collections.
			if (_itemDictionary.ContainsKey(item.Id))
			{
				Debug.Log("!!! Item" + item.Name + " with id " + item.Id + " already exists !!!");
				return;
			}
		
			_items.Add(item);
			_itemDictionary.Add(item.Id, item);
		}

		public void Overwrite(List<GameMission> items)
		{
			// The passed list is stored as given; duplicate ids stay in it but only the first one
			// enters the dictionary.
			_items = items;
			_itemDictionary = new Dictionary<int, GameMission>(items.Count);

			foreach (GameMission item in items)
			{
				if (_itemDictionary.ContainsKey(item.Id))
				{
					Debug.Log("!!! Trying to add Item: " + item.Name + " but Item: " + _itemDictionary[item.Id].Name +" already exists with key " + item.Id + " !!!");
				}
				else
				{
					_itemDictionary.Add(item.Id, item);
				}
			}
		}
	
		public bool IsEmpty()
		{
			// A null list counts as empty; the dictionary is not checked.
			return _items == null || _items.Count < 1;
		}
	}
}
