/*
 * Health score that AddScore and RemoveScore keep at zero or above, so 3 minus 5 gives 0. SetScore
 * and the constructor skip that clamp.
 */
#region

using UnityEngine;

#endregion

namespace Players
{
	[System.Serializable]
	public class Health
	{
		private int _score;

		public Health(int score) => _score = score;

		public int Score => _score;

		public void AddScore(int value)
		{
			_score += value;

			if (_score < 0)
			{
				_score = 0;
			}
		}

		public void RemoveScore(int value)
		{
			_score -= value;

			if (_score < 0)
			{
				_score = 0;
			}
		}

		public void SetScore(int value) => _score = value;

		public override string ToString() => "Health: " + _score;
	}
}
