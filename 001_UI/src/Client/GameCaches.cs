/*
 * Holds per-cell flags and surface data for the loaded terrain in static arrays indexed by cell
 * number. InitCells allocates everything for a given size and must run before the other members
 * are used; Game calls it from Init, and Restart then marks unbuildable, non-flood and non-smoke
 * cells. Flooding is tracked apart from build blocking so ClearFlood can undo it without touching
 * the other flags.
 */
using Hull.Types;
using Replicator.Implementation.Model;
using Shared.Model;
using Shared.Model.Utils;
using System.Collections.Generic;
using UnityEngine;
using Utilities;

namespace Client
{
    public static class GameCaches
    {
        private static bool[] Floooded;
        public static bool[] NonFlooodable;
        private static bool[] NotBuildableCells;

        public static HashSet<int> BridgeStartCellIndices;
        public static HashSet<int> TunnelStartCellIndices;

        public static HashSet<int> PlacedBridgeOrTunnelStartCellIndices;

        public static bool[] NonSmokeCells;

        public static Vector4I[] SurfaceLevels;
        public static Vector3[] SurfacePoints;
        public static Dictionary<string, Vector2I[]> AdvancedBridges;

        /// <summary>
        /// A cell is blocked when it is either marked unbuildable or flooded; any exception, such
        /// as arrays not yet allocated or an index off the grid, counts as blocked.
        /// </summary>
        public static bool IsNotBuildable(int i)
        {
            try
            {
                return NotBuildableCells[i] || Floooded[i];
            }
            catch
            {
                return true;
            }
        }

        /// <summary>
        /// Returns 0 until InitCells has run, which makes loops over cells do nothing.
        /// </summary>
        public static int CellsCount
        {
            get
            {
                if (NotBuildableCells != null && Floooded != null)
                {
                    return NotBuildableCells.Length;
                }
                return 0;
            }
        }

        /// <summary>
        /// Per-cell arrays have w * h entries, while the surface arrays have one entry per grid
        /// corner. For example, a 4 by 3 terrain gives 12 cells and 5 * 4 = 20 corners.
        /// </summary>
        public static void InitCells(int w, int h)
        {
            var size = w * h;

            Floooded = new bool[size];
            NonFlooodable = new bool[size];
            NotBuildableCells = new bool[size];

            NonSmokeCells = new bool[size];

            PlacedBridgeOrTunnelStartCellIndices = new HashSet<int>();

            SurfaceLevels = new Vector4I[(w + 1) * (h + 1)];
            // Corner values start at the minimum int or float value instead of zero.
            for (int i = 0; i < SurfaceLevels.Length; i++)
                SurfaceLevels[i].X = int.MinValue;

            SurfacePoints = new Vector3[(w + 1) * (h + 1)];
            for (int i = 0; i < SurfacePoints.Length; i++)
                SurfacePoints[i].y = float.MinValue;

            AdvancedBridges = new Dictionary<string, Vector2I[]>();
        }

        public static void SetNotBuildable(int i)
        {
            NotBuildableCells[i] = true;
        }

        public static void SetBuildable(int i)
        {
            NotBuildableCells[i] = false;
        }

        /// <summary>
        /// A cell marked non-floodable never becomes flooded; the return value is the new flood
        /// state.
        /// </summary>
        public static bool SetFlooded(int i)
        {
            return Floooded[i] = !NonFlooodable[i];
        }

        /// <summary>
        /// For each flooded cell that has undeletable rails, these rails are merged back in; if the
        /// merged mask is neither a valid rail nor a valid pair, only the undeletable rails are
        /// kept. Then all flood flags are cleared.
        /// </summary>
        public static void ClearFlood()
        {
            var rails = Game.Model.RailsModel.Rails;
            var undeletables = Game.Model.RailsModel.Undeletable;
            for (int i = 0; i < Floooded.Length; i++)
            {
                if (!Floooded[i])
                    continue;

                if (undeletables[i].IsEmpty)
                    continue;

                var mask = rails[i] | undeletables[i];

                if (!RailsUtils.IsValidRail(mask) && !RailsUtils.IsValidPair(mask))
                    mask = undeletables[i];

                rails[i] = mask;
            }
            System.Array.Clear(Floooded, 0, Floooded.Length);
        }

        /// <summary>
        /// The new sets are filled in locals and assigned at the end, so readers never see a
        /// half-built set.
        /// </summary>
        public static void RecalculateBridgeAndTunnelStartCells()
        {
            var b = new HashSet<int>();
            var t = new HashSet<int>();

            for (int i = 0; i < Game.Model.TerrainModel.Width.V * Game.Model.TerrainModel.Height.V; i++)
            {
                var cell = TerrainModelUtils.GetCell(Game.Model.TerrainModel, i);
                if (!b.Contains(i) && Utilities.RailsPainter.BridgePainter.DetectBridge(Game.Model, cell))
                    b.Add(i);
                if (!t.Contains(i) && Utilities.RailsPainter.TunnelPainter.DetectBridge(Game.Model, cell))
                    t.Add(i);
            }

            BridgeStartCellIndices = b;
            TunnelStartCellIndices = t;
        }
    }
}
