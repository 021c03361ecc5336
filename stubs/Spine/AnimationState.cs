// Stand-in for the Spine runtime's animation state (namespace Spine): AnimationState, TrackEntry, Animation and
// Skeleton. There is no skeleton data, so every animation lasts Animation.Duration (1 s) of track time; a track
// raises Start when an entry begins and Complete at the end of each loop (looping entries keep going, the others hold).
using System;
using System.Collections.Generic;

namespace Spine
{
    public class Animation
    {
        public const float Duration = 1f;
        public string Name { get; }
        public Animation(string name) { Name = name; }
    }

    public class TrackEntry
    {
        public int trackIndex;
        public Animation Animation { get; internal set; }
        public bool Loop { get; set; }
        /// <summary>Seconds the entry has played (scaled).</summary>
        internal float trackTime;
        public override string ToString() => Animation.Name;
    }

    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);
        public event TrackEntryDelegate Start, Complete;
        public float TimeScale { get; set; } = 1f;
        readonly List<TrackEntry> m_tracks = new List<TrackEntry>();

        public TrackEntry GetCurrent(int trackIndex) => trackIndex >= 0 && trackIndex < m_tracks.Count ? m_tracks[trackIndex] : null;

        /// <summary>Plays the animation on the track at once, replacing what plays there.</summary>
        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            var entry = new TrackEntry { trackIndex = trackIndex, Animation = new Animation(animationName), Loop = loop };
            while (m_tracks.Count <= trackIndex) m_tracks.Add(null);
            m_tracks[trackIndex] = entry;
            Start?.Invoke(entry);
            return entry;
        }

        /// <summary>Advances every track by <paramref name="delta"/> seconds times TimeScale.</summary>
        public void Update(float delta)
        {
            delta *= TimeScale;
            for (int i = 0; i < m_tracks.Count; i++)
            {
                var e = m_tracks[i];
                if (e == null) continue;
                int from = (int)(e.trackTime / Animation.Duration);
                e.trackTime += delta;
                int to = (int)(e.trackTime / Animation.Duration);
                if (!e.Loop) { from = Math.Min(from, 1); to = Math.Min(to, 1); }
                for (int k = from; k < to && m_tracks[i] == e; k++) Complete?.Invoke(e);
            }
        }
    }

    public class Skeleton
    {
        /// <summary>With no bones or slots, the setup pose is the only pose: nothing to reset.</summary>
        public void SetToSetupPose() { }
    }
}
