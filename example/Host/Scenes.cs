// The scenes the game loads by name, as Unity would build them from scene files: the root objects whose Awake/Start
// drive each scene or that the code finds, with blank placeholders where the scene would hold art.
using System;
using System.IO;
using Client;
using Menu;
using UI.ViewControllers;
using UnityEngine;
using UnityEngine.SceneManagement;
using static Host.Placeholders;

namespace Host
{
    public static class Scenes
    {
        public static readonly string[] Names = { "EOSEntry", "MainMenu", "LevelSelector", "WorkshopFetcher", "LevelLoader", "Editor", "Prefabs" };

        // Points the engine's and Steam's data at one folder (GAME_DATA_DIR, else game-data in the temp folder)
        // and registers a builder for every scene name the code loads.
        public static void RegisterAll(string dataFolder = null)
        {
            dataFolder = dataFolder ?? Environment.GetEnvironmentVariable("GAME_DATA_DIR") ?? Path.Combine(Path.GetTempPath(), "game-data");
            UnityHost.DataFolder = dataFolder;
            Steamworks.SteamStandIn.DataFolder = dataFolder;
            Epic.OnlineServices.EosStandIn.DataFolder = dataFolder;
            // The installed game's bundle folder; the season bundles themselves are not here.
            Directory.CreateDirectory(LevelSelector.BundleRoot);
            // The music player the menus instantiate, with a one-track playlist of a blank clip.
            UsePrefab(Prefab<Music>("Music", m => m.Set("_playlist", new[] { "Theme" })));
            UnityHost.RegisterResource("Music/Theme", new AudioClip { name = "Theme" });
            Register("EOSEntry", () => Add<Pellaren.Env.Epic.EOSEntry>());
            Register("MainMenu", MainMenu);
            Register("LevelSelector", LevelSelectorScene);
            Register("WorkshopFetcher", () => Add<Menu.Workshop.WorkshopPreloader>());
            Register("LevelLoader", () => Add<LevelLoader>());
            Register("Editor", Editor);
            Register("Prefabs", () => Add<PrefabsHolder>().Set("_prefabs", PrefabsBuilder.Build()));
        }

        static void Register(string name, Action build) => UnityHost.RegisterScene(name, () =>
        {
            NewScene();
            build();
            FillScene();
        });

        // Starts a level the way the game does: the prefabs (which the menu loads), the run parameters, then the
        // loader scene; both load in the next frame.
        public static void StartLevel(GameRunParameters parameters)
        {
            PrefabsHolder.Check();
            LevelLoader.LoadGame(parameters);
        }

        // Loads a scene by name, with the prefabs that the first scene would have loaded.
        public static void Load(string scene)
        {
            if (scene != "Prefabs") PrefabsHolder.Check();
            SceneManager.LoadScene(scene);
        }

        static Camera MainCamera<T>() where T : Component
        {
            GameObject go = Add<T>("Main Camera").gameObject;
            go.tag = "MainCamera";
            return go.GetComponent<Camera>() ?? go.AddComponent<Camera>();
        }

        static void MainMenu()
        {
            MainCamera<MenuCamera>();
            var menu = Add<MainManu>();
            var best = Add<BestFromWorkshop>();
            Add<PromoBanner>();
            // The workshop page and its list items show ratings in rows of ten stars (five filled, five hollow).
            var workshop = Add<Menu.Workshop.WorkshopMenu>(null, menu, false);
            Stars(workshop).Set("_levelItemTemplate", Stars(Add<Menu.Workshop.WorkshopListItem>("LevelItemTemplate", workshop, false)));
            best.Set("_bestFromWorkshopTemplate", Stars(Add<Menu.Workshop.WorkshopListItem>("BestFromWorkshopTemplate", best, false)));
            Victory(null, false);
        }

