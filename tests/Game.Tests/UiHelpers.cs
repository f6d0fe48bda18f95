// Shared steps of the UI tests: a fresh data folder per test, the game's log (exceptions fail a test), scenes and
// levels started through the host's builders, and access to the serialized fields that the scene data would hold.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Client;
using Shared.Model;
using UnityEngine;
using Xunit;
using Host;

namespace GameTests
{
    public abstract class UiTestBase : IDisposable
    {
        protected readonly List<string> Exceptions = new List<string>();
        protected readonly List<string> Log = new List<string>();
        protected readonly string Folder;

        protected UiTestBase()
        {
            Folder = Path.Combine(Path.GetTempPath(), "ui-tests", Guid.NewGuid().ToString("N"));
            UnityHost.LogToConsole = false;
            UnityHost.LogReceived += OnLog;
            Host.Scenes.RegisterAll(Folder);
            // The game's data is read once per run: forget what an earlier test's folder held.
            foreach (object holder in Pellaren.Vendors.DataHolders)
                holder.GetType().GetField("_data", BindingFlags.Instance | BindingFlags.NonPublic)?.SetValue(holder, null);
            UI.InputManager.ClearCaches();
            // The promo banners' shared fetch flag starts clear, as in a new process.
            typeof(Menu.PromoBanner).GetField("_pending", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
            Menu.AddonsMenu.WasVisible = false;
            Screen.SetResolution(1920, 1080, true);
            UnityHost.QuitRequested = false;
        }

        void OnLog(string type, string text)
        {
            Log.Add(type + ": " + text);
            if (type == "Exception") Exceptions.Add(text);
        }

        public void Dispose()
        {
            UnityHost.LogReceived -= OnLog;
            Gamepad(false);
            foreach (string b in pressed) Rewired.ReInput.players.GetPlayer(0).SetButton(b, false);
        }

        // Exceptions the game logged.
        protected void NoExceptions() => Assert.True(Exceptions.Count == 0, string.Join("\n", Exceptions));

        // Frames as the host runs them, with the gamepad's state advanced before each.
        protected static void Frames(int n = 5)
        {
            for (int i = 0; i < n; i++)
            {
                Rewired.ReInput.NextFrame(UnityHost.FrameTime);
                UnityHost.Frame();
            }
        }

        protected void Load(string scene, int frames = 5)
        {
            Host.Scenes.Load(scene);
            Frames(frames);
        }

        // Starts a level (played, or edited) from level file bytes (null: a new untitled level), as the menus do.
        protected void StartLevel(byte[] level = null, bool editor = false, int frames = 10, string bundle = null)
        {
            Host.Scenes.StartLevel(new GameRunParameters
            {
                Bundle = bundle,
                Name = "Untitled",
                IsEditor = editor,
                Level = level != null && !editor ? UnityHost.TextAsset("level", level) : null,
                SavedLevel = level != null && editor ? new MemoryStream(level) : null,
            });
            Frames(frames);
            Assert.True(Game.Instantinated);
        }

        // A level file made in the editor: a new level, edited (objects placed through the editor's actions), then saved.
        protected byte[] MakeLevel(Action edit = null)
        {
            StartLevel(null, true);
            edit?.Invoke();
            Frames(2);
            var stream = new MemoryStream();
            ModelSerializer.Serialize(stream, Game.Model);
            return stream.ToArray();
        }

        // Places an object as the editor's palette does; returns its runtime id.
        protected static string Place(string prefab, int x, int y)
        {
            var before = new HashSet<string>(Game.Model.LevelObjectsModel.Objects.Keys);
            Game.ActionSender.SendAction(new Shared.Actions.AddLevelObjectAction { PrefabId = prefab, Position = new Vector3(x, 0, y) });
            foreach (string id in Game.Model.LevelObjectsModel.Objects.Keys) if (!before.Contains(id)) return id;
            throw new InvalidOperationException(prefab + " was not placed");
        }

        // A city that wants logs, so that the level is not won at once.
        protected static void CityWantingLogs(int x, int y) => Game.ActionSender.SendAction(new Shared.Actions.LevelEditor.SetQuestAction
            { CityId = Place("City", x, y), Index = 0, Count = 50, ResourceType = ResourceType.Logs });

        // A change of the model made as the server makes it.
        protected static void Change(Action<TVModel> change)
        {
            Game.Model.BeginUpdate();
            change(Game.Model);
            Game.Model.EndUpdate();
            Game.Controller.SendModelChange();
        }

        // Closes the objectives screen shown at a level's start (its Start button), which starts the clock.
        protected static void StartPlaying()
        {
            Field<UnityEngine.UI.Button>(Find<UI.ViewControllers.VictoryScreenVC>(), "_startButton").onClick.Invoke();
            Frames(2);
        }

        protected static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();

        // Clicks the button of that name under the component.
        protected static void Click(Component under, string name) =>
            under.GetComponentsInChildren<UnityEngine.UI.Button>(true).Single(b => b.name == name).onClick.Invoke();

        // A serialized (often private) field, as the scene holds it.
        protected static T Field<T>(object target, string name)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (f != null) return (T)f.GetValue(target);
            }
            throw new MissingFieldException(target.GetType().Name, name);
        }

        readonly HashSet<string> pressed = new HashSet<string>();

        // A gamepad connected (or not) with the Rewired stand-in's buttons as the host sets them.
        protected void Gamepad(bool connected) => Rewired.ReInput.controllers.joystickCount = connected ? 1 : 0;

        // Presses a gamepad button for one frame, then releases it over the next.
        protected void Press(string button)
        {
            pressed.Add(button);
            Rewired.ReInput.players.GetPlayer(0).SetButton(button, true);
            Frames(1);
            Rewired.ReInput.players.GetPlayer(0).SetButton(button, false);
            Frames(1);
        }

        // Presses and releases a key (hotkeys fire on release).
        protected static void Key(KeyCode key)
        {
            UnityHost.SetKey(key, true);
            Frames(1);
            UnityHost.SetKey(key, false);
            Frames(1);
        }
    }
}
