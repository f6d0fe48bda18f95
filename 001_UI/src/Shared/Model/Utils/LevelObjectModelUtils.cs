/*
 * Places level objects on the terrain grid and works out which cells each one covers. The other
 * methods use those footprints to find objects on given cells, to collect blocked or deletable
 * cells, to flood the rails under objects and to clear rails on steep cells. The footprint-based
 * methods all go through GetAffectedCellIndices. Placement and footprint both swap width and
 * height for non-free-rotation objects turned 90 or 270 degrees. The client-side helpers read
 * Client.Game state, and RemoveBrokenTracks sends its changes as one SetRailsAction instead of
 * writing the model directly.
 */
namespace Shared.Model.Utils
{
	using System;
	using System.Collections.Generic;
	using Client;
	using Client.Replicas;
	using Hull.Extensions;
	using Hull.Types;
	using Hull.Unity.Extensions;
	using Shared.Actions;
	using UnityEngine;
	public static class LevelObjectModelUtils
	{
		/// <summary>
		/// Splits a world position into a grid cell (the footprint's lower corner) and an offset
		/// from that cell's footprint centre. For example, a 2x3 object at (5.4, y, 7.2) has centre
		/// (1, 1.5), corner (4.4, 5.7) and cell (4, 6), with a footprint centre at (5, 7.5); with
		/// tolerance 0.5 the position stays inside the bounds, so the offset is (0.4, ?, -0.3).
		/// </summary>
		public static void GetBestPosition(TerrainModel model, LevelObjectParameters levelObject, Vector3 position, float rotation, bool adjustAltitude, out Vector2I cell, out Vector3 offset)
		{
			float width = levelObject.Width;
			float height = levelObject.Height;
			// Only rotations within Mathf.Epsilon of exactly 90 or 270 swap the sides, so callers
			// are expected to pass angles already snapped by NormalizeAngle.
			if (!levelObject.FreeRotation)
			{
				if (Mathf.Abs(rotation - 90f) < Mathf.Epsilon || Mathf.Abs(rotation - 270f) < Mathf.Epsilon)
				{
					width = levelObject.Height;
					height = levelObject.Width;
				}
			}
			Vector3 center = new Vector3(width * 0.5f, 0f, height * 0.5f);
			Vector3 corner = position - center;
			// Rounding the corner, not the centre, makes the footprint align to whole cells for
			// both even and odd sizes.
			cell = new Vector2I(Mathf.RoundToInt(corner.x), Mathf.RoundToInt(corner.z));
			Vector3 cellCenter = new Vector3(cell.X + width * 0.5f, 0f, cell.Y + height * 0.5f);
			// PlacementTolerance scales how far the object may slide off the snapped footprint
			// centre; the vertical size is unbounded, so Y is never clamped.
			Vector3 size = new Vector3(width * levelObject.PlacementTolerance, float.MaxValue, height * levelObject.PlacementTolerance);
			Bounds bounds = new Bounds(cellCenter, size);
			Vector3 clamped = bounds.Clamp(position);
			offset = clamped - cellCenter;
			// The terrain is sampled at cell + centre + offset, which is the clamped position
			// itself, so offset.y is the height above the mesh at the place the object will
			// actually stand.
			float meshHeight = Client.Replicas.TerrainReplica.GetMeshHeight(model, center.x + offset.x + (float)cell.X, center.z + offset.z + (float)cell.Y);
			offset.y = position.y - meshHeight;
			// With adjustAltitude the object sits on the mesh and the height difference is
			// discarded.
			if (adjustAltitude)
			{
				offset.y = 0f;
			}
		}

