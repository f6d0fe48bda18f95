/*
 * Per-cell rail-building state for the terrain, plus static routines that fill the highlight grid
 * for building or destroying. Each static method works on the shared Game.Runtime.RailsRuntime
 * instance rather than on a receiver. It writes one CellHilight per cell index, registers matching
 * gamepad selectables, and ends with NotifyChanged so watchers see the new grid. The per-cell
 * arrays are indexed by the terrain's cell index, so SetTerrainSize has to run before the grid
 * routines see a matching cell count.
 */
using Hull.Types;
using System;
using System.Collections.Generic;
using UI.Gamepad;
using Shared.Model;
using Shared.Model.Utils;
using Utilities;
using World;
using Replicator.Implementation.View;
using Replicator.Interface.View;
using UnityEngine;
using Client.Replicas;

namespace Client.Runtime
{
    public sealed class RailsRuntime : AbstractMonitoredTree
    {
        public RailsRuntime(IMonitoredTree parentRuntime) :
            base(parentRuntime)
        {
            
        }

        /// <summary>
        /// All per-cell arrays are reallocated to width*height, discarding their old contents;
        /// they must stay the same length as the terrain's cell count.
        /// </summary>
        public void SetTerrainSize(int width, int height)
        {
            this.BuildingRails = new DirectionMask[width * height];
            this.BuildingDirection = new Direction[width * height];
            this.CellHilights = new RailsRuntime.CellHilight[width * height];
            this.BuildTime = new float[width * height];
        }

        /// <summary>
        /// Fills every cell with ch. Setting silent skips the change notification, so a caller can
        /// make further edits and notify once, as ShowDestroyGrid does.
        /// </summary>
        public static void ClearHighlights(bool silent = false, CellHilight ch = RailsRuntime.CellHilight.None)
        {
            RailsRuntime.CellHilight[] cellHilights = Game.Runtime.RailsRuntime.CellHilights;
            for (int i = 0; i < cellHilights.Length; i++)
            {
                cellHilights[i] = ch;
            }
            if (!silent)
            {
                Game.Runtime.RailsRuntime.NotifyChanged();
            }
        }

