// Stand-in for the Unity engine (UnityEngine.SceneManagement): scenes are built by the builders the host registers
// (UnityHost.RegisterScene); loads and unloads take effect at the start of the next frame.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    internal sealed class SceneRec
    {
        internal string name;
        internal bool loaded;
    }

    public struct Scene
    {
        internal SceneRec rec;
        internal Scene(SceneRec r) { rec = r; }
        public string name => rec?.name;
        public bool isLoaded => rec != null && rec.loaded;
    }

    public static class SceneManager
    {
        internal static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        internal static readonly SceneRec ddol = new SceneRec { name = "DontDestroyOnLoad", loaded = true };
        internal static SceneRec active = new SceneRec { name = "", loaded = true };
        static readonly List<SceneRec> loaded = new List<SceneRec> { active };
        static readonly List<(string name, LoadSceneMode mode, SceneRec unload, AsyncOperation op)> pending = new List<(string, LoadSceneMode, SceneRec, AsyncOperation)>();

        public static int sceneCount => loaded.Count;
        public static Scene GetActiveScene() => new Scene(active);
        public static Scene GetSceneAt(int index) => new Scene(loaded[index]);
        public static Scene GetSceneByName(string name) => new Scene(loaded.Find(s => s.name == name));
        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded) return false;
            active = scene.rec;
            return true;
        }

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => Queue(sceneName, mode);
        public static AsyncOperation LoadSceneAsync(string sceneName) => Queue(sceneName, LoadSceneMode.Single);

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            // Unloading the last loaded scene goes ahead in this stub and leaves no scene loaded,
            // while Unity refuses it.
            if (!scene.isLoaded) return null;
            var op = new AsyncOperation();
            pending.Add((null, LoadSceneMode.Additive, scene.rec, op));
            return op;
        }

        static AsyncOperation Queue(string name, LoadSceneMode mode)
        {
            if (!builders.ContainsKey(name))
            {
                Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return null;
            }
            var op = new AsyncOperation();
            pending.Add((name, mode, null, op));
            return op;
        }

        static void Unload(Func<SceneRec, bool> which)
        {
            var roots = new List<GameObject>();
            foreach (GameObject g in new List<GameObject>(Engine.objects))
                if (!g.destroyed && g.transform._parent == null && g.scene != null && which(g.scene)) roots.Add(g);
            // As Unity unloads a scene: OnDisable on all of its objects first, then OnDestroy.
            foreach (GameObject g in roots) Engine.Disable(g);
            foreach (GameObject g in roots) Engine.DestroyNow(g);
        }

        // A single load destroys every object not kept by DontDestroyOnLoad, then builds the new scene.
        internal static void ProcessPending()
        {
            var list = pending.ToArray();
            pending.Clear();
            foreach (var p in list)
            {
                if (p.unload != null)
                {
                    Unload(s => s == p.unload);
                    p.unload.loaded = false;
                    loaded.Remove(p.unload);
                    if (active == p.unload && loaded.Count > 0) active = loaded[0];
                    p.op.Complete();
                    continue;
                }
                if (p.mode == LoadSceneMode.Single)
                {
                    Engine.DestroyPending();
                    Unload(s => s != ddol);
                    foreach (SceneRec s in loaded) s.loaded = false;
                    loaded.Clear();
                    Time.timeSinceLevelLoad = 0;
                }
                var rec = new SceneRec { name = p.name, loaded = true };
                loaded.Add(rec);
                SceneRec previous = active;
                active = rec;
                try { Engine.Build(builders[p.name]); }
                catch (Exception e) { Debug.LogException(e); }
                if (p.mode == LoadSceneMode.Additive && previous.loaded) active = previous;
                p.op.Complete();
            }
        }
    }
}
