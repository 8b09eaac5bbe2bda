using System.Collections.Generic;
using Players;
using Types;
using UnityEngine;

namespace Game
{
	/// <summary>
	/// The win targets of each game length. A player wins once health, happiness, wealth and
	/// education all reach the targets of the chosen length.
	/// </summary>
	public class Difficulty
	{
		public class Condition
		{
			public DifficultyType Type;
			public int Health;
			public int Happiness;
			public int Wealth;
			/// <summary>
			/// Levels studied, summed over all of the player's degrees.
			/// </summary>
			public int Education;
		}

		private readonly Dictionary<DifficultyType, Condition> _conditions;

		/// <summary>
		/// Health and happiness targets match the pet's maximum health plus happiness of the same
		/// length (PlayerPet.SetGameLength), since the end screen caps the pet score at the health
		/// target.
		/// </summary>
		public Difficulty()
		{
			_conditions = new Dictionary<DifficultyType, Condition>
			{
				{DifficultyType.Short, new Condition {Type = DifficultyType.Short, Health = 1000, Happiness = 1000, Wealth = 2500, Education = 30}},
				{DifficultyType.Medium, new Condition {Type = DifficultyType.Medium, Health = 2000, Happiness = 2000, Wealth = 5000, Education = 50}},
				{DifficultyType.Long, new Condition {Type = DifficultyType.Long, Health = 3000, Happiness = 3000, Wealth = 7500, Education = 70}},
				{DifficultyType.Marathon, new Condition {Type = DifficultyType.Marathon, Health = 5000, Happiness = 5000, Wealth = 9000, Education = 100}}
			};
		}

		public Condition GetVictoryCondition(DifficultyType difficulty)
		{
			return _conditions[difficulty];
		}

		/// <summary>
		/// Returns the first player, in list order, who meets every target; null when nobody does.
		/// </summary>
		public Player CheckForVictory(List<Player> players, DifficultyType difficulty)
		{
			var condition = GetVictoryCondition(difficulty);

			foreach (var player in players)
			{
				if (player.Health.Score >= condition.Health
				    && player.Happiness.Score >= condition.Happiness
				    && player.Wealth >= condition.Wealth
				    && GetEducationProgressForPlayer(player, difficulty) >= condition.Education)
				{
					return player;
				}
			}

			return null;
		}

		/// <summary>
		/// The levels studied in all degrees, the starting degree included, capped at the target.
		/// </summary>
		public int GetEducationProgressForPlayer(Player player, DifficultyType difficulty)
		{
			var progress = 0;
			foreach (var degree in player.Educations.GetDegrees())
			{
				progress += degree.Progress;
			}

			return Mathf.Min(progress, GetVictoryCondition(difficulty).Education);
		}

		/// <summary>
		/// Education progress on the health scale, so a finished education scores exactly the
		/// health target like the other full bars of the end screen.
		/// </summary>
		public int GetEducationScoreForPlayer(Player player, DifficultyType difficulty)
		{
			var condition = GetVictoryCondition(difficulty);
			return GetEducationProgressForPlayer(player, difficulty) * condition.Health / condition.Education;
		}
	}
}
