/*
 * Shows an IDictionary property as pooled rows, one per entry in sorted key order. Row edits,
 * removals and the add button become UpdateBindedDictionaryValueAction messages named by
 * PropertyName. Each row keeps a back reference and its key so its callbacks can report which
 * entry they edit.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Hull.Unity.Pooling;

using Replicator.Implementation.Interation;
using Replicator.Interface.Model;

using Replicator.Interface.View;

namespace Replicator.Implementation.View
{
	public class BindedDictionary : BindedComponent
	{

		private readonly List<BindedDictionaryItem> _items = new List<BindedDictionaryItem>();

		[SerializeField] private BindedDictionaryItem _itemTemplate;

		/// <summary>
		/// Raised while rows are rewritten, so input change events caused by the refresh send no
		/// actions.
		/// </summary>
		private bool _suspendChange;
		
		private IModelProperty _property;
		
		public override void PropertyChanged(IModelProperty property, IModel model)
		{
			_suspendChange = true;
			_property = property;

			var dictionary = (IDictionary)property;
			// Grows or shrinks the row list at its end, so rows are reused by index and each gets
			// its key reassigned below.
			while (dictionary.Count > _items.Count)
			{
				var item = Pool.Instantiate(_itemTemplate);
				item.transform.SetParent(_itemTemplate.transform.parent, false);
				item.gameObject.SetActive(true);
				_items.Add(item);
			}

			while (dictionary.Count < _items.Count)
			{
				Pool.Destroy(_items[_items.Count-1]);
				_items.RemoveAt(_items.Count-1);
			}

			var keys = new ArrayList(dictionary.Keys);
			// ArrayList.Sort needs mutually comparable keys; mixed key types throw.
			keys.Sort();
			for (int i = 0; i < keys.Count; i++)
			{
				var item = _items[i];
				var key = keys[i];
				BindedField.SetInputFieldValue(item.KeyField, key);
				BindedField.SetInputFieldValue(item.ValueField, dictionary[key]);
				item.Key = key;
				item.BindedDictionary = this;
			}

			_suspendChange = false;
		}

		public void OnKeyChange(object key, object newKey)
		{
			if (!_suspendChange)
			{
				// A rename is one action that removes the old key and adds the new one with the
				// old key's value.
				ActionSender.SendAction(new UpdateBindedDictionaryValueAction
				{
					Remove = key,
					Key = newKey,
					Value = ((IDictionary) _property)[key],
					PropertyName = PropertyName
				});
			}
		}

		public void OnValueChange(object key, object value)
		{
			if (!_suspendChange)
			{
				ActionSender.SendAction(new UpdateBindedDictionaryValueAction
				{
					Key = key,
					Value = value,
					PropertyName = PropertyName
				});
			}
		}
		
		public void OnAddClick()
		{
			// Expects the property's runtime type to carry key and value as its first two generic
			// arguments.
			var genericArguments = _property.GetType().GetGenericArguments();
			var keyType = genericArguments[0];
			var valueType = genericArguments[1];
			var dictionary = (IDictionary)_property;
			object key;
			if (keyType == typeof(int))
			{
				int newKey = 0;
				// Takes one more than the largest non-negative key, so keys {0, 3} give 4 and an
				// empty dictionary gives 0.
				foreach (int existedKey in dictionary.Keys)
				{
					if (existedKey >= newKey)
					{
						newKey = existedKey + 1;
					}
				}
				key = newKey;
			}
			else if (keyType == typeof(string))
			{
				string newKey = "New";
				// Ends as the last enumerated key plus " copy", or "New" when there are no keys.
				foreach (string existedKey in dictionary.Keys)
				{
					newKey = existedKey + " copy";
				}
				key = newKey;
			}
			else
			{
				key = Activator.CreateInstance(keyType);
			}

			// If the key already exists, nothing is sent.
			if (!dictionary.Contains(key))
			{
				ActionSender.SendAction(new UpdateBindedDictionaryValueAction
				{
					PropertyName = PropertyName,
					Key = key,
					Value = Activator.CreateInstance(valueType)
				});
			}
		}

		public void OnRemoveKey(object key)
		{
			ActionSender.SendAction(new UpdateBindedDictionaryValueAction
			{
				Remove = key, PropertyName = PropertyName
			});
		}
	}
}
