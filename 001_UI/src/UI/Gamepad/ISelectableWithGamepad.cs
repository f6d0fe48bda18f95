/*
 * Contract for UI elements navigable by gamepad: selection state, position, an active flag and an
 * action call with an alternative flag.
 */
using UnityEngine;

namespace UI.Gamepad {
	public interface ISelectableWithGamepad {
		bool Selected { get; set; }
		Vector2 Position { get; }
		void OnGamepadAction(bool alternative);
		bool Active { get; }
	}
}
