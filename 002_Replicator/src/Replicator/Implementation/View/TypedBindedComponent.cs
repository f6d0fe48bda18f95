/*
 * Lets a bound component handle changes with its own property and model types: the untyped
 * override casts both arguments and calls the typed abstract method, so mismatched types throw
 * InvalidCastException.
 */
using Replicator.Interface.Model;
using Replicator.Interface.View;

namespace Replicator.Implementation.View
{
	public abstract class TypedBindedComponent<TModel, TProperty> : BindedComponent
		where TModel : IModel where TProperty : IModelProperty
	{
		protected abstract void PropertyChanged(TProperty property, TModel model);
		public override void PropertyChanged(IModelProperty property, IModel model)
		{
			PropertyChanged((TProperty) property, (TModel) model);
		}
	}
}
