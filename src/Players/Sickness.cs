using System;

namespace Players
{
	/// <summary>
	/// This week's causes of sickness. The weekly checks set them (hunger, then stress), and
	/// CheckForSickness reads them once and resets them for the next week.
	/// </summary>
	[Serializable]
	public class Sickness
	{
		public bool AteRottenFood;
		public bool HasEaten;
		public bool IsStressed;
		public bool IsHungry;

		public Sickness()
		{
		}

		public Sickness(bool ateRottenFood, bool hasEaten, bool isStressed)
		{
			AteRottenFood = ateRottenFood;
			HasEaten = hasEaten;
			IsStressed = isStressed;
		}

		/// <summary>
		/// Any one cause is enough: rotten food, an empty stomach, or stress.
		/// </summary>
		public bool IsSick() => AteRottenFood || !HasEaten || IsHungry || IsStressed;

		public void Reset()
		{
			AteRottenFood = false;
			HasEaten = false;
			IsStressed = false;
			IsHungry = false;
		}
	}
}
