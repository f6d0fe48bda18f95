// Stand-in for the Unity engine (UnityEngine.Events): runtime listener lists that Invoke calls in order.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        // Runtime listeners are kept outside the event's fields, so a copy made by Instantiate starts
        // without them, as in Unity.
        private static readonly ConditionalWeakTable<UnityEventBase, List<Delegate>> s_Calls = new ConditionalWeakTable<UnityEventBase, List<Delegate>>();

        protected List<Delegate> Calls => s_Calls.GetOrCreateValue(this);
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Calls.Add(call);

        // A listener added while the event runs is called from the next Invoke on.
        public void Invoke()
        {
            foreach (UnityAction call in Calls.ToArray()) call();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Calls.Add(call);

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in Calls.ToArray()) call(arg0);
        }
    }
}
