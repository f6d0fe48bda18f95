using System.Linq;
using System.Reflection;
using Client;
using Menu;
using Replicator.Implementation.View;
using Shared.Model.Utils;
using UI;
using UI.Controllers.LevelEditor;
using UI.LevelEditor;
using UI.ViewControllers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using World;
using Xunit;

namespace GameTests
{
    public class UiPanelTests : UiTestBase
    {
        // Settings screen by gamepad, opened by the menu's Settings action: a row's control steps and its option is stored
        // and applied (another language shows at once in the open labels, the frame rate, the menu's interface scale; the
        // resolution by its Apply row, kept by the Keep row past the countdown); a key rebound on its row is saved by
        // name (the key leaves the action that had it) and InputManager reads it back.
        // After a restart the menu and a fresh settings screen read all back; the menu sets only the unset default keys.
        [Fact]
        public void SettingsSaveOptionsAndReboundKeys()
        {
            Load("MainMenu");
            Gamepad(true);
            Press("MenuSettings");
            Frames(1);
            var settings = Find<SettingsVC>();
            Assert.True(Hotkey.Suspend);
            var pause = settings.GetComponentsInChildren<BindingSettingsVC>().Single(b => b.Key == "Pause");
            Localized label = Field<Localized>(pause, "_label");
            Assert.Equal(Locale.Translation[Locale.Locales.English]["HotkeyPause"], label.Label.text);
            Press("SelectLeft");                               // the language row: English -> Russian
            Assert.Equal(Locale.Translation[Locale.Locales.Russian]["HotkeyPause"], label.Label.text);
            Press("Confirm");                                  // -> English
            for (int i = 0; i < 3; i++) Press("SelectDown");
            Press("SelectLeft");                               // the resolution row: 1920x1080 -> the mode below
            Assert.Equal("1600x900@60Hz", Field<Text>(settings, "_resolutionHeight").text);
            Press("SelectDown");
            Press("SelectRight");                              // the quality row: level 1 -> 2, applied at once
            Assert.Equal(2, QualitySettings.GetQualityLevel());
            for (int i = 0; i < 9; i++) Press("SelectDown");
            Press("SelectRight");                              // the frame-rate row: unlimited -> 24
            Assert.Equal(24, Application.targetFrameRate);
            Press("SelectDown");
            Press("SelectLeft");                               // the interface scale row: 1 -> 0.95
            float scale = 0.95f * Screen.height / 2880f;
            Assert.Equal(scale, Field<CanvasScaler>(Find<MainManu>(), "_scaler").scaleFactor, 4);
            Press("SelectDown");
            Press("SelectDown");                               // past the reset row to Apply
            Press("Confirm");
            Assert.Equal((1600, 900), (Screen.width, Screen.height));
            Press("SelectUp");                                 // Apply hid itself: from the first row up to Keep
            Press("Confirm");
            Frames(720);                                       // the countdown's time runs out
            Assert.Equal((1600, 900), (Screen.width, Screen.height));
            scale = 0.95f * Screen.height / 2880f;             // the interface scale follows the screen's height

            Assert.Equal("Space", Field<Text>(pause, "_primaryText").text);
            Field<Button>(pause, "_primaryButton").onClick.Invoke();
            Key(KeyCode.Q);                                    // Q was the junction mode's key
            Assert.Equal("Q", Field<Text>(pause, "_primaryText").text);
            Assert.Equal(KeyCode.Q, InputManager.GetKeyCode("Pause", KeyCode.Space));
            Assert.Equal(KeyCode.None, InputManager.GetKeyCode("Junctions", KeyCode.Q));
            Field<Button>(pause, "_primaryButton").onClick.Invoke();
            Field<Button>(pause, "_secondaryButton").onClick.Invoke();   // the row's other key is taken instead
            Key(KeyCode.P);
            Assert.Equal(("Q", "P"), (Field<Text>(pause, "_primaryText").text, Field<Text>(pause, "_secondaryText").text));
            Press("Cancel");                                   // closes the screen
            Assert.False(Hotkey.Suspend);

            foreach (object holder in Pellaren.Vendors.DataHolders)
                holder.GetType().GetField("_data", BindingFlags.Instance | BindingFlags.NonPublic)?.SetValue(holder, null);
            InputManager.ClearCaches();
            Load("MainMenu");                                  // sets the default keys again, but only the unset ones
            Assert.Equal(KeyCode.Q, InputManager.GetKeyCode("Pause", KeyCode.Space));
            Assert.Equal(KeyCode.None, InputManager.GetKeyCode("Junctions", KeyCode.Q));
            Assert.Equal(scale, Field<CanvasScaler>(Find<MainManu>(), "_scaler").scaleFactor, 4);
            Press("MenuSettings");
            Assert.Equal((1, 0.95f), (Field<Dropdown>(Find<SettingsVC>(), "_targetFPS").value, Field<Slider>(Find<SettingsVC>(), "_interfaceScaleSlider").value));
            Assert.Equal(Locale.Locales.English, Locale.Current);
            NoExceptions();
        }

