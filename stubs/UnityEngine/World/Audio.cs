// Stand-in for UnityEngine.AudioSource and AudioClip: nothing is heard; a source records every clip it plays.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        [SerializeField] float m_Length = 1f;

        /// <summary>Blank placeholder: one second of silence.</summary>
        public AudioClip() { }
        /// <summary>A silent clip of the given name and length (for tests).</summary>
        public AudioClip(string name, float length) { this.name = name; m_Length = length; }

        public float length => m_Length;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public bool playOnAwake = true;
        public float volume = 1f;
        public float pitch = 1f;
        public bool mute;
        bool m_Playing;
        float m_StartTime;

        /// <summary>Every clip this source started, by Play or PlayOneShot, in order (for tests).</summary>
        public List<AudioClip> played { get; } = new List<AudioClip>();

        /// <summary>True from Play until Stop, or until the clip's length has passed when not looping.</summary>
        public bool isPlaying =>
            m_Playing && clip != null && isActiveAndEnabled && (loop || Time.realtimeSinceStartup - m_StartTime < clip.length);

        public void Play()
        {
            if (clip == null) return;
            m_Playing = true; m_StartTime = Time.realtimeSinceStartup;
            played.Add(clip);
        }
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            if (clip != null) played.Add(clip);
        }
        public void Stop() => m_Playing = false;
        public void Pause() => m_Playing = false;
    }
}
