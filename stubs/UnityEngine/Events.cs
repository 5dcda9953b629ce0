// Stands in for Unity's UnityEngine.Events (UnityEvent, UnityAction): listeners kept in a plain list.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>
    /// Shared list of listeners. It is a plain field so Instantiate's deep copy clones it and
    /// rebinds delegates whose target is inside the copied tree (inspector-joined handlers).
    /// </summary>
    [Serializable]
    public abstract class UnityEventBase
    {
        private List<Delegate> m_Calls = new List<Delegate>();

        protected void AddCall(Delegate call)
        {
            if (call != null)
            {
                m_Calls.Add(call);
            }
        }

        protected void RemoveCall(Delegate call)
        {
            // As Unity: every runtime listener with the same target and method goes.
            m_Calls.RemoveAll(c => c.Equals(call));
        }

        public void RemoveAllListeners()
        {
            m_Calls.Clear();
        }

        /// <summary>
        /// The listeners at the time of the call: adding or removing during Invoke changes the
        /// next Invoke only. As Unity, a listener whose target is a destroyed object is skipped.
        /// </summary>
        protected Delegate[] GetCalls()
        {
            return m_Calls.FindAll(c => !(c.Target is Object target) || target).ToArray();
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call)
        {
            AddCall(call);
        }

        public void RemoveListener(UnityAction call)
        {
            RemoveCall(call);
        }

        public void Invoke()
        {
            foreach (var call in GetCalls())
            {
                ((UnityAction) call)();
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call)
        {
            AddCall(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (var call in GetCalls())
            {
                ((UnityAction<T0>) call)(arg0);
            }
        }
    }
}
