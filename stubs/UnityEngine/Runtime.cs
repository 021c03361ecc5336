// Stand-ins for UnityEngine's static services: Time, Input, Screen, Application, PlayerPrefs, Debug, AudioListener,
// Resources and SceneManager, on the host loop.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }

        internal static void BeginFrame()
        {
            frameCount++;
            deltaTime = Host.FrameTime * timeScale;
            // realtimeSinceStartup grows by the host's fixed frame time, not by wall-clock time as
            // Unity's does.
            realtimeSinceStartup += Host.FrameTime;
            time += deltaTime;
        }
        internal static void Reset() { time = realtimeSinceStartup = deltaTime = 0; timeScale = 1; frameCount = 0; }
    }

    /// <summary>Input as the host sets it: the pointer, its button and keys for the coming frame.</summary>
    public static class Input
    {
        static bool s_pressed, s_down, s_up;
        internal static bool s_overUI;
        static readonly HashSet<KeyCode> s_keysDown = new HashSet<KeyCode>();
        public static Vector3 mousePosition { get; set; }
        public static bool multiTouchEnabled { get; set; }

        /// <summary>Host side: moves the pointer, presses or releases the button, and says whether the pointer is over UI.</summary>
        public static void SetMouse(Vector3 position, bool pressed, bool overUI = false)
        {
            mousePosition = position;
            s_overUI = overUI;
            if (pressed && !s_pressed) s_down = true;
            if (!pressed && s_pressed) s_up = true;
            s_pressed = pressed;
        }
        /// <summary>Host side: the key counts as pressed down during the coming frame.</summary>
        public static void PressKey(KeyCode key) => s_keysDown.Add(key);

        /// <summary>
        /// Only button 0 ever reads as pressed here, while Unity also reports buttons 1 and 2.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && s_pressed;
        public static bool GetMouseButtonDown(int button) => button == 0 && s_down;
        public static bool GetMouseButtonUp(int button) => button == 0 && s_up;
        public static bool GetKeyDown(KeyCode key) => s_keysDown.Contains(key);

        internal static void EndFrame() { s_down = s_up = false; s_keysDown.Clear(); }
        internal static void Reset() { EndFrame(); s_pressed = s_overUI = false; mousePosition = Vector3.zero; }
    }

    public static class Screen
    {
        /// <summary>
        /// These are settable here with fixed defaults, while Unity's Screen.width and height are
        /// read-only and come from the display or window.
        /// </summary>
        public static int width { get; set; } = 1024;
        public static int height { get; set; } = 768;
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        static readonly string s_root = Path.Combine(Path.GetTempPath(), "game-host-" + Environment.ProcessId);
        /// <summary>A desktop player; the host may set a device to run the game's device-only branches.</summary>
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.WindowsPlayer;
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// Both paths are folders under the system temp directory, one per process, created on
        /// first read, unlike Unity's, which point at the game's data and a per-app storage folder.
        /// </summary>
        public static string dataPath => Dir("Data");
        public static string persistentDataPath => Dir("Persistent");
        /// <summary>Where the streaming assets are; the host may point it at its own folder.</summary>
        public static string streamingAssetsPath { get; set; }
        /// <summary>
        /// Settable here, while Unity's internetReachability is read-only.
        /// </summary>
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        /// <summary>Every URL the game asked to open.</summary>
        public static readonly List<string> openedUrls = new List<string>();
        /// <summary>
        /// Only records the URL, while Unity hands it to the system to open.
        /// </summary>
        public static void OpenURL(string url) => openedUrls.Add(url);

        static string Dir(string name) { var d = Path.Combine(s_root, name); Directory.CreateDirectory(d); return d; }
        internal static void Reset()
        {
            openedUrls.Clear();
            platform = RuntimePlatform.WindowsPlayer;
            internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            streamingAssetsPath = Dir("StreamingAssets");
            targetFrameRate = -1;
        }
        static Application() { streamingAssetsPath = Dir("StreamingAssets"); }
    }

    /// <summary>PlayerPrefs kept in memory and written to a file under persistentDataPath on Save.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> s_values;
        static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.txt");
        static Dictionary<string, string> Values
        {
            get
            {
                if (s_values != null) return s_values;
                s_values = new Dictionary<string, string>();
                if (File.Exists(FilePath))
                    foreach (var line in File.ReadAllLines(FilePath))
                    {
                        int i = line.IndexOf('=');
                        if (i > 0) s_values[Uri.UnescapeDataString(line.Substring(0, i))] = Uri.UnescapeDataString(line.Substring(i + 1));
                    }
                return s_values;
            }
        }
        public static int GetInt(string key, int def = 0) => Values.TryGetValue(key, out var v) && int.TryParse(v, out var i) ? i : def;
        public static string GetString(string key, string def = "") => Values.TryGetValue(key, out var v) ? v : def;
        public static void SetInt(string key, int v) => Values[key] = v.ToString();
        public static void SetString(string key, string v) => Values[key] = v ?? "";
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteAll() => Values.Clear();
        public static void Save() => File.WriteAllLines(FilePath, Values.Select(kv => Uri.EscapeDataString(kv.Key) + "=" + Uri.EscapeDataString(kv.Value)));
        internal static void Reset() { s_values = new Dictionary<string, string>(); if (File.Exists(FilePath)) File.Delete(FilePath); }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    /// <summary>Debug output: kept in a list.</summary>
    public static class Debug
    {
        public static readonly List<(LogType type, string message)> logs = new List<(LogType, string)>();
        /// <summary>
        /// Messages are only kept in logs and never printed, unlike Unity, which writes them to the
        /// console.
        /// </summary>
        static void Add(LogType t, object m) => logs.Add((t, m?.ToString()));
        public static void Log(object m) => Add(LogType.Log, m);
        public static void LogWarning(object m) => Add(LogType.Warning, m);
        public static void LogError(object m) => Add(LogType.Error, m);
        public static void LogException(Exception e) => Add(LogType.Exception, e);
        public static void LogFormat(string f, params object[] a) => Add(LogType.Log, string.Format(f, a));
        public static void LogWarningFormat(string f, params object[] a) => Add(LogType.Warning, string.Format(f, a));
        public static void LogErrorFormat(string f, params object[] a) => Add(LogType.Error, string.Format(f, a));
        internal static void Reset() => logs.Clear();
    }

    public static class AudioListener
    {
        public static float volume { get; set; } = 1f;
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    /// <summary>Resources: templates and art that the host registered; unregistered art is a blank placeholder.</summary>
    public static class Resources
    {
        static readonly Dictionary<(string, Type), Object> s_placeholders = new Dictionary<(string, Type), Object>();
        static Resources() { Host.OnReset += () => s_placeholders.Clear(); }

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object Load(string path, Type type)
        {
            if (Host.s_assets.TryGetValue(path, out var a))
            {
                if (type.IsInstanceOfType(a)) return a;
                if (a is GameObject go && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
                return null;
            }
            // A path the host did not register gives a named placeholder of the asked type, kept
            // per path and type, where Unity returns null; only Object, GameObject, components and
            // abstract types get null here.
            if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) || type.IsAbstract) return null;
            if (!s_placeholders.TryGetValue((path, type), out var p))
            {
                p = (Object)Activator.CreateInstance(type, true);
                p.name = path;
                s_placeholders[(path, type)] = p;
            }
            return p;
        }
        public static ResourceRequest LoadAsync<T>(string path) where T : Object => new ResourceRequest(Load(path, typeof(T)));
        public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();
        public static Object[] LoadAll(string path, Type type)
        {
            var prefix = path.TrimEnd('/') + "/";
            return Host.s_assets.Where(kv => (kv.Key == path || kv.Key.StartsWith(prefix)) && type.IsInstanceOfType(kv.Value))
                .OrderBy(kv => kv.Key, StringComparer.Ordinal).Select(kv => kv.Value).ToArray();
        }
    }

    public class AsyncOperation : CustomYieldInstruction
    {
        readonly int m_frame = Time.frameCount;
        public bool isDone => Time.frameCount > m_frame;
        public override bool keepWaiting => !isDone;
    }

    public class ResourceRequest : AsyncOperation
    {
        readonly Object m_asset;
        internal ResourceRequest(Object asset) { m_asset = asset; }
        public Object asset => m_asset;
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.All)] public sealed class HideInInspector : Attribute { }
    /// <summary>
    /// These attribute constructors drop their arguments, while Unity's keep them in public fields
    /// such as header, tooltip, min and max.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public sealed class SpaceAttribute : Attribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class TextAreaAttribute : Attribute { public TextAreaAttribute() { } public TextAreaAttribute(int min, int max) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class MultilineAttribute : Attribute { public MultilineAttribute() { } public MultilineAttribute(int lines) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class DisallowMultipleComponent : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menu) { } }
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)] public sealed class ContextMenu : Attribute { public ContextMenu(string item) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type t) { m_Type0 = t; }
    }

    /// <summary>
    /// Only Escape, A and B exist here, with Unity's values; Unity's KeyCode has many more keys.
    /// </summary>
    public enum KeyCode
    {
        Escape = 27, A = 97, B = 98
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Unloads what is not kept across loads and runs the builder the host registered for the scene.</summary>
        public static void LoadScene(string sceneName) => Host.LoadScene(sceneName);
    }
}
