/*
 * Reads and rebuilds the per-cell rails data that RailsModel keeps in lists indexed by terrain
 * cell index. The getters check the cell first and return an empty or zero value off the map.
 * GetSingleDirectionRails, GetSingleRailsCurve and GetSurfacePoint together turn a cell's rails
 * into a 3D curve across terrain, bridge or tunnel surfaces. RecalculateBridgesAndTunnels rebuilds
 * bridge and tunnel masks and their surface levels from linked level objects and cached advanced
 * bridges, writing into the model and GameCaches.
 */
namespace Shared.Model.Utils
{
	using System.Collections.Generic;
	using Client;
	using Hull.Extensions;
	using Hull.Types;
	using Hull.Unity.Extensions;
	using Hull.Unity.Types;
	using Server;
	using Server.ActionHandlers;
	using UnityEngine;
	using Utilities;
	public static class RailsModelUtils
	{
		public static DirectionMask GetRails(this TerrainModel terrainModel, RailsModel railsModel, Vector2I cell)
		{
			if (!TerrainModelUtils.IsCellValid(terrainModel, cell))
			{
				return DirectionMask.Empty;
			}
			int cellIndex = TerrainModelUtils.GetCellIndex(terrainModel, cell);
			return railsModel.Rails[cellIndex];
		}

		public static bool GetArrowState(this TerrainModel terrainModel, RailsModel railsModel, Vector2I cell)
		{
			return TerrainModelUtils.IsCellValid(terrainModel, cell) && railsModel.ArrowDirection[TerrainModelUtils.GetCellIndex(terrainModel, cell)];
		}

		/// <summary>
		/// Stores true when the given mask equals the first half that SplitMask takes from the
		/// cell's rails, so the flag records which branch of a split cell is chosen. The cell is
		/// not range-checked.
		/// </summary>
		public static void SetArrowDirection(TerrainModel terrainModel, RailsModel railsModel, Vector2I cell, DirectionMask mask)
		{
			int cellIndex = TerrainModelUtils.GetCellIndex(terrainModel, cell);
			DirectionMask directionMask;
			DirectionMask otherMask;
			RailsUtils.SplitMask(railsModel.Rails[cellIndex], out directionMask, out otherMask);
			railsModel.ArrowDirection[cellIndex] = (mask == directionMask);
		}

		public static DirectionMask GetUndeletable(this TerrainModel terrainModel, RailsModel railsModel, Vector2I cell)
		{
			if (!TerrainModelUtils.IsCellValid(terrainModel, cell))
			{
				return DirectionMask.Empty;
			}
			return railsModel.Undeletable[TerrainModelUtils.GetCellIndex(terrainModel, cell)];
		}

		public static DirectionMask GetBridgeMask(this TerrainModel terrainModel, RailsModel railsModel, Vector2I cell)
		{
			if (!TerrainModelUtils.IsCellValid(terrainModel, cell))
			{
				return DirectionMask.Empty;
			}
			return railsModel.Bridges[TerrainModelUtils.GetCellIndex(terrainModel, cell)];
		}

		/// <summary>
		/// Checks the index against the list size instead of IsCellValid; out-of-range cells get an
		/// all-zero level vector.
		/// </summary>
		public static Vector4I GetBridgeSurfaceLevels(TerrainModel terrainModel, RailsModel railsModel, Vector2I cell)
		{
			int cellIndex = TerrainModelUtils.GetCellIndex(terrainModel, cell);
			if (cellIndex < 0 || cellIndex >= railsModel.BridgeSurfaceLevels.Count)
			{
				return default(Vector4I);
			}
			return railsModel.BridgeSurfaceLevels[cellIndex];
		}

		public static DirectionMask GetTunnelMask(TerrainModel terrainModel, RailsModel railsModel, Vector2I cell)
		{
			if (!TerrainModelUtils.IsCellValid(terrainModel, cell))
			{
				return DirectionMask.Empty;
			}
			return railsModel.Tunnels[TerrainModelUtils.GetCellIndex(terrainModel, cell)];
		}

