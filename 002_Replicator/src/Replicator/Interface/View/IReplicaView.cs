/*
 * A property view that also hears of replica addition and removal; removal passes only the model.
 */
using Replicator.Interface.Model;

namespace Replicator.Interface.View
{
    public interface IReplicaView : IPropertyView
    {
        void ReplicaAdded(IModelProperty property, IModel model);

        void ReplicaRemoved(IModel model);
    }
}
