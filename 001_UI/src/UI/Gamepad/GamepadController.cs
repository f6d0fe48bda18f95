using System.Collections.Generic;
using Client;
using UnityEngine;
using Utilities;

namespace UI.Gamepad {
	/// <summary>
	/// Gamepad selection among the targets on the game screen. Screens register their targets per
	/// mode; the mode in use follows the interface: idle offers stations and trains, rails mode its
	/// start points (path points once a path is started), and destroy, bridge and tunnel modes
	/// their own targets. The stick or d-pad moves the selection to the nearest active target in
	/// that direction on screen; Confirm acts on the selected target, MenuAlt gives its
	/// alternative action.
	/// </summary>
	public static class GamepadController {
		public enum SelectionMode {
			RailStartPoint,
			RailPathPoint,
			Destroying,
			Stations,
			Trains,
			Bridges,
			Tunnels
		}

		private static readonly Dictionary<SelectionMode, List<ISelectableWithGamepad>> Selectables = new Dictionary<SelectionMode, List<ISelectableWithGamepad>>();
		private static ISelectableWithGamepad _current;
		/// <summary>
		/// Screen position of the last selection; a new selection starts from the target nearest
		/// to it, so the selection stays in place when its target is replaced.
		/// </summary>
		private static Vector2? _lastPosition;

		private static List<ISelectableWithGamepad> Get(SelectionMode mode) {
			if (!Selectables.TryGetValue(mode, out var list))
				Selectables[mode] = list = new List<ISelectableWithGamepad>();
			return list;
		}

		/// <summary>
		/// checkUnique skips a target already registered; callers that register many fresh
		/// targets after a clear pass false.
		/// </summary>
		public static void RegisterSelectable(SelectionMode mode, ISelectableWithGamepad selectable, bool checkUnique = true) {
			var list = Get(mode);
			if (!checkUnique || !list.Contains(selectable))
				list.Add(selectable);
		}

		public static void UnregisterSelectable(SelectionMode mode, ISelectableWithGamepad selectable) {
			Get(mode).Remove(selectable);
			if (_current == selectable)
				Deselect();
		}

		public static void ClearSelectables(SelectionMode mode) {
			if (_current != null && Get(mode).Contains(_current))
				Deselect();
			Get(mode).Clear();
		}

		private static void Deselect() {
			_current.Selected = false;
			_current = null;
		}

		private static IEnumerable<SelectionMode> ActiveModes {
			get {
				var ui = Game.Runtime.InterfaceRuntime;
				if (ui.IsDestroying)
					yield return SelectionMode.Destroying;
				else if (ui.IsBuildingBridge)
					yield return SelectionMode.Bridges;
				else if (ui.IsBuildingTunnel)
					yield return SelectionMode.Tunnels;
				else if (ui.IsBuildingRails)
					yield return RailsPainter.GetPainter(false).Count > 0 ? SelectionMode.RailPathPoint : SelectionMode.RailStartPoint;
				else {
					yield return SelectionMode.Stations;
					yield return SelectionMode.Trains;
				}
			}
		}

		/// <summary>
		/// Called every frame from the game interface; does nothing without a gamepad, while the
		/// hotkeys are suspended by a menu, or in the level editor.
		/// </summary>
		public static void Update() {
			if (!GamepadInfo.IsAlive || Hotkey.Suspend || LevelLoader.IsEditing)
				return;
			var candidates = new List<ISelectableWithGamepad>();
			foreach (var mode in ActiveModes)
				candidates.AddRange(Get(mode));

			if (_current != null && !candidates.Contains(_current)) {
				// Bridge and tunnel targets replan the span on deselection, which the mode change
				// has just cancelled, so they are only forgotten.
				if (_current is UI.ViewControllers.BridgeSelectable)
					_current = null;
				else
					Deselect();
			}

			var player = GamepadInfo.Player;
			Vector2 direction = Vector2.zero;
			if (player.GetButtonRepeating("SelectUp")) direction = Vector2.up;
			else if (player.GetButtonRepeating("SelectDown")) direction = Vector2.down;
			else if (player.GetButtonRepeating("SelectLeft")) direction = Vector2.left;
			else if (player.GetButtonRepeating("SelectRight")) direction = Vector2.right;

			if (_current == null || direction != Vector2.zero) {
				var next = FindNext(candidates, direction);
				if (next != null && next != _current) {
					if (_current != null)
						_current.Selected = false;
					_current = next;
					_current.Selected = true;
				}
			}
			if (_current == null)
				return;
			_lastPosition = _current.Position;

			if (player.GetButtonDown("Confirm") && _current.Active)
				_current.OnGamepadAction(false);
			else if (player.GetButtonDown("MenuAlt") && _current.Active)
				_current.OnGamepadAction(true);
		}

		/// <summary>
		/// The nearest active target in the direction from the current one, where sideways distance
		/// counts twice; with no direction, the active target nearest to the last selection or to
		/// the screen centre.
		/// </summary>
		private static ISelectableWithGamepad FindNext(List<ISelectableWithGamepad> candidates, Vector2 direction) {
			Vector2 from = _current != null ? _current.Position : _lastPosition ?? new Vector2(Screen.width, Screen.height) / 2;
			ISelectableWithGamepad best = null;
			float bestScore = float.MaxValue;
			foreach (var candidate in candidates) {
				if (candidate == _current || !candidate.Active)
					continue;
				Vector2 delta = candidate.Position - from;
				float along = direction == Vector2.zero ? 0 : Vector2.Dot(delta, direction);
				if (direction != Vector2.zero && along <= 0)
					continue;
				float score = direction == Vector2.zero ? delta.magnitude : along + 2 * Mathf.Abs(delta.x * direction.y - delta.y * direction.x);
				if (score < bestScore) {
					bestScore = score;
					best = candidate;
				}
			}
			return best;
		}
	}
}
