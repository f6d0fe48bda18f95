/*
 * Adapts a typed change handler to IPropertyView by casting the incoming property and model to the
 * handler's types. If a registration's property or model has other types, it throws
 * InvalidCastException on the first change.
 */
using System;

using Replicator.Interface.Model;
using Replicator.Interface.View;

namespace Replicator.Implementation.View
{
	public class PropertyView<TModel, TProperty> : IPropertyView where TModel : IModel where TProperty : IModelProperty
	{
		public delegate void ObservedPropertyChanged(TProperty property, TModel model);

		private readonly ObservedPropertyChanged _changeHandler;

		public PropertyView(ObservedPropertyChanged changeHandler)
		{
			if (changeHandler == null)
			{
				throw new ArgumentNullException("changeHandler");
			}
			_changeHandler = changeHandler;
		}

		public void PropertyChanged(IModelProperty property, IModel model)
		{
			_changeHandler((TProperty)property, (TModel)model);
		}
	}
}
