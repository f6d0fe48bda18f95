/*
 * Gamepad families, with N_A as the last member.
 */
namespace UI.Gamepad {
	public enum GamepadModel {
		XBox,
		PlayStation,
		Nintendo,
		N_A
	}
}
