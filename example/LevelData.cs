using UnityEngine;

namespace Example
{
	/// <summary>
	/// Reads the level's data files (src/Resources) and hands them to the managers on the level object,
	/// as the scene's asset references do.
	/// </summary>
	public static class LevelData
	{
		public static void Wire(GameObject level)
		{
		}
	}
}
