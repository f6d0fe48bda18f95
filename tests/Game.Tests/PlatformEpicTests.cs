using System;
using System.IO;
using System.Linq;
using Epic.OnlineServices;
using Pellaren.DataHolder.Epic;
using Pellaren.Env.Epic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Locales = Locale.Locales;

namespace GameTests
{
    public class PlatformEpicTests : PlatformBase
    {
        static string Scene => SceneManager.GetActiveScene().name;

        // Starts the Epic build's entry scene afresh (the manager of an earlier start is gone, as in a new process);
        // the native plugin's stand-in gives it the platform, and the menu opens once signed in.
        static void StartEntry()
        {
            if (EosManager.Instance) UnityEngine.Object.Destroy(EosManager.Instance.gameObject);
            Time.timeScale = 1f; // a paused level of an earlier test stopped the clock
            Host.Scenes.Load("EOSEntry");
            UnityHost.Frames(2);
            Assert.Equal("EOSEntry", Scene);
            Assert.True(Until(() => Scene == "MainMenu", 100), "the menu opens once signed in");
        }

        // Sign-in (the account portal and a new product user, then the stored login), the cloud save written by the
        // Epic holder, and its download at the next start.
        [Fact]
        public void SignInDownloadsTheCloudSaveBeforeTheMenu()
        {
            StartEntry();
            Assert.Contains(Log, l => l.Contains("EOS Create user result = Success"));

            var holder = new EpicDataHolder();
            holder.Write("tplatform:epic", 7);
            holder.Flush();
            UnityHost.Frames(30);
            holder.Delete("tplatform:epic");

            // The Epic build reports stats and achievements by name to the signed-in product user.
            var env = new EpicEnvironment();
            env.StatAdd("Paused", 2);
            env.StatIncreaseTo("LocosInGarage", 4);
            env.Achieve("AchievementVandal");
            UnityHost.Frames(30);
            string progress = File.ReadAllText(Directory.GetFiles(Path.Combine(Folder, "eos"), "progress.json", SearchOption.AllDirectories).Single());
            Assert.Contains("\"Paused\"", progress);
            Assert.Contains("\"LocosInGarage\"", progress);
            Assert.Contains("\"AchievementVandal\"", progress);

            StartEntry();
            Assert.Contains(Log, l => l.Contains("Auth login (PersistentAuth): Success"));
            Assert.True(holder.ReadInt("tplatform:epic", out int v) && v == 7);
            Assert.False(holder.SynchronizationRequired);
            Assert.Contains(Log, l => l.Contains("EOS Save downloaded"));
            NoExceptions();
        }

        // The Epic profile's language meets the table whose STEAM_ID it maps to, for every language of the manager's
        // map that the game has (the map has no Korean or Swedish).
        [Fact]
        public void EpicLanguageMeetsItsTable()
        {
            var codes = new[] { "ru", "en", "es", "de", "fr", "zh", "pl", "pt", "it", "ja", null, "tr", null, "cs" };
            foreach (Locales l in Enum.GetValues(typeof(Locales)))
            {
                if (codes[(int)l] == null) continue;
                Directory.CreateDirectory(Path.Combine(Folder, "eos"));
                File.WriteAllText(Path.Combine(Folder, "eos", "account.json"), "{\"PreferredLanguage\": \"" + codes[(int)l] + "\"}");
                EosStandIn.DataFolder = Folder; // a new process reads the account anew
                StartEntry();
                Assert.Equal(Locale.Translation[l]["STEAM_ID"], new EpicEnvironment().LocaleId);
            }
        }
    }
}
