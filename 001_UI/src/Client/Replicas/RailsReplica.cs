using System.Collections.Generic;
using Hull.Types;
using Hull.Unity.Pooling;
using Shared.Model;
using Shared.Model.Utils;
using UnityEngine;
using World;

namespace Client.Replicas
{
	/// <summary>
	/// Keeps one RailsPair per cell that has rails or a building preview (null elsewhere) and
	/// feeds it from the model and the rails runtime.
	/// </summary>
	public sealed class RailsReplica : TVReplica<RailsModel>
	{
		public static RailsReplica Instance { get; private set; }

		/// <summary>
		/// Starts empty, not null, so the first UpdatePairs has nothing to destroy and resizes the
		/// array to the cell count.
		/// </summary>
		private RailsPair[] _pairs = new RailsPair[0];
		private readonly HashSet<int> _blocked = new HashSet<int>();

		public IEnumerable<RailsPair> RailsPairs
		{
			// This is the array itself, with null in every cell that has neither rails nor a
			// building, so callers must skip nulls.
			get { return _pairs; }
		}

		protected override void ReplicaAdded(RailsModel property, TVModel model)
		{
			Instance = this;
			// Subscribed here and removed in ReplicaRemoved, so the runtime event stops calling a
			// replica that is gone.
			Runtime.RailsRuntime.Changed += UpdatePairs;
			UpdatePairs();
		}

		protected override void ReplicaRemoved(TVModel model)
		{
			Runtime.RailsRuntime.Changed -= UpdatePairs;
			foreach (var pair in _pairs)
			{
				if (pair)
					Pool.Destroy(pair);
			}
			_pairs = new RailsPair[0];
			// Cleared only if it still points here, so a newer replica that set Instance keeps it.
			if (Instance == this)
				Instance = null;
		}

		protected override void PropertyChanged(RailsModel property, TVModel model)
		{
			UpdatePairs();
		}

		private void UpdatePairs()
		{
			var terrainModel = Model.TerrainModel;
			var railsModel = Model.RailsModel;
			var runtime = Runtime.RailsRuntime;
			var count = railsModel.Rails.Count;
			// Slot i is always cell i. When the cell count changes, every pair is dropped rather
			// than kept at an index that may now mean another cell.
			if (_pairs.Length != count)
			{
				foreach (var pair in _pairs)
				{
					if (pair)
						Pool.Destroy(pair);
				}
				_pairs = new RailsPair[count];
			}

			// Rebuilt on every call, so a cell that is no longer blocked loses its flag. Duplicate
			// indices collapse into one entry.
			_blocked.Clear();
			foreach (var cellIndex in railsModel.BlockedCells)
				_blocked.Add(cellIndex);

			for (int i = 0; i < count; i++)
			{
				var rails = railsModel.Rails[i];
				// BuildingRails may be shorter than Rails. Cells past its end count as having no
				// building.
				var building = i < runtime.BuildingRails.Length ? runtime.BuildingRails[i] : DirectionMask.Empty;
				var pair = _pairs[i];
				if (rails.IsEmpty && building.IsEmpty)
				{
					if (pair)
						Pool.Destroy(pair);
					_pairs[i] = null;
					continue;
				}

				var cell = TerrainModelUtils.GetCell(terrainModel, i);
				if (!pair)
				{
					// The prefab is chosen only when a pair is created. A later change of
					// Game.Elecrificated leaves existing pairs as they are.
					pair = _pairs[i] = Pool.Instantiate(Game.Elecrificated ? PrefabsHolder.Prefabs.RailsPairWired : PrefabsHolder.Prefabs.RailsPair);
					pair.Index = i;
					pair.X = cell.X;
					pair.Y = cell.Y;
					pair.transform.position = new Vector3(cell.X, 0f, cell.Y);
				}

				pair.RailsMask = rails;
				pair.BuildingMask = building;
				// With no building, BuildingDirection and BuildTime keep whatever the pair last
				// held.
				if (!building.IsEmpty)
				{
					pair.BuildingDirection = runtime.BuildingDirection[i];
					pair.BuildTime = runtime.BuildTime[i];
				}
				pair.SurfaceLevels = TerrainModelUtils.GetSurfaceLevels(terrainModel, cell);
				pair.ArrowMask = RailsModelUtils.GetSingleDirectionRails(terrainModel, railsModel, cell);
				pair.Blocked = _blocked.Contains(i);
			}
		}
	}
}
