// Stand-in for the Spine runtime (spine-unity 3.7): skeletons draw nothing. Skeleton data knows every
// animation and skin it is asked for (each made on first lookup; an animation's Duration is 0 until
// the host sets it). The animation state keeps what is set and queued on each track and advances in
// its component's Update (SkeletonGraphic: not while freeze is set) by Time.deltaTime.
// The rule for "done": an entry is complete once it has been updated at least once and its TrackTime
// has reached its animation's Duration; Complete fires once at that update (so, with Duration 0, at
// the component's first update after the entry is set or becomes current). A looping entry with
// Duration > 0 fires Complete at each loop's end. A queued entry becomes current once the entry before
// it has played Delay seconds; a queued Delay <= 0 counts from the end of the entry before it.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Spine
{
    public class Animation
    {
        public Animation(string name) => Name = name;
        public string Name { get; }
        public float Duration { get; set; }
    }

    public abstract class Attachment
    {
        protected Attachment(string name) => Name = name;
        public string Name { get; }
    }

    public class ExposedList<T> : IEnumerable<T>
    {
        public T[] Items = new T[0];
        public int Count => Items.Length;

        public IEnumerator<T> GetEnumerator() => ((IEnumerable<T>)Items).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class Skin
    {
        public struct AttachmentKeyTuple
        {
            public readonly int slotIndex;
            public readonly string name;

            public AttachmentKeyTuple(int slotIndex, string name)
            {
                this.slotIndex = slotIndex;
                this.name = name;
            }
        }

        public Skin(string name) => Name = name;

        public string Name { get; }
        public Dictionary<AttachmentKeyTuple, Attachment> Attachments { get; } = new Dictionary<AttachmentKeyTuple, Attachment>();

        public void AddAttachment(int slotIndex, string name, Attachment attachment) =>
            Attachments[new AttachmentKeyTuple(slotIndex, name)] = attachment;

        public void RemoveAttachment(AttachmentKeyTuple key) => Attachments.Remove(key);
    }

    public class SkeletonData
    {
        private readonly Dictionary<string, Animation> _animations = new Dictionary<string, Animation>();
        private readonly Dictionary<string, Skin> _skins = new Dictionary<string, Skin>();

        public Animation FindAnimation(string animationName) =>
            _animations.TryGetValue(animationName, out var a) ? a : _animations[animationName] = new Animation(animationName);

        public Skin FindSkin(string skinName) =>
            _skins.TryGetValue(skinName, out var s) ? s : _skins[skinName] = new Skin(skinName);
    }

    public class Skeleton
    {
        public Skeleton(SkeletonData data) => Data = data;

        public SkeletonData Data { get; }
        public Skin Skin { get; set; }

        public void SetSkin(string skinName) => Skin = Data.FindSkin(skinName);
        public void SetSlotsToSetupPose() { }
        public void SetToSetupPose() { }
    }

    public class TrackEntry
    {
        public Animation Animation { get; internal set; }
        public bool Loop { get; set; }
        public float Delay { get; set; }
        public float TrackTime { get; set; }
        public bool IsComplete => Played && TrackTime >= Animation.Duration;
        internal bool Played;
        internal bool Ended;
    }

    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);

        private readonly SkeletonData _data;
        // Per track: the current entry first, then the queued ones.
        private readonly List<List<TrackEntry>> _tracks = new List<List<TrackEntry>>();

        public AnimationState(SkeletonData data) => _data = data;

        public event TrackEntryDelegate Complete;

        /// <summary>The current entry of each track (null for an empty track).</summary>
        public ExposedList<TrackEntry> Tracks
        {
            get
            {
                var list = new ExposedList<TrackEntry> { Items = new TrackEntry[_tracks.Count] };
                for (var i = 0; i < _tracks.Count; i++) list.Items[i] = GetCurrent(i);
                return list;
            }
        }

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            Track(trackIndex).Clear();
            return AddAnimation(trackIndex, animationName, loop, 0);
        }

        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
        {
            var track = Track(trackIndex);
            if (track.Count > 0 && delay <= 0) delay += track[^1].Animation.Duration;
            var entry = new TrackEntry { Animation = _data.FindAnimation(animationName), Loop = loop, Delay = delay };
            track.Add(entry);
            return entry;
        }

        public TrackEntry GetCurrent(int trackIndex) =>
            trackIndex < _tracks.Count && _tracks[trackIndex].Count > 0 ? _tracks[trackIndex][0] : null;

        public void ClearTrack(int trackIndex) => Track(trackIndex).Clear();

        /// <summary>Poses the skeleton; nothing is drawn, so this only tells whether any track plays.</summary>
        public bool Apply(Skeleton skeleton) => _tracks.Exists(t => t.Count > 0);

        internal void Update(float delta)
        {
            foreach (var track in _tracks.ToArray())
            {
                if (track.Count == 0) continue;
                var entry = track[0];
                if (entry.Delay > 0)
                {
                    // Only an entry added to an empty track waits here before it plays.
                    entry.Delay -= delta;
                    continue;
                }
                var duration = entry.Animation.Duration;
                var before = entry.TrackTime;
                entry.TrackTime += delta;
                entry.Played = true;
                if (entry.Loop ? duration > 0 && (int)(entry.TrackTime / duration) > (int)(before / duration) : !entry.Ended && entry.IsComplete)
                {
                    entry.Ended = true;
                    Complete?.Invoke(entry);
                }
                if (track.Count > 1 && track[0] == entry && entry.TrackTime >= track[1].Delay)
                {
                    track.RemoveAt(0);
                    track[0].Delay = 0;
                }
            }
        }

        private List<TrackEntry> Track(int index)
        {
            while (_tracks.Count <= index) _tracks.Add(new List<TrackEntry>());
            return _tracks[index];
        }
    }
}

