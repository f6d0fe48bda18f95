/*
 * Shows a property's ToString text in a Text component, fetching the component lazily on the first
 * update.
 */
using UnityEngine;
using UnityEngine.UI;
using Replicator.Interface.Model;

namespace Replicator.Implementation.View
{
	[RequireComponent(typeof(Text))]
	public class BindedText : BindedComponent
	{
		private Text _text;

		public override void PropertyChanged(IModelProperty property, IModel model)
	    {
            if(!_text)
			{
				_text = GetComponent<Text>();
			}
			_text.text = property.ToString();
	    }
	}
}
