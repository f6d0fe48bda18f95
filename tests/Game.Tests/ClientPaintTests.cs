using System.Collections.Generic;
using System.IO;
using System.Linq;
using Client;
using Hull.Types;
using Shared.Actions;
using Shared.Actions.LevelEditor;
using Shared.Model;
using Shared.Model.Utils;
using Utilities;
using Xunit;

namespace GameTests
{
    public class ClientPaintTests
    {
        public ClientPaintTests() { ClientRun.Folder("paint"); }

        /// <summary>
        /// Cell indices come from the model, so the tests hold no row width of their own.
        /// </summary>
        static int Cell(TVModel m, int x, int y) => TerrainModelUtils.GetCellIndex(m.TerrainModel, x, y);

        // A ridge at level 1 (corners x 32..42, y 30..32) cut by a valley (corners x 36..38), and a hill of
        // level 2 (corners x 42..44, y 39..42) on the flat ground.
        static SetTerrainLevelAction Landscape()
        {
            var levels = new List<SetTerrainLevelAction.LevelData>();
            for (int x = 32; x <= 42; x++)
                for (int y = 30; y <= 32; y++)
                    if (x < 36 || x > 38) levels.Add(new SetTerrainLevelAction.LevelData { X = x, Y = y, Level = 1 });
            for (int x = 42; x <= 44; x++)
                for (int y = 39; y <= 42; y++)
                    levels.Add(new SetTerrainLevelAction.LevelData { X = x, Y = y, Level = 2 });
            return new SetTerrainLevelAction { Level = levels.ToArray() };
        }

        [Fact]
        public void DraggedTrackIsPreviewedSteppedBackAndCleared()
        {
            var m = ClientRun.Level(editor: true);
            var rails = Game.Runtime.RailsRuntime.BuildingRails;
            var painter = RailsPainter.GetPainter(true);
            painter.Start(m, 30, 30);
            Assert.Equal(8, painter.AvailableCells.Count());
            painter.MoveTo(m, 35, 30);
            // Cells 30 to 35 inclusive make 6.
            Assert.Equal(6, painter.Count);
            Assert.Equal(Direction.E | Direction.W, rails[Cell(m, 32, 30)]);
            // The replica shows the preview only after this notification.
            Game.Runtime.RailsRuntime.NotifyChanged();
            Assert.Equal(6, Client.Replicas.RailsReplica.Instance.RailsPairs.Count(p => p != null));
            painter.MoveTo(m, 32, 30);
            // Dragging back to 32 leaves 30 to 32 and empties the cells dropped from the preview.
            Assert.Equal(3, painter.Count);
            Assert.True(rails[Cell(m, 34, 30)].IsEmpty);
            painter.Finish(m);
            Assert.False(painter.IsPainging);
            // Finishing clears the preview from BuildingRails.
            Assert.True(rails[Cell(m, 31, 30)].IsEmpty);
            // In play a track starts only from existing rails.
            Assert.False(RailsPainter.CanBuild(m, 30, 30, Direction.E, false));

            // A cell whose corners differ by two levels takes no rails; a one-level slope only a straight along it.
            ClientRun.Send(new SetTerrainLevelAction { Level = new[] { new SetTerrainLevelAction.LevelData { X = 51, Y = 51, Level = 2 }, new SetTerrainLevelAction.LevelData { X = 61, Y = 61, Level = 1 }, new SetTerrainLevelAction.LevelData { X = 62, Y = 61, Level = 1 } } });
            Assert.False(RailsPainter.CanBuildOnSurface(m, 50, 50, Direction.E | Direction.W));
            Assert.True(RailsPainter.CanBuildOnSurface(m, 61, 60, Direction.N | Direction.S));
            Assert.False(RailsPainter.CanBuildOnSurface(m, 61, 60, Direction.E | Direction.W));
            ClientRun.NoExceptions();
        }

        [Fact]
        public void BridgeAndTunnelArePlannedAndAcceptedAsLinkedParts()
        {
            var m = ClientRun.Level(editor: true);
            ClientRun.Send(Landscape());
            var bridge = PrefabsHolder.Prefabs.BridgeObjects[0];
            RailsPainter.BridgePainter.PlanBridge(m, bridge, new Vector2I(34, 30));
            // From cell 34 over the valley to cell 39 is 6 cells.
            Assert.Equal(6, RailsPainter.BridgePainter.Length);
            Assert.Equal(new Vector2I(39, 30), RailsPainter.BridgePainter.Path.Last());
            // A tunnel needs rising ground, not a valley.
            Assert.False(RailsPainter.TunnelPainter.DetectBridge(m, new Vector2I(34, 30)));

            var ends = RailsPainter.BridgePainter.AcceptBridge();
            UnityEngine.UnityHost.Frames(2);
            // Accepting returns the cell indices of the span's two ends.
            Assert.Equal(new[] { Cell(m, 34, 30), Cell(m, 39, 30) }, ends);
            var parts = m.LevelObjectsModel.Objects.Values.ToList();
            Assert.Equal(6, parts.Count);
            // All six parts share one link id, so they count as a single span.
            Assert.Single(parts.Select(p => p.LinkedObjectsId.V).Distinct());
            Assert.Equal(Direction.E | Direction.W, m.RailsModel.Rails[Cell(m, 33, 30)]);
            // Accepting empties the plan.
            Assert.Equal(0, RailsPainter.BridgePainter.Length);

            // Ends already taken by a placed span plan nothing; cancelling with no plan reports nothing.
            GameCaches.PlacedBridgeOrTunnelStartCellIndices.UnionWith(ends);
            RailsPainter.BridgePainter.PlanBridge(m, bridge, new Vector2I(34, 30));
            Assert.Equal(0, RailsPainter.BridgePainter.Length);
            Assert.False(RailsPainter.BridgePainter.CancelBridge());

            // Index 1 is used for the tunnel into the level-2 hill at corners x 42 to 44.
            RailsPainter.TunnelPainter.PlanBridge(m, PrefabsHolder.Prefabs.BridgeObjects[1], new Vector2I(40, 40));
            Assert.Equal(6, RailsPainter.TunnelPainter.Length);
            ClientRun.NoExceptions();
            // Leaving the level drops the plan.
            ClientRun.Menu();
            Assert.Equal(0, RailsPainter.TunnelPainter.Length);
        }

