// Stand-in for the Steam client (the service behind Steamworks.NET): the local user, the data the
// client keeps for the game, and the queue that SteamAPI.RunCallbacks empties.
// Everything lives under SteamStandIn.DataFolder/steam (the host sets DataFolder; by default it is
// the environment variable GAME_DATA_DIR, else a folder "game-data" in the temp folder):
//   user.json     the local user (a Steam id made once, the persona name of the account)
//   stats.json    user stats and achievements, written by StoreStats
//   remote/       Steam Remote Storage files
//   workshop/     the local workshop: index.json (items, subscriptions, votes, playtime) and
//                 <id>/content, <id>/preview.* per item
// SteamStandIn holds the few members only a host uses.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace Steamworks
{
    public static class SteamStandIn
    {
        private static string _dataFolder;

        public static string DataFolder
        {
            get
            {
                return _dataFolder ?? Environment.GetEnvironmentVariable("GAME_DATA_DIR") ??
                       Path.Combine(Path.GetTempPath(), "game-data");
            }
            set { _dataFolder = value; Local.Unload(); }
        }

        public static string UILanguage = "english";
        /// <summary>The last page asked of the overlay (there is no overlay to show it).</summary>
        public static string LastOverlayPage;
    }

    internal class UserFile
    {
        public ulong SteamId;
        public string PersonaName;
    }

    internal class StatsFile
    {
        public Dictionary<string, int> Stats = new Dictionary<string, int>();
        public HashSet<string> Achievements = new HashSet<string>();
    }

    /// <summary>The client's local state, loaded from the data folder on first use.</summary>
    internal static class Local
    {
        private static readonly JsonSerializerOptions Json = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };
        private static UserFile _user;
        private static StatsFile _stats;
        private static WorkshopIndex _workshop;
        private static ulong _nextHandle = 1;

        internal static string Folder(string name)
        {
            var dir = Path.Combine(SteamStandIn.DataFolder, "steam", name);
            Directory.CreateDirectory(dir);
            return dir;
        }

        internal static T Load<T>(string file) where T : new()
        {
            var path = Path.Combine(Folder(""), file);
            return File.Exists(path) ? JsonSerializer.Deserialize<T>(File.ReadAllText(path), Json) : new T();
        }

        internal static void Save<T>(string file, T value)
        {
            var path = Path.Combine(Folder(""), file);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path + ".tmp", JsonSerializer.Serialize(value, Json));
            File.Move(path + ".tmp", path, true);
        }

        internal static void Unload()
        {
            _user = null;
            _stats = null;
            _workshop = null;
        }

        internal static ulong NextHandle() { return _nextHandle++; }

        internal static UserFile User
        {
            get
            {
                if (_user != null) return _user;
                _user = Load<UserFile>("user.json");
                if (_user.SteamId == 0)
                {
                    // An individual account id in the public universe: 0x0110000100000000 + account number.
                    _user.SteamId = 76561197960265728UL + (uint)new Random().Next(1, int.MaxValue);
                    _user.PersonaName = Environment.UserName;
                    Save("user.json", _user);
                }
                return _user;
            }
        }

        internal static StatsFile Stats { get { return _stats ?? (_stats = Load<StatsFile>("stats.json")); } }

        internal static WorkshopIndex Workshop { get { return _workshop ?? (_workshop = Load<WorkshopIndex>("workshop/index.json")); } }

        internal static void SaveWorkshop() { Save("workshop/index.json", Workshop); }
    }

    /// <summary>Callbacks and call results wait here until SteamAPI.RunCallbacks delivers them.</summary>
    internal static class Dispatcher
    {
        private static readonly List<object> Callbacks = new List<object>();
        private static readonly List<KeyValuePair<ulong, object>> Results = new List<KeyValuePair<ulong, object>>();
        internal static readonly Dictionary<Type, List<Action<object>>> Listeners = new Dictionary<Type, List<Action<object>>>();
        internal static readonly List<CallResultBase> Bound = new List<CallResultBase>();

        internal static void Post(object callback) { Callbacks.Add(callback); }

        internal static SteamAPICall_t Complete(object result)
        {
            var call = new SteamAPICall_t(Local.NextHandle());
            Results.Add(new KeyValuePair<ulong, object>(call.m_SteamAPICall, result));
            return call;
        }

        internal static void Clear()
        {
            Callbacks.Clear();
            Results.Clear();
        }

        /// <summary>Delivers what was queued before this call; what handlers queue waits for the next one.</summary>
        internal static void Run()
        {
            var callbacks = Callbacks.ToArray();
            var results = Results.ToArray();
            Callbacks.Clear();
            Results.Clear();
            foreach (var cb in callbacks)
            {
                if (Listeners.TryGetValue(cb.GetType(), out var list))
                    foreach (var l in list.ToArray()) l(cb);
            }
            foreach (var r in results)
            {
                foreach (var cr in Bound.ToArray())
                {
                    if (cr.Handle == r.Key && Bound.Contains(cr)) cr.Deliver(r.Value);
                }
            }
        }
    }
}
