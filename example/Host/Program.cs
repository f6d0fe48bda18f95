// The start: `dotnet run --project example/Host -- <scene> [level file] [frames]` registers the scenes, loads the named
// one (EOSEntry, MainMenu, LevelSelector as the menu's Play opens it, WorkshopFetcher, Prefabs; LevelLoader plays a
// level as the editor's test play does, Editor edits one, from the file or else a new untitled level), runs the frames
// (default 600; the game's quit ends them sooner) and prints what the game logs and, for a level, a summary of the
// model, else the active scene's name.
using System;
using System.IO;
using Client;
using UnityEngine;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length == 0 || Array.IndexOf(Scenes.Names, args[0]) < 0)
            {
                Console.Error.WriteLine("usage: Host <" + string.Join("|", Scenes.Names) + "> [level file] [frames]");
                return 2;
            }
            int frames = 600;
            string file = null;
            for (int i = 1; i < args.Length; i++)
                if (int.TryParse(args[i], out int n)) frames = n; else file = args[i];

            Scenes.RegisterAll();
            bool level = args[0] == "LevelLoader" || args[0] == "Editor";
            if (!level) Scenes.Load(args[0]);
            else
            {
                byte[] bytes = file != null ? File.ReadAllBytes(file) : null;
                bool edit = args[0] == "Editor";
                Scenes.StartLevel(new GameRunParameters
                {
                    // A loose level file plays as the editor's test play (a level of no season).
                    SavedLevel = bytes != null ? new MemoryStream(bytes) : null,
                    IsEditor = true,
                    IsPreview = !edit,
                    Name = file != null ? Path.GetFileNameWithoutExtension(file) : "Untitled",
                });
            }
            // Each frame starts with the gamepad's state, as the input plug-in reads it before the game's Update.
            for (int i = 0; i < frames && !UnityHost.QuitRequested; i++)
            {
                Rewired.ReInput.NextFrame(UnityHost.FrameTime);
                UnityHost.Frame();
            }
            if (level) Console.WriteLine(Summary());
            else Console.WriteLine("Active scene: " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            // The player ends its process on quit, whatever threads the game left running.
            Environment.Exit(0);
            return 0;
        }

        public static string Summary()
        {
            if (!Game.Instantinated) return "No level is running.";
            var m = Game.Model;
            var g = m.GeneralModel;
            return $"Level '{g.LevelName.V}': {m.TerrainModel.Width.V}x{m.TerrainModel.Height.V} cells, {m.LevelObjectsModel.Objects.Count} objects "
                + $"({m.LevelObjectsModel.Productions.Count} productions, {m.LevelObjectsModel.Cities.Count} cities), {m.TrainsModel.Trains.Count} trains, "
                + $"funds {g.Funds.V}, time {g.LevelTimeA.V:0.0} s, paused {g.IsPaused.V}, won {g.Won.V}, defeat {g.DefeatReason.V}";
        }
    }
}
