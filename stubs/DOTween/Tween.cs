// Stand-in for DOTween's core (DG.Tweening): Tween, Tweener, Sequence, the DOTween entry points, the chain
// methods and the enums the scripts use. Root tweens advance on Host.OnTick by Time.deltaTime: a tween made during a
// frame first moves at that frame's tick (after the scripts' Update and coroutines, so chained settings apply).
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Only the eases used here. Their integer values differ from DOTween's Ease, which begins with
    /// Unset.
    /// </summary>
    public enum Ease { Linear, OutSine, InOutSine, OutQuad, InQuart, OutQuart, InOutQuart, InExpo, OutExpo, InBack, OutBack, InOutBack, OutBounce }
    public enum LoopType { Restart, Yoyo }
    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd }

    public abstract class Tween
    {
        internal readonly Object target; // null for sequences and callbacks
        internal float duration, delay;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal Ease ease = Ease.OutQuad; // DOTween's default ease
        internal TweenCallback onStart, onComplete;
        internal Sequence parent;
        internal bool active = true;     // false once killed or completed
        internal bool started, done;     // started: after the delay, once; done: this run (or sequence loop) finished
        internal float elapsed;          // root tweens: time since creation
        int m_loop;

        protected Tween(Object target, float duration)
        {
            this.target = target; this.duration = Math.Max(0f, duration);
            DOTween.Add(this);
        }

        /// <summary>It had a target, since destroyed (Unity's null).</summary>
        protected bool TargetGone => !ReferenceEquals(target, null) && target == null;

        internal float FullLength => delay + duration * Math.Max(1, loops);

        protected abstract void Startup();
        /// <summary>Shows the state at <paramref name="time"/> (0..duration) of the loop numbered <paramref name="loop"/>.</summary>
        protected abstract void Evaluate(int loop, float time);
        protected virtual void OnNewLoop() { }

        /// <summary>Moves to <paramref name="t"/> seconds after this tween (or its sequence slot) began, delay included.</summary>
        internal void Goto(float t)
        {
            if (!active || done) return;
            if (TargetGone) { active = false; return; } // stop silently
            if (t < delay) return;
            if (!started)
            {
                started = true;
                Startup();
                onStart?.Invoke();
                if (!active) return;
            }
            float p = t - delay;
            bool forever = loops < 0 && duration > 0;
            int lastLoop = forever ? int.MaxValue : Math.Max(1, loops) - 1;
            int loop = duration > 0 ? (int)Math.Min(lastLoop, Math.Floor(p / duration)) : lastLoop;
            while (m_loop < loop && active) { Evaluate(m_loop, duration); m_loop++; OnNewLoop(); }
            if (!active) return;
            if (!forever && p >= duration * (lastLoop + 1)) { Finish(); return; }
            Evaluate(m_loop, p - m_loop * duration);
        }

        void Finish()
        {
            Evaluate(m_loop, duration);
            if (!active) return;
            done = true;
            if (parent == null) active = false;
            onComplete?.Invoke();
        }

        /// <summary>Back to the beginning for a new loop of the sequence that holds this tween.</summary>
        internal void Rearm() { done = false; m_loop = 0; }

        /// <summary>Goes to the end (end values and OnComplete) unless it loops forever.</summary>
        internal void Complete()
        {
            if (!active || loops < 0) return;
            Goto(FullLength);
        }

        internal void DoKill(bool complete)
        {
            if (parent != null) return; // nested tweens are controlled by their sequence
            if (complete) Complete();
            active = false;
        }

        internal static float Eased(Ease e, float x)
        {
            const float c1 = 1.70158f, c2 = c1 * 1.525f, c3 = c1 + 1;
            switch (e)
            {
                case Ease.Linear: return x;
                case Ease.OutSine: return (float)Math.Sin(x * Math.PI / 2);
                case Ease.InOutSine: return -((float)Math.Cos(Math.PI * x) - 1) / 2;
                case Ease.OutQuad: return 1 - (1 - x) * (1 - x);
                case Ease.InQuart: return x * x * x * x;
                case Ease.OutQuart: return 1 - (float)Math.Pow(1 - x, 4);
                case Ease.InOutQuart: return x < 0.5f ? 8 * x * x * x * x : 1 - (float)Math.Pow(-2 * x + 2, 4) / 2;
                case Ease.InExpo: return x <= 0 ? 0 : (float)Math.Pow(2, 10 * x - 10);
                case Ease.OutExpo: return x >= 1 ? 1 : 1 - (float)Math.Pow(2, -10 * x);
                case Ease.InBack: return c3 * x * x * x - c1 * x * x;
                case Ease.OutBack: return 1 + c3 * (float)Math.Pow(x - 1, 3) + c1 * (float)Math.Pow(x - 1, 2);
                case Ease.InOutBack:
                    return x < 0.5f ? (float)(Math.Pow(2 * x, 2) * ((c2 + 1) * 2 * x - c2)) / 2
                                    : (float)(Math.Pow(2 * x - 2, 2) * ((c2 + 1) * (x * 2 - 2) + c2) + 2) / 2;
                case Ease.OutBounce:
                    const float n = 7.5625f, d = 2.75f;
                    if (x < 1 / d) return n * x * x;
                    if (x < 2 / d) { x -= 1.5f / d; return n * x * x + 0.75f; }
                    if (x < 2.5f / d) { x -= 2.25f / d; return n * x * x + 0.9375f; }
                    x -= 2.625f / d; return n * x * x + 0.984375f;
                default: return x;
            }
        }
    }

    /// <summary>A tween of one value: captures its start value when its delay is over, then eases toward the end.</summary>
    public class Tweener : Tween
    {
        readonly Action m_startup;
        readonly Action<float, float> m_apply; // (raw 0..1, eased): raw 0 and 1 must show the exact start / end values

        internal Tweener(Object target, float duration, Action startup, Action<float, float> apply) : base(target, duration)
        {
            m_startup = startup; m_apply = apply;
        }

        protected override void Startup() => m_startup?.Invoke();

        protected override void Evaluate(int loop, float time)
        {
            if (TargetGone) { active = false; return; }
            float r = duration > 0 ? Math.Min(1f, time / duration) : 1f;
            if (loopType == LoopType.Yoyo && loop % 2 == 1) r = 1 - r;
            m_apply?.Invoke(r, r <= 0 ? 0 : r >= 1 ? 1 : Eased(ease, r));
        }

        /// <summary>Shows the start value again (a sequence rewinding for its next loop).</summary>
        internal void Rewind() { if (started && !TargetGone) m_apply?.Invoke(0, 0); }
    }

    /// <summary>Tweens, callbacks and intervals laid on a timeline and played in order.</summary>
    public sealed class Sequence : Tween
    {
        readonly List<(float at, Tween tween)> m_items = new List<(float, Tween)>();
        float m_lastAt;

        internal Sequence() : base(null, 0) { }

        public Sequence Append(Tween t) => Put(duration, t);
        public Sequence Join(Tween t) => Put(m_lastAt, t);
        public Sequence AppendInterval(float interval) { duration += Math.Max(0f, interval); return this; }

        public Sequence AppendCallback(TweenCallback callback)
        {
            var t = new Tweener(null, 0, null, null) { onComplete = callback, parent = this };
            DOTween.Remove(t);
            m_items.Add((duration, t));
            return this;
        }

        Sequence Put(float at, Tween t)
        {
            if (t == null || !t.active || t.parent != null || t == this) return this;
            DOTween.Remove(t);
            t.parent = this;
            m_items.Add((at, t));
            m_lastAt = at;
            duration = Math.Max(duration, at + t.FullLength);
            return this;
        }

        protected override void Startup() { }

        /// <summary>
        /// Time is neither eased nor reversed here: SetEase and Yoyo loops do nothing on a
        /// Sequence, while DOTween applies both to its whole timeline.
        /// </summary>
        protected override void Evaluate(int loop, float time)
        {
            foreach (var (at, t) in m_items.ToArray())
            {
                if (!active) return;
                if (time >= at) t.Goto(time - at);
            }
        }

        protected override void OnNewLoop()
        {
            for (int i = m_items.Count - 1; i >= 0; i--)
            {
                var t = m_items[i].tween;
                if (t is Tweener tw) tw.Rewind();
                t.Rearm();
                if (t is Sequence s) s.OnNewLoop();
            }
        }
    }

    /// <summary>What a coroutine yields to wait for a tween: it waits while the tween is alive and not complete.</summary>
    public sealed class TweenWait : CustomYieldInstruction
    {
        readonly Tween m_tween;
        internal TweenWait(Tween t) { m_tween = t; }
        public override bool keepWaiting => m_tween.active && !m_tween.done;
    }

    public static class DOTween
    {
        static readonly List<Tween> s_tweens = new List<Tween>();

        static DOTween()
        {
            Host.OnTick += Tick;
            Host.OnReset += () => s_tweens.Clear();
        }

        public static Sequence Sequence() => new Sequence();

        /// <summary>Kills the running tweens whose target is <paramref name="target"/>; returns how many.</summary>
        public static int Kill(object target, bool complete = false)
        {
            int n = 0;
            foreach (var t in s_tweens.ToArray())
                if (t.active && target != null && ReferenceEquals(t.target, target)) { t.DoKill(complete); n++; }
            s_tweens.RemoveAll(t => !t.active);
            return n;
        }

        internal static void Add(Tween t) => s_tweens.Add(t);
        internal static void Remove(Tween t) => s_tweens.Remove(t);

        static void Tick()
        {
            foreach (var t in s_tweens.ToArray())
            {
                if (!t.active || t.parent != null) continue; // killed, or put in a sequence, during this tick
                t.elapsed += Time.deltaTime;
                t.Goto(t.elapsed);
            }
            s_tweens.RemoveAll(t => !t.active);
        }
    }

    /// <summary>The chain methods: each returns the tween it was called on.</summary>
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = Math.Max(0f, delay); return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops == 0 ? 1 : loops; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.loopType = loopType; return t.SetLoops(loops); }
        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { t.onStart = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T Play<T>(this T t) where T : Tween => t; // tweens play as soon as they are made
        public static void Kill(this Tween t, bool complete = false) => t?.DoKill(complete);
        public static CustomYieldInstruction WaitForCompletion(this Tween t) => new TweenWait(t);
    }
}
