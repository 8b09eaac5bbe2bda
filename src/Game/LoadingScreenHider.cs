using Level;
using UnityEngine;

namespace Game
{
	/// <summary>
	/// The loading screen and comic shown over the board when a game starts. Hiding it starts play:
	/// the first player's round begins.
	/// </summary>
	public class LoadingScreenHider : MonoBehaviour
	{
		public static LoadingScreenHider Instance { get; private set; }

		public bool IsHidden { get; private set; }

		private LevelManager _levelManager;

		private void Awake()
		{
			Instance = this;
			_levelManager = GameObject.FindGameObjectWithTag("Level").GetComponent<LevelManager>();
		}

		public void Hide()
		{
			IsHidden = true;
			gameObject.SetActive(false);
			_levelManager.WeekManager.RoundStart(_levelManager.PlayerManager.CurrentPlayer);
		}
	}
}
