// Stand-in for the Unity engine (UnityEngine): TextAsset, AssetBundle and Resources, answering from what the host
// registers (UnityHost.RegisterBundle, UnityHost.RegisterResource): the game's assets are not here.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        internal byte[] data;
        public byte[] bytes => data;
        public string text => new StreamReader(new MemoryStream(data), Encoding.UTF8).ReadToEnd();
        public override string ToString() => text;
    }

    public sealed class AssetBundle : Object
    {
        internal static readonly Dictionary<string, Dictionary<string, Object>> registry = new Dictionary<string, Dictionary<string, Object>>();
        static readonly Dictionary<string, AssetBundle> loaded = new Dictionary<string, AssetBundle>();
        string path;
        Dictionary<string, Object> assets;

        internal static string Key(string path) => Path.GetFullPath(path);

        // Null (with an error) when no bundle is registered at the path or it is already loaded.
        public static AssetBundle LoadFromFile(string path)
        {
            string key = Key(path);
            if (!registry.TryGetValue(key, out var assets) || loaded.ContainsKey(key))
            {
                Debug.LogError($"Unable to open archive file: {path}");
                return null;
            }
            return loaded[key] = new AssetBundle { path = key, assets = assets, name = Path.GetFileName(path) };
        }

        public static void UnloadAllAssetBundles(bool unloadAllObjects)
        {
            foreach (AssetBundle b in loaded.Values.ToArray()) b.Unload(unloadAllObjects);
        }

        public string[] GetAllAssetNames() => assets.Keys.ToArray();

        // By full asset name or by file name without extension, as Unity matches them.
        public Object LoadAsset(string name)
        {
            if (assets.TryGetValue(name.ToLowerInvariant(), out Object o)) return o;
            foreach (var kv in assets)
                if (Path.GetFileNameWithoutExtension(kv.Key) == name.ToLowerInvariant()) return kv.Value;
            return null;
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            loaded.Remove(path);
            destroyed = true;
        }
    }

    public class ResourceRequest : AsyncOperation
    {
        internal Object _asset;
        public Object asset => _asset;
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> registry = new Dictionary<string, Object>();

        public static Object Load(string path) => registry.TryGetValue(path, out Object o) ? o : null;

        public static ResourceRequest LoadAsync<T>(string path) where T : Object
        {
            var r = new ResourceRequest { _asset = Load(path) as T };
            r.Complete();
            return r;
        }

        public static void UnloadAsset(Object assetToUnload) { }

        // Scene objects, inactive ones included.
        public static T[] FindObjectsOfTypeAll<T>() where T : Object => Engine.Find(typeof(T), true).Cast<T>().ToArray();
    }
}
