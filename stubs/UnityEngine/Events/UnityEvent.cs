// Stand-in for Unity's UnityEngine.Events.UnityEvent family (headless engine, see DESIGN.md).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        /// <summary>
        /// Only listeners added at run time are kept, while Unity's UnityEvent also invokes the
        /// persistent listeners serialized with it.
        /// </summary>
        [NonSerialized] private List<Delegate> m_calls;

        protected List<Delegate> Calls
        {
            get { return m_calls ?? (m_calls = new List<Delegate>()); }
        }

        public void RemoveAllListeners()
        {
            Calls.Clear();
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { Calls.Add(call); }

        public void RemoveListener(UnityAction call) { Calls.Remove(call); }

        public void Invoke()
        {
            foreach (UnityAction call in Calls.ToArray())
            {
                call();
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { Calls.Add(call); }

        public void RemoveListener(UnityAction<T0> call) { Calls.Remove(call); }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in Calls.ToArray())
            {
                call(arg0);
            }
        }
    }
}
