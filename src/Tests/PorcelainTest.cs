using Players;
using Types;
using UnityEngine;

namespace Tests
{
	/// <summary>
	/// Class used for quickly testing concepts related to specific parts of the game (like bathroom or the washing machine)
	/// </summary>
	public abstract class PorcelainTest : MonoBehaviour 
	{
		/// <summary>
		/// Removes objects from the game-world, and destroys the Player to reset state.
		/// </summary>
		public abstract void ResetEnvironment();
	}

	/// <summary>
	/// AddEducationToPlayer has an empty body, so calling it changes nothing.
	/// </summary>
	public static class PorcelainTestHelper
	{
		public static void AddEducationToPlayer(Player player, EducationType type) {
		}
	}
}
