using System.Collections.Generic;
using Client;
using Hull.Types;
using Hull.Unity.Pooling;
using Shared.Actions;
using Shared.Model;
using Shared.Model.Utils;
using UnityEngine;
using World;

namespace Utilities
{
	/// <summary>
	/// Plans a straight span from a start cell and previews its parts; accepting it adds the
	/// parts as one linked group of level objects. A bridge starts at the top of its start cell,
	/// crosses cells that dip below that level and ends on the first cell flat at that level; a
	/// tunnel does the same under cells that rise above the level.
	/// </summary>
	public class BridgePainter
	{
		private readonly List<Vector2I> _path = new List<Vector2I>();
		private readonly List<Vector2I> _candidate = new List<Vector2I>();
		private TVModel _model;
		private LevelObject[] _parts;
		private Vector3[] _positions;
		private float[] _rotations;

		public IEnumerable<Vector2I> Path
		{
			get { return _path; }
		}

		/// <summary>
		/// Cells of the planned span, both ends included; 0 when nothing is planned.
		/// </summary>
		public int Length
		{
			get { return _path.Count; }
		}

		protected virtual int GetBaseLevel(Vector4I levels)
		{
			return Mathf.Max(levels.X, levels.Y, levels.Z, levels.W);
		}

		protected virtual bool ShouldGoLower
		{
			get { return true; }
		}

		/// <summary>
		/// One slot per part: the two entrances and the sections between them.
		/// </summary>
		protected virtual LevelObject[] AllocateBridgeParts(int mainSectionsNumber, int fillSectionsNumber)
		{
			return new LevelObject[2 + mainSectionsNumber + fillSectionsNumber];
		}

		protected virtual bool IsTunnel
		{
			get { return false; }
		}

		public bool DetectBridge(TVModel model, Vector2I cell)
		{
			return FindSpan(model, cell, _candidate);
		}

		/// <summary>
		/// Takes the shortest span from the cell; a cell that already ends a span plans nothing.
		/// </summary>
		public void PlanBridge(TVModel model, BridgeObject bridge, Vector2I cell)
		{
			CancelBridge();
			if (!bridge || !FindSpan(model, cell, _path))
				return;
			var placed = GameCaches.PlacedBridgeOrTunnelStartCellIndices;
			if (placed.Contains(TerrainModelUtils.GetCellIndex(model.TerrainModel, _path[0])) || placed.Contains(TerrainModelUtils.GetCellIndex(model.TerrainModel, _path[_path.Count - 1])))
			{
				_path.Clear();
				return;
			}

			_model = model;
			var delta = _path[1] - _path[0];
			var rotation = delta.Y != 0 ? (delta.Y > 0 ? 0f : 180f) : (delta.X > 0 ? 90f : 270f);
			var sectionLength = Mathf.Max(1, bridge.MainSectionLength);
			var mainSections = (_path.Count - 2) / sectionLength;
			_parts = AllocateBridgeParts(mainSections, (_path.Count - 2) % sectionLength);
			_positions = new Vector3[_parts.Length];
			_rotations = new float[_parts.Length];
			var from = 0;
			for (int i = 0; i < _parts.Length; i++)
			{
				var last = i == _parts.Length - 1;
				var main = i > 0 && !last && i <= mainSections;
				var prefab = main ? bridge.MainSection : i == 0 || last ? bridge.Entrance : bridge.FillSection;
				// The far entrance takes the last cell, however many cells the sections left.
				if (last)
					from = _path.Count - 1;
				var to = from + (main ? sectionLength : 1) - 1;
				// A part stands on the middle of the cells it covers; the far entrance faces back.
				_positions[i] = new Vector3((_path[from].X + _path[to].X) * 0.5f + 0.5f, 0f, (_path[from].Y + _path[to].Y) * 0.5f + 0.5f);
				_rotations[i] = last ? (rotation + 180f) % 360f : rotation;
				_parts[i] = Pool.Instantiate(prefab);
				Vector2I partCell;
				Vector3 offset;
				LevelObjectModelUtils.GetBestPosition(model.TerrainModel, prefab.Parameters, _positions[i], _rotations[i], true, out partCell, out offset);
				LevelObject.Place(_parts[i].transform, prefab.Parameters, model.TerrainModel, partCell, _rotations[i], offset, 1f);
				from = to + 1;
			}
		}

