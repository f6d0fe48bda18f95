/*
 * Fills a Text with localized wording: the key names a static property on Locale whose getter
 * supplies the string, formatted with any parameters. While enabled, each instance listens to the
 * static LocaleChanged event, so FireLocaleChanged re-renders every enabled label.
 */
using System;
using System.Linq;
using Hull.Extensions;
using Hull.Unity.Types;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
	public class Localized : CachedComponentsBehaviour
	{
		[CacheComponentAttribute, SerializeField]
		private Text _label;

		public Text Label { get { return _label; } }

		[SerializeField]
		private string _key;
		[SerializeField]
		private string[] _params;
		private object[] _objParams;

		public static void FireLocaleChanged()
		{
			if(LocaleChanged != null)
			{
				LocaleChanged();
			}
		}

		public static event Action LocaleChanged;

		protected override void Awake()
		{
			if(_params != null && _params.Length > 0)
			{
				_objParams = _params.That().Map(p => p as object).ToArray();
			}

			base.Awake();
		}

		public void SetKey(string key, params object[] p)
		{
			_key = key;
			_objParams = p;
			ProcessLocale();
		}

		public void SetParameters(params object[] p)
		{
			_objParams = p;
			ProcessLocale();
		}

		private void OnEnable()
		{
			// Refreshes on enable as well, which catches locale changes made while the label was
			// disabled.
			ProcessLocale();
			LocaleChanged += ProcessLocale;
		}

		private void ProcessLocale()
		{
			if(_label)
			{
				// With no key, the label's current text becomes the key and stays set, so text
				// typed in the editor doubles as the key.
				if(string.IsNullOrEmpty(_key))
				{
					_key = _label.text;
				}

				if(!string.IsNullOrEmpty(_key))
				{
					_label.text = Localize(_key, _objParams);
				}
			}
		}

		private void OnDisable()
		{
			LocaleChanged -= ProcessLocale;
		}

		/// <summary>
		/// An unknown key logs an error and returns the key itself; e.g. a Locale value "Cost {0}"
		/// with p = {5} yields "Cost 5".
		/// </summary>
		public static string Localize(string key, params object[] p)
		{
			if(key != "")
			{
				var prop = typeof(Locale).GetProperty(key);
				if(prop != null)
				{
					var result = (string)prop.GetGetMethod().Invoke(null, null);
					if(p != null && p.Length > 0)
					{
						result = string.Format(result, p);
					}
					return result;
				}
				else
				{
					Debug.LogError("<" + key + "> is not localized.");
				}
			}
			return key;
		}
	}
}
