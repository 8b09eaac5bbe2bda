/*
 * Cycles a Spine skeleton forever through Idle, Over, Action and Landing. Each step waits for that
 * animation's length, read once in Awake. Idle lasts 10–15 seconds, and the pause after Action
 * adds another 10–15 seconds.
 */
using System.Collections;
using Spine.Unity;
using UnityEngine;

namespace Maps
{
	public class TechRocket : MonoBehaviour
	{
		private SkeletonAnimation _skeletonAnimation;

		private float _overAnimationLength;
		private float _actionAnimationLength;
		private float _landingAnimationLength;

		/// <summary>
		/// Each named animation must exist in the skeleton data, since its Duration is read
		/// directly from FindAnimation.
		/// </summary>
		private void Awake()
		{
			_skeletonAnimation = GetComponent<SkeletonAnimation>();
			_overAnimationLength = _skeletonAnimation.Skeleton.Data.FindAnimation("Over").Duration;
			_actionAnimationLength = _skeletonAnimation.Skeleton.Data.FindAnimation("Action").Duration;
			_landingAnimationLength = _skeletonAnimation.Skeleton.Data.FindAnimation("Landing").Duration;
		}

		private void Start()
		{
			StartCoroutine(AnimationLoop());
		}

		private IEnumerator AnimationLoop()
		{
			while (true)
			{
				_skeletonAnimation.AnimationState.SetAnimation(0, "Idle", true);

				yield return new WaitForSeconds(Random.Range(10f, 15f));

				_skeletonAnimation.AnimationState.SetAnimation(0, "Over", true);
				yield return new WaitForSeconds(_overAnimationLength);

				_skeletonAnimation.AnimationState.SetAnimation(0, "Action", false);
				yield return new WaitForSeconds(_actionAnimationLength + Random.Range(10f, 15f));

				_skeletonAnimation.AnimationState.SetAnimation(0, "Landing", false);
				yield return new WaitForSeconds(_landingAnimationLength);
			}
		}
	}
}
