using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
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
        // The main menu's entry of that name (its button).
        static Button Entry(string name) => Object.FindObjectsOfType<MainMenuItem>().Single(i => i.name == name).GetComponent<Button>();

        // Main menu Play -> the base game's seasons (two levels each, stars, only the first open) -> a plate's Play -> the
        // player lays the track through the HUD's rails mode and dispatches the logs to the city's station -> the level is
        // won with five stars (three for time, both challenges) -> the stars are kept, the next level opens, the run is
        // posted to the score server and its histogram comes back on the plate's ratings.
        [Fact]
        public void SeasonLevelWonWithFiveStarsIsKeptPostedAndNextLevelOpens()
        {
            string kept = Path.Combine(Folder, "scores.json");
            using var server = new ScoreServer.ScoreBackend(0, kept);
            server.Start();
            UnityHost.MapHost("scores.backend.example:8080", "127.0.0.1:" + server.Port);
            Load("MainMenu");
            Entry("Play").onClick.Invoke();
            Frames(5);
            LevelPanel[] Panels() => Object.FindObjectsOfType<LevelPanel>().OrderBy(p => p.SeasonBundle + p.LevelIndex).ToArray();
            Assert.Equal(new[] { "s1", "s1", "s2", "s2" }, Panels().Select(p => p.SeasonBundle));
            Assert.Equal(new[] { true, false, false, false }, Panels().Select(p => p.Active));
            Assert.Equal(new[] { -1, -1, -1, -1 }, Panels().Select(p => p.StarsCount));
            Assert.Equal(new[] { "Industrial Age", "Steam Age" }, Object.FindObjectsOfType<EpochItem>().Select(e => Field<UI.Localized>(e, "_localized").Label.text).OrderBy(t => t));
            Panels()[0].GetComponent<Button>().onClick.Invoke();
            Frames(10);
            Assert.Equal(("s1", 0), (LevelLoader.CurrentParameters.Bundle, LevelLoader.CurrentParameters.LevelIndex));
            StartPlaying();
            var hud = Find<UI.ViewControllers.InterfaceVC>();
            Field<Button>(hud, "_railsToggle").onClick.Invoke();
            var rails = Find<UI.Controllers.RailsController>();
            rails.StartPainting(new Vector2I(31, 39));
            Utilities.RailsPainter.GetPainter(false).MoveTo(Game.Model, 31, 36);
            rails.AcceptPainting();
            Frames(2);
            Assert.All(Enumerable.Range(36, 4), y => Assert.Equal(Direction.N | Direction.S, Game.Model.RailsModel.Rails[y * Game.Model.TerrainModel.Width.V + 31]));
            var forest = Object.FindObjectsOfType<UI.ViewControllers.ProductionVC>().Single(p => p.ProductionModel.ProducingResource.V == ResourceType.Logs);
            for (int i = 0; i < 3000 && !Game.Model.GeneralModel.Won.V; i++)
            {
                if (UI.ViewControllers.MessageBoxVC.IsVisible) Click(Find<UI.ViewControllers.MessageBoxVC>(), "SkipButton");
                if (forest.ProductionModel.ProducedResources.V > 0) forest.GetComponent<Button>().onClick.Invoke();
                Frames(1);
            }
            Assert.True(Game.Model.GeneralModel.Won.V);
            Frames(3);
            var victory = Find<UI.ViewControllers.VictoryScreenVC>();
            Assert.True(Field<GameObject>(victory, "_victoryLabel").activeInHierarchy);
            // A season level has no votes.
            Assert.False(Field<Button>(victory, "_likeButton").gameObject.activeInHierarchy);
            Assert.Equal((5, 3), (Field<GameObject[]>(victory, "_filledStars").Count(s => s.activeSelf), Field<GameObject[]>(victory, "_missionFilledStars").Count(s => s.activeSelf)));
            Field<Button>(victory, "_continueButton").onClick.Invoke();
            Frames(10);
            Assert.Equal(new[] { 5, -1, -1, -1 }, Panels().Select(p => p.StarsCount));
            Assert.Equal(new[] { true, true, false, false }, Panels().Select(p => p.Active));
            Assert.True(ClientRun.Until(() => File.Exists(kept) && File.ReadAllText(kept).Contains("s1/0")));
            // Back to the menu, which loads the histograms with this run among the world's results.
            Click(Find<LevelSelector>(), "BackButton");
            Frames(5);
            Assert.True(ClientRun.Until(() => HighScores.GetHistogram("s1/0") != null));
            Assert.Equal((1L, (long)HighScores.GetBest("s1/0").Time), (HighScores.GetHistogram("s1/0").TimeHisto.Sum(), HighScores.GetHistogram("s1/0").Mintime));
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
            Entry("Addons").onClick.Invoke();
            Frames(1);
            Assert.Equal(0, addons.NewAddonsCount);
            Click(addons, "CloseButton");                      // opened again with the same packs: still no badge
            Entry("Addons").onClick.Invoke();
            Frames(1);
            Assert.Equal(0, addons.NewAddonsCount);
            var rows = addons.GetComponentsInChildren<AddonsMenuItem>().OrderBy(i => i.Key).ToArray();
            Assert.Equal(new[] { "dlc1", "dlc2" }, rows.Select(r => r.Key));
            Assert.Equal(("Passenger Flow", "10 levels"), (Field<UI.Localized[]>(rows[0], "_titles")[0].Label.text, Field<UI.Localized[]>(rows[0], "_levels")[0].Label.text));
            Assert.All(rows, r => Assert.True(!Field<Button>(r, "_runButton").gameObject.activeSelf && Field<Button>(r, "_buyButton").gameObject.activeSelf));
            Gamepad(true);
            Press("Confirm");                                  // the first row is selected
            Frames(3);
            Assert.Equal("https://store.example/dlc1", Steamworks.SteamStandIn.LastOverlayPage);
            Field<Button>(rows[1], "_buyButton").onClick.Invoke();
            Frames(3);
            Assert.Equal("https://store.example/dlc2", Steamworks.SteamStandIn.LastOverlayPage);
            Assert.Null(Find<LevelSelector>());
            NoExceptions();
        }

        // Main menu by gamepad: each entry's action clicks it. Add-ons opens the add-on list (Cancel closes it), Editor the
        // workshop page, Settings the settings screen (Cancel closes it), Cancel held a second Exit (the host's run is told
        // to stop), Play the seasons.
        [Fact]
        public void MainMenuGamepadActionsOpenTheirScreens()
        {
            Load("MainMenu");
            Gamepad(true);
            var menu = Find<MainManu>();
            Press("UpgradeRepair");
            Assert.True(menu.AddonsMenuVisible);
            Press("Cancel");
            Assert.False(menu.AddonsMenuVisible);
            Press("MenuAlt");
            Assert.True(Field<Menu.Workshop.WorkshopMenu>(menu, "_workshop").gameObject.activeSelf);
            Press("MenuSettings");
            Assert.NotNull(Find<UI.ViewControllers.SettingsVC>());
            Press("Cancel");
            Assert.Null(Find<UI.ViewControllers.SettingsVC>());
            var player = Rewired.ReInput.players.GetPlayer(0);
            player.SetButton("Cancel", true);                  // held a second: Exit
            Frames(70);
            player.SetButton("Cancel", false);
            Assert.True(UnityHost.QuitRequested);
            Press("Confirm");
            Frames(3);
            Assert.NotNull(Find<LevelSelector>());
            NoExceptions();
        }

        // Promo banner: the environment's promo feed (served on loopback) first answers with no feed, and the banner stays
        // hidden until the menu opens again; then it holds two current entries, and the banner shows two page dots with
        // the first lit, its Next arrow lights the second, and a click opens the second's address.
        [Fact]
        public void PromoBannerWithTwoEntriesShowsPageDotsAndNextLightsTheSecond()
        {
            // The feed's server, on a free loopback port, answers every request with the feed.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            using var server = new HttpListener();
            server.Prefixes.Add($"http://127.0.0.1:{port}/");
            server.Start();
            byte[] feed = System.Text.Encoding.UTF8.GetBytes("{\"main\":[{\"id\":\"a\",\"img\":\"http://rail-game.example/a.png\",\"start\":1},"
                + "{\"id\":\"b\",\"img\":\"http://rail-game.example/b.png\",\"url\":\"http://rail-game.example/b\",\"start\":1}]}");
            int served = 0;
            Task.Run(async () => { while (server.IsListening) (await server.GetContextAsync()).Response.Close(served++ == 0 ? new byte[0] : feed, false); });
            UnityHost.MapHost("rail-game.example", "127.0.0.1:" + port);
            Load("MainMenu");
            var wait = System.Diagnostics.Stopwatch.StartNew();
            ClientRun.Until(() => served > 0 && wait.ElapsedMilliseconds > 1000);
            Assert.Null(Find<PromoBanner>());
            Load("MainMenu");
            Assert.True(ClientRun.Until(() => Find<PromoBanner>() != null));
            var banner = Find<PromoBanner>();
            Transform[] Dots() => Field<Transform>(banner, "_pageTemplate").parent.Cast<Transform>().Where(d => d.gameObject.activeSelf).ToArray();
            Assert.Equal(new[] { true, false }, Dots().Select(d => d.GetChild(0).gameObject.activeSelf));
            Click(banner, "NextButton");
            Frames(1);
            Assert.Equal(new[] { false, true }, Dots().Select(d => d.GetChild(0).gameObject.activeSelf));
            banner.GetComponent<Button>().onClick.Invoke();
            Assert.Contains("Log: OpenURL: http://rail-game.example/b", Log);
            NoExceptions();
        }

        // Garage: stars earned unlock engine variants; the picked variant is kept per era and is the engine a level
        // then buys. Locked variants cannot be picked. A save of the older four-variant layout keeps its picks.
        [Fact]
        public void GarageUnlocksVariantsByStarsAndPickedEngineIsUsedInLevel()
        {
            byte[] level = MakeLevel();
            PersistentData.SetString("AchievedTrains", string.Join(";", Enumerable.Range(0, 24).Select(i => i == 0 ? 1 : 0)));
            PersistentData.SetInt("EnginePrefab0", 0);
            var data = SavedData.Load();
            data.SetStarsAmount("s1", 0, 3, true, true);
            data.SetStarsAmount("s1", 1, 3, true, true);
            data.SetAvailable("s1", 1);
            data.Commit();
            Load("LevelSelector");
            var picker = Object.FindObjectsOfType<LevelSelectorGarageTrainPicker>().Single(p => p.name == "Era0");
            Button[] variants = Field<Button[]>(picker, "_otherIconButtons");
            Assert.Equal(2, picker.Available);
            Assert.Equal(0, picker.Selected);
            Assert.True(variants[1].interactable);
            Assert.False(variants[2].interactable);
            Assert.Equal("1;1", string.Join(";", LevelSelectorGarage.GetAchievedTrains(out _).Take(2).Select(a => a ? 1 : 0)));
            variants[1].onClick.Invoke();
            Assert.Equal(1, PersistentData.GetInt("EnginePrefab0", 0));
            StartLevel(level);
            Assert.Equal("Engine1-2", Game.TrainPrefabIds[0]);
            NoExceptions();
        }
    }
}