        // The victory screen: three charts of ten bars and twelve labels (ten buckets, this run, the best), two lines with
        // a label on the time, funds and realtime charts; its challenge fail marks are labels.
        static VictoryScreenVC Victory(Component parent, bool active)
        {
            var victory = Add<VictoryScreenVC>(null, parent, active).Slots(10, "_timeBars", "_fundsBars", "_realtimeBars")
                .Slots(12, "_timeLabels", "_fundsLabels", "_realtimeLabels").Slots(6, "_barLines", "_barLabels");
            return victory.Set("_challengeAFail", Add<UnityEngine.UI.Text>("ChallengeAFail", victory).gameObject)
                .Set("_challengeBFail", Add<UnityEngine.UI.Text>("ChallengeBFail", victory).gameObject);
        }

        static T Stars<T>(T c) where T : Component => c.Set("_starsContainer", Add<Transform>("Stars", c).Children(10))
            .Set("_scoreStarsContainer", Add<Transform>("ScoreStars", c).Children(10));

        static void LevelSelectorScene()
        {
            MainCamera<LevelSelectorCamera>();
            var garage = Add<LevelSelectorGarage>();
            var pickers = new LevelSelectorGarageTrainPicker[6];
            for (int i = 0; i < pickers.Length; i++)
            {
                // One picker per era, with its nine variants.
                pickers[i] = Add<LevelSelectorGarageTrainPicker>("Era" + i, garage).Arrays(9);
            }
            // An icon for every engine slot.
            garage.Set("_pickers", pickers).Arrays(60);
            Victory(null, false);
            Add<LevelSelector>().Set("_levelSelectorGarage", garage).Set("_garage", garage);
        }

        // One scene for playing and editing a level: the level root, the game canvas and the editor canvas.
        static void Editor()
        {
            var game = Add<Game>();
            Camera camera = MainCamera<CameraVC>();
            // The level camera's narrow view, which frames the playable part of the map (the safe area, whose cells
            // are buildable) across the screen.
            camera.fieldOfView = 20f;
            Add<CameraSettings>(camera.gameObject);
            var canvas = Add<GameCanvasVC>("GameCanvas");
            game.Set("_camera", camera).Set("_gameCanvasVC", canvas).Set("_soundAudioSource", Add<AudioSource>("Sound"));
            Add<InterfaceVC>(null, canvas);
            Add<DepotVC>(null, canvas);
            Add<DepotSelectorVC>(null, canvas);
            Add<ColorTrainsBarVC>(null, canvas);
            Add<VictoryScreenShowerVC>(null, canvas);
            Victory(canvas, true);
            Add<DefeatScreenVC>(null, canvas);
            Add<TooltipVC>(null, canvas);
            Add<UI.SafeArea>(null, canvas);
            Add<UI.Views.GameRailsPainerVC>(null, canvas);
            Add<TutorialVC>(null, canvas);
            Add<UI.Controllers.RailsController>();
            Add<UI.Controllers.CursorController>();
            // The editor canvas: shown by Game when a level is edited.
            var editor = Add<Transform>("LevelEditorCanvas", canvas, false);
            canvas.Set("_levelEdtitorCanvas", editor.gameObject);
            Add<UI.Controllers.LevelEditor.LevelEditorController>(null, editor);
            Add<UI.Views.LevelEditor.LevelEditorView>(null, editor).Set("_settingsPanel", EditorPanels.SettingsPanel(editor));
            Add<UI.Controllers.LevelEditor.TerrainEditorController>(null, editor);
            Add<UI.Controllers.LevelEditor.LevelEditorCursorController>(null, editor);
            Add<UI.Controllers.LevelEditor.RailsEditorController>(null, editor);
            EditorPanels.ObjectPanel(Add<UI.LevelEditor.LevelEditorObjectVC>(null, editor));
            Add<UI.Controllers.LevelEditor.GizmoController>(null, editor);
            // The custom-object panel, and the publish panel (hidden until its button opens it).
            Add<UI.LevelEditor.LevelEditorWorkshopObjectVC>(null, editor);
            Add<UI.LevelEditor.PublishLevelEditorVC>(null, editor, false);
            // The publish panel's loading animation shows five of its boards at a time.
            Add<Menu.Workshop.WorkshopLoader>(null, editor, false).Children(12);
        }
    }
}
