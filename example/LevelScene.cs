using Level;
using UnityEngine;

namespace Example
{
	/// <summary>
	/// Builds the "Main - 2D" scene's objects and wires their fields as the scene does.
	/// </summary>
	public static class LevelScene
	{
		public static LevelManager Build()
		{
			var level = new GameObject("Level");
			level.SetActive(false);
			level.tag = "Level";
			var manager = level.AddComponent<LevelManager>();
			LevelData.Wire(level);
			level.SetActive(true);
			return manager;
		}
	}
}
