/*
 * A prop that walks a closed loop of waypoints in Update while _isWalking is set. A Brain
 * coroutine pauses it at idle for 4–10 seconds every 10–20 seconds. Kill stops the brain, plays an
 * explode animation and hides the object after 10 seconds. Reset picks a random skin and a random
 * waypoint to stand on, cancels a pending kill and starts a brain.
 */
using System.Collections;
using System.Collections.Generic;
using Spine.Unity;
using UnityEngine;

namespace Maps
{
	public class Zombie : MonoBehaviour
	{
		public SkeletonAnimation Spine;

		public List<Vector3> WayPoints = new List<Vector3>();

		private float speed = 0.25f;
		private int _nextPosition;

		private bool _isWalking = true;

		private Coroutine _killRoutine;
		private Coroutine _brainRoutine;

		private readonly string[] _skinNames = {"Basic", "Basic2", "Basic3"};

		private void Awake()
		{
			// The placed position becomes waypoint 0, so the loop includes the spot where the
			// zombie starts.
			WayPoints.Insert(0, transform.position);
		}

		public void Reset()
		{
			Spine.Skeleton.SetSkin(_skinNames[Random.Range(0, _skinNames.Length)]);
			Spine.Skeleton.SetSlotsToSetupPose();
			
			_nextPosition = Random.Range(0, WayPoints.Count);
			transform.position = WayPoints[_nextPosition];
			_isWalking = true;
			Spine.AnimationState.SetAnimation(0, "Walk", true);

			if(_killRoutine != null)
			{
				StopCoroutine(_killRoutine);
				_killRoutine = null;
			}
			_brainRoutine = StartCoroutine(Brain());
		}

		private void Update()
		{
			if (_isWalking)
			{
				var currentPos = transform.position;
				// The speed is 0.25 units per second.
				transform.position = Vector3.MoveTowards(currentPos, WayPoints[_nextPosition], Time.deltaTime * speed);

				// Arrival is tested on the position from before this frame's move. The index wraps
				// to 0 after the last waypoint, and the x scale becomes −1 when the new target
				// lies to the right.
				if ((currentPos - WayPoints[_nextPosition]).magnitude < 0.01f)
				{
					_nextPosition = _nextPosition == WayPoints.Count - 1 ? 0 : _nextPosition + 1;

					var dir = currentPos - WayPoints[_nextPosition];
					transform.localScale = new Vector3(dir.x < 0 ? -1 : 1, 1, 1);
				}
			}
		}

		private IEnumerator Brain()
		{
			while (true)
			{
				yield return new WaitForSeconds(Random.Range(10f, 20f));

				_isWalking = false;
				Spine.AnimationState.SetAnimation(0, "idle", true);
				yield return new WaitForSeconds(Random.Range(4f, 10f));
				
				_isWalking = true;
				Spine.AnimationState.SetAnimation(0, "Walk", true);
			}
		}

		public void Kill()
		{
			// Repeated kills are ignored while one is pending; Reset clears the handle again.
			if (_killRoutine != null)
				return;

			_killRoutine = StartCoroutine(KillRoutine());
		}

		private IEnumerator KillRoutine()
		{
			_isWalking = false;
			Spine.AnimationState.SetAnimation(0, "Explode", false);

			if (_brainRoutine != null)
			{
				StopCoroutine(_brainRoutine);
			}

			yield return new WaitForSeconds(10f);
			gameObject.SetActive(false);
		}
	}
}
