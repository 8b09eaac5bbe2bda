/*
 * Runs from Start as an endless coroutine: it plays the fly-in animation and queues idle, waits 20
 * to 40 seconds, plays fly-out, then waits another 20 to 40 seconds before starting over.
 */
using System.Collections;
using UnityEngine;
using Spine.Unity;

namespace Maps
{
    public class Helicopter : MonoBehaviour
    {
        public SkeletonAnimation SkeletonAnimation;
        
        private IEnumerator Start()
        {
            while (true)
            {
                SkeletonAnimation.AnimationState.SetAnimation(0, "Fly_in", false);
                SkeletonAnimation.AnimationState.AddAnimation(0, "Idle", false, 0);

                yield return new WaitForSeconds(Random.Range(20f,40f));
            
                SkeletonAnimation.AnimationState.SetAnimation(0, "Fly_Out", false);
                yield return new WaitForSeconds(Random.Range(20f,40f));
            }
        }
    }
}
