/*
 * One row of the add-on menu. Setup fills in the localized title, the level count and the icon,
 * shows either the run button or the buy button, and stores the callback that OnClick later calls
 * with the pack key. Selected maps the row's selection to the EventSystem focus on whichever
 * button is showing.
 */
using System;
using UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
namespace Menu
{
	public class AddonsMenuItem : MonoBehaviour
	{
		[SerializeField]
		private Localized[] _titles;

		[SerializeField]
		private Localized[] _levels;

		[SerializeField]
		private Image _icon;

		[SerializeField]
		private Button _runButton;

		[SerializeField]
		private Button _buyButton;

		[SerializeField]
		private GameObject _gamepadButton;

		private Action<string> _callback;

		private string _key;

		public bool Selected
		{
			get
			{
				// The row counts as selected when the EventSystem focus is on either its run
				// button or its buy button.
				if (_runButton.gameObject != EventSystem.current.currentSelectedGameObject)
				{
					return _buyButton.gameObject == EventSystem.current.currentSelectedGameObject;
				}
				return true;
			}
			set
			{
				_gamepadButton.SetActive(value);
				// Select is called only when focus isn't already on this row; Setup leaves just
				// one of the two buttons active, so only that one gets focus.
				if (value && !Selected)
				{
					if (_runButton.gameObject.activeSelf)
					{
						_runButton.Select();
					}
					if (_buyButton.gameObject.activeSelf)
					{
						_buyButton.Select();
					}
				}
			}
		}

		public string Key => _key;

		public void Setup(string key, int numLevels, Sprite icon, bool bought, Action<string> callback)
		{
			_key = key;
			foreach (Localized title in _titles)
			{
				// Every title label uses the key plus "_title" as its localization key.
				title.SetKey(key + "_title");
			}
			for (int i = 0; i < _levels.Length; i++)
			{
				_levels[i].SetParameters(numLevels);
			}
			_icon.sprite = icon;
			_runButton.gameObject.SetActive(bought);
			_buyButton.gameObject.SetActive(!bought);
			_callback = callback;
		}

		public void OnClick()
		{
			// Hands the key to whichever handler Setup received, either the run handler or the buy
			// handler.
			_callback(_key);
		}
	}
}
