// Stands in for the Spine skeletal animation runtime (namespaces Spine and Spine.Unity) the game
// scripts call: SkeletonAnimation.state.SetAnimation returns a TrackEntry whose animation lasts a
// fixed time. Nothing is drawn.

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
        public Animation Animation { get; internal set; }
    }

    public class AnimationState
    {
        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            var e = new TrackEntry { Animation = new Animation(animationName) };
            return e;
        }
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
