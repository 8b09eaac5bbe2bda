using System;
using Items;
using Types;

namespace Clothes
{
	/// <summary>
	/// The clothes a player wears. Deterioration is the weeks of wear left, starting from the
	/// item's Durability; WeeksNaked counts the weeks spent without clothes.
	/// </summary>
	[Serializable]
	public class PlayerClothes
	{
		public ClothesType Current { get; private set; }
		public int Deterioration { get; private set; }
		public int WeeksNaked { get; private set; }
		public bool WrongClothes { get; set; }

		public PlayerClothes()
		{
			Current = ClothesType.None;
		}

		public PlayerClothes(ClothesType type, int deterioration)
		{
			Current = type;
			Deterioration = deterioration;
		}

		/// <summary>
		/// New clothes come with their full durability and end any naked streak.
		/// </summary>
		public void ChangeClothes(ClothesItem item)
		{
			Current = item.Type;
			Deterioration = item.Durability;
			WeeksNaked = 0;
		}

		/// <summary>
		/// Tiers rise with the value, so any tier at or above the required one will do.
		/// </summary>
		public bool CompareClothes(ClothesType required) => Current >= required;

		public bool IsNaked() => Current == ClothesType.None;

		/// <summary>
		/// The weekly clothes step, run once per week by CheckForClothes: a naked player counts one
		/// more naked week, a dressed one wears the clothes one week further. True once the clothes
		/// are worn out, and every week after until new ones are put on.
		/// </summary>
		public bool PlayerNeedsNewClothes()
		{
			if (IsNaked())
			{
				WeeksNaked++;
				return false;
			}

			if (Deterioration > 0)
			{
				Deterioration--;
			}

			return Deterioration == 0;
		}

		public void SetClothesState(ClothesType type, int deterioration, int weeksNaked)
		{
			Current = type;
			Deterioration = deterioration;
			WeeksNaked = weeksNaked;
		}

		public void ResetNakedState() => WeeksNaked = 0;
	}
}
