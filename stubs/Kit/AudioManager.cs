// Stands in for the helper library's AudioManager: a singleton that plays sound effects and music from Resources
// paths or clips. Headless nothing sounds: it records what plays (`effects`, `musics`), what is still playing
// (`playing`: loops until stopped, the rest until their clip's length has passed) and what was stopped (`stopped`).
using System;
using System.Collections.Generic;
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    public class Sound
    {
        public string path;     // Resources path, or the clip's name
        internal bool isLoop;   // music only
        internal string guid;   // music only
        internal float end;     // when a music that does not loop ends (unscaled time)
    }

    static AudioManager instance;

    static AudioManager()
    {
        Host.OnReset += () => instance = null;
    }

    // Made on first use and kept across scene loads.
    public static AudioManager Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject go = new GameObject("AudioManager");
                instance = go.AddComponent<AudioManager>();
                DontDestroyOnLoad(go);
            }
            return instance;
        }
    }

    public readonly List<Sound> effects = new List<Sound>();
    public readonly List<Sound> musics = new List<Sound>();
    public readonly List<Sound> playing = new List<Sound>();
    public readonly List<Sound> stopped = new List<Sound>();

    // Master volume.
    public float volume { get; set; } = 1f;
    public float bgMusicVolume { get; set; } = 1f;

    public void PlaySoundEffect(string path, float volume = 1f, float delay = 0f)
    {
        effects.Add(new Sound { path = path });
    }

    public void PlaySoundEffect(AudioClip clip, float volume = 1f, float delay = 0f)
    {
        PlaySoundEffect(clip.name, volume, delay);
    }

    // Returns the id StopMusicByGUID takes. Not looped, it plays once.
    public string PlayMusic(string path, float volume = 1f, bool isLoop = false, bool dontDestroy = false)
    {
        AudioClip clip = string.IsNullOrEmpty(path) ? null : Resources.Load<AudioClip>(path);
        return Play(path, clip, isLoop);
    }

    public string PlayMusic(AudioClip clip, float volume = 1f, bool isLoop = false, bool dontDestroy = false)
    {
        return Play(clip.name, clip, isLoop);
    }

    string Play(string path, AudioClip clip, bool isLoop)
    {
        Sound s = new Sound { path = path, isLoop = isLoop, guid = Guid.NewGuid().ToString() };
        s.end = Time.realtimeSinceStartup + (clip != null ? clip.length : 0f);
        musics.Add(s);
        playing.Add(s);
        return s.guid;
    }

    void Update()
    {
        playing.RemoveAll(s => !s.isLoop && Time.realtimeSinceStartup >= s.end);
    }

    public void StopMusicByGUID(string guid)
    {
        Stop(s => s.guid == guid);
    }

    // Stops every music playing that path.
    public void StopMusicByPath(string path)
    {
        Stop(s => s.path == path);
    }

    void Stop(Predicate<Sound> match)
    {
        foreach (Sound s in playing.FindAll(match))
        {
            playing.Remove(s);
            stopped.Add(s);
        }
    }
}
