// Stand-in for the Unity engine (UnityEngine): the player loop (messages, start, update, deferred destroy), coroutines and Time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Time
    {
        internal static int frame;
        public static int frameCount => frame;
        internal static double realtime;
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float timeSinceLevelLoad { get; internal set; }
        public static float timeScale { get; set; } = 1f;
        /// <summary>
        /// This advances only in Frame, by the step it is given; in Unity it is read from the real
        /// clock and moves within a frame.
        /// </summary>
        public static float realtimeSinceStartup => (float)realtime;
        public static double realtimeSinceStartupAsDouble => realtime;
    }

    public sealed class Coroutine
    {
        internal Coroutine() { }
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal int frame;
        internal float until;
        internal bool done;
    }

    public sealed class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame { }

    // Polled once per frame through keepWaiting, as a nested enumerator.
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    // Unscaled time: it elapses while Time.timeScale is 0.
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float seconds;
        double until = -1;
        public WaitForSecondsRealtime(float time) { seconds = time; }
        public override bool keepWaiting
        {
            get
            {
                if (until < 0) until = Time.realtime + seconds;
                if (Time.realtime < until) return true;
                until = -1;
                return false;
            }
        }
    }

    public class AsyncOperation
    {
        Action<AsyncOperation> _completed;
        public bool isDone { get; private set; }

        // A handler added after completion runs at once.
        public event Action<AsyncOperation> completed
        {
            add { if (isDone) value(this); else _completed += value; }
            remove { _completed -= value; }
        }

        internal void Complete()
        {
            isDone = true;
            try { _completed?.Invoke(this); } catch (Exception e) { Debug.LogException(e); }
        }
    }

    internal static class Engine
    {
        internal static readonly HashSet<GameObject> objects = new HashSet<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Object> toDestroy = new List<Object>();
        internal static readonly List<Func<bool>> pollers = new List<Func<bool>>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Behaviour> pendingRefresh = new List<Behaviour>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        static int suspend;

        // Runs build with Awake/OnEnable held back until it returns, as a scene or prefab is built whole.
        internal static void Build(Action build)
        {
            suspend++;
            try { build(); }
            finally
            {
                if (--suspend == 0)
                {
                    Behaviour[] list = pendingRefresh.ToArray();
                    pendingRefresh.Clear();
                    foreach (Behaviour b in list) Refresh(b);
                }
            }
        }

        // Message lookup on the runtime type, non-public, inherited and overridden methods included.
        static MethodInfo Message(Type type, string name)
        {
            if (messages.TryGetValue((type, name), out MethodInfo m)) return m;
            for (Type k = type; m == null && k != null && k != typeof(MonoBehaviour); k = k.BaseType)
                m = k.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            return messages[(type, name)] = m;
        }

        internal static object Send(MonoBehaviour b, string name)
        {
            MethodInfo m = Message(b.GetType(), name);
            if (m == null) return null;
            try { return m.Invoke(b, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            return null;
        }

        // Brings a behaviour's Awake/OnEnable/OnDisable state in line with its object's state.
        internal static void Refresh(Behaviour b)
        {
            if (suspend > 0) { pendingRefresh.Add(b); return; }
            if (b.destroyed || b.go == null || b.go.destroyed) return;
            var mb = b as MonoBehaviour;
            bool active = b.go.activeInHierarchy;
            if (active && !b.awoken)
            {
                b.awoken = true;
                if (mb != null) Send(mb, "Awake");
                if (b.destroyed) return;
                active = b.go.activeInHierarchy;
            }
            bool on = active && b._enabled;
            if (on && !b.onEnabled) { b.onEnabled = true; b.Enabled(); if (mb != null) Send(mb, "OnEnable"); }
            else if (!on) Off(b);
            if (!active && mb != null) StopCoroutines(mb);
        }

        static void Off(Behaviour b)
        {
            if (!b.onEnabled) return;
            b.onEnabled = false;
            if (b is MonoBehaviour m) Send(m, "OnDisable");
        }

        internal static void RefreshTree(GameObject g)
        {
            foreach (Component c in g.comps.ToArray()) if (c is Behaviour b) Refresh(b);
            foreach (Transform t in g.transform.children.ToArray()) RefreshTree(t.go);
        }

        internal static IEnumerable<Object> Find(Type type, bool includeInactive)
        {
            foreach (GameObject g in new List<GameObject>(objects))
            {
                if (g.destroyed || (includeInactive ? g.rootScene == null : !g.activeInHierarchy)) continue;
                if (type.IsInstanceOfType(g)) yield return g;
                foreach (Component c in g.comps) if (type.IsInstanceOfType(c)) yield return c;
            }
        }

        static void Tree(GameObject g, List<GameObject> list)
        {
            list.Add(g);
            foreach (Transform t in g.transform.children) Tree(t.go, list);
        }

        // OnDisable on the whole object first, then OnDestroy on what had woken.
        internal static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is Transform) { Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead."); return; }
            var comps = new List<Component>();
            var gos = new List<GameObject>();
            if (o is GameObject go) { Tree(go, gos); foreach (GameObject g in gos) comps.AddRange(g.comps); }
            else if (o is Component c) comps.Add(c);
            foreach (Component c in comps) if (c is Behaviour b) Off(b);
            foreach (Component c in comps)
            {
                if (c is MonoBehaviour m) { StopCoroutines(m); if (m.awoken) Send(m, "OnDestroy"); }
                c.destroyed = true;
            }
            if (o is Component oc) oc.go.comps.Remove(oc);
            foreach (GameObject g in gos) { g.destroyed = true; objects.Remove(g); }
            if (gos.Count > 0) gos[0].transform._parent?.children.Remove(gos[0].transform);
            o.destroyed = true;
        }

        // OnDisable on a whole object, as a scene unload does to all of its objects before their OnDestroy.
        internal static void Disable(GameObject go)
        {
            var gos = new List<GameObject>();
            Tree(go, gos);
            foreach (GameObject g in gos)
                foreach (Component c in g.comps.ToArray()) if (c is Behaviour b) Off(b);
        }

        internal static void DestroyPending()
        {
            while (toDestroy.Count > 0)
            {
                Object[] list = toDestroy.ToArray();
                toDestroy.Clear();
                foreach (Object o in list) DestroyNow(o);
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!owner.go.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{owner.name}' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in coroutines) if (co.owner == (object)owner) co.done = true;
        }

        // Runs the coroutine to its next wait; nested enumerators run in place and resume their caller when done.
        static void Step(Coroutine co)
        {
            while (!co.done)
            {
                IEnumerator e = co.stack.Peek();
                bool more;
                try { more = e.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); co.done = true; return; }
                if (co.done) return;
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) { co.done = true; return; }
                    continue;
                }
                object y = e.Current;
                if (y is IEnumerator sub) { co.stack.Push(sub); continue; }
                co.wait = y;
                co.frame = Time.frame;
                if (y is WaitForSeconds w) co.until = Time.time + w.seconds;
                return;
            }
        }

        static bool Ready(Coroutine co, bool endOfFrame)
        {
            if (co.wait is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame || co.frame >= Time.frame) return false;
            switch (co.wait)
            {
                case WaitForSeconds _: return Time.time >= co.until;
                case Coroutine c: return c.done;
                case AsyncOperation a: return a.isDone;
                default: return true;
            }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            int n = coroutines.Count;
            for (int i = 0; i < n; i++)
            {
                Coroutine co = coroutines[i];
                if (!co.done && Ready(co, endOfFrame)) Step(co);
            }
            coroutines.RemoveAll(c => c.done);
        }

        static void Each(string message, bool startedOnly = true)
        {
            int n = behaviours.Count;
            for (int i = 0; i < n; i++)
            {
                MonoBehaviour b = behaviours[i];
                if (!b.destroyed && b.onEnabled && (b.started || !startedOnly)) Send(b, message);
            }
        }

        // One frame: web requests and scene loads complete, Start, Update, coroutines, LateUpdate, OnGUI,
        // end-of-frame coroutines, then the deferred destroys.
        internal static void Frame(float step, double realStep)
        {
            Time.frame++;
            Time.unscaledDeltaTime = step;
            // There is no maximumDeltaTime cap here; Unity clamps the step, by default to a third
            // of a second.
            Time.deltaTime = step * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.unscaledTime += step;
            Time.timeSinceLevelLoad += Time.deltaTime;
            Time.realtime += realStep;
            pollers.RemoveAll(p => p());
            SceneManager.ProcessPending();
            for (int i = 0; i < behaviours.Count; i++)
            {
                MonoBehaviour b = behaviours[i];
                if (b.destroyed || b.started || !b.onEnabled) continue;
                b.started = true;
                if (Send(b, "Start") is IEnumerator routine) StartCoroutine(b, routine);
            }
            // No FixedUpdate is sent in this stub; Unity's loop runs it at the fixed timestep
            // before Update.
            Each("Update");
            RunCoroutines(false);
            Each("LateUpdate");
            Each("OnGUI");
            RunCoroutines(true);
            Input.EndFrame();
            DestroyPending();
            behaviours.RemoveAll(b => b.destroyed);
        }
    }
}
