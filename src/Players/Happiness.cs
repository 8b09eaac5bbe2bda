/*
 * Happiness score that AddScore and RemoveScore clamp at zero. SetScore and the constructor store
 * any value, negatives included.
 */
namespace Players
{
	[System.Serializable]
	public class Happiness
	{
		private int _score;

		public Happiness(int score) => _score = score;

		public int Score => _score;

		public void AddScore(int happiness)
		{
			_score += happiness;

			if (_score < 0)
			{
				_score = 0;
			}
		}

		public void RemoveScore(int happiness)
		{
			_score -= happiness;

			if (_score < 0)
			{
				_score = 0;
			}
		}

		public void SetScore(int happiness) => _score = happiness;
	}
}
