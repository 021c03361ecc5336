// Stand-in for spine-unity's components (namespace Spine.Unity): SkeletonRenderer, SkeletonAnimation (which plays an
// AnimationState on the host loop, in its Update, as spine-unity does) and SkeletonGraphic. Nothing is drawn.
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonRenderer : MonoBehaviour
    {
        Skeleton m_skeleton; // made per instance: a copy gets its own
        public Skeleton skeleton => m_skeleton ?? (m_skeleton = new Skeleton());
    }

    public class SkeletonAnimation : SkeletonRenderer
    {
        /// <summary>Speed of this skeleton's animation (times the state's own TimeScale).</summary>
        public float timeScale = 1f;
        /// <summary>Whether an animation set through AnimationName loops.</summary>
        public bool loop;

        AnimationState m_state; // made per instance: a copy gets its own
        public AnimationState state => m_state ?? (m_state = new AnimationState());

        /// <summary>The animation on track 0; setting it plays that one (or clears the track for an empty name).</summary>
        public string AnimationName
        {
            get => state.GetCurrent(0)?.Animation.Name;
            set
            {
                if (value == AnimationName) return;
                if (string.IsNullOrEmpty(value)) state.ClearTrack(0);
                else state.SetAnimation(0, value, loop);
            }
        }

        void Update() => state.Update(Time.deltaTime * timeScale);
    }

    public class SkeletonGraphic : MonoBehaviour { }
}
