/*
 * One dictionary row with a key field, a value field and a remove button; it forwards each edit or
 * removal to its owning BindedDictionary together with the key it was last refreshed with.
 */
using UnityEngine;
using UnityEngine.UI;

using Replicator.Interface.View;

namespace Replicator.Implementation.View
{
	public class BindedDictionaryItem : MonoBehaviour
	{

		[SerializeField] private Button _removeButton;

		[SerializeField] private InputField _keyField;

		[SerializeField] private InputField _valueField;

		public BindedDictionary BindedDictionary;
		
		public object Key;
		
		public Button RemoveButton
		{
			get { return _removeButton; }
		}

		public InputField KeyField
		{
			get { return _keyField; }
		}

		public InputField ValueField
		{
			get { return _valueField; }
		}

		public void OnKeyChange()
		{
			// The new key is passed as the raw field text, which is a string whatever the key
			// type.
			BindedDictionary.OnKeyChange(Key, _keyField.text);
		}

		public void OnValueChange()
		{
			BindedDictionary.OnValueChange(Key, _valueField.text);
		}

		public void OnRemoveClick()
		{
			BindedDictionary.OnRemoveKey(Key);
		}
	}
}
