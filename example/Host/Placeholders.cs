// Unity's scene and prefab data, as far as the game's code needs it: sets serialized fields by reflection and fills the
// references that the missing art would hold with blank placeholders.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Hull.Unity.Types;
using UnityEngine;

namespace Host
{
    public static class Placeholders
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Assembly GameAssembly = typeof(Client.Game).Assembly;
        static readonly Dictionary<Type, Component> prefabs = new Dictionary<Type, Component>();
        // The game's components of the scene being built: a reference of their type points at them.
        static List<Component> scene = new List<Component>();

        internal static void NewScene() => scene.Clear();

        // Fills the references of the scene objects made so far (after all are made, so that they find each other).
        internal static void FillScene() { foreach (Component c in scene.ToArray()) Fill(c, c.gameObject); }

        // Sets a field, private ones of base classes included, as the scene data would.
        public static T Set<T>(this T target, string field, object value)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(field, Fields);
                if (f != null) { f.SetValue(target, value); return target; }
            }
            throw new MissingFieldException(target.GetType().Name, field);
        }

        // A scene object: a GameObject holding the component, its references filled once the scene is made.
        public static T Add<T>(string name = null, Component parent = null, bool active = true) where T : Component
        {
            GameObject go = New(typeof(T), name ?? typeof(T).Name, parent?.gameObject);
            go.SetActive(active);
            return Add<T>(go);
        }

        public static T Add<T>(GameObject go) where T : Component
        {
            T c = go.GetComponent<T>() ?? go.AddComponent<T>();
            scene.Add(c);
            return c;
        }

        // User interface objects (the game's UI and menus, Unity's UI) have a RectTransform, as do the children of one.
        static GameObject New(Type t, string name, GameObject parent)
        {
            bool ui = t.Namespace != null && (t.Namespace.StartsWith("UI") || t.Namespace.StartsWith("Menu"))
                || typeof(UnityEngine.EventSystems.UIBehaviour).IsAssignableFrom(t) || parent?.transform is RectTransform;
            var go = new GameObject(name, ui ? new[] { typeof(RectTransform) } : null);
            if (parent != null) go.transform.SetParent(parent.transform, false);
            return go;
        }

        // A prefab: an asset outside every scene, its references filled with objects of its own hierarchy.
        public static T Prefab<T>(string name, Action<T> setup = null, bool fill = true) where T : Component =>
            (T)Prefab(typeof(T), name, c => setup?.Invoke((T)c), fill ? 0 : -1);

        // depth -1: the component's own references are left as set up.
        static Component Prefab(Type type, string name, Action<Component> setup, int depth)
        {
            Component c = null;
            List<Component> outer = scene;
            scene = new List<Component>();
            UnityHost.Build(() =>
            {
                GameObject go = New(type, name, null);
                c = go.GetComponent(type) ?? go.AddComponent(type);
                setup?.Invoke(c);
                if (depth >= 0) Fill(c, go, depth);
                UnityHost.Prefab(go);
            });
            scene = outer;
            return c;
        }

        // The prefab that references of its type get (instead of a blank one).
        public static void UsePrefab(Component prefab) => prefabs[prefab.GetType()] = prefab;

        // Fills what the scene data would hold: strings, arrays, lists and serializable classes are never null, and
        // every missing object reference gets a blank placeholder.
        // arrays: the length of the arrays of object references that are filled (by default empty).
        public static void Fill(object target, GameObject owner, int depth = 0, int arrays = 0)
        {
            for (Type k = target.GetType(); k != null && k.Assembly == GameAssembly; k = k.BaseType)
                foreach (FieldInfo f in k.GetFields(Fields))
                {
                    if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false))) continue;
                    Type t = f.FieldType;
                    object v = f.GetValue(target);
                    if (typeof(UnityEngine.Object).IsAssignableFrom(t))
                    {
                        if (v as UnityEngine.Object) continue;
                        if (f.IsDefined(typeof(CacheComponentAttribute), false))
                            v = owner.GetComponent(t) ?? owner.AddComponent(t);
                        else v = Placeholder(t, owner, f.Name.TrimStart('_'), depth);
                    }
                    else if (t.Assembly == GameAssembly && t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract)
                    {
                        v = v ?? Activator.CreateInstance(t, true);
                        Fill(v, owner, depth + 1);
                    }
                    else if (v != null || t.IsValueType) continue;
                    else if (t == typeof(string)) v = "";
                    else if (t.IsArray)
                    {
                        Type e = t.GetElementType();
                        var a = Array.CreateInstance(e, typeof(UnityEngine.Object).IsAssignableFrom(e) ? arrays : 0);
                        for (int i = 0; i < a.Length; i++) a.SetValue(Placeholder(e, owner, f.Name.TrimStart('_') + i, depth), i);
                        v = a;
                    }
                    else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) v = Activator.CreateInstance(t);
                    else continue;
                    f.SetValue(target, v);
                }
        }

        static UnityEngine.Object Placeholder(Type t, GameObject owner, string name, int depth)
        {
            if (t == typeof(GameObject))
            {
                GameObject g = New(t, name, owner);
                return owner == null ? UnityHost.Prefab(g) : g;
            }
            if (!typeof(Component).IsAssignableFrom(t))
            {
                if (t == typeof(Texture2D) || t == typeof(Texture)) return new Texture2D(1, 1) { name = name };
                if (t == typeof(Material)) return new Material((Shader)null) { name = name };
                if (t.IsAbstract || t.GetConstructor(Fields, Type.EmptyTypes) == null) return null;
                var o = (UnityEngine.Object)Activator.CreateInstance(t, true);
                o.name = name;
                return o;
            }
            if (t.IsAbstract || depth > 6) return null;
            bool game = t.Assembly == GameAssembly;
            bool prefab = owner == null || name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0;
            if (prefab)
            {
                if (!prefabs.TryGetValue(t, out Component p) || !p) prefabs[t] = p = Prefab(t, name, null, depth + 1);
                return p;
            }
            if (game && name.IndexOf("template", StringComparison.OrdinalIgnoreCase) < 0)
                foreach (Component c in scene)
                    if (c && t.IsInstanceOfType(c)) return c;
            GameObject go = New(t, name, owner);
            Component comp = go.GetComponent(t) ?? go.AddComponent(t);
            if (!game) return comp;
            // The game's own components stand in for objects the scene holds inactive until the code shows them.
            go.SetActive(false);
            scene.Add(comp);
            Fill(comp, go, depth + 1);
            return comp;
        }

    }
}
