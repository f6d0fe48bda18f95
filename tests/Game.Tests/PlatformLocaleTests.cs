using System;
using System.Linq;
using System.Reflection;
using Client;
using Menu;
using Shared.Model;
using Steamworks;
using UI;
using UnityEngine;
using Xunit;
using Locales = Locale.Locales;

namespace GameTests
{
    public class PlatformLocaleTests : PlatformBase
    {
        static readonly Locales[] All = (Locales[])Enum.GetValues(typeof(Locales));

        public override void Dispose()
        {
            Locale.Current = Locales.English;
            SteamStandIn.UILanguage = "english";
            base.Dispose();
        }

        // Every language table loads with every key the properties read, its own name and a Steam language of its own.
        [Fact]
        public void EveryLanguageTableLoadsWithEveryKey()
        {
            var properties = typeof(Locale).GetProperties(BindingFlags.Public | BindingFlags.Static).Where(p => p.PropertyType == typeof(string)).ToArray();
            Assert.Equal(All.Length, Locale.Translation.Count);
            Assert.Equal(All.Length, All.Select(l => Locale.Translation[l]["STEAM_ID"]).Distinct().Count());
            Assert.Equal(All.Length, All.Select(l => Locale.Translation[l]["LocaleName"]).Distinct().Count());
            foreach (var l in All)
            {
                Locale.Current = l;
                foreach (var p in properties) Assert.NotNull(p.GetValue(null));
            }
        }

        // The Steam client's language picks the table whose STEAM_ID it is, when the player chose none.
        [Fact]
        public void SteamLanguagePicksItsTable()
        {
            foreach (var l in All)
            {
                SteamStandIn.UILanguage = Locale.Translation[l]["STEAM_ID"];
                Assert.Equal(l, MainManu.GetDefaultLocale());
            }
            SteamStandIn.UILanguage = "koreana";
            PersistentData.Delete("Options:Locale");
            Host.Scenes.Load("MainMenu");
            UnityHost.Frames(3);
            Assert.Equal(Locales.Korean, Locale.Current);
            // A language the player chose wins over Steam's.
            PersistentData.SetString("Options:Locale", "Swedish");
            Host.Scenes.Load("MainMenu");
            UnityHost.Frames(3);
            Assert.Equal(Locales.Swedish, Locale.Current);
            PersistentData.Delete("Options:Locale");
            SteamStandIn.UILanguage = "klingon";
            Assert.Equal(Locales.English, MainManu.GetDefaultLocale());
            NoExceptions();
        }

        // Cargo names are looked up by resource name (ProductionVC, CityVC, ColorStationVC): each one has its text.
        [Fact]
        public void ResourceNamesMeetTheTableKeys()
        {
            foreach (ResourceType r in Enum.GetValues(typeof(ResourceType)))
                Assert.NotEqual(r + "Res", Localized.Localize(r + "Res"));
            for (var r = ResourceType.ColorA; r <= ResourceType.ColorH; r++)
                Assert.True(Locale.Translation[Locale.Current].ContainsKey(r + "Res"), r.ToString());
            Assert.DoesNotContain(Log, l => l.Contains("is not localized"));
        }
    }
}
