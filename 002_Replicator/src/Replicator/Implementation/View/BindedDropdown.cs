/*
 * Binds a Dropdown to a property whose V value is treated as the selected option index. The
 * options are the names of the enum named by EnumTypeName, and the chosen index is sent back as an
 * invariant string.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections.Generic;
using System.Globalization;

using Replicator.Implementation.Interation;
using Replicator.Interface.Model;
using System;

namespace Replicator.Implementation.View
{
	[RequireComponent(typeof(Dropdown))]
	public class BindedDropdown : BindedComponent
	{
		private Dropdown _dropdown;

		private bool _suspendChange=false;
		public string EnumTypeName;

		public override void PropertyChanged(IModelProperty property, IModel model)
		{
			// Set-up runs once, on the first property change, which is when the listener is
			// attached and the options are filled.
			if(!_dropdown)
			{
				_dropdown = GetComponent<Dropdown>();
				_dropdown.onValueChanged.AddListener(OnChange);

		        // Collect enum values to fill dropdown options
				Type enumType = null;
		        foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
		        {
		            enumType = assembly.GetType(EnumTypeName);
		            if (enumType != null)
		            {
		                break;
		            }
		        }
		        // If no loaded assembly has that type name, the existing options stay.
		        if (enumType != null)
		        {
		            var optionList = new List<Dropdown.OptionData>();
		            var enumValueList = Enum.GetNames(enumType);
		            foreach (var enumValue in enumValueList)
		            {
		                optionList.Add(new Dropdown.OptionData(enumValue));
		            }
		            _dropdown.options = optionList;
		        }   
			}

			// Read by reflection, so the property type must expose a public V property convertible
			// to int.
			var value = Convert.ToInt32(property.GetType().GetProperty("V").GetGetMethod().Invoke(property, new object[0]));
			if (value != _dropdown.value)
			{
				_suspendChange = true;
				_dropdown.value = value;
				_suspendChange = false;
			}
	    }

		private void OnChange(int value)
		{
			if (!_suspendChange)
			{
                ActionSender.SendAction(new UpdateBindedFieldValueAction
				{
					Value = Convert.ToString(_dropdown.value, CultureInfo.InvariantCulture),
					PropertyName = PropertyName
				});
			}
		}

		public Dropdown Dropdown
		{
			get { return GetComponent<Dropdown>(); }
		}
	}
}
