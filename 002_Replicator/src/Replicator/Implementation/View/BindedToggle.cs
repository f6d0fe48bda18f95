/*
 * Binds a Toggle to a property whose text parses as a boolean, optionally inverted, and sends the
 * toggle state back as an invariant "True" or "False" string.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Globalization;

using Replicator.Implementation.Interation;
using Replicator.Interface.Model;
using System;

namespace Replicator.Implementation.View
{
	[RequireComponent(typeof(Toggle))]
	public class BindedToggle : BindedComponent
	{
		private Toggle _toggle;
		private bool _suspendChange;

		/// <summary>
		/// Applied both ways, so with it set a true property shows an unchecked toggle and
		/// unchecking sends true.
		/// </summary>
		[SerializeField] public bool _invert;

		public override void PropertyChanged(IModelProperty property, IModel model)
		{
			if(!_toggle)
			{
				_toggle = GetComponent<Toggle>();
				_toggle.onValueChanged.AddListener(OnChange);
			}

			var value = Convert.ToBoolean(property.ToString(), CultureInfo.InvariantCulture);

			if (_invert)
			{
				value =! value;
			}

			// Setting isOn raises onValueChanged; the suppression flag keeps it from sending
			// an action on this path.
			if (value != _toggle.isOn)
			{
				_suspendChange = true;
				_toggle.isOn = value;
				_suspendChange = false;
			}

		}

		private void OnChange(bool value)
		{
			if (_suspendChange)
			{
				return;
			}
			// Reads isOn again and inverts it with the same rule as PropertyChanged.
			value = _toggle.isOn;
			if (_invert)
			{
				value = !value;
			}
			ActionSender.SendAction(new UpdateBindedFieldValueAction
			{
				Value = Convert.ToString(value, CultureInfo.InvariantCulture),
				PropertyName = PropertyName
			});
		}

		public Toggle Toggle
		{
			get { return _toggle; }
		}
	}
}