        [Fact]
        public void PlayStartFindsSpanStartsAndKeepsRailCellsDry()
        {
            var saved = ModelSerializer.Create("Spans");
            // The server handler raises the saved model's terrain directly; the other arguments
            // are left null.
            new Server.ActionHandlers.LevelEditor.SetTerrainLevelActionHandler().HandleAction(saved, Landscape(), null, null);
            saved.RailsModel.Rails[Cell(saved, 40, 34)] = Direction.N | Direction.S;
            var stream = new MemoryStream();
            ModelSerializer.Serialize(stream, saved);
            var m = ClientRun.Level(level: UnityEngine.UnityHost.TextAsset("Spans", stream.ToArray()));

            Assert.Contains(Cell(m, 34, 30), GameCaches.BridgeStartCellIndices);
            Assert.Contains(Cell(m, 39, 30), GameCaches.BridgeStartCellIndices);
            // A cell that already has rails is not taken as a span start.
            Assert.DoesNotContain(Cell(m, 40, 34), GameCaches.BridgeStartCellIndices);
            Assert.Contains(Cell(m, 40, 40), GameCaches.TunnelStartCellIndices);

            Assert.False(GameCaches.SetFlooded(Cell(m, 40, 34)));
            Assert.True(GameCaches.SetFlooded(Cell(m, 41, 34)));
            Assert.True(GameCaches.IsNotBuildable(Cell(m, 41, 34)));
            GameCaches.ClearFlood();
            Assert.False(GameCaches.IsNotBuildable(Cell(m, 41, 34)));
            // An index outside the map, such as -1, is reported as not buildable.
            Assert.True(GameCaches.IsNotBuildable(-1));

            Client.Runtime.RailsRuntime.ShowBuildingGrid();
            Assert.Equal(Client.Runtime.RailsRuntime.CellHilight.CanBuildRails, Game.Runtime.RailsRuntime.CellHilights[Cell(m, 40, 34)]);
            Assert.Equal(Client.Runtime.RailsRuntime.CellHilight.Available, Game.Runtime.RailsRuntime.CellHilights[Cell(m, 41, 34)]);
            // Only the cells that get new rails are charged; a span replaces that with two rails and its inner cells.
            var painter = RailsPainter.GetPainter(false);
            painter.Start(m, 40, 34);
            painter.MoveTo(m, 40, 37);
            Game.Runtime.RailsRuntime.CurrentPath = painter.Path;
            Client.Runtime.Utils.RailsRuntimeUtils.UpdateBuildPrice();
            // The path covers cells 34 to 37, four in all, but 34 already has rails, so 3 are
            // charged.
            Assert.Equal(3 * Game.Settings.RailsCost, Client.Runtime.Utils.RailsRuntimeUtils.CurrentBuildingPrice);
            painter.Finish(m);
            Game.Runtime.InterfaceRuntime.IsBuildingBridge = true;
            RailsPainter.BridgePainter.PlanBridge(m, PrefabsHolder.Prefabs.FindBridgeObject(m.GeneralModel.BridgeId.V, false), new Vector2I(34, 30));
            Game.Runtime.RailsRuntime.CurrentPath = RailsPainter.BridgePainter.Path;
            Client.Runtime.Utils.RailsRuntimeUtils.UpdateBuildPrice();
            // The plan runs from 34 to 39: two end rails plus the four inner cells 35 to 38 at 100
            // each.
            Assert.Equal(2 * Game.Settings.RailsCost + 4 * 100, Client.Runtime.Utils.RailsRuntimeUtils.CurrentBuildingPrice);
            // Reset so that later pricing is not done as a bridge.
            Game.Runtime.InterfaceRuntime.IsBuildingBridge = false;

            Client.Runtime.RailsRuntime.ShowDestroyGrid();
            Assert.Equal(Client.Runtime.RailsRuntime.CellHilight.RefundRails, Game.Runtime.RailsRuntime.CellHilights[Cell(m, 40, 34)]);
            Assert.Equal(Client.Runtime.RailsRuntime.CellHilight.None, Game.Runtime.RailsRuntime.CellHilights[Cell(m, 41, 34)]);
            ClientRun.NoExceptions();
        }
    }
}
