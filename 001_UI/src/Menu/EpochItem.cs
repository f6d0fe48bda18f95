/*
 * One epoch button in the level selector. It scrolls the selector to StartIndex when clicked. It
 * disables itself while the selector's first shown level lies within its ten-level range, and it
 * colours its icon and label from its hover and interactable state.
 */
using System;
using UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
namespace Menu
{
	public class EpochItem : MonoBehaviour, IPointerEnterHandler, IEventSystemHandler, IPointerExitHandler
	{
		[SerializeField]
		private Button _button;

		[SerializeField]
		private Text _label;

		[SerializeField]
		private Localized _localized;

		[SerializeField]
		private Image _icon;

		[SerializeField]
		private LevelSelector _levelSelector;

		private bool _hover;

		[NonSerialized]
		public int StartIndex;

		public Color Color
		{
			set
			{
				// The disabled colour keeps the given alpha, while the pressed and highlighted
				// colours use 0.9 and 0.75.
				ColorBlock colors = _button.colors;
				colors.disabledColor = value;
				value.a = 0.9f;
				colors.pressedColor = value;
				value.a = 0.75f;
				colors.highlightedColor = value;
				_button.colors = colors;
			}
		}

		public string Label
		{
			set
			{
				_localized.SetKey(value);
			}
		}

		public Sprite Icon
		{
			set
			{
				_icon.sprite = value;
			}
		}

		private void Update()
		{
			// Disabled only while MinShownLevel is in [StartIndex, StartIndex + 10); with
			// StartIndex 20, a value of 25 disables the button and 30 or 19 enables it.
			_button.interactable = _levelSelector.MinShownLevel < StartIndex || !(_levelSelector.MinShownLevel < StartIndex + 10);
			// White while disabled or hovered, black otherwise; the label copies the icon colour.
			_icon.color = ((!_button.interactable || _hover) ? Color.white : Color.black);
			_label.color = _icon.color;
		}

		public void OnPointerEnter(PointerEventData eventData)
		{
			_hover = true;
		}

		public void OnPointerExit(PointerEventData eventData)
		{
			_hover = false;
		}

		public void OnClick()
		{
			_levelSelector.ScrollToLevel(StartIndex);
		}
	}
}
