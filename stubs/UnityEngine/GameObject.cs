// Stand-in for UnityEngine.GameObject, Component, Behaviour: components, active flags, tags, messages by reflection.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        [SerializeField] internal bool m_active = true;
        internal bool m_isAsset;
        internal bool m_dontDestroy;
        Transform m_transform;

        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public Transform transform => m_transform;
        public GameObject gameObject => this;
        public bool activeSelf => m_active;
        public bool activeInHierarchy => !m_destroyed && !m_isAsset && m_active && (m_transform.m_parent == null || m_transform.m_parent.gameObject.activeInHierarchy);

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components) : this(name, Array.IndexOf(components, typeof(RectTransform)) >= 0)
        {
            Host.AddToScene(this);
            foreach (var t in components) if (t != typeof(RectTransform) && t != typeof(Transform)) AddComponent(t);
        }

        internal GameObject(string name, bool rect)
        {
            this.name = name;
            m_isAsset = Host.building;
            m_transform = rect ? new RectTransform() : new Transform();
            m_transform.m_gameObject = this;
            m_components.Add(m_transform);
        }

        internal void UseRectTransform()
        {
            if (m_transform is RectTransform) return;
            var old = m_transform;
            var rt = new RectTransform();
            rt.m_gameObject = this;
            rt.m_localPosition = old.m_localPosition; rt.m_localRotation = old.m_localRotation; rt.m_localScale = old.m_localScale;
            rt.m_parent = old.m_parent;
            rt.m_children.AddRange(old.m_children);
            foreach (var c in rt.m_children) c.m_parent = rt;
            if (old.m_parent != null) old.m_parent.m_children[old.m_parent.m_children.IndexOf(old)] = rt;
            m_components[0] = rt;
            m_transform = rt;
            old.m_destroyed = true;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                var t = req.m_Type0;
                if (GetComponent(t) != null) continue;
                if (t == typeof(RectTransform)) UseRectTransform(); else if (!t.IsAbstract) AddComponent(t);
            }
            if (typeof(EventSystems.UIBehaviour).IsAssignableFrom(type)) UseRectTransform();
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_gameObject = this;
            Cloner.InitSerialized(c);
            m_components.Add(c);
            if (activeInHierarchy) Host.Activate(c);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type t)
        {
            foreach (var c in m_components) if (!c.m_destroyed && t.IsInstanceOfType(c)) return c;
            return null;
        }
        public T[] GetComponents<T>()
        {
            var l = new List<T>();
            foreach (var c in m_components) if (!c.m_destroyed && c is T t) l.Add(t);
            return l.ToArray();
        }
        public T GetComponentInChildren<T>(bool includeInactive = false) => m_transform.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => m_transform.GetComponentsInChildren<T>(includeInactive);

        public void SetActive(bool value)
        {
            if (m_active == value) return;
            bool was = activeInHierarchy;
            m_active = value;
            Host.ActiveChanged(this, was);
        }

        public void SendMessage(string method, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => Host.Send(this, method, value, options);

        /// <summary>
        /// Matches the name only; Unity's GameObject.Find also reads '/' as a path separator, while
        /// here such a string matches only an object with that whole name.
        /// </summary>
        public static GameObject Find(string name) => FindFirst(go => go.name == name);
        /// <summary>
        /// Any tag is accepted here, and no match gives null; Unity throws for a tag that is not
        /// defined in the project.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => FindFirst(go => go.tag == tag);

        // The first active object in the scene, roots in order, each depth first.
        static GameObject FindFirst(Func<GameObject, bool> match)
        {
            foreach (var root in Host.Roots())
                foreach (var t in root.GetComponentsInChildren<Transform>())
                    if (match(t.gameObject)) return t.gameObject;
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject m_gameObject;
        public GameObject gameObject => m_gameObject;
        public Transform transform => m_gameObject?.transform;
        public override string name { get => m_gameObject != null ? m_gameObject.name : base.name; set { if (m_gameObject != null) m_gameObject.name = value; else base.name = value; } }
        public string tag { get => m_gameObject.tag; set => m_gameObject.tag = value; }
        public T GetComponent<T>() => m_gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => transform.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => transform.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => transform.GetComponentInParent<T>();
        public void SendMessage(string method, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => m_gameObject.SendMessage(method, value, options);
        public void SendMessage(string method, SendMessageOptions options) => m_gameObject.SendMessage(method, null, options);
    }

    public class Behaviour : Component
    {
        internal bool m_enabled = true;
        public bool enabled
        {
            get => m_enabled;
            set
            {
                if (m_enabled == value) return;
                m_enabled = value;
                if (this is MonoBehaviour mb && m_gameObject != null && m_gameObject.activeInHierarchy)
                {
                    if (value) Host.Activate(mb); else Host.Call(mb, "OnDisable");
                    mb.m_enabledCalled = value;
                }
            }
        }
        public bool isActiveAndEnabled => m_enabled && m_gameObject != null && m_gameObject.activeInHierarchy;
    }
}
