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
    }
}
