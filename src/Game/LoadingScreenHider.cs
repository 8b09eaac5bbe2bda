using UnityEngine;

namespace Game
{
	/// <summary>
	/// The loading screen and comic shown over the board when a game starts.
	/// </summary>
	public class LoadingScreenHider : MonoBehaviour
	{
		public static LoadingScreenHider Instance { get; private set; }

		public bool IsHidden { get; private set; }

		private void Awake()
		{
			Instance = this;
		}

		public void Hide()
		{
			IsHidden = true;
			gameObject.SetActive(false);
		}
	}
}
