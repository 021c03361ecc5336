// Stand-in for UnityEngine.AudioSource and AudioClip: nothing is heard.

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
        public bool loop;
        public bool playOnAwake = true;

        public void Play() { }
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f) { }
        public void Stop() { }
    }
}
