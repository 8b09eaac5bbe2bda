// Stand-in for the Spine runtime: skeletons draw nothing; the animation state keeps what is set
// and queued on each track.
using System.Collections.Generic;
using UnityEngine.UI;

namespace Spine
{
    public class Animation
    {
        public Animation(string name) => Name = name;
        public string Name { get; }
    }

    public class TrackEntry
    {
        public Animation Animation { get; internal set; }
        public bool Loop { get; set; }
        public float Delay { get; set; }
    }

    public class AnimationState
    {
        private readonly Dictionary<int, List<TrackEntry>> _tracks = new Dictionary<int, List<TrackEntry>>();

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            Track(trackIndex).Clear();
            return AddAnimation(trackIndex, animationName, loop, 0);
        }

        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
        {
            var entry = new TrackEntry { Animation = new Animation(animationName), Loop = loop, Delay = delay };
            Track(trackIndex).Add(entry);
            return entry;
        }

        /// <summary>The last entry set or queued on the track.</summary>
        public TrackEntry GetCurrent(int trackIndex) => Track(trackIndex).Count > 0 ? Track(trackIndex)[^1] : null;

        private List<TrackEntry> Track(int index) => _tracks.TryGetValue(index, out var t) ? t : _tracks[index] = new List<TrackEntry>();
    }
}

namespace Spine.Unity
{
    public class SkeletonGraphic : MaskableGraphic
    {
        public AnimationState AnimationState { get; } = new AnimationState();
        public bool freeze { get; set; }
    }
}
