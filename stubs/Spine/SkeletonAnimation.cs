// Stand-in for spine-unity's components (namespace Spine.Unity): SkeletonRenderer, SkeletonAnimation (which plays an
// AnimationState on the host loop, in its Update, as spine-unity does) and SkeletonGraphic. Nothing is drawn.
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonRenderer : MonoBehaviour
    {
        public Skeleton skeleton { get; } = new Skeleton();
    }

    public class SkeletonAnimation : SkeletonRenderer
    {
        /// <summary>Speed of this skeleton's animation (times the state's own TimeScale).</summary>
        public float timeScale = 1f;

        public AnimationState state { get; } = new AnimationState(); // made per instance: a copy gets its own

        /// <summary>The animation on track 0; setting another name plays it once.</summary>
        public string AnimationName
        {
            get => state.GetCurrent(0)?.Animation.Name;
            set { if (value != AnimationName) state.SetAnimation(0, value, false); }
        }

        void Update() => state.Update(Time.deltaTime * timeScale);
    }

    public class SkeletonGraphic : MonoBehaviour { }
}
