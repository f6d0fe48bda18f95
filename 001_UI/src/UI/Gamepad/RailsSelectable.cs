using Client;
using Shared.Model.Utils;
using UI.Controllers;
using UnityEngine;

namespace UI.Gamepad {
	/// <summary>
	/// A cell where rails can start; the main action starts a path there, as a left press does.
	/// </summary>
	public class RailsSelectable : CellSelectable {
		public RailsSelectable(int cellIndex) : base(Game.Model.TerrainModel.GetCell(cellIndex)) {
		}

		protected override GameObject MarkerPrefab => PrefabsHolder.Prefabs.RailsMarker;

		public override void OnGamepadAction(bool alternative) {
			if (!alternative)
				RailsController.Instance.StartPainting(Cell);
		}
	}
}