		/// <summary>
		/// Returns the terrain cell indices under a placed object, using its stored cell, offset,
		/// rotation and scale.
		/// </summary>
		public static IEnumerable<int> GetAffectedCellIndices(this LevelObjectModel levelObjectModel, LevelObjectParameters parameters, TerrainModel terrainModel)
		{
			float width = parameters.Width;
			float height = parameters.Height;
			if (!parameters.FreeRotation)
			{
				if (Mathf.Abs(levelObjectModel.Rotation.V - 90f) < Mathf.Epsilon || Mathf.Abs(levelObjectModel.Rotation.V - 270f) < Mathf.Epsilon)
				{
					width = parameters.Height;
					height = parameters.Width;
				}
			}
			Vector2I cellPosition = levelObjectModel.Cell.V;
			Vector3 offset = levelObjectModel.Offset.V;
			float scale = levelObjectModel.Scale.V;
			// The centre comes from the unscaled size plus cell and offset, and only the extent is
			// scaled afterwards, so scaling grows or shrinks the footprint around that centre.
			float centerX = width * 0.5f + (float)cellPosition.X + offset.x;
			float centerZ = height * 0.5f + (float)cellPosition.Y + offset.z;
			width *= scale;
			height *= scale;
			// Bounds are rounded and the loops below are half-open; for example, a 2x2 object at
			// cell (3, 4) with zero offset and scale 1 gives x 3..4 and z 4..5, which is four
			// cells. Mathf.RoundToInt rounds halves to the even integer, which matters for
			// fractional offsets.
			int minX = Mathf.RoundToInt(centerX - width * 0.5f);
			int maxX = Mathf.RoundToInt(centerX + width * 0.5f);
			int minZ = Mathf.RoundToInt(centerZ - height * 0.5f);
			int maxZ = Mathf.RoundToInt(centerZ + height * 0.5f);
			// The capacity is only a size hint; cells off the terrain are dropped below, so the
			// list can end up shorter.
			List<int> indices = new List<int>((maxX - minX) * (maxZ - minZ));
			for (int x = minX; x < maxX; x++)
			{
				for (int z = minZ; z < maxZ; z++)
				{
					int cellIndex = TerrainModelUtils.GetCellIndex(terrainModel, x, z);
					// GetCellIndex yields -1 for coordinates it cannot map, and those cells are
					// skipped, so objects that hang over the map edge return only the cells that
					// lie on the map.
					if (cellIndex != -1)
					{
						indices.Add(cellIndex);
					}
				}
			}
			return indices;
		}

		/// <summary>
		/// Same footprint as GetAffectedCellIndices, converted back to cell coordinates.
		/// </summary>
		public static Vector2I[] GetAffectedCells(this LevelObjectModel levelObjectModel, LevelObjectParameters parameters, TerrainModel terrainModel)
		{
			return GetAffectedCellIndices(levelObjectModel, parameters, terrainModel).Map(delegate(int i)
			{
				return TerrainModelUtils.GetCell(terrainModel, i);
			}).ToArray(false);
		}

		/// <summary>
		/// For objects without free rotation, snaps to the nearest quarter turn in [0, 360). For
		/// example, -100 becomes 260 and then 270, 44.9 becomes 0, and 315 wraps to 0.
		/// Free-rotation angles are returned unchanged, even when they fall outside that range.
		/// </summary>
		public static float NormalizeAngle(float angle, LevelObjectParameters parameters)
		{
			if (!parameters.FreeRotation)
			{
				angle %= 360f;
				if (angle < 0f)
				{
					angle += 360f;
				}
				if (angle < 45f)
				{
					angle = 0f;
				}
				else if (angle < 135f)
				{
					angle = 90f;
				}
				else if (angle < 225f)
				{
					angle = 180f;
				}
				else if (angle < 315f)
				{
					angle = 270f;
				}
				else
				{
					angle = 0f;
				}
			}
			return angle;
		}

