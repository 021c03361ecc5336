// Stand-in for UnityEngine.MonoBehaviour and its yield instructions: coroutines and Invoke run on the host loop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_predicate;
        public WaitUntil(Func<bool> predicate) { m_predicate = predicate; }
        public override bool keepWaiting => !m_predicate();
    }

    /// <summary>A running coroutine: a stack of enumerators and what the top one waits for.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_owner;
        internal IEnumerator m_routine;
        internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        internal bool m_done;
        internal object m_wait;
        internal float m_until;
        internal int m_frame = -1;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_awoken, m_started, m_enabledCalled;
        internal readonly List<Coroutine> m_coroutines = new List<Coroutine>();
        internal readonly List<(string method, float time)> m_invokes = new List<(string, float)>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) return null;
            var co = new Coroutine { m_owner = this, m_routine = routine };
            co.m_stack.Push(routine);
            m_coroutines.Add(co);
            Host.Advance(co);
            return co;
        }

        public void StopCoroutine(IEnumerator routine)
        {
            // Only an enumerator is matched here; Unity also stops a coroutine by its Coroutine
            // handle or by method name, overloads this stub lacks.
            foreach (var co in m_coroutines) if (co.m_routine == routine) co.m_done = true;
        }
        public void StopAllCoroutines() { foreach (var co in m_coroutines) co.m_done = true; }

        public void Invoke(string method, float time) => m_invokes.Add((method, Time.time + time));
        public void CancelInvoke() => m_invokes.Clear();
        public void CancelInvoke(string method) => m_invokes.RemoveAll(i => i.method == method);

        public static void print(object message) => Debug.Log(message);
    }
}