namespace Spine.Unity
{
    public abstract class AtlasAssetBase : ScriptableObject
    {
        public abstract Material PrimaryMaterial { get; }
    }

    /// <summary>An atlas whose first material is the one its skeletons draw with.</summary>
    public class SpineAtlasAsset : AtlasAssetBase
    {
        public Material[] materials = new Material[0];
        public override Material PrimaryMaterial => materials[0];
    }

    public class SkeletonDataAsset : ScriptableObject
    {
        public AtlasAssetBase[] atlasAssets = new AtlasAssetBase[0];
    }

    public class SkeletonRenderer : MonoBehaviour
    {
        internal SkeletonInstance Instance;

        public SkeletonDataAsset skeletonDataAsset;

        public Skeleton Skeleton => SkeletonInstance.Of(this, ref Instance).Skeleton;
    }

    public class SkeletonAnimation : SkeletonRenderer
    {
        public Spine.AnimationState AnimationState => SkeletonInstance.Of(this, ref Instance).State;

        private void Update() => AnimationState.Update(Time.deltaTime);
    }

    public class SkeletonGraphic : Graphic
    {
        private SkeletonInstance _instance;

        public SkeletonDataAsset skeletonDataAsset;
        public bool freeze;

        public Skeleton Skeleton
        {
            get => SkeletonInstance.Of(this, ref _instance).Skeleton;
            set => SkeletonInstance.Of(this, ref _instance).Skeleton = value;
        }

        public SkeletonData SkeletonData => Skeleton.Data;
        public Spine.AnimationState AnimationState => SkeletonInstance.Of(this, ref _instance).State;

        /// <summary>The skeleton and its state exist from the start; overwrite makes them anew.</summary>
        public void Initialize(bool overwrite)
        {
            if (overwrite) _instance = new SkeletonInstance(this, SkeletonData);
        }

        private void Update()
        {
            if (!freeze) AnimationState.Update(Time.deltaTime);
        }
    }

    /// <summary>A component's own skeleton and animation state, of data its clones share.</summary>
    internal sealed class SkeletonInstance
    {
        private readonly Object _owner;
        internal Skeleton Skeleton;
        internal readonly Spine.AnimationState State;

        internal SkeletonInstance(Object owner, SkeletonData data)
        {
            _owner = owner;
            Skeleton = new Skeleton(data);
            State = new Spine.AnimationState(data);
        }

        // A clone (Instantiate) copies its original's instance: it then makes its own of the same data.
        internal static SkeletonInstance Of(Object owner, ref SkeletonInstance instance) =>
            instance != null && ReferenceEquals(instance._owner, owner)
                ? instance
                : instance = new SkeletonInstance(owner, instance?.Skeleton.Data ?? new SkeletonData());
    }
}

namespace Spine.Unity.Modules.AttachmentTools
{
    public static class SkinUtilities
    {
        /// <summary>Copies the other skin's attachments into the skin; a missing other skin adds nothing.</summary>
        public static void AddAttachments(this Skin skin, Skin otherSkin)
        {
            if (otherSkin == null) return;
            foreach (var pair in otherSkin.Attachments) skin.Attachments[pair.Key] = pair.Value;
        }
    }
}
