/*
 * Finds where production objects send out and receive trains, and which cells next to them are
 * reserved. GetDispatchPosition and GetCustomsBlockedCells turn an object's origin cell, footprint
 * size and rotation into cells and directions. GetArrivedProduction and
 * GetCloningFacilitySideExitProduction run the reverse lookup: from a cell back to the production
 * that owns it.
 */
namespace Shared.Model.Utils
{
	using System.Collections.Generic;
	using Hull.Types;
	using UnityEngine;
	public static class ProductionModelUtils
	{
		/// <summary>
		/// Picks the dispatch cell from ExitOffset (across the front) and ExitLength (inward from
		/// the exit side), with one formula per quarter turn. For example, with origin (10, 20),
		/// width 4, height 6, offset 1 and length 2, rotation 0 gives (11, 24) with S, and rotation
		/// 90 gives (14, 22) with W.
		/// </summary>
		public static void GetDispatchPosition(this TVModel model, Server.TVController controller, string productionId, out Vector2I dispatchCell, out Direction inDirection)
		{
			LevelObjectModel levelObjectModel = model.LevelObjectsModel.Objects[productionId];
			LevelObjectParameters parameters = levelObjectModel.GetParameters(controller);
			// Production-specific exit data is looked up by the object's prefab id, so every
			// production prefab needs an entry in ProductionObjectParameters.
			ProductionObjectParameters productionObjectParameters = controller.Configuration.ProductionObjectParameters[levelObjectModel.PrefabId.V];
			float rotation = levelObjectModel.Rotation.V;
			Vector2I origin = levelObjectModel.Cell.V;
			if (Mathf.Abs(rotation - 90f) < Mathf.Epsilon)
			{
				dispatchCell = new Vector2I(origin.X + parameters.Height - productionObjectParameters.ExitLength, origin.Y + parameters.Width - productionObjectParameters.ExitOffset - 1);
				inDirection = Direction.W;
				return;
			}
			if (Mathf.Abs(rotation - 180f) < Mathf.Epsilon)
			{
				dispatchCell = new Vector2I(origin.X + parameters.Width - productionObjectParameters.ExitOffset - 1, origin.Y + productionObjectParameters.ExitLength - 1);
				inDirection = Direction.N;
				return;
			}
			if (Mathf.Abs(rotation - 270f) < Mathf.Epsilon)
			{
				dispatchCell = new Vector2I(origin.X + productionObjectParameters.ExitLength - 1, origin.Y + productionObjectParameters.ExitOffset);
				inDirection = Direction.E;
				return;
			}
			// Any rotation not within epsilon of 90, 180 or 270, including 0, takes the unrotated
			// formula.
			dispatchCell = new Vector2I(origin.X + productionObjectParameters.ExitOffset, origin.Y + parameters.Height - productionObjectParameters.ExitLength);
			inDirection = Direction.S;
		}

		/// <summary>
		/// Returns a straight run of cells just outside one side of the footprint, plus the rails
		/// mask that runs along it. start and end differ by the full side length along the run.
		/// </summary>
		public static void GetCustomsBlockedCells(this TVModel model, Server.TVController controller, string productionId, out Vector2I start, out Vector2I end, out DirectionMask railsMask)
		{
			LevelObjectModel levelObjectModel = model.LevelObjectsModel.Objects[productionId];
			LevelObjectParameters parameters = levelObjectModel.GetParameters(controller);
			float rotation = levelObjectModel.Rotation.V;
			Vector2I origin = levelObjectModel.Cell.V;
			if (Mathf.Abs(rotation - 90f) < Mathf.Epsilon)
			{
				// At 90 degrees the run is the column left of the origin, spanning Width cells in
				// Y, because the footprint is turned.
				start = origin + new Vector2I(-1, 0);
				end = origin + new Vector2I(-1, parameters.Width);
				railsMask = (Direction.S | Direction.N);
				return;
			}
			if (Mathf.Abs(rotation - 180f) < Mathf.Epsilon)
			{
				start = origin + new Vector2I(0, parameters.Height);
				end = origin + new Vector2I(parameters.Width, parameters.Height);
				railsMask = (Direction.E | Direction.W);
				return;
			}
			if (Mathf.Abs(rotation - 270f) < Mathf.Epsilon)
			{
				// At 270 degrees the run is the column just past the rotated footprint, which is
				// Height cells wide in X.
				start = origin + new Vector2I(parameters.Height, 0);
				end = origin + new Vector2I(parameters.Height, parameters.Width);
				railsMask = (Direction.S | Direction.N);
				return;
			}
			// Unrotated (and any unmatched angle): the row just below the origin, with east-west
			// rails.
			start = origin + new Vector2I(0, -1);
			end = origin + new Vector2I(parameters.Width, -1);
			railsMask = (Direction.E | Direction.W);
		}

		/// <summary>
		/// Returns the id of the first production whose dispatch cell equals the given cell, or
		/// null; when several match, enumeration order of Productions decides.
		/// </summary>
		public static string GetArrivedProduction(TVModel model, Server.TVController controller, Vector2I cell)
		{
			foreach (KeyValuePair<string, ProductionModel> entry in model.LevelObjectsModel.Productions)
			{
				Direction direction;
				Vector2I dispatchCell;
				GetDispatchPosition(model, controller, entry.Key, out dispatchCell, out direction);
				if (dispatchCell == cell)
				{
					return entry.Key;
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the first cloning-facility production whose footprint contains the cell, or
		/// null. The footprint test compares cell indices from GetAffectedCellIndices.
		/// </summary>
		public static string GetCloningFacilitySideExitProduction(TVModel model, Server.TVController controller, Vector2I cell)
		{
			int cellIndex = TerrainModelUtils.GetCellIndex(model.TerrainModel, cell);
			foreach (KeyValuePair<string, ProductionModel> entry in model.LevelObjectsModel.Productions)
			{
				LevelObjectModel levelObjectModel = model.LevelObjectsModel.Objects[entry.Key];
				LevelObjectParameters parameters = levelObjectModel.GetParameters(controller);
				if (controller.Configuration.ProductionObjectParameters[levelObjectModel.PrefabId.V].SpecialMechanics == ProductionObjectSpecialMechanics.CloningFacility)
				{
					foreach (int affectedIndex in LevelObjectModelUtils.GetAffectedCellIndices(model.LevelObjectsModel.Objects[levelObjectModel.Id.V], parameters, model.TerrainModel))
					{
						if (affectedIndex == cellIndex)
						{
							return entry.Key;
						}
					}
				}
			}
			return null;
		}
	}
}
