/*
 * Plays the stadium animation once, 30–60 seconds after it starts.
 */
using System.Collections;
using Spine.Unity;
using UnityEngine;

namespace Maps
{
	public class Stadium : MonoBehaviour
	{
		public SkeletonAnimation SkeletonAnimation;

		private IEnumerator Start()
		{
			yield return new WaitForSeconds(Random.Range(30f,60f));
			SkeletonAnimation.AnimationState.SetAnimation(0, "animation", false);
		}
	}
}
