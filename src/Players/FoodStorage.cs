/*
 * Holds a player's stored food as a first-in, first-out queue. Items enter through AddOne, AddMany
 * or SetStorageCount and leave oldest first through GetFoodFromStorage. Without a fridge, RotFood
 * empties the whole queue at once.
 */
#region

using System.Collections.Generic;
using UnityEngine;

#endregion

namespace Players
{
	[System.Serializable]
	public class FoodStorage
	{
		/// <summary>
		/// Only sets the queue's starting capacity in the parameterless constructor.
		/// </summary>
		public const int MaxStorage = 4;
		private readonly Queue<EdibleItem> _storageQueue;
		public bool HasFridge;

		public FoodStorage() => _storageQueue = new Queue<EdibleItem>(MaxStorage);

		public FoodStorage(EdibleItem[] storage, bool hasFridge)
		{
			_storageQueue = new Queue<EdibleItem>(storage);
			HasFridge = hasFridge;
		}

		public void AddOne(int id, int healthEffect) =>
			_storageQueue.Enqueue(new EdibleItem(id, healthEffect));

		public void AddMany(int quantity, int id, int healthEffect)
		{
			for (var i = 0; i < quantity; i++)
			{
				AddOne(id, healthEffect);
			}
		}

		/// <summary>
		/// Replaces the contents with quantity items of Id -1 and health effect 0, so only the
		/// count survives. A quantity of zero or less leaves the queue empty.
		/// </summary>
		public void SetStorageCount(int quantity)
		{
			_storageQueue.Clear();
			for (var i = 0; i < quantity; i++)
			{
				_storageQueue.Enqueue(new EdibleItem(-1, 0));
			}
		}

		/// <summary>
		/// Throws InvalidOperationException when empty, so check HasFood first.
		/// </summary>
		public EdibleItem GetFoodFromStorage() => _storageQueue.Dequeue();

		/// <summary>
		/// Returns true only when food was actually thrown away. It returns false with a fridge or
		/// with nothing stored.
		/// </summary>
		public bool RotFood()
		{
			if (!HasFridge && _storageQueue.Count > 0)
			{
				_storageQueue.Clear();

				return true;
			}

			return false;
		}

		public bool HasFood() => _storageQueue.Count > 0;

		public int GetFoodCount() => _storageQueue.Count;

		public Queue<EdibleItem> GetStorage() => _storageQueue;

		/// <summary>
		/// Drops the oldest items until at most foodCount remain and never adds any. For example, 3
		/// stored with foodCount 1 removes two.
		/// </summary>
		public void AiUpdateFoodState(int foodCount)
		{
			if (foodCount < 0) foodCount = 0; // Safety Guard
			while (_storageQueue.Count > foodCount)
			{
				_storageQueue.Dequeue();
			}
		}

		public class EdibleItem
		{
			public readonly int HealthEffect;
			public readonly int Id;

			public EdibleItem(int id, int healthEffect)
			{
				Id = id;
				HealthEffect = healthEffect;
			}
		}
	}
}
