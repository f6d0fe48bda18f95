/*
 * Wraps one row of the settings list so that gamepad code can drive it through three generic
 * calls, whichever control the row holds. Toggle prefers the button, then the toggle, then the
 * dropdown. Increase and Decrease prefer the slider, then flip a toggle or step a dropdown.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace UI.ViewControllers {

	public class SettingsItemVC : MonoBehaviour {

		[SerializeField]
		private Image _fill;
		[SerializeField]
		private Slider _slider;
		[SerializeField]
		private Button _button;
		[SerializeField]
		private Toggle _toggle;
		[SerializeField]
		private Dropdown _dropdown;
		[SerializeField]
		private bool _hideForConsole;

		private bool _selected;
		public bool Selected {
			get { return _selected; }
			set {
				_selected = value;
				if (_fill) {
					// A selected row gets a blue fill and any other row gets white; rows without a
					// fill image keep only the flag.
					_fill.color = value ? new Color32(67, 89, 255, 255) : new Color32(255, 255, 255, 255);
				}
			}
		}
		public bool HideForConsole { get { return _hideForConsole; } }

		public void Toggle() {
			if (_button) {
				_button.onClick.Invoke();
			}
			else if (_toggle) {
				_toggle.isOn = !_toggle.isOn;
			}
			else if (_dropdown) {
				_dropdown.value = (_dropdown.value + 1) % _dropdown.options.Count;
			}
		}

		public void Increase() {
			if (_slider) {
				if (_slider.wholeNumbers) {
					_slider.value++;
				}
				else {
					// Fractional sliders move by 5% of their range, e.g. 0..1 moves by 0.05 and
					// 0..200 by 10.
					_slider.value += (_slider.maxValue - _slider.minValue) * 0.05f;
				}
			}
			else if (_toggle) {
				_toggle.isOn = !_toggle.isOn;
			}
			else if (_dropdown) {
				_dropdown.value = (_dropdown.value + 1) % _dropdown.options.Count;
			}
		}

		public void Decrease() {
			if (_slider) {
				if (_slider.wholeNumbers) {
					_slider.value--;
				}
				else {
					_slider.value -= (_slider.maxValue - _slider.minValue) * 0.05f;
				}
			}
			else if (_toggle) {
				_toggle.isOn = !_toggle.isOn;
			}
			else if (_dropdown) {
				// Adding Count before the modulo keeps the result non-negative, e.g. value 0 with
				// 6 options wraps to 5.
				_dropdown.value = (_dropdown.value + _dropdown.options.Count - 1) % _dropdown.options.Count;
			}
		}
	}

}
