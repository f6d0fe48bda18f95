using UnityEngine;
using UnityEngine.UI;

namespace UI.Gamepad {
	/// <summary>
	/// Menu button that a gamepad can highlight: SelectUp and SelectDown move the highlight among
	/// the active menu buttons under the same parent, Confirm clicks the highlighted one.
	/// </summary>
	public class GamepadMenuButtonView : MonoBehaviour {
		[SerializeField] private GameObject _selection;

		/// <summary>
		/// The frame of the last move, so the button that receives the highlight does not move it
		/// again on the same press.
		/// </summary>
		private static int _movedFrame = -1;
		private bool _selected;

		public bool Selected {
			set {
				_selected = value;
				_selection.SetActive(value);
			}
		}

		private void Update() {
			if (!_selected || _movedFrame == Time.frameCount || !GamepadInfo.IsAlive)
				return;
			var player = GamepadInfo.Player;
			if (player.GetButtonDown("Confirm"))
				GetComponent<Button>().onClick.Invoke();
			else if (player.GetButtonDown("SelectDown"))
				Move(1);
			else if (player.GetButtonDown("SelectUp"))
				Move(-1);
		}

		private void Move(int step) {
			var buttons = transform.parent.GetComponentsInChildren<GamepadMenuButtonView>();
			int index = System.Array.IndexOf(buttons, this);
			Selected = false;
			buttons[(index + step + buttons.Length) % buttons.Length].Selected = true;
			_movedFrame = Time.frameCount;
		}
	}
}
