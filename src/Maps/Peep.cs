/*
 * A decorative walker that paces back and forth along Waypoints. A coroutine waits 4–7 seconds,
 * then tweens the character to the neighbouring waypoint over 2 seconds with a walk animation,
 * flipping at either end. Kill grants an achievement, stops the loop and tween, and plays an
 * explode animation. After 10 seconds Reset picks a new random skin and starts again from the
 * first waypoint.
 */
using System.Collections;
using DG.Tweening;
using Players;
using Spine.Unity;
using UnityEngine;

namespace Maps
{
	public class Peep : MonoBehaviour
	{
		public SkeletonAnimation Character;
		public GameObject[] Waypoints;

	    private int _direction = 1;
	    private int _currentIndex = 0;
		private readonly string[] _skinNames = {"Basic", "Adult", "Kid"};
		private Tweener _tweener;
		private Coroutine _coroutineLoop;
		private Transform _characterTransform;

		private void Start()
		{
			_characterTransform = Character.transform;
			Reset();
		}

		private void Reset()
		{
			// Random.Range with ints excludes the upper bound, so each of the three skins can be
			// chosen.
			Character.Skeleton.SetSkin(_skinNames[Random.Range(0, _skinNames.Length)]);
			Character.Skeleton.SetSlotsToSetupPose();

			Character.transform.position = Waypoints[0].transform.position;
			// A respawn stands idle until it first walks, not in the explode pose.
			Character.AnimationState.SetAnimation(0, "idle", true);

			_coroutineLoop = StartCoroutine(Loop());
		}

		public void Kill()
		{
			AchievementManager.Instance.SetAchievement("why_did_you_do_this");
			StartCoroutine(KillCoroutine());
		}
		
		IEnumerator KillCoroutine()
		{
			// A second Kill while the peep is already dead finds the loop handle null. No second
			// respawn is scheduled, though Kill still sets the achievement.
			if(_coroutineLoop != null)
			{
				StopCoroutine(_coroutineLoop);
				_coroutineLoop = null;
				_tweener.Kill(false);
				Character.AnimationState.SetAnimation(0, "Explode", false);

				_currentIndex = 0;
				yield return new WaitForSeconds(10f);
				Reset();
			}
		}

		void ChangeCharacterDirection()
		{
			var scale = _characterTransform.localScale;
			_characterTransform.localScale = new Vector3(_direction, scale.y, scale.z);
		}

		private IEnumerator Loop()
		{
			while (true)
			{
				yield return new WaitForSeconds(Random.Range(4f, 7f));
			
				// The direction flips to −1 at the last waypoint and back to +1 at index 0,
				// mirroring the sprite through its x scale. With 3 waypoints, the index runs 0, 1,
				// 2, 1, 0, 1…
				if (_currentIndex == Waypoints.Length - 1)
				{
					_direction = -1;
					ChangeCharacterDirection();
				}
				else if (_currentIndex == 0)
				{
					_direction = 1;
					ChangeCharacterDirection();
				}
				_currentIndex += _direction;
				
				Character.AnimationState.SetAnimation(0, "Walk", true);
				// The 2-second tween runs while the loop already waits its next 4–7 seconds, so
				// each walk ends and returns to idle before the next one starts.
				_tweener = _characterTransform.DOMove(Waypoints[_currentIndex].transform.position, 2f).SetEase(Ease.Linear);
				_tweener.OnComplete(() =>
				{
					Character.AnimationState.SetAnimation(0, "idle", true);
				});
			}
		}
	}
}
