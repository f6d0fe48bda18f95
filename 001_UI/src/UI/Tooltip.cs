/*
 * Shows the game's shared tooltip while the pointer is over this element, passing its key,
 * parameters and any Hotkey on the same object, and hides it on pointer exit or when the element
 * is disabled. Inspector string parameters become an object array in Awake.
 */
using Client;
using Hull.Extensions;
using Hull.Unity.Types;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UI
{
	[RequireComponent(typeof(RectTransform))]
	public class Tooltip : CachedComponentsBehaviour, IPointerEnterHandler, IPointerExitHandler
	{
		[SerializeField]
		private string _key;
		[SerializeField]
		private string[] _params;
		[HideInInspector, SerializeField, CacheComponent]
		private RectTransform _rectTransform;
		[SerializeField, CacheComponent]
		private Hotkey _hotkey;

		private object[] _objParams;

		public string Key{ get { return _key; } }

		protected override void Awake()
		{
			if(_params != null && _params.Length > 0)
			{
				_objParams = _params.That().Map(p => p as object).ToArray();
			}

			base.Awake();
		}

		public void OnPointerEnter(PointerEventData eventData)
		{
			// An element with no key shows nothing on hover.
			if(!string.IsNullOrEmpty(_key))
			{
				ShowTooltip(Game.GameCanvasVC.TooltipVC, false);
			}
		}

		public void ShowTooltip(ViewControllers.TooltipVC tooltipVC, bool instant)
		{
			tooltipVC.Show(_rectTransform, _key, _objParams, _hotkey, instant);
		}

		public void OnPointerExit(PointerEventData eventData)
		{
			Game.GameCanvasVC.TooltipVC.Hide(_rectTransform);
		}

		private void OnDisable()
		{
			Game.GameCanvasVC.TooltipVC.Hide(_rectTransform);
		}

		/// <summary>
		/// SetKey and SetParams only store data; a tooltip already shown picks them up at its next
		/// Show.
		/// </summary>
		public void SetKey(string key, params object[] p)
		{
			_key = key;
			_objParams = p;
		}

		public void SetParams(params object[] p)
		{
			_objParams = p;
		}
	}
}
