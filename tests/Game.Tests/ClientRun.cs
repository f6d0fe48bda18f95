// Test helper for the Client tests: starts levels and menus through the host's scene builders, as
// example/Host does, and collects what the game logs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Client;
using Shared.Model;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace GameTests
{
    static class ClientRun
    {
        public static readonly List<string> Exceptions = new List<string>();

        static ClientRun()
        {
            UnityHost.LogToConsole = false;
            UnityHost.LogReceived += (type, text) => { if (type == "Exception") Exceptions.Add(text); };
        }

        // A data folder of the test class's own, under the temp folder.
        public static string Folder(string name)
        {
            string dir = Path.Combine(Path.GetTempPath(), "tclient-" + name + "-" + Environment.ProcessId);
            Host.Scenes.RegisterAll(dir);
            // The game's data is read once per run: forget what an earlier test's folder held.
            foreach (object holder in Pellaren.Vendors.DataHolders)
                holder.GetType().GetField("_data", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)?.SetValue(holder, null);
            return dir;
        }

        // Leaves any level for the main menu (fresh scene), then starts the level as the game does.
        public static TVModel Level(bool editor = false, Stream saved = null, TextAsset level = null, string bundle = null, int index = 0, bool preview = false)
        {
            Menu();
            Exceptions.Clear();
            Host.Scenes.StartLevel(new GameRunParameters { Name = "Untitled", IsEditor = editor, IsPreview = preview, SavedLevel = saved, Level = level, Bundle = bundle, LevelIndex = index });
            for (int i = 0; i < 100 && !Game.Instantinated; i++) UnityHost.Frame();
            UnityHost.Frames(5);
            Assert.True(Game.Instantinated, string.Join("\n", Exceptions));
            return Game.Model;
        }

        public static void Menu()
        {
            Host.Scenes.Load("MainMenu");
            UnityHost.Frames(3);
        }

        public static void Send(Replicator.Interface.Interaction.IAction action)
        {
            Game.ActionSender.SendAction(action);
            UnityHost.Frames(2);
        }

        // Runs frames, giving background web requests time, until done holds (or a limit is reached).
        public static bool Until(Func<bool> done)
        {
            for (int i = 0; i < 300 && !done(); i++)
            {
                UnityHost.Frame();
                System.Threading.Thread.Sleep(10);
            }
            return done();
        }

        public static void NoExceptions() => Assert.True(Exceptions.Count == 0, string.Join("\n", Exceptions));

        public static bool SceneLoaded(string name) => SceneManager.GetSceneByName(name).isLoaded;

        public static T[] All<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectsOfType<T>();
    }
}
