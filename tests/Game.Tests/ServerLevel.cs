// Test helper for the game-rules tests: starts a level through the host's scene builders (as example/Host does),
// sends actions through the game's own action sender, and checks that the rules threw nothing.
using System;
using System.IO;
using System.Linq;
using Client;
using Hull.Types;
using Replicator.Interface.Interaction;
using Shared.Actions;
using Shared.Model;
using UnityEngine;
using Xunit;

namespace GameTests
{
    // The UI tests' base gives a data folder per test, the log, and the art the placeholders lack.
    public abstract class ServerLevel : UiTestBase
    {
        protected static TVModel M => Game.Model;

        // Starts a new untitled level, or a level file (for play) or saved level (for the editor) of the given bytes.
        protected static void Start(bool editor = false, byte[] level = null)
        {
            Host.Scenes.StartLevel(new GameRunParameters { Name = "Untitled", IsEditor = editor,
                Level = level != null && !editor ? UnityHost.TextAsset("Test", level) : null, SavedLevel = level != null && editor ? new MemoryStream(level) : null });
            UnityHost.Frames(3);
            Assert.True(Game.Instantinated);
        }

        // The running level as a level file.
        protected static byte[] Save()
        {
            var stream = new MemoryStream();
            ModelSerializer.Serialize(stream, M);
            return stream.ToArray();
        }

        protected static void Send(IAction action) => Game.ActionSender.SendAction(action);
        protected static void Frames(int n) => UnityHost.Frames(n);

        // Runs frames unpaused at the given speed until the condition holds (at most max frames).
        protected static bool Run(Func<bool> until, int max = 3000, float speed = 4)
        {
            Send(new ChangeGameStatusAction { IsPaused = false, Speed = speed, SuppressTriggerEvent = true });
            for (int i = 0; i < max && !until(); i++) UnityHost.Frame();
            return until();
        }

        // Writes the model directly, as the editor screens do (setup only).
        protected static void Edit(Action<TVModel> edit)
        {
            M.BeginUpdate();
            edit(M);
            M.EndUpdate();
            Game.Controller.SendModelChange();
        }

        // Places a prefab with its footprint's corner at the cell; returns the new object's id.
        protected static string Add(string prefab, int x, int y, float? rotation = null)
        {
            var before = M.LevelObjectsModel.Objects.Keys.ToList();
            var p = Game.Controller.Configuration.LevelObjectParameters[prefab];
            Send(new AddLevelObjectAction { PrefabId = prefab, Position = new Vector3(x + p.Width * 0.5f, 0, y + p.Height * 0.5f), Rotation = rotation });
            return M.LevelObjectsModel.Objects.Keys.Single(k => !before.Contains(k));
        }

        protected static void Rails(DirectionMask mask, bool byUser, params (int x, int y)[] cells) =>
            Send(new SetRailsAction { InitiatedByUser = byUser, Rails = cells.Select(c => new SetRailsAction.RailsData { X = c.x, Y = c.y, RailsMask = mask }).ToArray() });

        protected static DirectionMask RailsAt(int x, int y) => M.RailsModel.Rails[x + y * M.TerrainModel.Width.V];

        protected static readonly DirectionMask NS = Direction.N | Direction.S, EW = Direction.E | Direction.W;

        // The rules logged no exception: none thrown by Server or Shared code (the screens' and the world's art
        // gaps are the UI's and the host's).
        protected void NoErrors() => Assert.DoesNotContain(Exceptions, e =>
            e.Split('\n').FirstOrDefault(l => l.TrimStart().StartsWith("at "))?.TrimStart() is string at && (at.StartsWith("at Server.") || at.StartsWith("at Shared.")));
    }
}
