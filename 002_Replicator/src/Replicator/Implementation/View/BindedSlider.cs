/*
 * Binds a Slider to a property's V value as a float and sends slider moves back as an
 * invariant-string UpdateBindedFieldValueAction.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Globalization;

using Replicator.Implementation.Interation;
using Replicator.Interface.Model;
using System;

namespace Replicator.Implementation.View
{
	[RequireComponent(typeof(Slider))]
	public class BindedSlider : BindedComponent
	{
		private Slider _slider;

		private bool _suspendChange;

		public override void PropertyChanged(IModelProperty property, IModel model)
	    {
			var value = Convert.ToSingle(property.GetType().GetProperty("V").GetGetMethod().Invoke(property, new object[0]));
			if (value != Slider.value)
			{
				// Setting value raises onValueChanged, and the flag stops that from sending an
				// action.
				_suspendChange = true;
				Slider.value = value;
				_suspendChange = false;
			}
	    }

		private void OnChange(float value)
		{
			if (!_suspendChange)
			{
				ActionSender.SendAction(new UpdateBindedFieldValueAction
				{
					Value = Convert.ToString(Slider.value, CultureInfo.InvariantCulture),
					PropertyName = PropertyName
				});
			}
		}


		public Slider Slider
		{
			get
			{
				// The listener is attached on first access, which PropertyChanged makes on the
				// first update.
				if (!_slider)
				{
					_slider = GetComponent<Slider>();
					_slider.onValueChanged.AddListener(OnChange);
				}
				return _slider;
			}
		}
	}
}
