using UnityEngine;

namespace Game
{
	/// <summary>
	/// The game's preference store (settings, chosen language, found easter eggs), kept in PlayerPrefs.
	/// </summary>
	public static class SaveManager
	{
		public static bool HasKey(string key)
		{
			return PlayerPrefs.HasKey(key);
		}

		public static int GetInt(string key, int defaultValue)
		{
			return PlayerPrefs.GetInt(key, defaultValue);
		}

		public static void SetInt(string key, int value)
		{
			PlayerPrefs.SetInt(key, value);
		}

		/// <summary>
		/// Sets the value and saves at once, for callers that leave the scene or the game right after.
		/// </summary>
		public static void SetIntOnce(string key, int value)
		{
			SetInt(key, value);
			Save();
		}

		public static float GetFloat(string key, float defaultValue)
		{
			return PlayerPrefs.GetFloat(key, defaultValue);
		}

		public static void SetFloat(string key, float value)
		{
			PlayerPrefs.SetFloat(key, value);
		}

		public static void Save()
		{
			PlayerPrefs.Save();
		}
	}
}
