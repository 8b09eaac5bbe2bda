/*
 * Every 3–6 minutes, tries to play the one-shot Action animation. It skips the try if track 0's
 * current animation is unfinished.
 */
using System.Collections;
using Sirenix.OdinInspector;
using Spine.Unity;
using UnityEngine;

namespace Maps
{
	public class Trex : MonoBehaviour
	{
		public SkeletonAnimation TrexSpine;

		private IEnumerator Start()
		{
			while (true)
			{
				yield return new WaitForSeconds(Random.Range(180.0f, 360.0f));
				Show();
			}
		}

		[Button]
		public void Show()
		{
			if (!TrexSpine.AnimationState.GetCurrent(0).IsComplete)
				return;

			TrexSpine.AnimationState.SetAnimation(0, "Action", false);
		}
	}	
}
