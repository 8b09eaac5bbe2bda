/*
 * Replaces any existing NetworkManager with a fresh prefab instance parented under the object
 * tagged Game, then destroys its own object in Start.
 */
using UnityEngine;

namespace Network
{
	public class NetworkManagerCreator : MonoBehaviour
	{
		public GameObject NetworkManagerPrefab;

		void Awake()
		{
			if (NetworkManager.Instance != null)
			{
				Destroy(NetworkManager.Instance.gameObject);
				NetworkManager.Instance = null;
			}

			var gameStateObj = GameObject.FindGameObjectWithTag("Game");
			if (gameStateObj != null)
				Instantiate(NetworkManagerPrefab, gameStateObj.transform);
		}

		void Start()
		{
			Destroy(gameObject);
		}
	}
}
