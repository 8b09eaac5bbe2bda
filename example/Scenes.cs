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
	}
}
