// Stand-in for UnityEngine.Events.UnityEvent, UnityEvent<T> and the UnityAction delegates.
// Listeners sit in a plain list field (not a delegate field), so Instantiate copies them and points
// a listener whose target lies inside the copied hierarchy at the copy, as Unity does with inspector-wired calls.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] List<Delegate> m_Calls = new List<Delegate>();

        protected void Add(Delegate call) { if (call != null) m_Calls.Add(call); }

        /// <summary>
        /// Clears every listener; Unity's RemoveAllListeners keeps the inspector-wired (persistent)
        /// ones.
        /// </summary>
        public void RemoveAllListeners() => m_Calls.Clear();

        /// <summary>The listeners as they stand when Invoke starts (one added or removed meanwhile does not change this call).</summary>
        protected Delegate[] Calls() => m_Calls.ToArray();
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);

        public void Invoke()
        {
            foreach (var d in Calls()) ((UnityAction)d)();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);

        public void Invoke(T0 arg0)
        {
            foreach (var d in Calls()) ((UnityAction<T0>)d)(arg0);
        }
    }
}
