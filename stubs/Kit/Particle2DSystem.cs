// Stands in for the helper library's Particle2DSystem (a 2D sprite particle emitter): play state only, no particles
// are simulated. Play and Stop toggle isPlaying; disabling the object stops it.
using UnityEngine;

public class Particle2DSystem : MonoBehaviour
{
    bool m_playing;

    public bool isPlaying => m_playing && isActiveAndEnabled;

    public void Play() => m_playing = true;

    /// <summary>clear would also remove the live particles; there are none headless.</summary>
    public void Stop(bool clear) => m_playing = false;

    void OnDisable() => m_playing = false;
}
