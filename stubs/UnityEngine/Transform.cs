// Stand-in for UnityEngine.Transform and RectTransform: the hierarchy, local and world placement.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        [SerializeField] internal Vector3 m_localPosition;
        [SerializeField] internal Quaternion m_localRotation = Quaternion.identity;
        [SerializeField] internal Vector3 m_localScale = Vector3.one;
        internal Transform m_parent;
        internal readonly List<Transform> m_children = new List<Transform>();

        public Vector3 localPosition { get => m_localPosition; set => m_localPosition = value; }
        public Quaternion localRotation { get => m_localRotation; set => m_localRotation = value; }
        public Vector3 localScale { get => m_localScale; set => m_localScale = value; }
        public Vector3 localEulerAngles { get => m_localRotation.eulerAngles; set => m_localRotation = Quaternion.Euler(value); }
        public Vector3 position
        {
            get => m_parent != null ? m_parent.TransformPoint(m_localPosition) : m_localPosition;
            set => m_localPosition = m_parent != null ? m_parent.InverseTransformPoint(value) : value;
        }
        public Quaternion rotation
        {
            get => m_parent != null ? m_parent.rotation * m_localRotation : m_localRotation;
            set => m_localRotation = m_parent != null ? Quaternion.Inverse(m_parent.rotation) * value : value;
        }
        public Vector3 lossyScale => m_parent != null ? Vector3.Scale(m_parent.lossyScale, m_localScale) : m_localScale;

        public Vector3 TransformPoint(Vector3 p)
        {
            var q = m_localPosition + m_localRotation * Vector3.Scale(m_localScale, p);
            return m_parent != null ? m_parent.TransformPoint(q) : q;
        }
        public Vector3 InverseTransformPoint(Vector3 w)
        {
            var q = m_parent != null ? m_parent.InverseTransformPoint(w) : w;
            q = Quaternion.Inverse(m_localRotation) * (q - m_localPosition);
            return new Vector3(Div(q.x, m_localScale.x), Div(q.y, m_localScale.y), Div(q.z, m_localScale.z));
        }
        static float Div(float a, float b) => b == 0 ? 0 : a / b;


        public Transform parent { get => m_parent; set => SetParent(value, true); }
        public Transform root => m_parent != null ? m_parent.root : this;
        public int childCount => m_children.Count;
        public Transform GetChild(int i) => m_children[i];
        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == m_parent) return;
            bool was = gameObject.activeInHierarchy;
            bool wasRoot = m_parent == null;
            SetParentInternal(p, worldPositionStays);
            if (wasRoot != (m_parent == null)) { if (m_parent == null) Host.AddToScene(gameObject); else Host.RemoveRoot(gameObject); }
            Host.ActiveChanged(gameObject, was);
        }

        internal void SetParentInternal(Transform p, bool worldPositionStays)
        {
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            m_parent?.m_children.Remove(this);
            m_parent = p;
            p?.m_children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                var ps = p != null ? p.lossyScale : Vector3.one;
                m_localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
        }

        /// <summary>
        /// A root always gives 0 here and SetSiblingIndex leaves roots alone, while Unity orders
        /// root objects within their scene.
        /// </summary>
        public int GetSiblingIndex() => m_parent != null ? m_parent.m_children.IndexOf(this) : 0;
        public void SetSiblingIndex(int i)
        {
            if (m_parent == null) return;
            m_parent.m_children.Remove(this);
            m_parent.m_children.Insert(Mathf.Clamp(i, 0, m_parent.m_children.Count), this);
        }
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
        public bool IsChildOf(Transform p) { for (var t = this; t != null; t = t.m_parent) if (t == p) return true; return false; }

        public Transform Find(string path)
        {
            var t = this;
            foreach (var part in path.Split('/'))
            {
                Transform next = null;
                foreach (var c in t.m_children) if (c.name == part && !c.m_destroyed) { next = c; break; }
                if (next == null) return null;
                t = next;
            }
            return t;
        }

        public IEnumerator GetEnumerator() => m_children.ToArray().GetEnumerator();

        internal void Collect<T>(List<T> into, bool includeInactive)
        {
            if (!includeInactive && !gameObject.m_active) return;
            foreach (var c in gameObject.m_components) if (!c.m_destroyed && c is T t) into.Add(t);
            foreach (var ch in m_children.ToArray()) ch.Collect(into, includeInactive);
        }
        public new T GetComponentInChildren<T>(bool includeInactive = false)
        {
            var l = GetComponentsInChildren<T>(includeInactive);
            return l.Length > 0 ? l[0] : default;
        }
        public new T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var l = new List<T>();
            if (includeInactive || gameObject.activeInHierarchy || gameObject.m_isAsset) Collect(l, includeInactive);
            return l.ToArray();
        }
        public new T GetComponentInParent<T>()
        {
            // Walks this transform and then its parents without checking activity, unlike Unity's
            // default GetComponentInParent, which skips inactive objects.
            for (var t = this; t != null; t = t.m_parent)
            {
                var c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }
    }

    public class RectTransform : Transform
    {
        [SerializeField] internal Vector2 m_sizeDelta = new Vector2(100, 100);
        [SerializeField] internal Vector2 m_pivot = new Vector2(0.5f, 0.5f);
        [SerializeField] internal Vector2 m_anchorMin = new Vector2(0.5f, 0.5f);
        [SerializeField] internal Vector2 m_anchorMax = new Vector2(0.5f, 0.5f);

        public Vector2 anchoredPosition { get => new Vector2(m_localPosition.x, m_localPosition.y); set => m_localPosition = new Vector3(value.x, value.y, m_localPosition.z); }
        public Vector2 sizeDelta { get => m_sizeDelta; set => m_sizeDelta = value; }
        public Vector2 pivot { get => m_pivot; set => m_pivot = value; }
        public Vector2 anchorMin { get => m_anchorMin; set => m_anchorMin = value; }
        public Vector2 anchorMax { get => m_anchorMax; set => m_anchorMax = value; }
        /// <summary>
        /// Anchors are stored but never used: rect, anchoredPosition and the offsets come from
        /// sizeDelta, pivot and localPosition alone, unlike Unity, where stretched anchors add
        /// parent size to rect and anchoredPosition is measured from the anchor point.
        /// </summary>
        public Rect rect => new Rect(-m_pivot.x * m_sizeDelta.x, -m_pivot.y * m_sizeDelta.y, m_sizeDelta.x, m_sizeDelta.y);
        public Vector2 offsetMin
        {
            get => anchoredPosition - Vector2.Scale(m_sizeDelta, m_pivot);
            set { var max = offsetMax; m_sizeDelta = max - value; anchoredPosition = value + Vector2.Scale(m_sizeDelta, m_pivot); }
        }
        public Vector2 offsetMax
        {
            get => anchoredPosition + Vector2.Scale(m_sizeDelta, Vector2.one - m_pivot);
            set { var min = offsetMin; m_sizeDelta = value - min; anchoredPosition = min + Vector2.Scale(m_sizeDelta, m_pivot); }
        }
    }
}
