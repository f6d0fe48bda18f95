using UnityEngine;

namespace UI.Gamepad {
	/// <summary>
	/// Gamepad button glyph shown next to a control. Hold means the control acts only after the
	/// button is held, not on a press.
	/// </summary>
	public class GamepadButtonView : MonoBehaviour {
		public bool Hold;
	}
}
