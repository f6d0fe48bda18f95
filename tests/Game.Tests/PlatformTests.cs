using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Client;
using Pellaren;
using Pellaren.DataHolder.Standalone;
using Pellaren.DataHolder.Steam;
using Shared.Actions;
using Steamworks;
using UnityEngine;
using Xunit;

namespace GameTests
{
    /// <summary>Each test runs in a data folder of its own (engine, Steam and EOS data) and fails on a logged exception.</summary>
    public abstract class PlatformBase : IDisposable
    {
        /// <summary>
        /// A new GUID folder per test, so no test reads files another test left behind.
        /// </summary>
        protected readonly string Folder = Path.Combine(Path.GetTempPath(), "tplatform", Guid.NewGuid().ToString("N"));
        protected readonly List<string> Log = new List<string>();
        readonly Action<string, string> _onLog;

        protected PlatformBase()
        {
            // Kept in a field so Dispose can unsubscribe this same delegate. A new lambda would
            // not match, and the handler would keep filling a finished test's log.
            _onLog = (type, text) => Log.Add(type + ": " + text);
            UnityHost.LogReceived += _onLog;
            Host.Scenes.RegisterAll(Folder);
            Epic.OnlineServices.EosStandIn.DataFolder = Folder;
        }

        public virtual void Dispose() => UnityHost.LogReceived -= _onLog;

        // Exceptions whose stack passes through the platform layer, the locale, the flags or the workshop screens
        // (faults elsewhere belong to other areas' tests).
        static readonly string[] Path_ = { "Pellaren", "Locale", "Flag.", "LevelPublisher", "PublishLevelEditorVC", "WorkshopMenu", "WorkshopPreloader", "SteamManager", "PersistentData", "EOSEntry", "EosManager" };

        /// <summary>
        /// A line fails the test only if it starts with "Exception", names one of the Path_
        /// entries, and does not contain the allowed text when one is given.
        /// </summary>
        protected void NoExceptions(string allowed = null) =>
            Assert.DoesNotContain(Log, l => l.StartsWith("Exception") && Path_.Any(l.Contains) && (allowed == null || !l.Contains(allowed)));

        // Runs frames until the condition holds (at most n).
        protected static bool Until(Func<bool> done, int n = 300)
        {
            // The condition is checked before each frame, so one that already holds runs no frame.
            // The last check is returned so the caller can assert on it.
            for (int i = 0; i < n && !done(); i++) UnityHost.Frame();
            return done();
        }

        // Starts a new untitled level and waits for its Game (the one of an earlier level is gone by then).
        protected void StartLevel(bool editor = false)
        {
            // Captured before the start. A destroyed Unity object tests false, so the wait ends
            // only once the earlier Game is gone and a new one exists, never on the old one.
            var old = UnityEngine.Object.FindObjectOfType<Game>();
            Host.Scenes.StartLevel(new GameRunParameters { Name = "Untitled", IsEditor = editor });
            Assert.True(Until(() => !old && Game.Instantinated));
        }
    }

    public class PlatformTests : PlatformBase
    {
        static int Stat(string name) { SteamUserStats.GetStat(name, out int v); return v; }
        static bool Achieved(string name) { SteamUserStats.GetAchievement(name, out bool v); return v; }

