using System.IO;
using Game;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace Example
{
	/// <summary>
	/// Unity's part on every scene load: builds the loaded scene's objects.
	/// </summary>
	public static class Scenes
	{
		public static void Hook()
		{
			SceneManager.sceneLoaded += (scene, mode) =>
			{
				if (scene.name == "Menu") MenuScene.Build();
				else if (scene.name == "Main - 2D") LevelScene.Build();
			};
		}

		/// <summary>
		/// The start's --restore: once the menu has loaded, the saved match's level loads as a
		/// restored game; without a save the menu stays.
		/// </summary>
		public static void RestoreOnMenu()
		{
			UnityAction<Scene, LoadSceneMode> restore = null;
			restore = (scene, mode) =>
			{
				if (scene.name != "Menu") return;
				SceneManager.sceneLoaded -= restore;
				if (!File.Exists(Path.Combine(Application.persistentDataPath, "Game_000.sav"))) return;
				GameObject.FindGameObjectWithTag("Game").GetComponent<GameManager>().CreateLocalPlayers(true);
				SceneManager.LoadScene("Main - 2D");
			};
			SceneManager.sceneLoaded += restore;
		}
	}
}
