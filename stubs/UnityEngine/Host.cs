// The host loop that stands in for Unity's player: it steps frames headless and drives the lifecycle,
// FixedUpdate, OnGUI, coroutines, Invoke, Destroy, scene loads and the per-frame work of the other stand-ins (OnTick).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        public const float FrameTime = 1f / 60f;
        static readonly List<GameObject> s_roots = new List<GameObject>();
        static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        static readonly List<(Object obj, float time)> s_destroy = new List<(Object, float)>();
        static readonly Dictionary<string, Action> s_scenes = new Dictionary<string, Action>();
        internal static readonly Dictionary<string, Object> s_assets = new Dictionary<string, Object>();
        static readonly Dictionary<(Type, string), MethodInfo> s_methods = new Dictionary<(Type, string), MethodInfo>();
        static string s_pendingScene;
        static bool s_inFrame;
        internal static bool building;

        /// <summary>Every exception a callback threw (Unity logs them and goes on).</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();
        public static event Action OnTick;
        public static event Action OnReset;
        public static string ActiveScene { get; private set; } = "";

        public static void RegisterScene(string name, Action build) => s_scenes[name] = build;
        public static void RegisterAsset(string path, Object asset) => s_assets[path] = asset;

        /// <summary>Builds a prefab off-scene (no lifecycle runs on it) and registers it for Resources.Load(path).</summary>
        public static GameObject Prefab(string path, Func<GameObject> build)
        {
            building = true;
            try { var go = build(); s_assets[path] = go; return go; }
            finally { building = false; }
        }

        public static void Step(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Round(seconds / FrameTime));
            for (int i = 0; i < frames; i++) Frame();
        }

        public static void Frame()
        {
            s_inFrame = true;
            Time.BeginFrame();
            foreach (var mb in s_behaviours.ToArray())
                if (!mb.m_started && Live(mb))
                {
                    mb.m_started = true;
                    var r = Call(mb, "Start");
                    if (r is IEnumerator e) mb.StartCoroutine(e);
                }
            // FixedUpdate runs exactly once per frame here, before Update; Unity runs it on its
            // own fixed time step, zero or more times a frame.
            foreach (var mb in s_behaviours.ToArray()) if (mb.m_started && Live(mb)) Call(mb, "FixedUpdate");
            foreach (var mb in s_behaviours.ToArray()) if (mb.m_started && Live(mb)) Call(mb, "Update");
            foreach (var mb in s_behaviours.ToArray()) RunInvokes(mb);
            foreach (var mb in s_behaviours.ToArray())
                foreach (var co in mb.m_coroutines.ToArray())
                    if (!(co.m_wait is WaitForEndOfFrame) && co.m_frame < Time.frameCount) Advance(co);
            Guard(() => OnTick?.Invoke());
            foreach (var mb in s_behaviours.ToArray()) if (mb.m_started && Live(mb)) Call(mb, "LateUpdate");
            foreach (var mb in s_behaviours.ToArray()) if (mb.m_started && Live(mb)) Call(mb, "OnGUI");
            foreach (var mb in s_behaviours.ToArray())
                foreach (var co in mb.m_coroutines.ToArray())
                    if (co.m_wait is WaitForEndOfFrame) { co.m_wait = null; co.m_frame = -1; Advance(co); }
            foreach (var mb in s_behaviours) mb.m_coroutines.RemoveAll(c => c.m_done);
            foreach (var d in s_destroy.ToArray())
                if (d.time <= Time.time) { s_destroy.Remove(d); DestroyNow(d.obj); }
            Input.EndFrame();
            s_inFrame = false;
            if (s_pendingScene != null) { var s = s_pendingScene; s_pendingScene = null; DoLoadScene(s); }
        }

        public static void Reset()
        {
            foreach (var go in s_roots.ToArray()) DestroyNow(go);
            s_roots.Clear(); s_behaviours.Clear(); s_destroy.Clear(); s_scenes.Clear(); s_assets.Clear();
            s_pendingScene = null; ActiveScene = "";
            Exceptions.Clear();
            Time.Reset(); Input.Reset(); PlayerPrefs.Reset(); Application.Reset(); Random.Reset(); Debug.Reset();
            AudioListener.volume = 1f;
            OnReset?.Invoke();
        }

        static bool Live(MonoBehaviour mb) => !mb.m_destroyed && mb.m_enabled && mb.gameObject.activeInHierarchy;

        internal static void Guard(Action a)
        {
            try { a(); }
            catch (TargetInvocationException e) { Exceptions.Add(e.InnerException); Debug.LogException(e.InnerException); }
            catch (Exception e) { Exceptions.Add(e); Debug.LogException(e); }
        }

        internal static MethodInfo Find(Type type, string name)
        {
            if (s_methods.TryGetValue((type, name), out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                foreach (var mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (mi.Name == name && mi.GetParameters().Length <= 1) { m = mi; if (mi.GetParameters().Length == 0) break; }
            return s_methods[(type, name)] = m;
        }

        /// <summary>Calls a message method (private ones too) by name; returns its result.</summary>
        public static object Call(Object target, string method, object arg = null)
        {
            var m = Find(target.GetType(), method);
            if (m == null) return null;
            object result = null;
            Guard(() => result = m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg }));
            return result;
        }

        internal static void Send(GameObject go, string method, object arg, SendMessageOptions options)
        {
            bool found = false;
            foreach (var mb in go.GetComponents<MonoBehaviour>())
            {
                if (Find(mb.GetType(), method) == null) continue;
                found = true;
                Call(mb, method, arg);
            }
            if (!found && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + method + " has no receiver!");
        }

        static void RunInvokes(MonoBehaviour mb)
        {
            if (mb.m_destroyed) return;
            for (int i = 0; i < mb.m_invokes.Count; i++)
            {
                var inv = mb.m_invokes[i];
                if (inv.time > Time.time) continue;
                mb.m_invokes.RemoveAt(i--);
                Call(mb, inv.method);
                if (mb.m_destroyed) return;
            }
        }

        /// <summary>Runs a coroutine on until it waits for something that is not yet there.</summary>
        internal static void Advance(Coroutine co)
        {
            while (!co.m_done)
            {
                if (co.m_owner.m_destroyed || !co.m_owner.gameObject.activeInHierarchy) { co.m_done = true; return; }
                if (!Ready(co)) return;
                co.m_wait = null;
                var top = co.m_stack.Peek();
                bool more = false;
                try { more = top.MoveNext(); }
                catch (Exception e) { Exceptions.Add(e); Debug.LogException(e); co.m_done = true; return; }
                if (!more)
                {
                    co.m_stack.Pop();
                    if (co.m_stack.Count == 0) co.m_done = true;
                    continue;
                }
                var y = top.Current;
                co.m_frame = Time.frameCount;
                switch (y)
                {
                    case null: co.m_wait = y; return;
                    case WaitForSeconds w: co.m_wait = w; co.m_until = Time.time + w.m_Seconds; return;
                    case Coroutine c: co.m_wait = c; return;
                    case CustomYieldInstruction c: co.m_wait = c; if (c.keepWaiting) return; co.m_wait = null; continue;
                    case IEnumerator e: co.m_stack.Push(e); continue;
                    default: co.m_wait = y; return;
                }
            }
        }

        static bool Ready(Coroutine co)
        {
            switch (co.m_wait)
            {
                case null: return co.m_frame < Time.frameCount;
                case WaitForSeconds _: return Time.time >= co.m_until - 1e-5f;
                case Coroutine c: return c.m_done;
                case CustomYieldInstruction c: return !c.keepWaiting;
                case WaitForEndOfFrame _: return false;
                default: return co.m_frame < Time.frameCount;
            }
        }

        // --- lifecycle -----------------------------------------------------------------------------

        internal static void AddToScene(GameObject go)
        {
            if (go.m_isAsset) return;
            if (go.transform.m_parent == null && !s_roots.Contains(go)) s_roots.Add(go);
            if (go.activeInHierarchy) ActiveChanged(go, false);
        }
        internal static void RemoveRoot(GameObject go) => s_roots.Remove(go);
        internal static IEnumerable<GameObject> Roots() => s_roots.ToArray();

        internal static void ActiveChanged(GameObject go, bool was)
        {
            bool now = go.activeInHierarchy;
            if (now == was) return;
            var comps = new List<Component>();
            Collect(go.transform, comps, true);
            foreach (var c in comps)
            {
                if (!(c is MonoBehaviour mb) || c.m_destroyed) continue;
                if (now) Activate(mb);
                else if (mb.m_enabledCalled)
                {
                    mb.m_enabledCalled = false;
                    Call(mb, "OnDisable");
                    foreach (var co in mb.m_coroutines) co.m_done = true;
                }
            }
        }

        static void Collect(Transform t, List<Component> into, bool root = false)
        {
            if (!root && !t.gameObject.m_active) return;   // the object switched itself counts, its inactive children don't
            into.AddRange(t.gameObject.m_components);
            foreach (var ch in t.m_children.ToArray()) Collect(ch, into);
        }

        /// <summary>Awake (once) and OnEnable for a component on an active object.</summary>
        internal static void Activate(Component c)
        {
            if (!(c is MonoBehaviour mb) || !mb.gameObject.activeInHierarchy) return;
            if (!s_behaviours.Contains(mb)) s_behaviours.Add(mb);
            if (!mb.m_awoken) { mb.m_awoken = true; Call(mb, "Awake"); }
            if (mb.m_enabled && !mb.m_enabledCalled && !mb.m_destroyed && mb.gameObject.activeInHierarchy)
            {
                mb.m_enabledCalled = true;
                Call(mb, "OnEnable");
            }
        }

        internal static void ScheduleDestroy(Object o, float t)
        {
            if (o == null) return;
            s_destroy.Add((o, Time.time + t));
        }

        internal static void DestroyNow(Object o)
        {
            if (o == null) return;
            if (o is GameObject go)
            {
                if (go.activeInHierarchy) { go.m_active = false; ActiveChanged(go, true); go.m_active = true; }
                foreach (var t in go.transform.GetComponentsInChildren<Transform>(true)) Kill(t.gameObject);
                go.transform.m_parent?.m_children.Remove(go.transform);
                s_roots.Remove(go);
            }
            else if (o is Component c && !(o is Transform))
            {
                if (c is MonoBehaviour mb && mb.m_enabledCalled) { mb.m_enabledCalled = false; Call(mb, "OnDisable"); }
                KillComponent(c);
                c.gameObject.m_components.Remove(c);
            }
            else o.m_destroyed = true;
        }

        static void Kill(GameObject go)
        {
            foreach (var c in go.m_components.ToArray()) KillComponent(c);
            go.m_destroyed = true;
        }

        static void KillComponent(Component c)
        {
            if (c.m_destroyed) return;
            if (c is MonoBehaviour mb)
            {
                if (mb.m_awoken) Call(mb, "OnDestroy");
                foreach (var co in mb.m_coroutines) co.m_done = true;
                mb.m_invokes.Clear();
                s_behaviours.Remove(mb);
            }
            c.m_destroyed = true;
        }

        // --- scenes --------------------------------------------------------------------------------

        internal static void LoadScene(string name)
        {
            if (s_inFrame) s_pendingScene = name; else DoLoadScene(name);
        }

        static void DoLoadScene(string name)
        {
            foreach (var go in s_roots.ToArray()) if (!go.m_dontDestroy) DestroyNow(go);
            s_destroy.RemoveAll(d => d.obj == null);
            ActiveScene = name;
            if (s_scenes.TryGetValue(name, out var build)) Guard(build);
            else Debug.Log("Scene '" + name + "' has no builder: an empty scene");
        }
    }
}
