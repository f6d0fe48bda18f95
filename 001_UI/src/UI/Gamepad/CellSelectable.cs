using Client;
using Hull.Types;
using Hull.Unity.Pooling;
using Shared.Model.Utils;
using UI.ViewControllers;
using UnityEngine;

namespace UI.Gamepad {
	/// <summary>
	/// Gamepad target on one terrain cell; while selected, a marker stands on the cell.
	/// </summary>
	public abstract class CellSelectable : ISelectableWithGamepad {
		protected readonly Vector2I Cell;
		private GameObject _marker;

		protected CellSelectable(Vector2I cell) {
			Cell = cell;
		}

		protected abstract GameObject MarkerPrefab { get; }

		private Vector3 CellCenter => Game.Model.TerrainModel.GetCellCenter(Cell.X, Cell.Y);

		public bool Selected {
			get { return _marker != null; }
			set {
				if (value == Selected)
					return;
				if (value) {
					_marker = Pool.Instantiate(MarkerPrefab);
					_marker.transform.position = CellCenter;
				} else {
					Pool.Destroy(_marker);
					_marker = null;
				}
			}
		}

		public Vector2 Position => CameraVC.Main.WorldToScreenPoint(CellCenter);

		public abstract void OnGamepadAction(bool alternative);

		public bool Active => true;
	}
}
