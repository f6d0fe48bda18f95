// Stand-in for the Unity engine (UnityEngine.Events): the scene's persistent calls, then runtime listener lists, that
// Invoke calls in order.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    // A call the scene wires: the target's method, with the scene's argument (an Object, int, float, string or bool) or
    // none (then the event's argument if the method takes one, else no parameters).
    [Serializable]
    internal class PersistentCall
    {
        public Object target;
        public string methodName;
        public object argument;

        internal (MethodInfo, object[]) Bind(Type eventType, object eventArgument)
        {
            Type type = target.GetType();
            if (argument != null) return (Find(type, argument.GetType()), new[] { argument });
            MethodInfo m = eventType == null ? null : Find(type, eventType);
            return m != null ? (m, new[] { eventArgument }) : (Find(type), Array.Empty<object>());
        }

        // By name, public or non-public, on the target's type or a base type.
        MethodInfo Find(Type type, params Type[] parameters)
        {
            for (; type != null; type = type.BaseType)
            {
                MethodInfo m = type.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, parameters, null);
                if (m != null) return m;
            }
            return null;
        }

        // A call whose target is destroyed is skipped.
        internal void Invoke(Type eventType, object eventArgument)
        {
            if (target == null) return;
            var (m, args) = Bind(eventType, eventArgument);
            m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
        }
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        // Persistent calls are serialized, so Instantiate copies them pointing into the clone.
        [SerializeField] private List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        // Runtime listeners are kept outside the event's fields, so a copy made by Instantiate starts
        // without them, as in Unity.
        private static readonly ConditionalWeakTable<UnityEventBase, List<Delegate>> s_Calls = new ConditionalWeakTable<UnityEventBase, List<Delegate>>();

        protected List<Delegate> Calls => s_Calls.GetOrCreateValue(this);

        // The event's argument type (null for none).
        internal virtual Type ArgumentType => null;

        internal void AddPersistentCall(Object target, string method, object argument)
        {
            if (!(argument == null || argument is Object || argument is int || argument is float || argument is string || argument is bool))
                throw new ArgumentException($"A persistent call's argument is an Object, int, float, string or bool, not {argument.GetType()}.");
            var call = new PersistentCall { target = target, methodName = method, argument = argument };
            if (call.Bind(ArgumentType, null).Item1 == null)
                throw new ArgumentException($"{target.GetType()} has no method {method} for this call.");
            m_PersistentCalls.Add(call);
        }

        internal void InvokePersistent(object arg0)
        {
            foreach (PersistentCall call in m_PersistentCalls.ToArray()) call.Invoke(ArgumentType, arg0);
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Calls.Add(call);

        // A listener added while the event runs is called from the next Invoke on.
        public void Invoke()
        {
            InvokePersistent(null);
            foreach (UnityAction call in Calls.ToArray()) call();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        internal override Type ArgumentType => typeof(T0);

        public void AddListener(UnityAction<T0> call) => Calls.Add(call);

        public void Invoke(T0 arg0)
        {
            InvokePersistent(arg0);
            foreach (UnityAction<T0> call in Calls.ToArray()) call(arg0);
        }
    }
}