        // Settings in a window: a second Apply while the first one's countdown runs starts the countdown again, and when
        // that runs out the window goes back to its size before that Apply.
        [Fact]
        public void SettingsApplyInAWindowRevertsToTheWindowsSize()
        {
            Load("MainMenu");
            Object.FindObjectsOfType<MainMenuItem>().Single(i => i.name == "Settings").GetComponent<Button>().onClick.Invoke();
            var settings = Find<SettingsVC>();
            Slider resolution = Field<Slider>(settings, "_resolutionSlider");
            Field<Toggle>(settings, "_fullscreenCheckbox").isOn = false;
            resolution.value = 0;
            Field<Button>(settings, "_applyButton").onClick.Invoke();
            Field<Button>(settings, "_saveButton").onClick.Invoke();
            resolution.value = 1;
            Field<Button>(settings, "_applyButton").onClick.Invoke();
            Frames(300);
            resolution.value = 3;
            Field<Button>(settings, "_applyButton").onClick.Invoke();
            Frames(420);                                       // the first countdown's time is over
            Assert.Equal((2560, 1440, false), (Screen.width, Screen.height, Screen.fullScreen));
            Frames(300);                                       // the second one's too
            Assert.Equal((1600, 900, false), (Screen.width, Screen.height, Screen.fullScreen));
            NoExceptions();
        }

        // Settings with -force-cloud (the Steam cloud the only store): the interface scale applied on the settings screen
        // reaches the menu. The flag is read once per run, so the game runs here as a second copy started with it.
        [Fact]
        public void SettingsApplyWithForceCloud()
        {
            var run = new SecondRun();
            run.Call("Flag", "SetFlag", "force-cloud", "");
            run.Call("Host.Scenes", "RegisterAll", System.IO.Path.Combine(Folder, "cloud"));
            run.Call("Host.Scenes", "Load", "MainMenu");
            run.Call("UnityEngine.UnityHost", "Frames", 5);
            dynamic menu = run.Find("Menu.MainManu");
            foreach (dynamic item in run.FindAll("Menu.MainMenuItem"))
                if (item.name == "Settings") item.GetComponent(run.Get("UnityEngine.UI.Button")).onClick.Invoke();
            dynamic settings = run.Find("UI.ViewControllers.SettingsVC");
            Field<dynamic>(settings, "_interfaceScaleSlider").value = 0.75f;
            Field<dynamic>(settings, "_applyButton").onClick.Invoke();
            Field<dynamic>(settings, "_saveButton").onClick.Invoke();
            Assert.Equal(0.75f * Screen.height / 2880f, (float)Field<dynamic>(menu, "_scaler").scaleFactor);
        }

        // Object panel: selecting a production binds its fields to its model; ending an edit of one changes the model.
        [Fact]
        public void ObjectPanelBindsSelectedProductionAndEditsIt()
        {
            StartLevel(null, true);
            string sawmill = Place("Sawmill", 10, 10);
            var shell = Find<LevelEditorController>();
            Field<Button>(shell, "_objectsMode").onClick.Invoke();
            var runtime = Game.Runtime.LevelEditorRuntime;
            var panel = Find<LevelEditorObjectVC>();
            BindedField time = Field<BindedField>(panel, "_timeToProduce");
            // As a click on the object selects it.
            runtime.SelectedLevelObject = Object.FindObjectsOfType<LevelObject>().Single(o => o.RuntimeId == sawmill);
            runtime.NotifyChanged();
            Frames(2);
            var production = Game.Model.LevelObjectsModel.Productions[sawmill];
            Assert.Equal(production.TimeToProduce.Name, time.PropertyName);
            Assert.Equal(production.TimeToProduce.V.ToString(), time.GetComponent<InputField>().text);
            time.GetComponent<InputField>().text = "7";
            time.GetComponent<InputField>().onEndEdit.Invoke("7");
            Frames(2);
            Assert.Equal(7, production.TimeToProduce.V);
            NoExceptions();
        }

