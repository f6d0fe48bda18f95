// Stand-in for the Unity engine (UnityEngine.Events): runtime listener lists that Invoke calls in order.
using System;
using System.Collections.Immutable;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        // Immutable, so listeners added or removed while the event runs take effect on the next Invoke.
        protected ImmutableList<Delegate> m_Calls = ImmutableList<Delegate>.Empty;

        public void RemoveAllListeners() => m_Calls = ImmutableList<Delegate>.Empty;
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => m_Calls = m_Calls.Add(call);
        public void RemoveListener(UnityAction call) => m_Calls = m_Calls.Remove(call);

        public void Invoke()
        {
            foreach (UnityAction call in m_Calls) call();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => m_Calls = m_Calls.Add(call);
        public void RemoveListener(UnityAction<T0> call) => m_Calls = m_Calls.Remove(call);

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in m_Calls) call(arg0);
        }
    }
}
