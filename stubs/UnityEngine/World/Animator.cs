// Stand-in for UnityEngine.Animator and AnimationEvent: the animator records what it is told to play; no clips run.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        public float speed = 1f;
        bool m_Playback = true;

        /// <summary>The state last given to Play (for tests).</summary>
        public string currentState { get; private set; }
        /// <summary>Triggers set and not yet reset (for tests).</summary>
        public HashSet<string> triggers { get; } = new HashSet<string>();
        /// <summary>False after StopPlayback (for tests).</summary>
        public bool isPlayingBack => m_Playback;

        public void Play(string stateName, int layer = -1, float normalizedTime = 0f) { currentState = stateName; m_Playback = true; }
        public void SetTrigger(string name) => triggers.Add(name);
        public void ResetTrigger(string name) => triggers.Remove(name);
        public void StartPlayback() => m_Playback = true;
        public void StopPlayback() => m_Playback = false;
    }

    public class AnimationEvent
    {
        public string functionName = "";
        public string stringParameter = "";
        public int intParameter;
        public float floatParameter;
        public Object objectReferenceParameter;
        public float time;
    }
}
