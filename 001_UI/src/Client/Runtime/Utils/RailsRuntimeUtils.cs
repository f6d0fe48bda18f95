/*
 * Combines committed rails with the rails currently being built, and prices the current build
 * path. UpdateBuildPrice recomputes both price properties from Game.Runtime's CurrentPath and
 * BuildingRails, so it has to run again after either changes for the properties to stay current.
 */
using Hull.Extensions;
using Hull.Types;
using Shared.Model;
using Shared.Model.Utils;
using System;
using Utilities;
using World;

namespace Client.Runtime.Utils
{
	public static class RailsRuntimeUtils
	{
		/// <summary>
		/// Bitwise union of the cell's stored rails and its in-progress rails.
		/// </summary>
		public static DirectionMask GetMergedRails(this Vector2I cell, RailsModel railsModel, TerrainModel terrainModel)
		{
			return RailsModelUtils.GetRails(terrainModel, railsModel, cell) | RailsRuntimeUtils.GetBuildingRails(cell, terrainModel);
		}
		
		public static DirectionMask GetBuildingRails(Vector2I cell, TerrainModel terrainModel)
		{
			// Cells outside the terrain read as default(DirectionMask) instead of indexing the
			// array.
			if (!TerrainModelUtils.IsCellValid(terrainModel, cell))
			{
				return default(DirectionMask);
			}
			int cellIndex = TerrainModelUtils.GetCellIndex(terrainModel, cell);
			return Game.Runtime.RailsRuntime.BuildingRails[cellIndex];
		}

		public static int CurrentBuildingPrice { get; private set; }
		public static int CurrentRailsDestructionsPrice { get; set; }

		public static void UpdateBuildPrice()
		{
			int r;
			CurrentBuildingPrice = GetCurrentBuildingPrice(out r);
			CurrentRailsDestructionsPrice = r;
		}

        /// <summary>
        /// Sums the rails cost, destruction fees and bridge or tunnel cost; destructions returns
        /// the fee part on its own.
        /// </summary>
        private static int GetCurrentBuildingPrice(out int destructions)
		{
			destructions = 0;
			if (Game.Runtime.RailsRuntime.CurrentPath == null)
			{
				return 0;
			}
			int railsPrice = 0;
			foreach (Vector2I cell in Game.Runtime.RailsRuntime.CurrentPath)
			{
				int cellIndex = TerrainModelUtils.GetCellIndex(Game.Model.TerrainModel, cell);
				if (cellIndex >= 0)
				{
					DirectionMask rails = RailsModelUtils.GetRails(Game.Model.TerrainModel, Game.Model.RailsModel, cell);
					DirectionMask buildingRails = Game.Runtime.RailsRuntime.BuildingRails[cellIndex];
					DirectionMask directionMask = rails | buildingRails;
					// A path cell costs RailsCost only when the merged mask differs from the
					// stored one and ShouldReplaceRails rejects the merge.
					if (Game.Model.RailsModel.Rails[cellIndex] != directionMask && !RailsModelUtils.ShouldReplaceRails(Game.Model.TerrainModel, Game.Model.RailsModel, cell, rails, buildingRails))
					{
						railsPrice += Game.Settings.RailsCost;
					}
				}
			}
			var path = Game.Runtime.RailsRuntime.CurrentPath;
			// For a tunnel, only the two cells at each end are checked for objects to destroy. A
			// six-cell path keeps indices 0, 1, 4 and 5.
			if (Game.Runtime.InterfaceRuntime.IsBuildingTunnel) {
				int count = path.Count();
				path = path.Filter((c, i) => i == 0 || i == 1 || i == count - 1 || i == count - 2);
			}

			// Bridge objects are skipped. Any other object counts unless both IsPermanentChecked
			// and DoNotBlockDeletionChecked hold, and each counted object adds its prefab's
			// destroy fee.
			var destroyedObjects = LevelObjectModelUtils.GetObjectsOnCells(Game.Model, Game.Controller, path)
				.Filter((lo, i) => !lo.GetParameters(Game.Controller).IsBridge && (!lo.GetParameters(Game.Controller).IsPermanentChecked(lo) || !lo.GetParameters(Game.Controller).DoNotBlockDeletionChecked(lo)));

			destructions = destroyedObjects
				.Reduce(0, (sum, lo) =>
					sum + PrefabsHolder.Prefabs.FindLevelObject(lo.PrefabId.V).Parameters.DestroyFeeChecked(lo)
					);

			bool onBridge = Game.Runtime.InterfaceRuntime.IsBuildingBridge;
			int bridgeLength = onBridge ? RailsPainter.BridgePainter.Length : RailsPainter.TunnelPainter.Length;

			// The tunnel painter's length is used whenever no bridge is being built. The two end
			// cells are charged as ordinary rails and the other (length - 2) cells at the per-cell
			// price. For example, length 7 at 10 per cell gives 50, and the rails cost drops to
			// twice RailsCost.
			int bridgePrice = (bridgeLength > 0) ? (bridgeLength - 2) * PrefabsHolder.Prefabs.FindBridgeObject(onBridge ? Game.Model.GeneralModel.BridgeId.V : Game.Model.GeneralModel.TunnelId.V, !onBridge).PricePerCell : 0;
			if (bridgePrice > 0)
			{
				railsPrice = Game.Settings.RailsCost * 2;
			}

			return railsPrice + destructions + bridgePrice;
		}
	}
}
