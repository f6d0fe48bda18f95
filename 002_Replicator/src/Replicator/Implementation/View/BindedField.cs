/*
 * Binds an InputField to a property's value and sends the edited text as an
 * UpdateBindedFieldValueAction when editing ends. It also offers a helper that writes a value into
 * any input field.
 */
using UnityEngine.UI;

using System;
using System.Globalization;
using Replicator.Implementation.Interation;
using Replicator.Interface.Model;

namespace Replicator.Implementation.View
{
	[UnityEngine.RequireComponent(typeof(InputField))]
	public class BindedField : BindedComponent
	{
		private bool _suspendChange;
		
		public InputField InputField { get; private set; }

		public override void PropertyChanged(IModelProperty property, IModel model)
	    {
            if (!InputField)
            {
				InputField = GetComponent<InputField>();
				InputField.onEndEdit.AddListener(OnChange);
            }

			_suspendChange = true;
            SetInputFieldValue(InputField, property);
			_suspendChange = false;
	    }

		private void OnChange(string value)
		{
			if (!_suspendChange)
			{
				ActionSender.SendAction(new UpdateBindedFieldValueAction
				{
					Value = InputField.text,
					PropertyName = PropertyName
				});
			}
		}

		/// <summary>
		/// For numeric fields the current text is parsed and compared with the value, so text like
		/// "1.50" is left alone when the property is 1.5 instead of being rewritten.
		/// </summary>
		public static void SetInputFieldValue(InputField inputField, object property)
		{
			if (inputField.contentType == InputField.ContentType.DecimalNumber)
			{
				// NaN stays when the text will not parse, and since NaN equals nothing the text is
				// then always replaced.
				float floatValue = float.NaN;
				try
				{
					floatValue = (float)Convert.ChangeType(inputField.text, typeof (float),
						CultureInfo.InvariantCulture);
				}
				catch {}

				var propertyValue = (float)Convert.ChangeType(property.ToString(), typeof (float),
					CultureInfo.InvariantCulture);

				if (floatValue!=propertyValue)
				{
					inputField.text = propertyValue.ToString(CultureInfo.InvariantCulture);
				}
			}
			else if (inputField.contentType == InputField.ContentType.IntegerNumber)
			{
				// Unparsable text leaves this sentinel, which differs from every other value and
				// so forces a rewrite.
				int intValue = int.MinValue + 1;
				try
				{
					intValue = (int)Convert.ChangeType(inputField.text, typeof (int),
						CultureInfo.InvariantCulture);
				}
				catch {}

				var propertyValue = (int)Convert.ChangeType(property.ToString(), typeof (int),
					CultureInfo.InvariantCulture);

				if (intValue!=propertyValue)
				{
					inputField.text = propertyValue.ToString(CultureInfo.InvariantCulture);
				}
			}
			else
			{
				var text = property.ToString();
				if (text != inputField.text)
				{
					inputField.text = text;
				}
			}
		}
	}
}