        // Object panel's own fields: the selected object's cell shows in the cell fields and a typed cell moves it; a
        // field that does not parse sends nothing; the Delete key deletes the selection.
        [Fact]
        public void ObjectPanelMovesAndDeletesSelectedObject()
        {
            StartLevel(null, true);
            string rock = Place("Rock", 10, 12);
            var shell = Find<LevelEditorController>();
            Field<Button>(shell, "_objectsMode").onClick.Invoke();
            var runtime = Game.Runtime.LevelEditorRuntime;
            runtime.SelectedLevelObject = Object.FindObjectsOfType<LevelObject>().Single(o => o.RuntimeId == rock);
            runtime.NotifyChanged();
            Frames(2);
            var panel = Find<LevelEditorObjectVC>();
            InputField x = Field<InputField>(panel, "_objectCellX"), y = Field<InputField>(panel, "_objectCellY");
            Assert.Equal(("10", "12"), (x.text, y.text));
            var cell = Game.Model.LevelObjectsModel.Objects[rock].Cell;
            x.text = "15";
            x.onEndEdit.Invoke(x.text);
            Frames(1);
            Assert.Equal(new Hull.Types.Vector2I(15, 12), cell.V);
            y.text = "1-";
            y.onEndEdit.Invoke(y.text);
            Frames(1);
            Assert.Equal(new Hull.Types.Vector2I(15, 12), cell.V);

            Key(KeyCode.Delete);
            Assert.False(Game.Model.LevelObjectsModel.Objects.ContainsKey(rock));
            Assert.Null(runtime.SelectedLevelObject);
            NoExceptions();
        }

        // Terrain panel: a release raises the brushed vertices (Shift lowers them), paints the texture picked on the
        // atlas.
        [Fact]
        public void TerrainPanelRaisesLowersAndPaints()
        {
            StartLevel(null, true);
            var terrain = Find<TerrainEditorController>();
            var model = Game.Model.TerrainModel;
            var runtime = Game.Runtime.LevelEditorRuntime;
            var up = new PointerEventData(null) { button = PointerEventData.InputButton.Left };
            Find<UI.Controllers.CursorController>().enabled = false;
            var cursor = Game.Runtime.CursorRuntime;
            void Brush(int x, int y)
            {
                // The cursor over the terrain, as the cursor controller's raycast sets it.
                cursor.PrevCursorPoint = cursor.CursorPoint;
                cursor.CursorPoint = new Vector3(x + 0.5f, 0, y + 0.5f);
                cursor.CursorCell = new Hull.Types.Vector2I(x, y);
                cursor.CursorCellChanged = true;
                Frames(1);
            }

            var view = Find<UI.Views.LevelEditor.LevelEditorView>();
            Field<Button>(view, "_changeLevelMode").onClick.Invoke();
            Brush(5, 5);
            Assert.NotEmpty(runtime.SelectedVertices);
            var v = runtime.SelectedVertices[0];
            int level = model.GetLevel(v.X, v.Y);
            terrain.OnPointerUp(up);
            Assert.Equal(level + 1, model.GetLevel(v.X, v.Y));
            UnityHost.SetKey(KeyCode.LeftShift, true);
            terrain.OnPointerUp(new PointerEventData(null) { button = PointerEventData.InputButton.Left });
            UnityHost.SetKey(KeyCode.LeftShift, false);
            Assert.Equal(level, model.GetLevel(v.X, v.Y));

            Field<Button>(view, "_paintMode").onClick.Invoke();
            // A click on the atlas's third tile of its bottom row.
            var atlas = Field<RawImage>(terrain, "_textureAtlas").GetComponent<RectTransform>();
            terrain.OnAtlasClick(new PointerEventData(null) { pressPosition = atlas.position + new Vector3(atlas.rect.width * 2.5f / TerrainObject.TexturesCountX, atlas.rect.height * 0.5f / TerrainObject.TexturesCountY, 0) });
            Assert.Equal(2, runtime.TextureIndex);
            Brush(8, 8);
            terrain.OnPointerUp(new PointerEventData(null) { button = PointerEventData.InputButton.Left });
            Frames(1);
            var c = runtime.SelectedVertices[0];
            Assert.Equal(2, model.TextureIndices[c.X + c.Y * model.Width.V]);

            NoExceptions();
        }

