/*
 * Keeps a player's owned apartment items keyed by item Id, plus a per-Id flag saying whether each
 * has been shown. Add fills both maps, Remove clears both, and the other members read lookups,
 * counts and price or pet totals from the item map.
 */
#region

using System.Collections.Generic;
using System.Linq;
using Items;
using UnityEngine;

#endregion

namespace Players
{
	public class Appliances
	{
		private readonly Dictionary<int, ApartmentItem> _appliances = new Dictionary<int, ApartmentItem>();

		private readonly Dictionary<int, bool> _applianceBeenShown = new Dictionary<int, bool>();

		public List<ApartmentItem> GetAll() => _appliances.Values.ToList();

		public bool HasAppliance(ApartmentItem apartmentItem) => _appliances.ContainsKey(apartmentItem.Id);

		public bool HasAppliance(int id) => _appliances.ContainsKey(id);

		public ApartmentItem GetAppliance(int id) => _appliances[id];

		/// <summary>
		/// An Id that is already present is ignored, so the first item stored for it stays and its
		/// shown flag is not reset to false.
		/// </summary>
		public void Add(ApartmentItem apartmentItem)
		{
			if (!_applianceBeenShown.ContainsKey(apartmentItem.Id))
			{
				_applianceBeenShown.Add(apartmentItem.Id, false);
			}

			if (!_appliances.ContainsKey(apartmentItem.Id))
			{
				_appliances.Add(apartmentItem.Id, apartmentItem);
			}
		}

		public int GetApplianceCount() => _appliances.Count;

		public int GetTotalApplianceValue()
		{
			var total = 0;

			foreach (ApartmentItem appliance in _appliances.Values)
			{
				total += appliance.Price;
			}

			return total;
		}

		public void Remove(ApartmentItem item)
		{
			_appliances.Remove(item.Id);
			_applianceBeenShown.Remove(item.Id);
		}

		/// <summary>
		/// Returns the stored flag, then marks it true. The first call after Add gives false and
		/// every later call gives true. Throws if the Id was never added.
		/// </summary>
		public bool HasItemBeenShown(ApartmentItem item)
		{
			bool beenShown = _applianceBeenShown[item.Id];
			_applianceBeenShown[item.Id] = true;

			return beenShown;
		}

		public int GetPetItemCount()
		{
			var count = 0;
			foreach (var appliance in _appliances.Values)
			{
				if (appliance.IsPetItem)
				{
					count++;
				}
			}

			return count;
		}
	}
}
