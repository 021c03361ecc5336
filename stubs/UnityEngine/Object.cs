// Stand-in for UnityEngine.Object: identity, Unity's null semantics for destroyed objects, Destroy, Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int s_nextId;
        readonly int m_id = ++s_nextId;
        string m_name = "";
        internal bool m_destroyed;

        public virtual string name { get => m_name; set => m_name = value ?? ""; }

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.m_destroyed;
        public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object o) => o is Object u ? this == u : o == null && IsNull(this);
        public override int GetHashCode() => m_id;
        public override string ToString() => m_name + " (" + GetType().Name + ")";

        public static void Destroy(Object o, float t = 0f) => Host.ScheduleDestroy(o, t);
        public static void DestroyObject(Object o, float t = 0f) => Host.ScheduleDestroy(o, t);
        /// <summary>
        /// allowDestroyingAssets is ignored and anything goes to Host.DestroyNow. Unity refuses to
        /// destroy an asset unless it is true.
        /// </summary>
        public static void DestroyImmediate(Object o, bool allowDestroyingAssets = false) => Host.DestroyNow(o);
        public static void DontDestroyOnLoad(Object o)
        {
            var go = o as GameObject ?? (o as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.m_dontDestroy = true;
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Clone(original, parent);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            (T)Cloner.Clone(original, null, true, position, rotation);

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (var o in FindObjectsOfType<T>()) return o;
            return null;
        }
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var list = new List<T>();
            foreach (var root in Host.Roots())
            {
                // Only root GameObjects can match a GameObject type here, since children are
                // reached only as components. Unity's FindObjectsOfType<GameObject> also returns
                // child objects.
                if (root is T t) list.Add(t);
                foreach (var c in root.GetComponentsInChildren<Component>()) if (c is T tc) list.Add(tc);
            }
            return list.ToArray();
        }
    }

    /// <summary>Copies a hierarchy as Unity's Instantiate does: serialized fields only, references inside the copy remapped.</summary>
    static class Cloner
    {
        public static Object Clone(Object original, Transform parent, bool place = false, Vector3 pos = default, Quaternion rot = default)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            if (!(original is GameObject) && !(original is Component))
            {
                // CopyPlain copies every instance field, including non-serialized ones. Unity
                // clones such an object through serialization, so its unserialized fields start
                // fresh.
                var copy = (Object)CopyPlain(original, new Dictionary<object, object>());
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var srcGo = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<object, object>();
            var rootCopy = Shell(srcGo, map);
            foreach (var kv in new List<KeyValuePair<object, object>>(map))
                if (kv.Key is Component sc) CopyFields(sc, (Component)kv.Value, map);
            rootCopy.name = srcGo.name + "(Clone)";
            var t = rootCopy.transform;
            if (parent != null) t.SetParentInternal(parent, false);
            if (place) { t.position = pos; t.rotation = rot; }
            Host.AddToScene(rootCopy);
            return original is GameObject ? rootCopy : (Object)map[original];
        }

        static GameObject Shell(GameObject src, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name, src.transform.GetType() == typeof(RectTransform));
            map[src] = go;
            go.m_active = src.m_active;
            go.tag = src.tag;
            go.layer = src.layer;
            map[src.transform] = go.transform;
            foreach (var c in src.m_components)
            {
                if (c is Transform) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.m_gameObject = go;
                go.m_components.Add(copy);
                map[c] = copy;
            }
            foreach (var child in src.transform.m_children)
            {
                var cgo = Shell(child.gameObject, map);
                cgo.transform.m_parent = go.transform;
                go.transform.m_children.Add(cgo.transform);
            }
            return go;
        }

        /// <summary>As Unity's serializer does for a new component: serialized strings, arrays, lists and
        /// [Serializable] classes are never null.</summary>
        internal static void InitSerialized(Component c)
        {
            foreach (var f in SerializedFields(c.GetType()))
                if (f.GetValue(c) == null) f.SetValue(c, Fresh(f.FieldType));
        }

        static object Fresh(Type type)
        {
            if (type == typeof(string)) return "";
            if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
            if (typeof(Object).IsAssignableFrom(type) || type.IsAbstract || type.IsInterface) return null;
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
            if (type.IsDefined(typeof(SerializableAttribute), false) && type.GetConstructor(Type.EmptyTypes) != null) return Activator.CreateInstance(type);
            return null;
        }

        // The fields Unity serializes, declared by the component's type and its bases below Component/Behaviour/MonoBehaviour.
        static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (var t = type; t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsNotSerialized && !typeof(Delegate).IsAssignableFrom(f.FieldType)
                        && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)))
                        yield return f;
        }

        static void CopyFields(Component src, Component dst, Dictionary<object, object> map)
        {
            foreach (var f in SerializedFields(src.GetType())) f.SetValue(dst, Copy(f.GetValue(src), map));
            if (src is Behaviour b) ((Behaviour)dst).m_enabled = b.m_enabled;
        }

        static object Copy(object v, Dictionary<object, object> map)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            var type = v.GetType();
            if (v is string || type.IsValueType) return v;
            if (v is Delegate d) return Retarget(d, map);
            // The map makes a plain object that two fields share come out shared in the copy too.
            // Unity's serializer, without SerializeReference, gives each field its own copy.
            if (map.TryGetValue(v, out var done)) return done;
            if (v is Array a)
            {
                var na = Array.CreateInstance(type.GetElementType(), a.Length);
                map[v] = na;
                for (int i = 0; i < a.Length; i++) na.SetValue(Copy(a.GetValue(i), map), i);
                return na;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(type);
                map[v] = nl;
                foreach (var e in (IList)v) nl.Add(Copy(e, map));
                return nl;
            }
            // Unity does not serialize Dictionary fields, so its clone keeps whatever the
            // constructor set. Here the entries are carried over with keys shared and values
            // copied.
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dictionary<,>))
            {
                var nd = (IDictionary)Activator.CreateInstance(type);
                foreach (DictionaryEntry e in (IDictionary)v) nd[e.Key] = Copy(e.Value, map);
                return nd;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false)) return CopyPlain(v, map);
            return v;
        }

        internal static object CopyPlain(object v, Dictionary<object, object> map)
        {
            var type = v.GetType();
            var n = v is Object ? Activator.CreateInstance(type, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
            map[v] = n;
            for (var t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    f.SetValue(n, Copy(f.GetValue(v), map));
            return n;
        }

        static Delegate Retarget(Delegate d, Dictionary<object, object> map)
        {
            Delegate result = null;
            foreach (var one in d.GetInvocationList())
            {
                var nd = one.Target != null && map.TryGetValue(one.Target, out var nt)
                    ? Delegate.CreateDelegate(one.GetType(), nt, one.Method) : one;
                result = Delegate.Combine(result, nd);
            }
            return result;
        }
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// The new() constraint is extra, since Unity's CreateInstance&lt;T&gt; needs only T :
        /// ScriptableObject.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
    }
}