		public static Vector4I GetTunnelSurfaceLevels(TerrainModel terrainModel, RailsModel railsModel, Vector2I cell)
		{
			int cellIndex = TerrainModelUtils.GetCellIndex(terrainModel, cell);
			if (cellIndex < 0 || cellIndex >= railsModel.TunnelSurfaceLevels.Count)
			{
				return default(Vector4I);
			}
			return railsModel.TunnelSurfaceLevels[cellIndex];
		}

		/// <summary>
		/// A cell with a valid single rail returns it directly. Otherwise the mask is split: a true
		/// arrow flag picks the first half, and alternative asks for the half not picked. For
		/// example, arrow true returns firstMask, or secondMask when alternative is set.
		/// </summary>
		public static DirectionMask GetSingleDirectionRails(TerrainModel terrainModel, RailsModel railsModel, Vector2I cell, bool alternative = false)
		{
			if (!TerrainModelUtils.IsCellValid(terrainModel, cell))
			{
				return DirectionMask.Empty;
			}
			int cellIndex = TerrainModelUtils.GetCellIndex(terrainModel, cell);
			DirectionMask directionMask = railsModel.Rails[cellIndex];
			if (RailsUtils.IsValidRail(directionMask))
			{
				return directionMask;
			}
			bool arrowDirection = railsModel.ArrowDirection[cellIndex];
			DirectionMask firstMask;
			DirectionMask secondMask;
			RailsUtils.SplitMask(directionMask, out firstMask, out secondMask);
			if (!alternative)
			{
				if (!arrowDirection)
				{
					return secondMask;
				}
				return firstMask;
			}
			else
			{
				if (!arrowDirection)
				{
					return firstMask;
				}
				return secondMask;
			}
		}

		/// <summary>
		/// Builds a cubic spline across the cell between the two edges named by mask. When
		/// inDirection is one of them, the curve starts on that edge.
		/// </summary>
		public static BSpline3 GetSingleRailsCurve(TerrainModel terrainModel, RailsModel railsModel, Vector2I cell, Direction inDirection, DirectionMask mask, bool onBridge, bool inTunnel)
		{
			Direction startDirection = mask.FirstDirection;
			Direction endDirection = mask.Without(startDirection).FirstDirection;
			if (inDirection == endDirection)
			{
				Direction swap = endDirection;
				endDirection = startDirection;
				startDirection = swap;
			}
			Vector2I startNeighbour = cell + startDirection.Delta;
			Vector2I endNeighbour = cell + endDirection.Delta;
			// The outer points sit on the far edges of the two neighbouring cells; each control
			// point extends the line from an outer point through the matching edge point by 0.3,
			// so the curve's tangents follow the neighbouring track.
			Vector3 outerStart = RailsModelUtils.GetSurfacePoint(terrainModel, railsModel, startNeighbour, startDirection, onBridge, inTunnel);
			Vector3 start = RailsModelUtils.GetSurfacePoint(terrainModel, railsModel, cell, startDirection, onBridge, inTunnel);
			Vector3 end = RailsModelUtils.GetSurfacePoint(terrainModel, railsModel, cell, endDirection, onBridge, inTunnel);
			Vector3 outerEnd = RailsModelUtils.GetSurfacePoint(terrainModel, railsModel, endNeighbour, endDirection, onBridge, inTunnel);
			Vector3 startControl = start + (start - outerStart) * 0.3f;
			Vector3 endControl = end + (end - outerEnd) * 0.3f;
			// When an edge point is a local peak or dip compared with both its neighbours, its
			// control point is flattened to that height so the curve does not overshoot above or
			// below it.
			if (start.y < end.y && outerEnd.y < end.y)
			{
				endControl.y = end.y;
			}
			if (outerStart.y < start.y && end.y < start.y)
			{
				startControl.y = start.y;
			}
			if (outerStart.y > start.y && end.y > start.y)
			{
				startControl.y = start.y;
			}
			if (start.y > end.y && outerEnd.y > start.y)
			{
				endControl.y = end.y;
			}
			// Level track keeps both control points at track height, so terrain slopes on the
			// neighbouring cells cannot bend it.
			if (Mathf.Abs(start.y - end.y) < Mathf.Epsilon)
			{
				startControl.y = (endControl.y = start.y);
			}
			return new BSpline3(start, startControl, endControl, end);
		}

