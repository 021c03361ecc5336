// Stand-in for UnityEngine.Animator and AnimationEvent: the animator records whether its playback was stopped; no clips run.
namespace UnityEngine
{
    public class Animator : Behaviour
    {
        bool m_Playback = true;

        /// <summary>False after StopPlayback (for tests).</summary>
        public bool isPlayingBack => m_Playback;

        public void StopPlayback() => m_Playback = false;
    }

    public class AnimationEvent
    {
        public string stringParameter = "";
        public int intParameter;
        public float floatParameter;
    }
}
