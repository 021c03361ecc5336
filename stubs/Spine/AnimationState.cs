// Stand-in for the Spine runtime's animation state (namespace Spine): AnimationState, TrackEntry, Animation and
// Skeleton. There is no skeleton data, so every animation lasts Animation.DefaultDuration (1 s) of track time; a track
// raises Start when an entry begins, Complete at the end of each loop (looping entries keep going, the others hold),
// End when an entry is replaced or cleared, and then starts the entry queued by AddAnimation.
using System;
using System.Collections.Generic;

namespace Spine
{
    public class Animation
    {
        public const float DefaultDuration = 1f;
        public string Name { get; }
        public float Duration { get; } = DefaultDuration;
        public Animation(string name) { Name = name; }
        public override string ToString() => Name;
    }

    public class TrackEntry
    {
        public int trackIndex;
        public Animation Animation { get; internal set; }
        public bool Loop { get; set; }
        /// <summary>Seconds the entry has played (scaled); negative while a delay runs.</summary>
        public float TrackTime { get; set; }
        /// <summary>For a queued entry: the previous entry's track time at which this one starts.</summary>
        public float Delay { get; set; }
        internal TrackEntry next;
        public override string ToString() => Animation?.Name ?? "<none>";
    }

    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);
        public event TrackEntryDelegate Start, Complete, End;
        public float TimeScale { get; set; } = 1f;
        readonly List<TrackEntry> m_tracks = new List<TrackEntry>();

        public TrackEntry GetCurrent(int trackIndex) => trackIndex >= 0 && trackIndex < m_tracks.Count ? m_tracks[trackIndex] : null;

        /// <summary>Plays the animation on the track at once, replacing what plays there and dropping what was queued.</summary>
        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            var entry = new TrackEntry { trackIndex = trackIndex, Animation = new Animation(animationName), Loop = loop };
            SetCurrent(trackIndex, entry);
            return entry;
        }

        /// <summary>Queues the animation after the track's last entry. A delay of 0 or less counts from that entry's
        /// end (the end of its current loop if it loops).</summary>
        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
        {
            var entry = new TrackEntry { trackIndex = trackIndex, Animation = new Animation(animationName), Loop = loop };
            var last = GetCurrent(trackIndex);
            if (last == null)
            {
                SetCurrent(trackIndex, entry);
                entry.TrackTime = -Math.Max(0f, delay);
                return entry;
            }
            while (last.next != null) last = last.next;
            if (delay <= 0)
            {
                float d = last.Animation.Duration;
                delay += last.Loop ? d * (1 + (int)(Math.Max(0f, last.TrackTime) / d)) : Math.Max(d, last.TrackTime);
            }
            entry.Delay = delay;
            last.next = entry;
            return entry;
        }

        public void ClearTrack(int trackIndex)
        {
            var current = GetCurrent(trackIndex);
            if (current == null) return;
            m_tracks[trackIndex] = null;
            End?.Invoke(current);
        }

        public void ClearTracks()
        {
            for (int i = 0; i < m_tracks.Count; i++) ClearTrack(i);
        }

        void SetCurrent(int trackIndex, TrackEntry entry)
        {
            while (m_tracks.Count <= trackIndex) m_tracks.Add(null);
            var old = m_tracks[trackIndex];
            m_tracks[trackIndex] = entry;
            if (old != null) End?.Invoke(old);
            if (m_tracks[trackIndex] == entry) Start?.Invoke(entry);
        }

        /// <summary>Advances every track by <paramref name="delta"/> seconds times TimeScale.</summary>
        public void Update(float delta)
        {
            delta *= TimeScale;
            for (int i = 0; i < m_tracks.Count; i++)
            {
                var e = m_tracks[i];
                if (e == null) continue;
                float before = e.TrackTime, d = e.Animation.Duration;
                e.TrackTime += delta;
                int from = before <= 0 ? 0 : (int)(before / d), to = e.TrackTime < 0 ? 0 : (int)(e.TrackTime / d);
                if (!e.Loop) { from = Math.Min(from, 1); to = Math.Min(to, 1); }
                for (int k = from; k < to && m_tracks[i] == e; k++) Complete?.Invoke(e);
                if (m_tracks[i] == e && e.next != null && e.TrackTime >= e.next.Delay)
                {
                    var n = e.next;
                    e.next = null;
                    n.TrackTime = e.TrackTime - n.Delay;
                    SetCurrent(i, n);
                }
            }
        }
    }

    public class Skeleton
    {
        /// <summary>Number of times the pose was reset; with no bones or slots, the setup pose is the only pose.</summary>
        public int setupPoseResets;
        public void SetToSetupPose() => setupPoseResets++;
    }
}