		/// <summary>
		/// Returns the midpoint of the cell edge facing direction, with height 0.5 per surface
		/// level. Bridge or tunnel levels are used only when the flag is set and the cell really
		/// has that mask, and bridge takes precedence.
		/// </summary>
		public static Vector3 GetSurfacePoint(TerrainModel terrainModel, RailsModel railsModel, Vector2I cell, Direction direction, bool onBridge, bool inTunnel)
		{
			onBridge = (onBridge && RailsModelUtils.GetBridgeMask(terrainModel, railsModel, cell) != DirectionMask.Empty);
			inTunnel = (inTunnel && RailsModelUtils.GetTunnelMask(terrainModel, railsModel, cell) != DirectionMask.Empty);
			Vector4I levels;
			if (onBridge)
			{
				levels = RailsModelUtils.GetBridgeSurfaceLevels(terrainModel, railsModel, cell);
			}
			else if (inTunnel)
			{
				levels = RailsModelUtils.GetTunnelSurfaceLevels(terrainModel, railsModel, cell);
			}
			else
			{
				levels = TerrainModelUtils.GetSurfaceLevels(terrainModel, cell);
			}
			Vector2I delta = direction.Delta;
			// Delta components of -1, 0 and 1 map to edge fractions 0, 0.5 and 1. The corner index
			// floor(edgeX) + 2 * floor(edgeY) then picks one corner: delta (1, 0) reads corner 1,
			// (0, 1) reads corner 2, and (-1, 0) or (0, -1) read corner 0.
			float edgeX = (float)(delta.X + 1) / 2f;
			float edgeY = (float)(delta.Y + 1) / 2f;
			return new Vector3((float)cell.X + edgeX, 0.5f * (float)levels[Mathf.FloorToInt(edgeX) + Mathf.FloorToInt(edgeY) * 2], (float)cell.Y + edgeY);
		}

		/// <summary>
		/// Returns false when the rails have no direction in common. Otherwise it returns true when
		/// the undeletable mask allows the change and the neighbour on the old rails' other side
		/// does not connect back; the neighbour's rails are checked first, then its bridge mask,
		/// then its tunnel mask.
		/// </summary>
		public static bool ShouldReplaceRails(TerrainModel terrainModel, RailsModel railsModel, Vector2I cell, DirectionMask oldRails, DirectionMask newRails)
		{
			DirectionMask sharedMask = oldRails & newRails;
			if (sharedMask.IsEmpty)
			{
				return false;
			}
			Direction sharedDirection = sharedMask.FirstDirection;
			Direction otherDirection = oldRails.Without(sharedDirection).FirstDirection;
			Vector2I neighbour = cell + otherDirection.Delta;
			DirectionMask neighbourRails = RailsModelUtils.GetRails(terrainModel, railsModel, neighbour);
			if (neighbourRails == DirectionMask.Empty)
			{
				neighbourRails = RailsModelUtils.GetBridgeMask(terrainModel, railsModel, neighbour);
			}
			if (neighbourRails == DirectionMask.Empty)
			{
				neighbourRails = RailsModelUtils.GetTunnelMask(terrainModel, railsModel, neighbour);
			}
			DirectionMask undeletable = RailsModelUtils.GetUndeletable(terrainModel, railsModel, cell);
			return (undeletable.Contains(sharedDirection) || !undeletable.Contains(otherDirection)) && !neighbourRails.Contains(otherDirection.Negative);
		}

