using System.IO;
using System.Linq;
using Client;
using Hull.Types;
using Menu;
using Shared.Actions;
using Shared.Model;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace GameTests
{
    public class UiMenuTests : UiTestBase
    {
        // Main menu Play -> the base game's seasons (two levels each, stars, only the first open) -> a plate's Play -> the
        // level is played and won (rails laid, a train dispatched to the city's station) -> its stars are kept and the
        // next level opens in the selector.
        [Fact]
        public void PlayedLevelIsWonItsStarsKeptAndNextLevelOpens()
        {
            Load("MainMenu");
            Find<MainManu>().OnGameClick();
            Frames(5);
            LevelPanel[] Panels() => Object.FindObjectsOfType<LevelPanel>().OrderBy(p => p.SeasonBundle + p.LevelIndex).ToArray();
            Assert.Equal(new[] { "s1", "s1", "s2", "s2" }, Panels().Select(p => p.SeasonBundle));
            Assert.Equal(new[] { true, false, false, false }, Panels().Select(p => p.Active));
            Assert.Equal(new[] { -1, -1, -1, -1 }, Panels().Select(p => p.StarsCount));
            Assert.Equal(new[] { "Industrial Age", "Steam Age" }, Object.FindObjectsOfType<EpochItem>().Select(e => Field<UI.Localized>(e, "_localized").Label.text).OrderBy(t => t));
            Panels()[0].OnPanelClick();
            Frames(10);
            Assert.Equal(("s1", 0), (LevelLoader.CurrentParameters.Bundle, LevelLoader.CurrentParameters.LevelIndex));
            StartPlaying();
            Game.ActionSender.SendAction(new SetRailsAction { InitiatedByUser = true, Rails = Enumerable.Range(16, 4)
                .Select(y => new SetRailsAction.RailsData { X = 11, Y = y, RailsMask = Direction.N | Direction.S }).ToArray() });
            var forest = Object.FindObjectsOfType<UI.ViewControllers.ProductionVC>().Single(p => p.ProductionModel.ProducingResource.V == ResourceType.Logs);
            for (int i = 0; i < 3000 && !Game.Model.GeneralModel.Won.V; i++)
            {
                if (UI.ViewControllers.MessageBoxVC.IsVisible) Find<UI.ViewControllers.MessageBoxVC>().OnSkipButtonClick();
                if (forest.ProductionModel.ProducedResources.V > 0) forest.OnDispatchButtonClick();
                Frames(1);
            }
            Assert.True(Game.Model.GeneralModel.Won.V);
            Frames(3);
            var victory = Find<UI.ViewControllers.VictoryScreenVC>();
            Assert.True(Field<GameObject>(victory, "_victoryLabel").activeInHierarchy);
            victory.OnDoneButtonClick();
            Frames(10);
            Assert.Equal(new[] { 3, -1, -1, -1 }, Panels().Select(p => p.StarsCount));
            Assert.Equal(new[] { true, true, false, false }, Panels().Select(p => p.Active));
            NoExceptions();
        }

        // Add-ons: the shipped packs are listed; neither is installed, so both offer Buy, which opens the pack's store
        // page and loads nothing. With a gamepad, Confirm does what the selected row's button does.
        [Fact]
        public void UnboughtAddonsOfferTheStorePageByClickAndGamepad()
        {
            Load("MainMenu");
            AddonsMenu addons = Field<AddonsMenu>(Find<MainManu>(), "_addonsMenu");
            Assert.Equal(2, addons.NewAddonsCount);
            Find<MainManu>().OnAddonsClick();
            Frames(1);
            Assert.Equal(0, addons.NewAddonsCount);
            var rows = addons.GetComponentsInChildren<AddonsMenuItem>().OrderBy(i => i.Key).ToArray();
            Assert.Equal(new[] { "dlc1", "dlc2" }, rows.Select(r => r.Key));
            Assert.All(rows, r => Assert.True(!Field<Button>(r, "_runButton").gameObject.activeSelf && Field<Button>(r, "_buyButton").gameObject.activeSelf));
            Gamepad(true);
            Press("Confirm");                                  // the first row is selected
            Frames(3);
            Assert.Equal("https://store.example/dlc1", Steamworks.SteamStandIn.LastOverlayPage);
            rows[1].OnClick();
            Frames(3);
            Assert.Equal("https://store.example/dlc2", Steamworks.SteamStandIn.LastOverlayPage);
            Assert.Null(Find<LevelSelector>());
            NoExceptions();
        }

        // Garage: stars earned unlock engine variants; the picked variant is kept per era and is the engine a level
        // then buys. Locked variants cannot be picked.
        [Fact]
        public void GarageUnlocksVariantsByStarsAndPickedEngineIsUsedInLevel()
        {
            byte[] level = MakeLevel();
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
