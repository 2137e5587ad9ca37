// Stands in for the Spine skeletal animation runtime (namespaces Spine and Spine.Unity) the game
// scripts call: SkeletonAnimation.state.SetAnimation returns a TrackEntry whose animation lasts a
// fixed time. Nothing is drawn.
using System.Collections.Generic;

namespace Spine
{
    public class Animation
    {
        public const float FixedDuration = 1f;
        public string Name { get; }
        public float Duration { get; } = FixedDuration;
        public Animation(string name) { Name = name; }
    }

    public class TrackEntry
    {
        public int TrackIndex { get; internal set; }
        public Animation Animation { get; internal set; }
        public bool Loop { get; internal set; }
    }

    public class AnimationState
    {
        readonly Dictionary<int, TrackEntry> tracks = new Dictionary<int, TrackEntry>();

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            var e = new TrackEntry { TrackIndex = trackIndex, Animation = new Animation(animationName), Loop = loop };
            tracks[trackIndex] = e;
            return e;
        }

        public TrackEntry GetCurrent(int trackIndex) => tracks.TryGetValue(trackIndex, out var e) ? e : null;
    }
}

namespace Spine.Unity
{
    public class SkeletonAnimation : UnityEngine.MonoBehaviour
    {
        Spine.AnimationState _state;   // not serialized: each clone gets its own state
        public Spine.AnimationState state => _state ??= new Spine.AnimationState();
    }
}
