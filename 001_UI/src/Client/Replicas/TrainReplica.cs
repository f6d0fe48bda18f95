using System.Collections.Generic;
using System.Linq;
using Hull.Unity.Pooling;
using Shared.Model;
using Shared.Model.Utils;
using UI.ViewControllers;
using UnityEngine;
using World;

namespace Client.Replicas
{
	/// <summary>
	/// Shows one train: its engine and wagon objects set on their rails curves while dispatched,
	/// and its screen marker, the train's TrainVC.
	/// </summary>
	public sealed class TrainReplica : TVReplica<TrainModel>
	{
		private TrainVC _trainVC;
		private EngineObject _engine;
		private readonly List<VagonObject> _vagons = new List<VagonObject>();
		/// <summary>
		/// Set for the first update after the replica is added. Train state that is already true
		/// then plays no sound and spawns no explosion, and the marker gets a full refresh.
		/// </summary>
		private bool _force;

		protected override void ReplicaAdded(TrainModel property, TVModel model)
		{
			_trainVC = Pool.Instantiate(PrefabsHolder.Prefabs.UI.TrainVC);
			_trainVC.TrainId = property.Id.V;
			_force = true;
			PropertyChanged(property, model);
		}

		protected override void ReplicaRemoved(TVModel model)
		{
			Pool.Destroy(_trainVC);
			_trainVC = null;
			if (_engine)
				Pool.Destroy(_engine);
			_engine = null;
			foreach (var vagon in _vagons)
				Pool.Destroy(vagon);
			_vagons.Clear();
		}

		protected override void PropertyChanged(TrainModel property, TVModel model)
		{
			// The engine object is reused unless the prefab id changed.
			if (!_engine || _engine.PrefabId != property.Engine.PrefabId.V)
			{
				if (_engine)
					Pool.Destroy(_engine);
				_engine = Pool.Instantiate(PrefabsHolder.Prefabs.FindEngineObject(property.Engine.PrefabId.V));
			}
			Place(_engine.transform, property.Engine, model);

			// Extra cars are trimmed from the end first, so the loop below only appends at index
			// Count or replaces in place.
			while (_vagons.Count > property.Vagons.Count)
			{
				Pool.Destroy(_vagons[_vagons.Count - 1]);
				_vagons.RemoveAt(_vagons.Count - 1);
			}
			for (int i = 0; i < property.Vagons.Count; i++)
			{
				var vagonModel = property.Vagons[i];
				// The i == Count test comes first, so _vagons[i] is never read past the end.
				if (i == _vagons.Count || _vagons[i].PrefabId != vagonModel.PrefabId.V)
				{
					var vagon = Pool.Instantiate(PrefabsHolder.Prefabs.FindVagonObject(vagonModel.PrefabId.V));
					if (i == _vagons.Count)
						_vagons.Add(vagon);
					else
					{
						Pool.Destroy(_vagons[i]);
						_vagons[i] = vagon;
					}
				}
				Place(_vagons[i].transform, vagonModel, model);
			}

			var sound = Game.SoundSource;
			// Sounds play only on a change of state, never on every update.
			if (property.OnStation.IsChanged && !_force)
				sound.PlayOneShot(property.OnStation.V ? PrefabsHolder.Prefabs.Sound.TrainIn : PrefabsHolder.Prefabs.Sound.TrainOut);
			if (property.IsBroken.IsChanged && property.IsBroken.V && !_force)
			{
				sound.PlayOneShot(PrefabsHolder.Prefabs.Sound.TrainBreak);
				// The engine was placed above, so the explosion appears at its current position.
				Pool.Instantiate(PrefabsHolder.Prefabs.Explosion).transform.position = _engine.transform.position;
			}

			// The marker shows only while the train is out of the depot.
			var dispatched = property.Engine.IsDispatched.V;
			if (!dispatched)
				_trainVC.gameObject.SetActive(false);
			else
				_trainVC.UpdateUI(property, property.Vagons.All(v => v.IsDispatched.V), _force || !_trainVC.gameObject.activeSelf);
			_force = false;
		}

		private void LateUpdate()
		{
			// Runs in LateUpdate so the marker follows the engine after it has moved this frame,
			// one unit above it.
			if (_trainVC && _trainVC.gameObject.activeSelf && CameraVC.Main)
				_trainVC.transform.position = CameraVC.Main.WorldToScreenPoint(_engine.transform.position + Vector3.up);
		}

		/// <summary>
		/// A car is shown only once dispatched, at its distance along its cell's rails curve.
		/// </summary>
		private static void Place(Transform transform, VagonModel vagon, TVModel model)
		{
			transform.gameObject.SetActive(vagon.IsDispatched.V);
			// With an empty rails mask the car stays active but keeps its last position.
			if (!vagon.IsDispatched.V || vagon.RailsMask.V.IsEmpty)
				return;
			var curve = RailsModelUtils.GetSingleRailsCurve(model.TerrainModel, model.RailsModel, vagon.Cell.V, vagon.InDirection.V,
				vagon.RailsMask.V, vagon.OnBridge.V, vagon.InTunnel.V);
			// TrackHeight lifts the car above the curve.
			transform.position = curve.GetPoint(vagon.CellDistance.V) + Vector3.up * RailsModel.TrackHeight;
			var forward = curve.GetForward(vagon.CellDistance.V);
			// A zero forward vector is skipped, and the car keeps its last heading.
			if (forward != Vector3.zero)
				transform.forward = forward;
		}
	}
}
