// Stand-in for UnityEngine.ParticleSystem: play state and the main module's settings; no particles are simulated.
// A played system counts as playing until stopped, while its object is active.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        [SerializeField] internal MinMaxGradient m_StartColor = new MinMaxGradient(Color.white);
        bool m_Playing;

        /// <summary>How many times Play() started it (for tests).</summary>
        public int playCount { get; private set; }

        public MainModule main => new MainModule(this);

        public bool isPlaying => m_Playing && gameObject.activeInHierarchy;

        public void Play(bool withChildren = true)
        {
            // Returns when already playing, so stopped children stay stopped; Unity's Play with
            // children plays each one.
            if (isPlaying) return;
            m_Playing = true; playCount++;
            if (withChildren) foreach (var c in Children()) c.Play(false);
        }
        public void Stop(bool withChildren = true)
        {
            m_Playing = false;
            if (withChildren) foreach (var c in Children()) c.Stop(false);
        }

        System.Collections.Generic.IEnumerable<ParticleSystem> Children()
        {
            foreach (var c in GetComponentsInChildren<ParticleSystem>()) if (c != this) yield return c;
        }

        public struct MainModule
        {
            readonly ParticleSystem m_System;
            internal MainModule(ParticleSystem ps) { m_System = ps; }
            public MinMaxGradient startColor { get => m_System.m_StartColor; set => m_System.m_StartColor = value; }
        }

        [System.Serializable]
        public struct MinMaxGradient
        {
            public Color color;
            public MinMaxGradient(Color color) { this.color = color; }
            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }
    }
}