		/// <summary>
		/// clean empties the bridge and tunnel masks and the start-cell cache first, and otherwise
		/// new masks are ORed into the old ones; Undeletable is never reset here. The clearing loop
		/// runs over Bridges.Count, so Tunnels must be at least as long.
		/// </summary>
		public static void RecalculateBridgesAndTunnels(bool clean, TVModel model, Server.TVController controller)
		{
			if (clean)
			{
				for (int i = 0; i < model.RailsModel.Bridges.Count; i++)
				{
					model.RailsModel.Bridges[i] = DirectionMask.Empty;
					model.RailsModel.Tunnels[i] = DirectionMask.Empty;
				}
				GameCaches.PlacedBridgeOrTunnelStartCellIndices.Clear();
			}
			HashSet<int> processedLinks = new HashSet<int>();
			foreach (KeyValuePair<string, LevelObjectModel> entry in model.LevelObjectsModel.Objects)
			{
				LevelObjectModel levelObjectModel = entry.Value;
				LevelObjectParameters parameters = levelObjectModel.GetParameters(controller);
				if (parameters != null)
				{
					if (parameters.IsTunnel || parameters.IsBridge)
					{
						Vector2I min = new Vector2I(int.MaxValue, int.MaxValue);
						Vector2I max = new Vector2I(int.MinValue, int.MinValue);
						bool isTunnel = parameters.IsTunnel;
						// Objects sharing a LinkedObjectsId form one span, processed once. Its
						// ends are the bounding box of the members' cells, and the first member
						// met decides whether it is a tunnel.
						int linkId = levelObjectModel.LinkedObjectsId.V;
						if (!processedLinks.Contains(linkId))
						{
							processedLinks.Add(linkId);
							foreach (KeyValuePair<string, LevelObjectModel> linkedEntry in model.LevelObjectsModel.Objects)
							{
								if (linkedEntry.Value.LinkedObjectsId.V == linkId)
								{
									Vector2I linkedCell = linkedEntry.Value.Cell.V;
									min.X = Mathf.Min(min.X, linkedCell.X);
									min.Y = Mathf.Min(min.Y, linkedCell.Y);
									max.X = Mathf.Max(max.X, linkedCell.X);
									max.Y = Mathf.Max(max.Y, linkedCell.Y);
								}
							}
							Vector2I extent = (max - min).Clamped();
							if (extent.X == 0 && extent.Y == 0)
							{
								// A group within a single cell has no span, so it is skipped
								// and the remaining objects are still processed.
								continue;
							}
							// min and max come from a bounding box, so the span always runs toward
							// increasing coordinates, which the ramp levels in RecalculateBridge
							// rely on.
							RailsModelUtils.RecalculateBridge(model, min, max, isTunnel);
						}
					}
				}
			}
			// Cached advanced bridges are always rebuilt as bridges from the first two cells of
			// their entry, after the linked objects.
			foreach (KeyValuePair<string, Vector2I[]> advancedBridge in GameCaches.AdvancedBridges)
			{
				RailsModelUtils.RecalculateBridge(model, advancedBridge.Value[0], advancedBridge.Value[1], false);
			}
		}

