// Stand-in for the Unity engine: the part only the host program and the tests use (no Unity counterpart). It runs
// frames, registers scenes, asset bundles and resources, wires events, sets input and the data folder, maps host
// names, receives the log and is told of the game's quit.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class UnityHost
    {
        static readonly object logLock = new object();

        // Set by Application.Quit: the host stops running frames.
        public static bool QuitRequested { get; set; }

        // Frames: a fixed step in seconds (scaled by Time.timeScale for game time).
        public static float FrameTime { get; set; } = 1f / 60f;
        public static void Frame() => Engine.Frame(FrameTime, FrameTime);
        public static void Frames(int count) { for (int i = 0; i < count; i++) Frame(); }

        // Creates objects with Awake/OnEnable held back until build returns, as Unity loads a scene or prefab whole.
        public static void Build(Action build) => Engine.Build(build);

        // Turns a root object into a prefab: outside every scene, never woken, updated or found; Instantiate copies it.
        public static GameObject Prefab(GameObject root)
        {
            root.asset = true;
            root.scene = null;
            Engine.RefreshTree(root);
            return root;
        }

        // The builder creates the scene's root objects when SceneManager loads that name.
        public static void RegisterScene(string name, Action build) => SceneManager.builders[name] = build;

        public static TextAsset TextAsset(string name, byte[] bytes) => new TextAsset { name = name, data = bytes };

        // AssetBundle.LoadFromFile(path) finds these assets, named by their lower-case names.
        public static void RegisterBundle(string path, params Object[] assets)
        {
            var d = new Dictionary<string, Object>();
            foreach (Object a in assets) d[a.name.ToLowerInvariant()] = a;
            AssetBundle.registry[AssetBundle.Key(path)] = d;
        }

        public static void RegisterResource(string path, Object asset) => Resources.registry[path] = asset;

        // The scene's own wiring: a persistent call of the event to the target's method (public or not), with the scene's
        // argument (an Object, int, float, string or bool) or none (then the event's argument if the method takes one,
        // else no parameters). Kept in the event's serialized data, so Instantiate copies it pointing into the clone;
        // Invoke calls it before the runtime listeners. Throws if the target has no such method.
        public static void Wire(UnityEventBase e, Object target, string method, object argument = null) => e.AddPersistentCall(target, method, argument);

        // Input: a change shows in GetKeyDown/GetKeyUp during the next frame.
        public static void SetKey(KeyCode key, bool pressed) => Input.Set(key, pressed);
        public static void SetAxis(string name, float value) => Input.axes[name] = value;

        // Root of Application's paths and of the PlayerPrefs file.
        public static string DataFolder { get => Application.root; set => Application.root = value; }
        public static bool IsEditor { get => Application.isEditor; set => Application.isEditor = value; }

        // Rewrites the host of http URLs: name (a host, or host:port) -> "host:port" (also set by GAME_HOST_MAP=name=host:port,...).
        public static void MapHost(string name, string hostAndPort) => Web.hosts[name] = hostAndPort;

        // Debug output: (type, text) with type Log, Warning, Error or Exception; also written to the console.
        public static event Action<string, string> LogReceived;
        public static bool LogToConsole { get; set; } = true;

        internal static void Write(string type, object message)
        {
            string text = message?.ToString() ?? "Null";
            lock (logLock)
            {
                if (LogToConsole) Console.WriteLine(type == "Log" ? text : $"{type}: {text}");
                LogReceived?.Invoke(type, text);
            }
        }
    }
}
