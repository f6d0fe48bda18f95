using Client;
using Rewired;

namespace UI.Gamepad {
	/// <summary>
	/// Gamepad state shared by the screens. Player is never null, so screens may poll it without a
	/// check; IsAlive says whether a gamepad should be used at all.
	/// </summary>
	public static class GamepadInfo {
		/// <summary>
		/// A gamepad is connected and the "Options:GamepadSupport" setting (on by default) is on.
		/// </summary>
		public static bool IsAlive => ReInput.isReady && ReInput.controllers.joystickCount > 0 && PersistentData.GetInt("Options:GamepadSupport", 1) == 1;

		public static Player Player => ReInput.players.GetPlayer(0);
	}
}
