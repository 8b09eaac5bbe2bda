using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Utils
{
	public static class Extensions
	{
		/// <summary>
		/// Puts the list in a random order, in place.
		/// </summary>
		public static void Shuffle<T>(this IList<T> list)
		{
			for (var i = list.Count - 1; i > 0; i--)
			{
				var j = Random.Range(0, i + 1);
				(list[i], list[j]) = (list[j], list[i]);
			}
		}

		/// <summary>
		/// A coroutine that runs the action once the wait is over.
		/// </summary>
		public static IEnumerator DoLate(Action action, YieldInstruction wait)
		{
			yield return wait;
			action();
		}
	}
}
