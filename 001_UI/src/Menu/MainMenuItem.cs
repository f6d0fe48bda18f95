/*
 * Menu button that draws a hover highlight, an underline along its bottom edge and a connector
 * line to a target, and shows a notification badge. Pointer events and gamepad input use the same
 * highlight methods. Each frame, Update rebuilds the lines and then polls a named gamepad action:
 * a press highlights the button, and the click fires either on release or after a one-second hold.
 * Menu must be set, which MainManu.Start does, before gamepad input is polled.
 */
using System.Globalization;
using Hull.Unity.Types;
using UI.Gamepad;
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UI;

namespace Menu
{
	[RequireComponent(typeof(Button))]
	[RequireComponent(typeof(RectTransform))]
	public class MainMenuItem : CachedComponentsBehaviour, IPointerEnterHandler, IEventSystemHandler, IPointerExitHandler
	{
		[SerializeField]
		private UILine _underline;

		[SerializeField]
		private UILine _conector;

		[SerializeField]
		private Animation _animation;

		[SerializeField]
		private Transform _target;

		[SerializeField]
		private Text _label;

		[SerializeField]
		private Color _labelHighlightColor;

		[SerializeField]
		private bool _right;

		[SerializeField]
		private GameObject _marker;

		[SerializeField]
		[CacheComponent]
		[HideInInspector]
		private Button _button;

		[SerializeField]
		[CacheComponent]
		[HideInInspector]
		private RectTransform _rectTransform;

		[SerializeField]
		private string _gamepadActionName;

		[SerializeField]
		private GamepadButtonView _gamepadButtonView;

		[SerializeField]
		private GameObject _notifierIcon;

		[SerializeField]
		private Text _notifierText;

		/// <summary>
		/// Time the gamepad action was pressed: 0 when not pressed, and float.MaxValue once a hold
		/// has already clicked.
		/// </summary>
		private float _downTime;

		public MainManu Menu;

		private Color _labelColor;

		private Color _lineColor;

		protected override void Awake()
		{
			base.Awake();
			if ((bool)_animation)
			{
				_animation.Stop();
			}
		}

		private void Start()
		{
			// OnPointerExit restores the colors captured here.
			_labelColor = _label.color;
			_lineColor = _underline.Image.color;
		}

		public void OnPointerEnter(PointerEventData eventData)
		{
			if ((bool)_animation)
			{
				// A finished clip is rewound so a new hover replays it from the start; it keeps
				// looping until pointer exit switches it to Once, which lets the current cycle
				// end.
				if (_animation[_animation.clip.name].normalizedTime >= 1f)
				{
					_animation[_animation.clip.name].time = 0f;
				}
				_animation[_animation.clip.name].wrapMode = WrapMode.Loop;
				_animation.Play();
			}
			// A non-interactable button still animates but keeps its colors and marker.
			if (_button.interactable)
			{
				_label.color = _labelHighlightColor;
				_underline.Image.color = _button.colors.highlightedColor;
				_conector.Image.color = _button.colors.highlightedColor;
				_marker.SetActive(true);
			}
		}

		public void OnPointerExit(PointerEventData eventData)
		{
			if ((bool)_animation)
			{
				_animation[_animation.clip.name].wrapMode = WrapMode.Once;
			}
			if (_button.interactable)
			{
				_label.color = _labelColor;
				_underline.Image.color = _lineColor;
				_conector.Image.color = _lineColor;
				_marker.SetActive(false);
			}
		}

		public int NotifierCount
		{
			set
			{
				_notifierText.text = value.ToString(CultureInfo.InvariantCulture);
				// A count of zero or less hides the badge.
				_notifierIcon.SetActive(value > 0);
			}
		}

		private void Update()
		{
			Vector3[] corners = new Vector3[4];
			_rectTransform.GetLocalCorners(corners);
			// Local corners 0 and 3 are the bottom-left and bottom-right, so the underline spans
			// the bottom edge in parent space.
			_underline.PointA = _rectTransform.parent.InverseTransformPoint(_rectTransform.TransformPoint(corners[0]));
			_underline.PointB = _rectTransform.parent.InverseTransformPoint(_rectTransform.TransformPoint(corners[3]));
			// When _right is set, the connector starts at the underline's left end; otherwise it
			// starts at the right end.
			_conector.PointA = (_right ? _underline.PointA : _underline.PointB);
			_conector.PointB = _rectTransform.parent.InverseTransformPoint(RectTransformUtility.WorldToScreenPoint(Camera.main, _target.transform.position));
			if (string.IsNullOrEmpty(_gamepadActionName) || Hotkey.Suspend)
			{
				return;
			}
			Rewired.Player player = GamepadInfo.Player;
			if (player == null || Menu.AddonsMenuVisible)
			{
				return;
			}
			if (player.GetButtonDown(_gamepadActionName))
			{
				OnPointerEnter(null);
				_button.OnPointerEnter(null);
				_downTime = Time.realtimeSinceStartup;
			}
			// In hold mode the click fires once the action has been held for more than one second;
			// setting _downTime to MaxValue blocks further clicks until release resets it.
			if (_gamepadButtonView.Hold && player.GetButton(_gamepadActionName) && _downTime != 0f && _downTime + 1f < Time.realtimeSinceStartup)
			{
				_button.onClick.Invoke();
				_downTime = float.MaxValue;
			}
			if (player.GetButtonUp(_gamepadActionName))
			{
				OnPointerExit(null);
				_button.OnPointerExit(null);
				// Without hold mode, the click fires on release.
				if (!_gamepadButtonView.Hold)
				{
					_button.onClick.Invoke();
				}
				_downTime = 0f;
			}
		}
	}
}
