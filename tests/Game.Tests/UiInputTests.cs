using System.Linq;
using Client;
using UI;
using UI.ViewControllers;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace GameTests
{
    public class UiInputTests : UiTestBase
    {
        byte[] ForestLevel() => MakeLevel(() => { Place("Forest", 10, 10); CityWantingLogs(30, 30); });

        // Keyboard: the pause toggle's hotkey flips pause on key release; a saved binding replaces the default key.
        [Fact]
        public void HotkeyTogglesPauseAndFollowsSavedBinding()
        {
            StartLevel(ForestLevel());
            StartPlaying();
            Frames(1);
            Key(KeyCode.Space);
            Assert.True(Game.Model.GeneralModel.IsPaused.V);

            PersistentData.SetString("Hotkey:Pause", "P");
            InputManager.ClearCaches();
            Key(KeyCode.Space);
            Assert.True(Game.Model.GeneralModel.IsPaused.V);
            Key(KeyCode.P);
            Assert.False(Game.Model.GeneralModel.IsPaused.V);
            NoExceptions();
        }

        // Escape opens the level's menu (pausing the game) and closes it again (resuming).
        [Fact]
        public void EscapeOpensAndClosesTheLevelMenu()
        {
            StartLevel(ForestLevel());
            StartPlaying();
            var menu = Field<GameObject>(Find<InterfaceVC>(), "_menuScreen");
            Key(KeyCode.Escape);
            Assert.True(menu.activeSelf && Game.Model.GeneralModel.IsPaused.V);
            Frames(10);
            Key(KeyCode.Escape);
            Assert.Equal((false, false), (menu.activeSelf, Game.Model.GeneralModel.IsPaused.V));
            NoExceptions();
        }

        // Gamepad: with a pad connected the HUD selects a station; Confirm on it dispatches the next train.
        [Fact]
        public void GamepadSelectsStationAndConfirmDispatches()
        {
            StartLevel(ForestLevel());
            StartPlaying();
            var production = Game.Model.LevelObjectsModel.Productions.Values.Single();
            for (int i = 0; i < 3000 && production.ProducedResources.V == 0; i++) Frames(1);
            var station = Find<ProductionVC>();
            Assert.False(station.Selected);
            Gamepad(true);
            Frames(2);
            Assert.True(station.Selected);
            int train = Game.Model.TrainsModel.NextTrain.V;
            Press("Confirm");
            Assert.True(Game.Model.TrainsModel.Trains[train].Engine.IsDispatched.V);
            NoExceptions();
        }

        // Keyboard: a depot tile's hotkey (F2 for the second train) selects its train as the next one.
        [Fact]
        public void DepotTileHotkeySelectsItsTrain()
        {
            StartLevel(MakeLevel(() => { Place("Forest", 10, 10); CityWantingLogs(30, 30); Change(m => m.TrainsModel.InitialTrainCount.V = 2); }));
            StartPlaying();
            Assert.Equal(0, Game.Model.TrainsModel.NextTrain.V);
            Key(KeyCode.F2);
            Assert.Equal(1, Game.Model.TrainsModel.NextTrain.V);
            NoExceptions();
        }

        // Victory screen: Enter starts the level from its objectives; once won, the gamepad's restart reloads the level,
        // where Escape on the objectives goes back to the level selector; Enter on a won level continues there too.
        [Fact]
        public void VictoryScreenKeysStartRestartGoBackAndContinue()
        {
            byte[] level = ForestLevel();
            StartLevel(level, bundle: "s1");
            Key(KeyCode.Return);
            Assert.Equal((false, false), (Find<VictoryScreenVC>() != null, Game.Model.GeneralModel.IsPaused.V));
            Change(m => m.GeneralModel.Won.V = true);
            Frames(3);
            Game game = Game.Instance;
            Gamepad(true);
            Press("UpgradeRepair");
            Gamepad(false);
            Frames(10);
            Assert.True(Game.Instance != game && !Game.Model.GeneralModel.Won.V && Find<VictoryScreenVC>() != null);
            Key(KeyCode.Escape);
            Frames(5);
            Assert.NotNull(Find<Menu.LevelSelector>());

            StartLevel(level, bundle: "s1");
            Key(KeyCode.Return);
            Change(m => m.GeneralModel.Won.V = true);
            Frames(3);
            Key(KeyCode.Return);
            Frames(5);
            Assert.NotNull(Find<Menu.LevelSelector>());
            NoExceptions();
        }

        // Gamepad in the level's menu (Escape opens it): Confirm on the first button continues; Down and Confirm open the
        // settings; Cancel closes them (the menu reopens), where two Downs and Confirm quit to the level selector.
        [Fact]
        public void LevelMenuGamepadContinuesOpensSettingsAndQuits()
        {
            StartLevel(ForestLevel());
            StartPlaying();
            var menu = Field<GameObject>(Find<InterfaceVC>(), "_menuScreen");
            Gamepad(true);
            Key(KeyCode.Escape);
            Press("Confirm");
            Assert.Equal((false, false), (menu.activeSelf, Game.Model.GeneralModel.IsPaused.V));
            Key(KeyCode.Escape);
            Press("SelectDown");
            Press("Confirm");
            Assert.False(menu.activeSelf);
            Assert.NotNull(Find<SettingsVC>());
            Press("Cancel");
            Assert.True(menu.activeSelf);
            Press("SelectDown");
            Press("SelectDown");
            Press("Confirm");
            Frames(5);
            Assert.NotNull(Find<Menu.LevelSelector>());
            NoExceptions();
        }
    }
}
