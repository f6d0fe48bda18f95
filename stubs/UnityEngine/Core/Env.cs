// Stand-in for the Unity engine (UnityEngine): Application, Screen, Input, Debug and PlayerPrefs.
// Paths live under one data folder and the input state is what the host sets (see UnityHost).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, LinuxPlayer = 13, LinuxEditor = 16 }

    public static class Application
    {
        internal static string root = Path.Combine(Path.GetTempPath(), "unity-host");
        static string Dir(string path) { Directory.CreateDirectory(path); return path; }
        public static string dataPath => Path.Combine(root, "Data");
        public static string streamingAssetsPath => Path.Combine(dataPath, "StreamingAssets");
        public static string persistentDataPath => Dir(Path.Combine(root, "persistent"));
        public static string temporaryCachePath => Dir(Path.Combine(root, "cache"));
        public static bool isEditor { get; internal set; }
        public static bool isPlaying => true;
        public static RuntimePlatform platform => OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer
            : OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
        public static int targetFrameRate { get; set; } = -1;
        // The system browser's part: the address is logged. Quit asks the host to end its run (UnityHost.QuitRequested).
        public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);
        public static void Quit() => UnityHost.QuitRequested = true;
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
        public override string ToString() => $"{width} x {height} @ {refreshRate}Hz";
    }

    public static class Screen
    {
        public static int width { get; internal set; } = 1920;
        public static int height { get; internal set; } = 1080;
        public static bool fullScreen { get; set; } = true;
        // In a window the display's own mode, the desktop's 1920x1080, is reported and not the window's size.
        public static Resolution currentResolution => new Resolution { width = fullScreen ? width : 1920, height = fullScreen ? height : 1080, refreshRate = 60 };
        // A few display modes at the current refresh rate, smallest first; the default screen is one of them.
        public static Resolution[] resolutions => Array.ConvertAll(new[] { 1280, 1600, 1920, 2560 },
            w => new Resolution { width = w, height = w * 9 / 16, refreshRate = currentResolution.refreshRate });
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
    }

    // Keys and mouse buttons (as KeyCode.Mouse0 + n): held, and pressed/released during this frame.
    public static class Input
    {
        static readonly HashSet<object> held = new HashSet<object>(), down = new HashSet<object>(), up = new HashSet<object>();
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        internal static void Set(object key, bool pressed)
        {
            if (pressed ? held.Add(key) : held.Remove(key)) (pressed ? down : up).Add(key);
        }

        internal static void EndFrame() { down.Clear(); up.Clear(); }

        public static Vector3 mousePosition => new Vector3(Screen.width / 2f, Screen.height / 2f, 0f); // a pointer nobody moves: the screen's centre
        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);
        // Unity's input settings give the Cancel button the Escape key; no other button is set here.
        public static bool GetButtonUp(string buttonName) => buttonName == "Cancel" && GetKeyUp(KeyCode.Escape);
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float v) ? v : 0f;
    }

    public static class Debug
    {
        public static void Log(object message) => UnityHost.Write("Log", message);
        public static void LogWarning(object message) => UnityHost.Write("Warning", message);
        public static void LogError(object message) => UnityHost.Write("Error", message);
        public static void LogException(Exception exception) => UnityHost.Write("Exception", exception);
    }

    // Kept in PlayerPrefs.json in the data folder; values carry their type ("i:", "f:", "s:"), and Save writes the file.
    public static class PlayerPrefs
    {
        static Dictionary<string, string> prefs;
        static string file;
        static string Path_ => Path.Combine(Application.root, "PlayerPrefs.json");

        static Dictionary<string, string> Prefs
        {
            get
            {
                if (prefs == null || file != Path_)
                {
                    file = Path_;
                    prefs = File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) : new Dictionary<string, string>();
                }
                return prefs;
            }
        }

        static string Get(string key, char type) => Prefs.TryGetValue(key, out string v) && v[0] == type ? v.Substring(2) : null;
        public static int GetInt(string key, int defaultValue) => Get(key, 'i') is string s ? int.Parse(s) : defaultValue;
        public static float GetFloat(string key, float defaultValue) => Get(key, 'f') is string s ? float.Parse(s, System.Globalization.CultureInfo.InvariantCulture) : defaultValue;
        public static string GetString(string key, string defaultValue) => Get(key, 's') ?? defaultValue;
        public static void SetInt(string key, int value) => Prefs[key] = "i:" + value;
        public static void SetFloat(string key, float value) => Prefs[key] = "f:" + value.ToString("R", System.Globalization.CultureInfo.InvariantCulture);
        public static void SetString(string key, string value) => Prefs[key] = "s:" + value;
        public static void DeleteKey(string key) => Prefs.Remove(key);

        public static void Save()
        {
            Dictionary<string, string> p = Prefs;
            Directory.CreateDirectory(Application.root);
            File.WriteAllText(file, JsonSerializer.Serialize(p));
        }
    }
}