		/// <summary>
		/// Returns each object whose footprint touches any of the given cells; every object's
		/// footprint is rebuilt on each call.
		/// </summary>
		public static IEnumerable<LevelObjectModel> GetObjectsOnCells(this TVModel model, Server.TVController controller, IEnumerable<Vector2I> cells)
		{
			List<LevelObjectModel> result = new List<LevelObjectModel>();
			foreach (KeyValuePair<string, LevelObjectModel> entry in model.LevelObjectsModel.Objects)
			{
				Vector2I[] affectedCells = GetAffectedCells(entry.Value, entry.Value.GetParameters(controller), model.TerrainModel);
				foreach (Vector2I cell in cells)
				{
					if (((IEnumerable<Vector2I>)affectedCells).Contains(cell))
					{
						result.Add(entry.Value);
						// The break stops the scan at the first match, so an object covering
						// several of the cells is added only once.
						break;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Single-cell variant of GetObjectsOnCells.
		/// </summary>
		public static IEnumerable<LevelObjectModel> GetObjectsOnCell(TVModel model, Server.TVController controller, Vector2I cell)
		{
			List<LevelObjectModel> result = new List<LevelObjectModel>();
			foreach (KeyValuePair<string, LevelObjectModel> entry in model.LevelObjectsModel.Objects)
			{
				if (((IEnumerable<Vector2I>)GetAffectedCells(entry.Value, entry.Value.GetParameters(controller), model.TerrainModel)).Contains(cell))
				{
					result.Add(entry.Value);
				}
			}
			return result;
		}

		/// <summary>
		/// Collects footprint cells of live replicas that are permanent without DoNotBlockDeletion,
		/// or immutable and not a bridge. Overlapping objects add the same index more than once.
		/// </summary>
		public static IEnumerable<int> GetBlockedCells()
		{
			IEnumerator<LevelObjectReplica> replicaInstances = Client.Game.ModelObserver.GetReplicaInstances<LevelObjectReplica>();
			List<int> result = new List<int>();
			while (replicaInstances.MoveNext())
			{
				World.LevelObject levelObject = replicaInstances.Current.LevelObject;
				LevelObjectParameters parameters = levelObject.Parameters;
				// The replica's RuntimeId must be a key in the client model's objects; the
				// footprint is taken from that model entry.
				LevelObjectModel levelObjectModel = Client.Game.Model.LevelObjectsModel.Objects[levelObject.RuntimeId];
				if ((parameters.IsPermanentChecked(levelObjectModel) && !parameters.DoNotBlockDeletionChecked(levelObjectModel)) || (parameters.IsImmutable && !parameters.IsBridge))
				{
					result.AddRange(GetAffectedCellIndices(Client.Game.Model.LevelObjectsModel.Objects[levelObject.RuntimeId], parameters, Client.Game.Model.TerrainModel));
				}
			}
			return result;
		}

		/// <summary>
		/// Collects footprint cells of objects that are neither permanent, immutable nor flagged
		/// DoNotBlockDeletion. This is not the exact complement of GetBlockedCells: an immutable
		/// bridge, or a permanent object with DoNotBlockDeletion, is in neither list.
		/// </summary>
		public static IEnumerable<int> GetDeletableCells()
		{
			IEnumerator<LevelObjectReplica> replicaInstances = Client.Game.ModelObserver.GetReplicaInstances<LevelObjectReplica>();
			List<int> result = new List<int>();
			while (replicaInstances.MoveNext())
			{
				World.LevelObject levelObject = replicaInstances.Current.LevelObject;
				LevelObjectParameters parameters = levelObject.Parameters;
				LevelObjectModel levelObjectModel = Client.Game.Model.LevelObjectsModel.Objects[levelObject.RuntimeId];
				if (!parameters.IsPermanentChecked(levelObjectModel) && !parameters.IsImmutable && !parameters.DoNotBlockDeletionChecked(levelObjectModel))
				{
					result.AddRange(GetAffectedCellIndices(Client.Game.Model.LevelObjectsModel.Objects[levelObject.RuntimeId], parameters, Client.Game.Model.TerrainModel));
				}
			}
			return result;
		}

		/// <summary>
		/// Rebuilds the flood cache from scratch; the cache is cleared first, so cells stop being
		/// flooded once no restricting object covers them.
		/// </summary>
		public static void RecalculateFloodedCells(TVModel model, Server.TVController controller)
		{
			Client.GameCaches.ClearFlood();
			foreach (KeyValuePair<string, LevelObjectModel> entry in model.LevelObjectsModel.Objects)
			{
				LevelObjectModel levelObjectModel = entry.Value;
				LevelObjectParameters parameters = levelObjectModel.GetParameters(controller);
				// Objects with no parameters, or whose parameters allow rails under their surface,
				// are left out.
				if (parameters == null || !parameters.RailsRestrictedUderSurface)
				{
					continue;
				}
				MakeRailsFloodedUnderLevelObject(model, parameters, levelObjectModel);
			}
		}

		public static void MakeRailsFloodedUnderLevelObject(TVModel model, LevelObjectParameters p, LevelObjectModel lo)
		{
			// Turns the object's height into surface-level units of 0.5; for example, y = 1.2
			// gives 2.4, which rounds up to level 3.
			int level = Mathf.CeilToInt(World.LevelObject.GetPosition(model.TerrainModel, p, lo.Cell.V, lo.Rotation.V, lo.Offset.V).y / 0.5f);
			foreach (Vector2I cell in GetAffectedCells(lo, p, model.TerrainModel))
			{
				Vector4I surfaceLevels = TerrainModelUtils.GetSurfaceLevels(model.TerrainModel, cell);
				// A cell counts as under the object when even one corner of its terrain lies below
				// the object's level.
				if (Mathf.Min(new int[]
				{
					surfaceLevels.X,
					surfaceLevels.Y,
					surfaceLevels.Z,
					surfaceLevels.W
				}) < level)
				{
					int cellIndex = TerrainModelUtils.GetCellIndex(model.TerrainModel, cell.X, cell.Y);
					// Rails are cleared only when the index lies inside the cache and SetFlooded
					// returns true.
					if (cellIndex >= 0 && cellIndex < Client.GameCaches.CellsCount && Client.GameCaches.SetFlooded(cellIndex))
					{
						model.RailsModel.Rails[cellIndex] = DirectionMask.Empty;
					}
				}
			}
		}

		/// <summary>
		/// Looks at every cell in the inclusive rectangle from areaMin to areaMax and requests
		/// empty rails on each cell whose terrain is too steep.
		/// </summary>
		public static void RemoveBrokenTracks(Vector2I areaMin, Vector2I areaMax)
		{
			int width = Client.Game.Model.TerrainModel.Width.V;
			List<SetRailsAction.RailsData> rails = new List<SetRailsAction.RailsData>();
			for (int y = areaMin.Y; y <= areaMax.Y; y++)
			{
				for (int x = areaMin.X; x <= areaMax.X; x++)
				{
					// The index is built as row-major x + y * width without a validity check, so
					// the area must lie inside the terrain.
					int cellIndex = x + y * width;
					Vector4I surfaceLevels = TerrainModelUtils.GetSurfaceLevels(Client.Game.Model.TerrainModel, cellIndex);
					int minLevel = Mathf.Min(new int[]
					{
						surfaceLevels.X,
						surfaceLevels.Y,
						surfaceLevels.Z,
						surfaceLevels.W
					});
					// A cell is steep when its corner levels differ by more than one; for example,
					// (2, 3, 3, 4) is cleared and (2, 3, 2, 3) is kept.
					if (Mathf.Max(new int[]
					{
						surfaceLevels.X,
						surfaceLevels.Y,
						surfaceLevels.Z,
						surfaceLevels.W
					}) - minLevel > 1)
					{
						rails.Add(new SetRailsAction.RailsData
						{
							X = x,
							Y = y,
							RailsMask = DirectionMask.Empty
						});
					}
				}
			}
			// The action is sent even when no cell qualified, in which case it carries an empty
			// array.
			SetRailsAction action = new SetRailsAction
			{
				Rails = rails.ToArray()
			};
			Client.Game.ActionSender.SendAction(action);
		}
	}
}
