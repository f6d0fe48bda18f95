/*
 * Gamepad buttons, sticks and d-pad directions as enum values.
 */
namespace UI.Gamepad {
	public enum GamepadButton {
		DPad,
		DPadL,
		DPadR,
		DPadU,
		DPadD,
		LStick,
		RStick,
		L1,
		L2,
		L3,
		R1,
		R2,
		R3,
		A,
		B,
		X,
		Y,
		Menu,
		View
	}
}
