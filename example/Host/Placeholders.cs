// Unity's scene and prefab data, as far as the game's code needs it: sets serialized fields by reflection and fills the
// references that the missing art would hold with blank placeholders.
using System;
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

        static readonly Dictionary<Component, int> arrayLengths = new Dictionary<Component, int>();

        internal static void NewScene() { scene.Clear(); arrayLengths.Clear(); }

        // The scene holds this many objects in each array of object references of the component.
        public static T Arrays<T>(this T c, int length) where T : Component { arrayLengths[c] = length; return c; }

        // The named arrays of object references hold this many placeholders.
        public static T Slots<T>(this T c, int length, params string[] fields) where T : Component
        {
            foreach (string field in fields)
                for (Type t = c.GetType(); t != null; t = t.BaseType)
                    if (t.GetField(field, Fields) is FieldInfo f) { f.SetValue(c, PlaceholderArray(f, c.gameObject, length, 0)); break; }
            return c;
        }

        // An object with this many blank, hidden children (rows of stars, boards of an animation).
        public static T Children<T>(this T c, int count) where T : Component
        {
            for (int i = 0; i < count; i++) New(typeof(Transform), c.name + i, c.gameObject).SetActive(false);
            return c;
        }

        // Fills the references of the scene objects made so far (after all are made, so that they find each other).
        internal static void FillScene()
        {
            var done = new HashSet<GameObject>();
            foreach (Component c in scene.ToArray())
                if (done.Add(c.gameObject)) FillAll(c.gameObject, 0, arrayLengths.TryGetValue(c, out int n) ? n : 0);
        }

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
        // fill false: the component's own references are left as set up; arrays as in Fill.
        public static T Prefab<T>(string name, Action<T> setup = null, bool fill = true, int arrays = 0) where T : Component =>
            (T)Prefab(typeof(T), name, c => setup?.Invoke((T)c), fill ? 0 : -1, arrays);

        static Component Prefab(Type type, string name, Action<Component> setup, int depth, int arrays = 0)
        {
            Component c = null;
            List<Component> outer = scene;
            scene = new List<Component>();
            UnityHost.Build(() =>
            {
                GameObject go = New(type, name, null);
                c = go.GetComponent(type) ?? go.AddComponent(type);
                setup?.Invoke(c);
                if (depth >= 0) FillAll(go, depth, arrays);
                UnityHost.Prefab(go);
            });
            scene = outer;
            return c;
        }

        // The prefab that references of its type get (instead of a blank one).
        public static void UsePrefab(Component prefab) => prefabs[prefab.GetType()] = prefab;

        // Fills the game's components of the object (the one added and those it requires).
        static void FillAll(GameObject go, int depth, int arrays = 0)
        {
            foreach (Component c in go.GetComponentsInChildren<Component>(true))
                if (c.gameObject == go && c.GetType().Assembly == GameAssembly) Fill(c, go, depth, arrays);
        }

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
                            v = Art(owner.GetComponent(t) ?? owner.AddComponent(t));
                        else v = Placeholder(t, owner, f.Name.TrimStart('_'), depth);
                    }
                    else if (t.Assembly == GameAssembly && t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract)
                    {
                        v = v ?? Activator.CreateInstance(t, true);
                        Fill(v, owner, depth + 1);
                    }
                    else if (v != null || t.IsValueType) continue;
                    else if (t == typeof(string)) v = "";
                    else if (t.IsArray) v = PlaceholderArray(f, owner, typeof(UnityEngine.Object).IsAssignableFrom(t.GetElementType()) ? arrays : 0, depth);
                    else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) v = Activator.CreateInstance(t);
                    else continue;
                    f.SetValue(target, v);
                }
        }

        static Array PlaceholderArray(FieldInfo f, GameObject owner, int length, int depth)
        {
            Type e = f.FieldType.GetElementType();
            var a = Array.CreateInstance(e, length);
            for (int i = 0; i < length; i++) a.SetValue(Placeholder(e, owner, f.Name.TrimStart('_') + i, depth), i);
            return a;
        }

        // A control whose change (a button's click) calls the target's method, as the scene wires it: with the scene's
        // argument, else the control itself where the method takes it. The control shows its art.
        public static T Wired<T>(this T control, UnityEngine.Object target, string method, object argument = null) where T : UnityEngine.UI.Selectable
        {
            UnityEngine.Events.UnityEventBase e = control switch
            {
                UnityEngine.UI.Button b => b.onClick,
                UnityEngine.UI.Toggle t => t.onValueChanged,
                UnityEngine.UI.Slider s => s.onValueChanged,
                UnityEngine.UI.InputField f => f.onEndEdit,
                _ => ((UnityEngine.UI.Dropdown)(UnityEngine.UI.Selectable)control).onValueChanged,
            };
            if (argument == null && target.GetType().GetMethod(method)?.GetParameters() is { Length: 1 } p && p[0].ParameterType.IsInstanceOfType(control))
                argument = control;
            UnityHost.Wire(e, target, method, argument);
            return (T)Art(control);
        }

        // A renderer draws with a blank material, a mesh filter holds a blank mesh, a button or other control shows an
        // image on its object, as the editor makes them.
        public static Component Art(Component c)
        {
            if (c is UnityEngine.UI.Selectable && !c.GetComponent<UnityEngine.UI.Image>()) c.gameObject.AddComponent<UnityEngine.UI.Image>();
            if (c is Renderer r && !r.sharedMaterial) r.sharedMaterial = (Material)Placeholder(typeof(Material), null, c.name, 0);
            if (c is MeshFilter m && !m.sharedMesh) m.sharedMesh = new Mesh { name = c.name };
            return c;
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
                if (t == typeof(Material)) return new Material((Shader)null) { name = name, mainTexture = new Texture2D(1, 1) };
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
            if (!game) return Art(comp);
            // The game's own components stand in for objects the scene holds inactive until the code shows them (a label
            // shows with its panel); each reference gets its own.
            if (!(comp is UI.Localized)) go.SetActive(false);
            FillAll(go, depth + 1);
            return comp;
        }
    }
}
