using Client;
using Hull.Types;
using UI.Controllers;
using UnityEngine;
using Utilities;

namespace UI.Gamepad {
	/// <summary>
	/// A cell the rails path being painted can go to next. The main action extends the path to it,
	/// as dragging onto it does; the alternative action builds the path, as releasing the mouse
	/// does.
	/// </summary>
	public class RailsPathSelectable : CellSelectable {
		public RailsPathSelectable(Vector2I cell) : base(cell) {
		}

		protected override GameObject MarkerPrefab => PrefabsHolder.Prefabs.RailsMarker;

		public override void OnGamepadAction(bool alternative) {
			if (alternative) {
				RailsController.Instance.AcceptPainting();
				return;
			}
			var painter = RailsPainter.GetPainter(false);
			int count = painter.Count;
			painter.MoveTo(Game.Model, Cell.X, Cell.Y);
			if (count != painter.Count)
				Game.SoundSource.PlayOneShot(PrefabsHolder.Prefabs.Sound.Rails);
			RailsController.Instance.UpdateAvailableCells();
		}
	}
}
