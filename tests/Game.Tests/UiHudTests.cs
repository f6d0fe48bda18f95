using System.Linq;
using Client;
using Shared.Model;
using UI;
using UI.ViewControllers;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace GameTests
{
    public class UiHudTests : UiTestBase
    {
        byte[] ForestLevel() => MakeLevel(() =>
        {
            Place("Forest", 10, 10);
            CityWantingLogs(30, 30);
            Change(m => m.GeneralModel.Funds.V = 50000);
        });

        // Depot: the buy button buys a locomotive for the era's price (a row appears for it); without the money
        // nothing is bought.
        [Fact]
        public void DepotBuysLocomotiveForItsPriceAndRefusesWithoutMoney()
        {
            StartLevel(ForestLevel());
            StartPlaying();
            var depot = Find<DepotVC>();
            int price = Field<int>(depot, "_trainPrice"), trains = Game.Model.TrainsModel.Trains.Count, money = Game.Model.GeneralModel.Money;
            Assert.True(price > 0 && price <= money, price + " " + money);
            Button buy = Field<Transform>(depot, "_addTrainTransform").GetComponent<Button>();
            buy.onClick.Invoke();
            Frames(2);
            Assert.Equal(trains + 1, Game.Model.TrainsModel.Trains.Count);
            Assert.Equal(money - price, Game.Model.GeneralModel.Money);
            Assert.Equal(trains + 1, Object.FindObjectsOfType<DepotTrainVC>().Length);

            Change(m => m.GeneralModel.Money = price - 1);
            buy.onClick.Invoke();
            Frames(2);
            Assert.Equal(trains + 1, Game.Model.TrainsModel.Trains.Count);
            Assert.Equal(price - 1, Game.Model.GeneralModel.Money);
            NoExceptions();
        }

        // Production panel: once the forest has produced, its dispatch button sends the next free train there.
        [Fact]
        public void ProductionDispatchButtonSendsNextTrain()
        {
            StartLevel(ForestLevel());
            StartPlaying();
            var production = Game.Model.LevelObjectsModel.Productions.Values.Single();
            for (int i = 0; i < 3000 && production.ProducedResources.V == 0; i++) Frames(1);
            Assert.True(production.ProducedResources.V > 0);
            int train = Game.Model.TrainsModel.NextTrain.V;
            Assert.True(train >= 0);
            Find<ProductionVC>().GetComponent<Button>().onClick.Invoke();
            Frames(2);
            Assert.True(Game.Model.TrainsModel.Trains[train].Engine.IsDispatched.V);
            Assert.True(production.Blocked.V);
            NoExceptions();
        }

        // The HUD's rails button and its junction button (back to idle), pause and 1x/2x/4x toggles.
        [Fact]
        public void ModeButtonsPauseAndSpeedTogglesSetGameStatus()
        {
            StartLevel(ForestLevel());
            StartPlaying();
            var hud = Find<InterfaceVC>();
            Field<Button>(hud, "_railsToggle").onClick.Invoke();
            Frames(1);
            Assert.True(Game.Runtime.InterfaceRuntime.IsBuildingRails && Field<Button>(hud, "_junctionToggle").interactable);
            Field<Button>(hud, "_junctionToggle").onClick.Invoke();
            Frames(1);
            Assert.False(Game.Runtime.InterfaceRuntime.IsBuildingRails);
            Toggle pause = Field<Toggle>(hud, "_pauseToggle");
            pause.isOn = true;
            Frames(1);
            Assert.True(Game.Model.GeneralModel.IsPaused.V);
            float time = Game.Model.GeneralModel.LevelTime;
            Frames(30);
            Assert.Equal(time, Game.Model.GeneralModel.LevelTime);
            Field<Toggle>(hud, "_speed4XToggle").isOn = true;
            Frames(1);
            Assert.False(Game.Model.GeneralModel.IsPaused.V);
            Assert.Equal(4f, Game.Model.GeneralModel.Speed.V);
            Field<Toggle>(hud, "_speed2XToggle").isOn = true;
            Frames(1);
            Assert.Equal(2f, Game.Model.GeneralModel.Speed.V);
            NoExceptions();
        }

        // Credits: Done on the victory screen of a level with the rocket launches it and rolls the credits (ten
        // headers, each with its names).
        [Fact]
        public void DoneInARocketLevelRollsTheCredits()
        {
            StartLevel(MakeLevel(() => { Place("Rocket", 20, 20); CityWantingLogs(30, 30); }), bundle: "s2");
            StartPlaying();
            Change(m => { m.GeneralModel.Won.V = true; m.GeneralModel.IsPaused.V = true; });
            Frames(3);
            Field<Button>(Find<VictoryScreenVC>(), "_continueButton").onClick.Invoke();
            Frames(2);
            var lines = Find<CreditsVC>().GetComponentsInChildren<Localized>();
            Assert.Equal(Enumerable.Range(0, 20).Select(i => Localized.Localize("Credits" + i)), lines.Select(l => l.Label.text));
            Assert.False(Game.Model.GeneralModel.IsPaused.V);
            NoExceptions();
        }

        // Defeat: with every train broken and no money for a repair the level is lost and the defeat screen shows; its
        // restart (the gamepad's UpgradeRepair) reloads the level, and in the new run Confirm closes it.
        [Fact]
        public void BankruptcyShowsDefeatScreenThatRestartsAndCloses()
        {
            GameObject Bankrupt()
            {
                StartPlaying();
                Assert.False(Field<GameObject>(Find<DefeatScreenVC>(), "_screen").activeSelf);
                Change(m =>
                {
                    foreach (var t in m.TrainsModel.Trains.Values) t.IsBroken.V = true;
                    m.GeneralModel.Money = 0;
                });
                Frames(5);
                Assert.Equal(DefeatReason.Bancrupcy, Game.Model.GeneralModel.DefeatReason.V);
                return Field<GameObject>(Find<DefeatScreenVC>(), "_screen");
            }
            StartLevel(ForestLevel());
            Assert.True(Bankrupt().activeSelf);
            Game game = Game.Instance;
            Gamepad(true);
            Press("UpgradeRepair");
            Frames(10);
            Assert.True(Game.Instance != game && Game.Model.GeneralModel.DefeatReason.V == DefeatReason.None);
            GameObject screen = Bankrupt();
            Press("Confirm");
            Assert.False(screen.activeSelf);
            NoExceptions();
        }
    }
}
