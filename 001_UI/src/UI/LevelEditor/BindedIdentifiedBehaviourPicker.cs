/*
 * Keeps a Unity Dropdown in sync with a model property that holds a prefab id, and sends the
 * user's picks back as update actions. On the first PropertyChanged call it finds the Dropdown,
 * registers OnChange and builds the options from the names in Objects, so Objects must be filled
 * before then. When the code itself changes the selection, it sets _suspendChange so that change
 * is not sent back as an action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Hull.Extensions;
using Replicator.Implementation.Interation;
using Replicator.Implementation.Model;
using Replicator.Interface.Interaction;
using Replicator.Interface.Model;
using Replicator.Implementation.View;
using UnityEngine;
using UnityEngine.UI;
using World;

namespace UI.LevelEditor
{

    public class BindedIdentifiedBehaviourPicker : BindedComponent
    {
        private Dropdown _dropdown;
        private bool _suspendChange;

        [SerializeField] protected List<IdentifiedBehaviour> Objects;


        public override void PropertyChanged(IModelProperty property, IModel model)
		{
            if (!_dropdown)
			{
                _dropdown = GetComponent<Dropdown>();
                _dropdown.onValueChanged.AddListener(OnChange);
				
				var options = new List<Dropdown.OptionData>();

				foreach(var obj in Objects)
				{
					options.Add(new Dropdown.OptionData(obj.name));
				}

				_dropdown.options = options;				
			}

            var id = property.ToString();

			// The selection is changed only when the current index is out of range or points at a
			// different id, which avoids redundant value changes.
			if (_dropdown.value < 0 || _dropdown.value >= Objects.Count || id != Objects[_dropdown.value].PrefabId)
			{
				_suspendChange = true;
				_dropdown.value = Objects.IndexOf((k) => k.PrefabId == id);
                _suspendChange = false;
            }
        }

        private void OnChange(int value)
		{
            if(!_suspendChange)
			{
                // If the selected index is out of range, an empty id is sent.
                string id = "";
                if (_dropdown.value >= 0 && _dropdown.value < Objects.Count)
                    id = Objects[_dropdown.value].PrefabId;

                ActionSender.SendAction(new UpdateBindedFieldValueAction {Value = id, PropertyName = PropertyName});
            }
		}
	}
}