        /// <summary>
        /// Marks buildable cells Available and cells where a rail can start CanBuildRails, then
        /// applies blocked and deletable cells on top. With excludeRails set, only the Available
        /// marking runs.
        /// </summary>
        public static void ShowBuildingGrid(bool excludeRails = false)
        {
            // Returns with nothing changed and no notification while the cached cell count and the
            // highlight array differ in length, so the loop below only runs when the array covers
            // every cached cell.
            if (GameCaches.CellsCount != Game.Runtime.RailsRuntime.CellHilights.Length)
            {
                return;
            }
            if (GamepadInfo.IsAlive)
            {
                GamepadController.ClearSelectables(GamepadController.SelectionMode.RailStartPoint);
            }
            for (int i = 0; i < Game.Runtime.RailsRuntime.CellHilights.Length; i++)
            {
                Vector2I cell = TerrainModelUtils.GetCell(Game.Model.TerrainModel, i);
                Vector4I surfaceLevels = TerrainModelUtils.GetSurfaceLevels(Game.Model.TerrainModel, cell);
                // A cell is buildable when its four surface levels differ by at most one and it is
                // not flagged as not buildable. Levels 2,3,3,2 pass; levels 1,3,2,2 do not.
                int lowest = Mathf.Min(new int[]
                {
                        surfaceLevels.X,
                        surfaceLevels.Y,
                        surfaceLevels.Z,
                        surfaceLevels.W
                });
                bool buildable = Mathf.Max(new int[]
                {
                        surfaceLevels.X,
                        surfaceLevels.Y,
                        surfaceLevels.Z,
                        surfaceLevels.W
                    }) - lowest <= 1 && !GameCaches.IsNotBuildable(i);
                Game.Runtime.RailsRuntime.CellHilights[i] = buildable ? RailsRuntime.CellHilight.Available : RailsRuntime.CellHilight.None;
                // A cell whose mask passes IsValidRail can start rails. A cell holding only a
                // valid pair qualifies if RailsPainter.CanBuild accepts any direction from it.
                if (!excludeRails & buildable)
                {
                    DirectionMask mask = Game.Model.RailsModel.Rails[i];
                    bool canStartRails = RailsUtils.IsValidRail(mask);
                    if (!canStartRails && RailsUtils.IsValidPair(mask))
                    {
                        foreach (Direction direction in Direction.All)
                        {
                            if (RailsPainter.CanBuild(Game.Model, cell.X, cell.Y, direction, false))
                            {
                                canStartRails = true;
                                break;
                            }
                        }
                    }
                    if (canStartRails)
                    {
                        Game.Runtime.RailsRuntime.CellHilights[i] = RailsRuntime.CellHilight.CanBuildRails;
                        // Each rail start is also registered as a gamepad selectable for
                        // RailStartPoint mode.
                        GamepadController.RegisterSelectable(GamepadController.SelectionMode.RailStartPoint, new RailsSelectable(i), false);
                    }
                }
            }
            // Blocked cells are forced to None after the per-cell pass. This runs before the
            // deletable pass, so a blocked cell stays None and is not shown as Deletable.
            foreach (int blockedCell in LevelObjectModelUtils.GetBlockedCells())
            {
                Game.Runtime.RailsRuntime.CellHilights[blockedCell] = RailsRuntime.CellHilight.None;
            }
            // Only cells that already carry some highlight become Deletable; unbuildable and
            // blocked cells keep None.
            foreach (int deletableCell in LevelObjectModelUtils.GetDeletableCells())
            {
                if (Game.Runtime.RailsRuntime.CellHilights[deletableCell] != RailsRuntime.CellHilight.None)
                {
                    Game.Runtime.RailsRuntime.CellHilights[deletableCell] = RailsRuntime.CellHilight.Deletable;
                }
            }
            Game.Runtime.RailsRuntime.NotifyChanged();
        }

