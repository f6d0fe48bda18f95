/*
 * Contract for a view that is told when a model property changes.
 */
using Replicator.Interface.Model;

namespace Replicator.Interface.View
{
    public interface IPropertyView
    {
        void PropertyChanged(IModelProperty property, IModel model);
    }
}
