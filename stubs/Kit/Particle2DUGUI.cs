// Stands in for the helper library's Particle2DUGUI (a particle burst drawn by the UI): play state only,
// no particles are simulated. Play sets isPlaying until the object is disabled.
using UnityEngine;

public class Particle2DUGUI : MonoBehaviour
{
    bool m_playing;

    public bool isPlaying => m_playing && isActiveAndEnabled;

    public void Play() => m_playing = true;

    void OnDisable() => m_playing = false;
}
