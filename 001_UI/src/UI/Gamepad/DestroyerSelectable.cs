using System.Linq;
using Client;
using Shared.Actions;
using Shared.Model.Utils;
using UI.Controllers;
using UI.ViewControllers;
using UnityEngine;

namespace UI.Gamepad {
	/// <summary>
	/// A cell with something to remove in destroy mode. The main action deletes the deletable
	/// object on the cell, or else its rails, as a click does; the alternative action removes the
	/// rails, as a Shift-click does.
	/// </summary>
	public class DestroyerSelectable : CellSelectable {
		public DestroyerSelectable(int cellIndex) : base(Game.Model.TerrainModel.GetCell(cellIndex)) {
		}

		protected override GameObject MarkerPrefab => PrefabsHolder.Prefabs.DestroyMarker;

		public override void OnGamepadAction(bool alternative) {
			var levelObject = alternative ? null : LevelObjectModelUtils.GetObjectsOnCell(Game.Model, Game.Controller, Cell).FirstOrDefault(o => !o.GetParameters(Game.Controller).IsPermanentChecked(o));
			if (levelObject == null) {
				TerrainController.DestroyRailsSafe(Cell);
				return;
			}
			Game.ActionSender.SendAction(new DeleteLevelObjectAction { RuntimeId = levelObject.Id.V, ReduceFunds = true });
			InterfaceVC.DelayAutoSwithModeOff();
			Client.Runtime.RailsRuntime.ShowDestroyGrid();
		}
	}
}
