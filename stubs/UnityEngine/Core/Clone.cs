// Stand-in for the Unity engine (UnityEngine): Instantiate, a clone of the serialized state of a hierarchy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        static readonly object Skip = new object();
        internal const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static bool Standin(Type t) => t.Assembly == typeof(Object).Assembly;

        // Unity's rules: public fields that are not [NonSerialized], and [SerializeField] ones; never static, const or readonly.
        internal static bool IsSerialized(FieldInfo f) =>
            !f.IsInitOnly && !f.IsLiteral && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), false));

        internal static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || (t.IsValueType && Standin(t))) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
            if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && IsSerializableType(t.GetGenericArguments()[0]);
            return !t.IsAbstract && !t.IsInterface && t.IsDefined(typeof(SerializableAttribute), false)
                && t.Assembly != typeof(object).Assembly && !typeof(Delegate).IsAssignableFrom(t);
        }

        internal static T Instantiate<T>(T original, Vector3? position = null, Quaternion? rotation = null) where T : Object
        {
            if (!Object.Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject root = (original as GameObject) ?? (original as Component)?.go;
            if (root == null)
            {
                Object copy = original.ShallowCopy();
                copy.name = original.name + "(Clone)";
                return (T)copy;
            }
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component, Component)>();
            GameObject clone = null;
            Engine.Build(() =>
            {
                clone = Make(root, null, map, pairs);
                clone.name = root.name + "(Clone)";
                if (position.HasValue) { clone.transform.lp = position.Value; clone.transform.lr = rotation.Value; }
                foreach (var (s, d) in pairs) CopyFields(s, d, map);
            });
            return (T)map[original];
        }

        // The structure first (objects, transforms, component instances), so references can be remapped.
        static GameObject Make(GameObject src, Transform parent, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var g = new GameObject(src.name, src.transform is RectTransform ? new[] { typeof(RectTransform) } : null);
            g._active = src._active;
            g.layer = src.layer;
            g.tag = src.tag;
            map[src] = g;
            Transform st = src.transform, t = g.transform;
            map[st] = t;
            pairs.Add((st, t));
            t.lp = st.lp; t.lr = st.lr; t.ls = st.ls;
            if (parent != null) { t._parent = parent; parent.children.Add(t); }
            for (int i = 1; i < src.comps.Count; i++)
            {
                Component c = src.comps[i];
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                map[c] = n;
                pairs.Add((c, n));
            }
            foreach (Transform child in st.children) Make(child.go, t, map, pairs);
            for (int i = 1; i < src.comps.Count; i++) g.Attach((Component)map[src.comps[i]]);
            return g;
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            for (Type k = src.GetType(); k != null && k != typeof(object) && k != typeof(Component) && k != typeof(Transform); k = k.BaseType)
            {
                if (k == typeof(Behaviour)) { ((Behaviour)dst)._enabled = ((Behaviour)src)._enabled; continue; }
                bool standin = Standin(k);
                foreach (FieldInfo f in k.GetFields(Fields))
                {
                    if (!standin && (!IsSerialized(f) || !IsSerializableType(f.FieldType))) continue;
                    object v = Copy(f.GetValue(src), map, standin);
                    if (v != Skip) f.SetValue(dst, v);
                }
            }
        }

        // Serialized values are copied deeply; references into the cloned hierarchy point to the clone.
        static object Copy(object v, Dictionary<Object, Object> map, bool standin)
        {
            // A null field stays null and a value keeps its runtime type here. Without
            // [SerializeReference], Unity's serializer instead gives a plain serializable class
            // field a new instance of its declared type.
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out Object m) ? m : o;
            if (v is Delegate d) return Delegate.Combine(Array.ConvertAll(d.GetInvocationList(), x =>
                x.Target is Object t && map.TryGetValue(t, out Object mt) ? Delegate.CreateDelegate(x.GetType(), mt, x.Method) : x));
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || (t.IsValueType && Standin(t))) return v;
            if (t.IsArray)
            {
                var a = (Array)v;
                Array r = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) r.SetValue(Copy(a.GetValue(i), map, standin), i);
                return r;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var r = (IList)Activator.CreateInstance(t);
                foreach (object e in (IList)v) r.Add(Copy(e, map, standin));
                return r;
            }
            if (t.IsValueType || IsSerializableType(t) || (standin && Standin(t)))
            {
                object r = t.IsValueType || t.GetConstructor(Fields, Type.EmptyTypes) == null ? RuntimeHelpers.GetUninitializedObject(t) : Activator.CreateInstance(t, true);
                CopyFields(v, r, map);
                return r;
            }
            return standin ? v : Skip;
        }
    }
}
