using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Epic.OnlineServices.Platform;
using Epic.OnlineServices.UserInfo;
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
        const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;

        static string Scene => SceneManager.GetActiveScene().name;

        // The native plugin (EpicNativePlugin_x64) that hands EosManager its platform cannot load here: this gives the
        // manager the platform the plugin would return and starts the sign-in where InitializePlatform would.
        static void PluginReturnsPlatform()
        {
            var m = EosManager.Instance;
            typeof(EosManager).GetField("_platform", Private).SetValue(m, new PlatformInterface(IntPtr.Zero));
            typeof(EosManager).GetMethod("AuthLogin", Private).Invoke(m, null);
        }

        // Starts the Epic build's entry scene afresh (the manager of an earlier start is gone, as in a new process).
        static void StartEntry()
        {
            if (EosManager.Instance) UnityEngine.Object.Destroy(EosManager.Instance.gameObject);
            Time.timeScale = 1f; // a paused level of an earlier test stopped the clock
            Host.Scenes.Load("EOSEntry");
            UnityHost.Frames(2);
            Assert.Equal("EOSEntry", Scene);
        }

        [Fact]
        public void EntryWithoutThePluginOpensTheMenuAfterItsTimeout()
        {
            StartEntry();
            UnityHost.Frames(600);
            Assert.Equal("EOSEntry", Scene);
            Assert.True(Until(() => Scene == "MainMenu", 400));
            NoExceptions("DllNotFoundException");
        }

        // Sign-in, the cloud save written by the Epic holder, and its download at the next start.
        [Fact]
        public void SignInDownloadsTheCloudSaveBeforeTheMenu()
        {
            StartEntry();
            PluginReturnsPlatform();
            Assert.True(Until(() => Scene == "MainMenu", 100), "the menu opens once signed in");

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
            PluginReturnsPlatform();
            Assert.True(Until(() => Scene == "MainMenu", 100));
            Assert.True(holder.ReadInt("tplatform:epic", out int v) && v == 7);
            Assert.False(holder.SynchronizationRequired);
            Assert.Contains(Log, l => l.Contains("EOS Save downloaded"));
            NoExceptions("DllNotFoundException");
        }

        // The Epic profile's language meets the table whose STEAM_ID it maps to, for every language the game has.
        [Fact]
        public void EpicLanguageMeetsItsTable()
        {
            var codes = new[] { "ru", "en", "es", "de", "fr", "zh", "pl", "pt", "it", "ja", "ko", "tr", "sv", "cs" };
            var m = EosManager.Instance;
            foreach (Locales l in Enum.GetValues(typeof(Locales)))
            {
                typeof(EosManager).GetField("_userInfo", Private).SetValue(m, new UserInfoData { PreferredLanguage = codes[(int)l] });
                Assert.Equal(Locale.Translation[l]["STEAM_ID"], m.LocaleId);
            }
        }
    }
}
