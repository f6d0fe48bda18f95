/*
 * Turns a key release into a UI click: while the shared Suspend flag is off, Update asks
 * InputManager about the binding named _name and, on release, invokes the cached Button's onClick
 * and inverts the cached Toggle, either of which may be absent.
 */
using System;
using Client;
using Hull.Unity.Types;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
	public class Hotkey : CachedComponentsBehaviour
	{
		[SerializeField]
		private string _name;

		[SerializeField]
		private string _default;

		[SerializeField]
		private string _alternative;

		[SerializeField, CacheComponent, HideInInspector]
		private Button _button;

		[SerializeField, CacheComponent, HideInInspector]
		private Toggle _toggle;

		private bool _activated;

		public static event EventHandler<bool> SuspendChanged;

		private static bool _suspend;

		/// <summary>
		/// Every assignment raises SuspendChanged with a null sender, even when the value is
		/// unchanged.
		/// </summary>
		public static bool Suspend
		{
			get{return _suspend;}
			set
			{
				_suspend = value;
				if(SuspendChanged != null)
				{
					SuspendChanged(null, value);
				}
			}
		}

		public string Name
		{
			get{return _name;}
			set{_name = value;}
		}

		public string Default
		{
			get{return _default;}
			set{_default = value;}
		}

		public string Alternative
		{
			get{return _alternative;}
			set{_alternative = value;}
		}

		private void Update()
		{
			if(Suspend)
			{
				return;
			}

			// Key-up, so holding a key triggers once, on release.
			if(InputManager.GetKeyUp(_name, _default, _alternative))
			{
				if(_button)
				{
					_button.onClick.Invoke();
				}

				if(_toggle)
				{
					_toggle.isOn = !_toggle.isOn;
				}
			}
		}
	}
}