		/// <summary>
		/// Adds the planned parts under a new link id, lays the approach rails and sends the
		/// bridge action. Returns the indices of the span's two end cells (none if nothing was
		/// planned).
		/// </summary>
		public int[] AcceptBridge()
		{
			if (_path.Count == 0)
				return new int[0];

			var model = _model;
			var linkId = 0;
			foreach (var pair in model.LevelObjectsModel.Objects)
				linkId = Mathf.Max(linkId, pair.Value.LinkedObjectsId.V);
			linkId++;
			for (int i = 0; i < _parts.Length; i++)
			{
				Game.ActionSender.SendAction(new AddLevelObjectAction
				{
					PrefabId = _parts[i].PrefabId,
					Position = _positions[i],
					Rotation = _rotations[i],
					LinkedObjectId = linkId,
				});
			}

			// The track leading into each end gets a rail pointing into the span, where one fits.
			var start = _path[0];
			var end = _path[_path.Count - 1];
			var forward = Direction.FromDelta(_path[1] - start);
			var rails = new List<SetRailsAction.RailsData>();
			AddApproachRails(model, start - forward.Delta, forward, rails);
			AddApproachRails(model, end + forward.Delta, forward.Negative, rails);
			if (rails.Count != 0)
				Game.ActionSender.SendAction(new SetRailsAction { Rails = rails.ToArray(), InitiatedByUser = true });

			Game.ActionSender.SendAction(new AddBridgeAction { IsTunnel = IsTunnel });

			var result = new[] { TerrainModelUtils.GetCellIndex(model.TerrainModel, start), TerrainModelUtils.GetCellIndex(model.TerrainModel, end) };
			CancelBridge();
			return result;
		}

		/// <summary>
		/// Drops the plan and its preview; returns whether there was one.
		/// </summary>
		public bool CancelBridge()
		{
			if (_parts != null)
			{
				foreach (var part in _parts)
				{
					if (part)
						Pool.Destroy(part);
				}
				_parts = null;
			}

			var cancelled = _path.Count != 0;
			_path.Clear();
			return cancelled;
		}

		private static void AddApproachRails(TVModel model, Vector2I cell, Direction toSpan, List<SetRailsAction.RailsData> rails)
		{
			var index = TerrainModelUtils.GetCellIndex(model.TerrainModel, cell);
			if (index < 0)
				return;
			var old = model.RailsModel.Rails[index];
			var mask = old.IsEmpty ? toSpan | toSpan.Negative : old | toSpan;
			if (old.Contains(toSpan) || GameCaches.IsNotBuildable(index) || (!RailsUtils.IsValidRail(mask) && !RailsUtils.IsValidPair(mask))
				|| !RailsPainter.CanBuildOnSurface(model, cell.X, cell.Y, mask))
				return;
			rails.Add(new SetRailsAction.RailsData { X = cell.X, Y = cell.Y, RailsMask = mask });
		}

		/// <summary>
		/// Fills path with the shortest span from the start cell over the four straight
		/// directions; false if there is none.
		/// </summary>
		private bool FindSpan(TVModel model, Vector2I start, List<Vector2I> path)
		{
			path.Clear();
			var terrain = model.TerrainModel;
			if (!TerrainModelUtils.IsCellValid(terrain, start) || GameCaches.IsNotBuildable(TerrainModelUtils.GetCellIndex(terrain, start)))
				return false;

			var baseLevel = GetBaseLevel(TerrainModelUtils.GetSurfaceLevels(terrain, start));
			var span = new List<Vector2I>();
			foreach (var direction in Direction.All4)
			{
				span.Clear();
				span.Add(start);
				for (var cell = start + direction.Delta; TerrainModelUtils.IsCellValid(terrain, cell); cell += direction.Delta)
				{
					span.Add(cell);
					var levels = TerrainModelUtils.GetSurfaceLevels(terrain, cell);
					var min = Mathf.Min(levels.X, levels.Y, levels.Z, levels.W);
					var max = Mathf.Max(levels.X, levels.Y, levels.Z, levels.W);
					if (min == baseLevel && max == baseLevel)
					{
						if (span.Count > 2 && !GameCaches.IsNotBuildable(TerrainModelUtils.GetCellIndex(terrain, cell)) && (path.Count == 0 || span.Count < path.Count))
						{
							path.Clear();
							path.AddRange(span);
						}
						break;
					}

					var existing = IsTunnel ? RailsModelUtils.GetTunnelMask(terrain, model.RailsModel, cell) : RailsModelUtils.GetBridgeMask(terrain, model.RailsModel, cell);
					if (!existing.IsEmpty || (ShouldGoLower ? max > baseLevel : min < baseLevel))
						break;
				}
			}
			return path.Count != 0;
		}
	}
}
