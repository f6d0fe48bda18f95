using System.IO;
using System.Linq;
using Client;
using Menu;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace GameTests
{
    public class UiMenuTests : UiTestBase
    {
        // Main menu Play -> level selector of the base game -> a level plate's Play -> the level runs.
        [Fact]
        public void MainMenuPlayOpensLevelSelectorAndPlatePlaysLevel()
        {
            byte[] level = MakeLevel(() => Change(m => m.GeneralModel.Funds.V = 1234));
            InstallSeason("s1", "", level, level);
            Load("MainMenu");
            Find<MainManu>().OnGameClick();
            Frames(5);
            var panels = Object.FindObjectsOfType<LevelPanel>().OrderBy(p => p.LevelIndex).ToArray();
            Assert.Equal(2, panels.Length);
            Assert.True(panels[0].Active);
            Assert.False(panels[1].Active);
            panels[0].OnPanelClick();
            Frames(10);
            Assert.True(Game.Instantinated);
            Assert.Equal("s1", LevelLoader.CurrentParameters.Bundle);
            Assert.Equal(1234, Game.Model.GeneralModel.Funds.V);
            NoExceptions();
        }
    
        // Add-ons: a pack counts as bought only when its first bundle is installed. An installed pack runs (its own
        // seasons in the level selector); one that is not offers only the store page and loads nothing.
        [Fact]
        public void AddonIsBoughtOnlyWhenItsBundleIsInstalled()
        {
            InstallSeason("s1", "", MakeLevel());
            InstallSeason("dlc1s1", "dlc1", MakeLevel());
            Load("MainMenu");
            AddonsMenu addons = Field<AddonsMenu>(Find<MainManu>(), "_addonsMenu");
            SetField(addons, "_items", new[]
            {
                new AddonsMenu.AddonItem { Key = "dlc1", Shipped = true, UrlSteam = "https://store.example/dlc1" },
                new AddonsMenu.AddonItem { Key = "dlc2", Shipped = true, UrlSteam = "https://store.example/dlc2" },
                new AddonsMenu.AddonItem { Key = "dlc3", Shipped = false },
            });
            Assert.Equal(1, addons.NewAddonsCount);
            Find<MainManu>().OnAddonsClick();
            Frames(1);
            Assert.Equal(0, addons.NewAddonsCount);
            var rows = addons.GetComponentsInChildren<AddonsMenuItem>().ToDictionary(i => i.Key);
            Assert.Equal(new[] { "dlc1", "dlc2" }, rows.Keys.OrderBy(k => k));
            Assert.True(Field<Button>(rows["dlc1"], "_runButton").gameObject.activeSelf);
            Assert.False(Field<Button>(rows["dlc2"], "_runButton").gameObject.activeSelf);
            Assert.True(Field<Button>(rows["dlc2"], "_buyButton").gameObject.activeSelf);

            rows["dlc2"].OnClick();
            Frames(3);
            Assert.Equal("https://store.example/dlc2", Steamworks.SteamStandIn.LastOverlayPage);
            Assert.Null(Find<LevelSelector>());

            rows["dlc1"].OnClick();
            Frames(5);
            Assert.Equal("dlc1", LevelSelector.DLCName);
            Assert.Equal(new[] { "dlc1s1" }, Object.FindObjectsOfType<LevelPanel>().Select(p => p.SeasonBundle).ToArray());
            NoExceptions();
        }

        // Garage: stars earned unlock engine variants; the picked variant is kept per era and is the engine a level
        // then buys. Locked variants cannot be picked.
        [Fact]
        public void GarageUnlocksVariantsByStarsAndPickedEngineIsUsedInLevel()
        {
            byte[] level = MakeLevel();
            InstallSeason("s1", "", level, level);
            var data = SavedData.Load();
            data.SetStarsAmount("s1", 0, 3, true, true);
            data.SetStarsAmount("s1", 1, 3, true, true);
            data.SetAvailable("s1", 1);
            data.Commit();
            Load("LevelSelector");
            var picker = Object.FindObjectsOfType<LevelSelectorGarageTrainPicker>().Single(p => p.name == "Era0");
            Button[] variants = Field<Button[]>(picker, "_otherIconButtons");
            Assert.Equal(2, picker.Available);
            Assert.True(variants[1].interactable);
            Assert.False(variants[2].interactable);
            Assert.Equal("1;1", string.Join(";", LevelSelectorGarage.GetAchievedTrains(out _).Take(2).Select(a => a ? 1 : 0)));
            picker.OnOtherIconClick(variants[1]);
            Assert.Equal(1, PersistentData.GetInt("EnginePrefab0", 0));
            StartLevel(level);
            Assert.Equal("Engine1-2", Game.TrainPrefabIds[0]);
            NoExceptions();
        }
    }
}
