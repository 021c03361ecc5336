// Stand-in for UnityEngine.ParticleSystem: play state and the main module's settings; no particles are simulated.
// A played system counts as playing while looping, else for duration + startLifetime (scaled time), while its object is active.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        [SerializeField] internal MinMaxGradient m_StartColor = new MinMaxGradient(Color.white);
        [SerializeField] internal bool m_Loop = true;
        [SerializeField] internal float m_Duration = 5f;
        [SerializeField] internal float m_StartLifetime = 5f;
        [SerializeField] internal bool m_PlayOnAwake = true;
        bool m_Playing, m_Paused;
        float m_StartTime;

        /// <summary>How many times Play() started it (for tests).</summary>
        public int playCount { get; private set; }

        public MainModule main => new MainModule(this);

        public bool isPlaying =>
            m_Playing && !m_Paused && gameObject.activeInHierarchy && (m_Loop || Time.time - m_StartTime < m_Duration + m_StartLifetime);
        public bool isPaused => m_Paused;
        public bool isStopped => !m_Playing;

        public void Play(bool withChildren = true)
        {
            if (m_Paused) { m_Paused = false; return; }
            if (isPlaying) return;
            m_Playing = true; m_StartTime = Time.time; playCount++;
            if (withChildren) foreach (var c in Children()) c.Play(false);
        }
        public void Stop(bool withChildren = true)
        {
            m_Playing = m_Paused = false;
            if (withChildren) foreach (var c in Children()) c.Stop(false);
        }
        public void Pause(bool withChildren = true)
        {
            if (m_Playing) m_Paused = true;
            if (withChildren) foreach (var c in Children()) c.Pause(false);
        }
        public void Clear(bool withChildren = true) { }   // no particles are alive headless

        System.Collections.Generic.IEnumerable<ParticleSystem> Children()
        {
            foreach (var c in GetComponentsInChildren<ParticleSystem>()) if (c != this) yield return c;
        }

        public struct MainModule
        {
            readonly ParticleSystem m_System;
            internal MainModule(ParticleSystem ps) { m_System = ps; }
            public MinMaxGradient startColor { get => m_System.m_StartColor; set => m_System.m_StartColor = value; }
            public bool loop { get => m_System.m_Loop; set => m_System.m_Loop = value; }
            public float duration { get => m_System.m_Duration; set => m_System.m_Duration = value; }
            public bool playOnAwake { get => m_System.m_PlayOnAwake; set => m_System.m_PlayOnAwake = value; }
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