        // Sets a command-line flag for the test's span, and takes it off again.
        static void WithFlag(string name, string value, Action body)
        {
            Flag.SetFlag(name, value);
            try { body(); }
            finally
            {
                // Flag keeps its flags in a private static dictionary. The entry is removed here
                // so the flag does not carry over into later tests, which share that static.
                var flags = (Dictionary<string, string>)typeof(Flag).GetField("Flags", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
                flags.Remove(name);
            }
        }

        [Fact]
        public void StatsAndAchievementsReachSteamByName()
        {
            StartLevel();
            // Two pauses give Paused a value of 2, checked below.
            Game.ActionSender.SendAction(new ChangeGameStatusAction { IsPaused = true });
            Game.ActionSender.SendAction(new ChangeGameStatusAction { IsPaused = true });
            Game.ActionSender.SendAction(new ChangeFundsAction { FundsDelta = 2000000 });
            // IncreaseTo only raises. Asking for 3 after 5 leaves the stat at 5.
            Server.UserStat.IncreaseTo(Server.UserStat.Stat.LocosInGarage, 5);
            // A few frames let the stats reach Steam before they are read.
            UnityHost.Frames(3);
            Server.UserStat.IncreaseTo(Server.UserStat.Stat.LocosInGarage, 3);
            UnityHost.Frames(3);
            Assert.Equal(2, Stat("Paused"));
            Assert.Equal(5, Stat("LocosInGarage"));
            Assert.True(Achieved("AchievementLivingItLarge"));
            // StoreStats committed them to the client's stats file.
            Assert.Contains("AchievementLivingItLarge", File.ReadAllText(Path.Combine(Folder, "steam", "stats.json")));

            // Levels in the editor report nothing.
            StartLevel(editor: true);
            // A pause in the editor level leaves Paused at 2.
            Game.ActionSender.SendAction(new ChangeGameStatusAction { IsPaused = true });
            UnityHost.Frames(3);
            Assert.Equal(2, Stat("Paused"));
            NoExceptions();
        }

        [Fact]
        public void ResetAchievementsFlagClearsThemOnTheMainMenu()
        {
            StartLevel();
            Game.ActionSender.SendAction(new ChangeFundsAction { FundsDelta = 2000000 });
            UnityHost.Frames(3);
            Assert.True(Achieved("AchievementLivingItLarge"));
            // The flag is set only while the main menu loads. The reset happens there.
            WithFlag("reset-achievements", "", () =>
            {
                Host.Scenes.Load("MainMenu");
                UnityHost.Frames(5);
            });
            Assert.False(Achieved("AchievementLivingItLarge"));
            NoExceptions();
        }

        [Fact]
        public void EditorStorageFlagPointsTheLevelFiles()
        {
            // EditorStoragePath is static, so it is restored in finally to keep later tests
            // unaffected.
            string old = ModelSerializer.EditorStoragePath, dir = Path.Combine(Folder, "my levels");
            try
            {
                // The value is quoted because the folder name has a space. The stored path is
                // expected without the quotes.
                WithFlag("r", "\"" + dir + "\"", () => StartLevel(editor: true));
                Assert.Equal(dir, ModelSerializer.EditorStoragePath);
            }
            finally { ModelSerializer.EditorStoragePath = old; }
        }

        [Fact]
        public void PersistentDataReachesFileSteamCloudAndPlayerPrefs()
        {
            PersistentData.SetString("tplatform:name", "Valley");
            PersistentData.SetInt("tplatform:count", 42);
            PersistentData.Save();

            // Fresh holders read what was stored: the local file (where the game's holder keeps it) and the Steam cloud file.
            var file = Vendors.DataHolders.OfType<FileDataHolder>().Single();
            // The holder's private file path is read here. The data folder is set two levels above
            // it, so a fresh FileDataHolder resolves the same file.
            string path = (string)typeof(FileDataHolder).GetField("_filePath", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(file);
            string root = UnityHost.DataFolder;
            UnityHost.DataFolder = Path.GetDirectoryName(Path.GetDirectoryName(path));
            try
            {
                Assert.True(new FileDataHolder().ReadInt("tplatform:count", out int n) && n == 42);
            }
            finally { UnityHost.DataFolder = root; }
            var cloud = new SteamDataHolder();
            Assert.True(cloud.ReadString("tplatform:name", out string s) && s == "Valley");
            Assert.Equal(42, PlayerPrefs.GetInt("tplatform:count", 0));

            PersistentData.Delete("tplatform:name");
            // After Delete, GetString falls back to the given default.
            Assert.Equal("gone", PersistentData.GetString("tplatform:name", "gone"));
        }

        [Serializable]
        public class Gadget
        {
            /// <summary>
            /// Static, and set only when a Gadget is deserialized. If it is still false at the end,
            /// no Gadget was built.
            /// </summary>
            public static bool Ran;
            [System.Runtime.Serialization.OnDeserialized] void Done(System.Runtime.Serialization.StreamingContext c) => Ran = true;
        }

        // A save file from elsewhere (local file, Steam cloud, Epic cloud) builds no type but string dictionaries.
        [Fact]
        public void SaveDataHoldingOtherTypesIsRefused()
        {
            var ms = new MemoryStream();
            new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Serialize(ms, new Dictionary<string, object> { { "key", new Gadget() } });
            byte[] bad = ms.ToArray();
            // The same bytes are written as the local save file and as the Steam cloud file.
            File.WriteAllBytes(Path.Combine(Application.persistentDataPath, "save-file.bin"), bad);
            var h = SteamRemoteStorage.FileWriteStreamOpen("./train-valley-2-data.txt");
            SteamRemoteStorage.FileWriteStreamWriteChunk(h, bad, bad.Length);
            SteamRemoteStorage.FileWriteStreamClose(h);

            var file = new FileDataHolder();
            Assert.False(file.ReadString("key", out _));
            // A refused local file is marked as needing synchronization.
            Assert.True(file.SynchronizationRequired);
            Assert.False(new SteamDataHolder().ReadString("key", out _));
            // The Epic holder throws on these bytes, where the other two report a failed read.
            Assert.ThrowsAny<Exception>(() => Pellaren.DataHolder.Epic.EpicDataHolder.Init(bad));
            Assert.False(Gadget.Ran);
        }
    }
}