        /// <summary>
        /// Builds the destroy view. Cells of removable level objects become Deletable, cells with
        /// deletable rail pairs become RefundRails, and the Destroying gamepad selectables are
        /// rebuilt alongside.
        /// </summary>
        public static void ShowDestroyGrid()
        {
            // Cleared silently; the single notification comes at the end.
            RailsRuntime.ClearHighlights(true, RailsRuntime.CellHilight.None);
            GamepadController.ClearSelectables(GamepadController.SelectionMode.Destroying);
            IEnumerator<LevelObjectReplica> replicaInstances = Game.ModelObserver.GetReplicaInstances<LevelObjectReplica>();
            while (replicaInstances.MoveNext())
            {
                LevelObject levelObject = replicaInstances.Current.LevelObject;
                // Objects that are neither permanent nor immutable mark every affected cell
                // Deletable.
                if (!levelObject.Parameters.IsPermanentChecked(Game.Model.LevelObjectsModel.Objects[levelObject.RuntimeId]) && !levelObject.Parameters.IsImmutable)
                {
                    IEnumerable<int> affectedCellIndices = LevelObjectModelUtils.GetAffectedCellIndices(Game.Model.LevelObjectsModel.Objects[levelObject.RuntimeId], levelObject.Parameters, Game.Model.TerrainModel);
                    foreach (int index in affectedCellIndices)
                    {
                        // A selectable is registered only on a cell's first marking, while the
                        // cell is still None, so a cell shared by overlapping objects gets one
                        // entry.
                        if (Game.Runtime.RailsRuntime.CellHilights[index] == RailsRuntime.CellHilight.None && GamepadInfo.IsAlive)
                        {
                            GamepadController.RegisterSelectable(GamepadController.SelectionMode.Destroying, new DestroyerSelectable(index), false);
                        }
                        Game.Runtime.RailsRuntime.CellHilights[index] = RailsRuntime.CellHilight.Deletable;
                    }
                }
                if (GamepadInfo.IsAlive)
                {
                    // This branch sits outside the permanence check, so bridges and tunnels get
                    // end-point selectables whether or not their cells were marked.
                    if (levelObject.Parameters.IsBridge || levelObject.Parameters.IsTunnel)
                    {
                        // Bridges can only be rectilinear, so we just need the min/max
                        Vector2I min = new Vector2I(int.MaxValue, int.MaxValue);
                        Vector2I max = new Vector2I(int.MinValue, int.MinValue);
                        // Pieces sharing this object's linked id form one bridge or tunnel, and
                        // their bounding box gives its two end cells. For example, pieces at
                        // (5,3), (6,3) and (7,3) give min (5,3) and max (7,3).
                        int linked = Game.Model.LevelObjectsModel.Objects[levelObject.RuntimeId].LinkedObjectsId.V;
                        foreach (KeyValuePair<string, LevelObjectModel> psuedoObject in Game.Model.LevelObjectsModel.Objects)
                        {
                            if (psuedoObject.Value.LinkedObjectsId.V == linked)
                            {
                                Vector2I cell = psuedoObject.Value.Cell.V;
                                min.X = Mathf.Min(min.X, cell.X);
                                min.Y = Mathf.Min(min.Y, cell.Y);
                                max.X = Mathf.Max(max.X, cell.X);
                                max.Y = Mathf.Max(max.Y, cell.Y);
                            }
                        }

                        Vector2I delta = (max - min).Clamped();

                        // This skips only this object, so later objects, the rail refunds and
                        // the notification still run.
                        if (delta.X == 0 && delta.Y == 0)
                            continue;

                        // Both ends become Destroying selectables, so a gamepad user can pick the
                        // structure from either end.
                        GamepadController
                            .RegisterSelectable(GamepadController.SelectionMode.Destroying,
                                new DestroyerSelectable(TerrainModelUtils.GetCellIndex(Game.Model.TerrainModel, min.X, min.Y)), false);
                        GamepadController
                            .RegisterSelectable(GamepadController.SelectionMode.Destroying,
                                new DestroyerSelectable(TerrainModelUtils.GetCellIndex(Game.Model.TerrainModel, max.X, max.Y)), false);
                    }
                }
                
            }
            // Rail pairs run last, so RefundRails overrides any Deletable mark that objects left
            // on the same cell. A pair qualifies only when its mask differs from the cell's
            // undeletable mask.
            foreach (RailsPair railsPair in RailsReplica.Instance.RailsPairs)
            {
                if (!(railsPair == null) && Game.Model.RailsModel.Undeletable[railsPair.Index] != railsPair.Mask)
                {
                    if (Game.Runtime.RailsRuntime.CellHilights[railsPair.Index] == RailsRuntime.CellHilight.None && GamepadInfo.IsAlive)
                    {
                        GamepadController.RegisterSelectable(GamepadController.SelectionMode.Destroying, new DestroyerSelectable(railsPair.Index), false);
                    }
                    Game.Runtime.RailsRuntime.CellHilights[railsPair.Index] = RailsRuntime.CellHilight.RefundRails;
                }
            }
            Game.Runtime.RailsRuntime.NotifyChanged();
        }

        /// <summary>
        /// Cells of the path being built, read by the price calculation. Null means there is no
        /// path and the price is zero.
        /// </summary>
        public IEnumerable<Hull.Types.Vector2I> CurrentPath;
        /// <summary>
        /// The per-cell arrays start at 144*36 = 5184 entries until SetTerrainSize replaces them
        /// with the terrain's own size.
        /// </summary>
        public DirectionMask[] BuildingRails = new DirectionMask[144*36];
        public Direction[] BuildingDirection = new Direction[144*36];
        public RailsRuntime.CellHilight[] CellHilights = new RailsRuntime.CellHilight[144*36];
        public float[] BuildTime = new float[144*36];

        /// <summary>
        /// Highlight state per cell. The grid routines also test for None to mean "not yet
        /// highlighted".
        /// </summary>
        public enum CellHilight
        {
            None,
            CanBuildRails,
            Deletable,
            Available,
            RefundRails
        }
    }
}