		/// <summary>
		/// Walks from startCell to endCell one step at a time, ORs the span mask into the bridge or
		/// tunnel list and writes surface levels for each cell. The loop returns at endCell, or
		/// stops early if a step leaves the terrain.
		/// </summary>
		private static void RecalculateBridge(TVModel model, Vector2I startCell, Vector2I endCell, bool isTunnel)
		{
			Vector2I step = (endCell - startCell).Clamped();
			// Both end cells are recorded in the cache before the walk starts.
			GameCaches.PlacedBridgeOrTunnelStartCellIndices.Add(TerrainModelUtils.GetCellIndex(model.TerrainModel, startCell));
			GameCaches.PlacedBridgeOrTunnelStartCellIndices.Add(TerrainModelUtils.GetCellIndex(model.TerrainModel, endCell));
			Direction forward = Direction.FromDelta(step);
			Direction backward = Direction.FromDelta(step);
			DirectionMask directionMask = (forward | backward.Negative);
			Vector2I current = startCell;
			Vector4I startLevels = TerrainModelUtils.GetSurfaceLevels(model.TerrainModel, current);
			int levelDelta = (isTunnel ? -1 : 1);
			// A bridge deck sits one level above the start cell's highest corner, and a tunnel
			// floor one level below its lowest. For example, bridge corners (2, 2, 3, 3) give
			// level 4.
			int level = (isTunnel ? Mathf.Min(new int[]
			{
				startLevels.X,
				startLevels.Y,
				startLevels.Z,
				startLevels.W
			}) : Mathf.Max(new int[]
			{
				startLevels.X,
				startLevels.Y,
				startLevels.Z,
				startLevels.W
			})) + levelDelta;
			Vector4I flatLevels = new Vector4I(level, level, level, level);
			// The cells just before the start and just after the end get the span's directions
			// added to Undeletable, the mask ShouldReplaceRails consults.
			int cellIndex = TerrainModelUtils.GetCellIndex(model.TerrainModel, startCell - step);
			if (cellIndex >= 0 && cellIndex < model.RailsModel.Undeletable.Count)
			{
				model.RailsModel.Undeletable[cellIndex] |= directionMask;
			}
			cellIndex = TerrainModelUtils.GetCellIndex(model.TerrainModel, endCell + step);
			if (cellIndex >= 0 && cellIndex < model.RailsModel.Undeletable.Count)
			{
				model.RailsModel.Undeletable[cellIndex] |= directionMask;
			}
			for (;;)
			{
				cellIndex = TerrainModelUtils.GetCellIndex(model.TerrainModel, current.X, current.Y);
				if (cellIndex < 0)
				{
					break;
				}
				if (isTunnel)
				{
					model.RailsModel.Tunnels[cellIndex] |= directionMask;
				}
				else
				{
					model.RailsModel.Bridges[cellIndex] |= directionMask;
				}
				// The achievement fires once per run of the game state, the first time a bridge
				// cell already holds ground rails.
				if (!AddBridgeActionHandler.MultilevelRailroadAchieved && !isTunnel && model.RailsModel.Rails[cellIndex] != DirectionMask.Empty)
				{
					AddBridgeActionHandler.MultilevelRailroadAchieved = true;
					UserStat.SetAchievement(UserStat.Achievement.AchievementMultilevelRoad);
				}
				if (isTunnel)
				{
					Client.GameCaches.NonSmokeCells[cellIndex] = true;
				}
				List<Vector4I> list = isTunnel ? model.RailsModel.TunnelSurfaceLevels.Value : model.RailsModel.BridgeSurfaceLevels.Value;
				// The end cells ramp between the terrain side and the deck: a horizontal bridge at
				// level 4 gets (3, 4, 3, 4), middle cells (4, 4, 4, 4), and the end (4, 3, 4, 3).
				// Vertical spans ramp on the corner pairs that lie along Y instead.
				if (current == startCell)
				{
					if (directionMask == RailsModelUtils.VerticalMask)
					{
						list[cellIndex] = new Vector4I(level - levelDelta, level - levelDelta, level, level);
					}
					else
					{
						list[cellIndex] = new Vector4I(level - levelDelta, level, level - levelDelta, level);
					}
				}
				else if (current == endCell)
				{
					if (directionMask == RailsModelUtils.VerticalMask)
					{
						list[cellIndex] = new Vector4I(level, level, level - levelDelta, level - levelDelta);
					}
					else
					{
						list[cellIndex] = new Vector4I(level, level - levelDelta, level, level - levelDelta);
					}
					return;
				}
				else
				{
					list[cellIndex] = flatLevels;
				}
				current += step;
			}
		}

		/// <summary>
		/// Compared against the span mask to choose which corner pairs form the ramps at the span's
		/// ends.
		/// </summary>
		private static readonly DirectionMask VerticalMask = Direction.N | Direction.S;
	}
}
