/*
 * Shows one pooled popup message at a time, anchored either to a target transform or to a point
 * given relative to the screen centre. Show takes an instance from the pool, parents it to the
 * popups layer, sets the localization key on every label and positions it at once. Each LateUpdate
 * then places it and turns on the one panel that fits the anchor's screen quadrant. The static
 * _instance and visibility flag are shared by Close, ShowButtons and IsVisible. Gamepad Cancel and
 * Confirm map to the on-screen buttons.
 */
using System;
using Client;
using Hull.Unity.Pooling;
using UI.Gamepad;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;
namespace UI.ViewControllers
{
	using Hull.Unity.Types;

	public class MessageBoxVC : CachedComponentsBehaviour
	{
		/// <summary>
		/// Indexes of panels
		/// 0 - bottomLeft
		/// 1 - bottomRight
		/// 2 - topLeft
		/// 3 - topRight
		/// 4 - default (center)
		/// </summary>
		[SerializeField]
		GameObject[] _panels;

		/// <summary>
		/// Indexes of text labels
		/// 0 - bottomLeft
		/// 1 - bottomRight
		/// 2 - topLeft
		/// 3 - topRight
		/// 4 - default (center)
		/// </summary>
		[SerializeField]
		Localized[] _labels;

		[SerializeField]
		GameObject _closeButton;

		[SerializeField]
		GameObject _buttons;

		[SerializeField]
		[CacheComponent]
		Transform _transform;

		Transform _targetTransform;

		Vector2 _pos;

		static MessageBoxVC _instance;

		static bool _isVisible;

		public void OnCloseButtonClick()
		{
			Close();
		}

		public void OnSkipButtonClick()
		{
			// Skipping reports a tutorial skip to analytics and stops the scene's TutorialVC
			// before the popup closes.
			AnalyticsEvent.TutorialSkip(null);
			UnityEngine.Object.FindObjectOfType<TutorialVC>().Stop();
			Close();
		}

		public static void Close()
		{
			Game.SoundSource.PlayOneShot(PrefabsHolder.Prefabs.Sound.Click);
			Pool.Destroy(_instance);
			IsVisible = false;
		}

		public static void Show(Transform transform, Vector2 pos, string localizationKey, params object[] p)
		{
			Game.SoundSource.PlayOneShot(PrefabsHolder.Prefabs.Sound.Popup);
			_instance = Pool.Instantiate(PrefabsHolder.Prefabs.UI.MessageBoxVC);
			_instance.transform.SetParent(Game.GameCanvasVC.PopupsLayer, false);
			_instance._pos = pos;
			foreach (Localized label in _instance._labels)
			{
				label.SetKey(localizationKey, p);
			}
			_instance._targetTransform = transform;
			// Runs the positioning once straight away, so the popup has the right position and
			// panel before its first frame.
			_instance.LateUpdate();
			_instance.GetComponent<RectTransform>().ForceUpdateRectTransforms();
			IsVisible = true;
			// Every Show starts with only the close button visible; callers switch to the button
			// row afterwards with ShowButtons(true).
			ShowButtons(false);
		}

		public static void ShowButtons(bool show)
		{
			_instance._buttons.SetActive(show);
			_instance._closeButton.SetActive(!show);
		}

		public static bool IsVisible
		{
			get
			{
				// Reads false whenever no live instance exists, even if the flag is still true.
				return _instance && _isVisible;
			}
			private set
			{
				_isVisible = value;
			}
		}

		void Update()
		{
			var player = GamepadInfo.Player;
			if (player != null)
			{
				// While the button row is shown, Cancel skips the tutorial and Confirm closes.
				// Otherwise Cancel only closes.
				if (_instance._buttons.activeSelf)
				{
					if (player.GetButtonDown("Cancel"))
					{
						OnSkipButtonClick();
					}
					if (player.GetButtonDown("Confirm"))
					{
						Close();
					}
				}
				else
				{
					if (player.GetButtonDown("Cancel"))
					{
						Close();
					}
				}
			}
		}

		void LateUpdate()
		{
			Vector3 point;
			var i = 0;

			if (!_targetTransform)
			{
				i = 4;
				// _pos is a fraction of the screen measured from its centre: (0, 0) gives the
				// centre, and (0.25, -0.25) on 1920x1080 gives pixel (1440, 270). The centre
				// panel, index 4, is used.
				point = new Vector3((_pos.x + 0.5f) * Screen.width, (_pos.y + 0.5f) * Screen.height, 0);
				Vector2 pos;
				
				// The null camera treats the popups layer as an overlay canvas.
				RectTransformUtility.ScreenPointToLocalPointInRectangle(Game.GameCanvasVC.PopupsLayer, point, null, out pos);
				_transform.localPosition = pos;
			}
			else
			{
				var rt = _targetTransform as RectTransform;

				if (rt)
				{
					point = RectTransformUtility.PixelAdjustPoint(rt.position, rt, Game.GameCanvasVC.GetComponent<Canvas>());
				}
				else
				{
					point = Game.Camera.WorldToScreenPoint(_targetTransform.position);
				}

				// Start at 0 and add 1 for the left half and 2 for the upper half. On 1920x1080, a
				// point at (100, 900) gives 3, so the topRight panel is used.
				if (point.x < Screen.width/2)
				{
					i++;   
				}
				if (point.y > Screen.height / 2)
				{
					i += 2;   
				}

				Vector2 pos;
				RectTransformUtility.ScreenPointToLocalPointInRectangle(Game.GameCanvasVC.PopupsLayer, point, null, out pos);
				_transform.localPosition = pos;
			}
			// Only panel i stays active. SetActive is called only when the state changes, and a
			// newly shown panel and its label get a forced layout refresh so their size is right
			// this frame.
			for (var j = 0; j < _panels.Length; j++)
			{
				var t = j == i;
				if (_panels[j].activeSelf != t)
				{
					_panels[j].SetActive(t);
					if (t)
					{
						_labels[j].GetComponent<RectTransform>().ForceUpdateRectTransforms();
						_panels[j].GetComponent<RectTransform>().ForceUpdateRectTransforms();   
					}
				}
			}
		}
	}
}