        // Ratings popup: a level plate's Top button opens the results screen in ratings mode with the level's world
        // histogram (bucket labels, a filled bucket's bar) and the player's best; a chart with no range shows "no data".
        [Fact]
        public void TopButtonShowsRatingsWithHistogramAndBest()
        {
            string id = HighScores.GetLevelId("s1", 0);
            PersistentData.SetInt(id, 300);
            // The histogram as the score server sent it.
            var histograms = (System.Collections.Generic.Dictionary<string, HighScores.LevelHisto>)typeof(HighScores)
                .GetField("Histograms", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            histograms[id] = new HighScores.LevelHisto { TimeHisto = new long[] { 0, 0, 4, 0, 0, 0, 0, 0, 0, 0 }, FundsHisto = new long[10], RealtimeHisto = new long[10], Mintime = 100, Maxtime = 1100 };
            try
            {
                Load("LevelSelector");
                var plate = Object.FindObjectsOfType<LevelPanel>().Single(p => p.SeasonBundle == "s1" && p.LevelIndex == 0);
                Field<GameObject>(plate, "_topPanel").GetComponent<Button>().onClick.Invoke();
                Frames(1);
                var screen = Find<VictoryScreenVC>();
                Assert.True(Field<GameObject>(screen, "_screen").activeSelf);
                Assert.True(Field<GameObject>(screen, "_worldPanel").activeSelf && Field<GameObject>(screen, "_resultsLabel").activeSelf);
                Assert.False(Field<GameObject>(screen, "_userPanel").activeSelf);
                Assert.True(Field<Button>(screen, "_closeButton").gameObject.activeSelf);
                Text[] labels = Field<Text[]>(screen, "_timeLabels");
                Assert.Equal(InterfaceVC.FormatTime(150), labels[0].text);
                Assert.Equal(InterfaceVC.FormatTime(300), labels[11].text);
                Assert.False(Field<GameObject>(screen, "_timeNoData").activeSelf);
                var bar = Field<RectTransform[]>(screen, "_timeBars")[2];             // the filled bucket's bar, in the world panel
                Assert.True(bar.sizeDelta.x > 0 && bar.parent.parent.gameObject == Field<GameObject>(screen, "_worldPanel"));
                Assert.True(Field<GameObject>(screen, "_fundsNoData").activeSelf);
                Field<Button>(screen, "_closeButton").onClick.Invoke();
                Frames(1);
                Assert.False(Field<GameObject>(screen, "_screen").activeSelf);
                NoExceptions();
            }
            finally { histograms.Remove(id); }
        }

        // Tutorial: the first level of the first season starts the scripted hints (the first with its buttons); closing
        // one brings the next; Skip ends the tutorial.
        [Fact]
        public void FirstLevelTutorialShowsHintsUntilSkipped()
        {
            // The one-off hints were seen in earlier levels: only the scripted steps show.
            foreach (string hint in new[] { "AddTrain", "BreakTrain", "UpgradeTrain", "BuildBridge", "BuildTunnel" })
                PersistentData.SetInt("Tutorial:" + hint, 1);
            Load("LevelSelector");
            Object.FindObjectsOfType<LevelPanel>().Single(p => p.SeasonBundle == "s1" && p.LevelIndex == 0).GetComponent<Button>().onClick.Invoke();
            Frames(10);
            StartPlaying();
            Frames(90);
            Assert.True(MessageBoxVC.IsVisible);
            var box = Find<MessageBoxVC>();
            Assert.True(Field<GameObject>(box, "_buttons").activeSelf);
            // The hint's text shows in the label of the panel placed for it (one of five); the next names the mode's key.
            Assert.Equal(Localized.Localize("Tutorial0"), box.GetComponentsInChildren<Localized>().Single().Label.text);
            Click(box, "OkButton");
            Frames(90);
            Assert.True(MessageBoxVC.IsVisible);
            box = Find<MessageBoxVC>();
            Assert.False(Field<GameObject>(box, "_buttons").activeSelf);
            Assert.Equal(Localized.Localize("Tutorial1", KeyCode.R), box.GetComponentsInChildren<Localized>().Single().Label.text);
            Click(box, "SkipButton");
            Frames(180);
            Assert.False(MessageBoxVC.IsVisible);
            NoExceptions();
        }

        // The game's assemblies loaded once more, with statics of their own.
        sealed class SecondRun : System.Runtime.Loader.AssemblyLoadContext
        {
            protected override Assembly Load(AssemblyName name)
            {
                string path = System.IO.Path.Combine(System.AppContext.BaseDirectory, name.Name + ".dll");
                return System.IO.File.Exists(path) ? LoadFromAssemblyPath(path) : null;
            }

            public System.Type Get(string type) => new[] { "Assembly-CSharp", "Host", "UnityEngine" }
                .Select(a => LoadFromAssemblyName(new AssemblyName(a)).GetType(type)).First(t => t != null);

            public object Find(string type) => Get("UnityEngine.Object").GetMethod("FindObjectOfType").MakeGenericMethod(Get(type)).Invoke(null, null);

            public System.Array FindAll(string type) => (System.Array)Get("UnityEngine.Object").GetMethod("FindObjectsOfType").MakeGenericMethod(Get(type)).Invoke(null, null);

            public object Call(string type, string method, params object[] args) =>
                Get(type).GetMethods().First(m => m.Name == method && !m.IsGenericMethod && m.GetParameters().Length == args.Length).Invoke(null, args);
        }
    }
}
