/*
 * Serializable record that pairs a gamepad model and button with the sprite that shows that
 * button.
 */
using UI.Gamepad;
using UnityEngine;

namespace Prefabs {
	[System.Serializable]
	public struct GamepadButtonSprite {
		public GamepadModel Model;
		public GamepadButton Button;
		public Sprite Sprite;
	}
}
