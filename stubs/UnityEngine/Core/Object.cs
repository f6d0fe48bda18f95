// Stand-in for the Unity engine (UnityEngine): the object model (Object, GameObject, components, Transform hierarchy).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string _name;

        public string name
        {
            get => this is Component c ? c.go?._name : _name;
            set { if (this is Component c) c.go._name = value; else _name = value; }
        }

        internal static bool Alive(Object o) => (object)o != null && !o.destroyed;

        // A destroyed object compares equal to null and converts to false.
        public static bool operator ==(Object a, Object b)
        {
            bool an = !Alive(a), bn = !Alive(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => Alive(o);
        public override bool Equals(object other) => (other == null || other is Object) && this == (Object)other;
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => $"{name} ({GetType().FullName})";

        internal Object ShallowCopy() => (Object)MemberwiseClone();

        public static T Instantiate<T>(T original) where T : Object => Cloner.Instantiate(original);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Cloner.Instantiate(original, position, rotation);

        // Takes effect at the end of the frame.
        public static void Destroy(Object obj) { if (Alive(obj)) Engine.toDestroy.Add(obj); }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = (target as GameObject) ?? (target as Component)?.go;
            if (!Alive(go)) return;
            if (go.transform.parent != null) { Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects."); return; }
            go.scene = SceneManager.ddol;
        }

        public static T FindObjectOfType<T>() where T : Object => (T)Engine.Find(typeof(T), false).FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => Engine.Find(typeof(T), false).Cast<T>().ToArray();
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go?.transform;
        public T GetComponent<T>() => go.GetComponent<T>();
        public Component GetComponent(Type type) => go.GetComponent(type);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        internal bool _enabled = true, awoken, started, onEnabled;
        public bool enabled
        {
            get => _enabled;
            set { if (_enabled != value) { _enabled = value; Engine.Refresh(this); } }
        }

        // An engine component's own work when it becomes enabled (a script gets OnEnable instead).
        internal virtual void Enabled() { }
    }

    public class MonoBehaviour : Behaviour
    {
        // Runs the routine up to its first yield before returning.
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>();
        internal bool _active = true, asset;
        internal SceneRec scene;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, null) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Attach(components != null && Array.IndexOf(components, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform());
            scene = SceneManager.active;
            Engine.objects.Add(this);
            if (components != null)
                foreach (Type t in components) AddComponent(t);
        }

        public Transform transform => (Transform)comps[0];
        public GameObject gameObject => this;
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted as a tag in this stub, unlike Unity, which throws for a tag that
        /// is not defined.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public bool activeSelf => _active;
        public bool activeInHierarchy => _active && !asset && (transform._parent == null || transform._parent.go.activeInHierarchy);

        internal SceneRec rootScene
        {
            get { Transform t = transform; while (t._parent != null) t = t._parent; return t.go.scene; }
        }

        public void SetActive(bool value)
        {
            if (_active == value) return;
            _active = value;
            Engine.RefreshTree(this);
        }

        internal void Attach(Component c)
        {
            c.go = this;
            comps.Add(c);
            if (c is MonoBehaviour mb) Engine.behaviours.Add(mb);
            if (c is Behaviour b) Engine.Refresh(b);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        // Adds the components the type requires first; Awake and OnEnable run at once on an active object.
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (rc.m_Type0 != null && GetComponent(rc.m_Type0) == null) AddComponent(rc.m_Type0);
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(transform is RectTransform)) transform.Become(new RectTransform());
                return transform;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            Defaults(c);
            Attach(c);
            return c;
        }

        // As Unity's serializer does for a new component: a serialized field of a serializable class is never null.
        static void Defaults(Component c)
        {
            for (Type k = c.GetType(); !Cloner.Standin(k); k = k.BaseType)
                foreach (var f in k.GetFields(Cloner.Fields))
                {
                    Type t = f.FieldType;
                    if (f.GetValue(c) == null && t.IsClass && !t.IsArray && !t.IsGenericType && t != typeof(string) && !typeof(Object).IsAssignableFrom(t)
                        && Cloner.IsSerialized(f) && Cloner.IsSerializableType(t) && t.GetConstructor(Type.EmptyTypes) != null)
                        f.SetValue(c, Activator.CreateInstance(t));
                }
        }

        public T GetComponent<T>()
        {
            foreach (Component c in comps) if (c is T t) return t;
            return default;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in comps) if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var r = new List<T>();
            Collect(this, r, includeInactive);
            return r.ToArray();
        }

        static void Collect<T>(GameObject g, List<T> r, bool includeInactive)
        {
            if (!includeInactive && !g.activeInHierarchy) return;
            foreach (Component c in g.comps) if (c is T t) r.Add(t);
            foreach (Transform child in g.transform.children) Collect(child.go, r, includeInactive);
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform _parent;
        internal readonly List<Transform> children = new List<Transform>();
        internal Vector3 lp, ls = Vector3.one;
        internal Quaternion lr = Quaternion.identity;

        // Replaces this Transform on its GameObject by t (a RectTransform), keeping hierarchy and TRS.
        internal void Become(Transform t)
        {
            t.lp = lp; t.lr = lr; t.ls = ls; t._parent = _parent; t.go = go;
            t.children.AddRange(children);
            foreach (Transform c in children) c._parent = t;
            if (_parent != null) _parent.children[_parent.children.IndexOf(this)] = t;
            go.comps[0] = t;
            destroyed = true;
        }

        public Transform parent { get => _parent; set => SetParent(value, true); }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        /// <summary>
        /// On a root Transform this and SetAsLastSibling do nothing in this stub, while Unity
        /// reorders the scene's root objects.
        /// </summary>
        public void SetAsFirstSibling() { if (_parent != null) { _parent.children.Remove(this); _parent.children.Insert(0, this); } }
        public void SetAsLastSibling() { if (_parent != null) { _parent.children.Remove(this); _parent.children.Add(this); } }

        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < children.Count; i++) yield return children[i];
        }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == _parent) return;
            for (Transform a = p; a != null; a = a._parent) if (a == this) return;
            Vector3 wp = position, ws = lossyScale;
            Quaternion wr = rotation;
            SceneRec s = go.rootScene;
            _parent?.children.Remove(this);
            _parent = p;
            p?.children.Add(this);
            if (p == null) go.scene = s;
            if (worldPositionStays)
            {
                lr = p == null ? wr : Quaternion.Inverse(p.rotation) * wr;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                ls = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
                lp = p == null ? wp : p.InverseTransformPoint(wp);
            }
            Engine.RefreshTree(go);
        }

        static float Div(float a, float b) => b == 0 ? 0 : a / b;

        public Vector3 localPosition { get => lp; set => lp = value; }
        public Vector3 localScale { get => ls; set => ls = value; }
        public Vector3 localEulerAngles { get => lr.eulerAngles; set => lr = Quaternion.Euler(value); }

        public Vector3 position
        {
            get => _parent == null ? lp : _parent.TransformPoint(lp);
            set => lp = _parent == null ? value : _parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => _parent == null ? lr : _parent.rotation * lr;
            set => lr = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value, Vector3.up); }
        public Vector3 lossyScale => _parent == null ? ls : Vector3.Scale(_parent.lossyScale, ls);

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 v = lr * Vector3.Scale(ls, p) + lp;
            return _parent == null ? v : _parent.TransformPoint(v);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (_parent != null) p = _parent.InverseTransformPoint(p);
            Vector3 v = Quaternion.Inverse(lr) * (p - lp);
            return new Vector3(Div(v.x, ls.x), Div(v.y, ls.y), Div(v.z, ls.z));
        }

        public void LookAt(Vector3 worldPosition)
        {
            Vector3 d = worldPosition - position;
            if (d != Vector3.zero) rotation = Quaternion.LookRotation(d, Vector3.up);
        }

        public void Rotate(Vector3 axis, float angle) => lr = lr * Quaternion.AngleAxis(angle, axis);
    }

    // A data holder: no layout engine. The anchored position is the local position's x and y.
    public sealed class RectTransform : Transform
    {
        Vector2 _sizeDelta, _pivot = new Vector2(0.5f, 0.5f);
        public Vector2 anchoredPosition { get => lp; set => lp = new Vector3(value.x, value.y, lp.z); }
        public Vector2 sizeDelta { get => _sizeDelta; set => _sizeDelta = value; }
        public Vector2 pivot { get => _pivot; set => _pivot = value; }
        public Rect rect => new Rect(-_pivot.x * _sizeDelta.x, -_pivot.y * _sizeDelta.y, _sizeDelta.x, _sizeDelta.y);

        public Vector2 offsetMin
        {
            get => anchoredPosition - Vector2.Scale(_sizeDelta, _pivot);
            set
            {
                Vector2 o = value - offsetMin;
                _sizeDelta -= o;
                anchoredPosition += Vector2.Scale(o, Vector2.one - _pivot);
            }
        }

        public Vector2 offsetMax
        {
            get => anchoredPosition + Vector2.Scale(_sizeDelta, Vector2.one - _pivot);
            set
            {
                Vector2 o = value - offsetMax;
                _sizeDelta += o;
                anchoredPosition += Vector2.Scale(o, _pivot);
            }
        }

        /// <summary>
        /// Empty in this stub, where Unity recomputes the rect from its anchors and parent.
        /// </summary>
        public void ForceUpdateRectTransforms() { }

        // Bottom-left, top-left, top-right, bottom-right.
        public void GetLocalCorners(Vector3[] corners)
        {
            Rect r = rect;
            corners[0] = new Vector3(r.xMin, r.yMin, 0);
            corners[1] = new Vector3(r.xMin, r.yMax, 0);
            corners[2] = new Vector3(r.xMax, r.yMax, 0);
            corners[3] = new Vector3(r.xMax, r.yMin, 0);
        }

        public void GetWorldCorners(Vector3[] corners)
        {
            GetLocalCorners(corners);
            for (int i = 0; i < 4; i++) corners[i] = TransformPoint(corners[i]);
        }
    }
}
