/*
 * Each time the object is enabled, sets the time of the first animation track to a random value
 * between 0 and Range seconds. Nothing happens if no track 0 entry exists yet.
 */
using System;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Serialization;
using Random = UnityEngine.Random;

namespace Spines
{
    public class RandomSpineStart : MonoBehaviour
    {
        public SkeletonAnimation Animation;

        [Range(0, 20)]
        public float Range;

        private void OnEnable() {
            if (Animation.AnimationState?.Tracks?.Items != null && Animation.AnimationState.Tracks.Items.Length > 0 && Animation.AnimationState.Tracks.Items[0] != null) {
                Animation.AnimationState.Tracks.Items[0].TrackTime = Random.Range(0, Range);
            }
        }

    }
}
