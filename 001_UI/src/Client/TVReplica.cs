using Client.Replicas;
using Hull.Unity.Types;
using Replicator.Implementation.View;
using Replicator.Interface.Model;
using Replicator.Interface.View;
using Shared.Model;

namespace Client
{
	/// <summary>
	/// Typed adapter for the replica view interfaces: the public members cast to TProperty and
	/// TVModel and forward to the overridable hooks.
	/// </summary>
	public class TVReplica<TProperty> : CachedComponentsBehaviour, IReplicaView, IPropertyView
		where TProperty : IModelProperty
	{
		protected virtual void ReplicaAdded(TProperty property, TVModel model)
		{
		}

		protected virtual void ReplicaRemoved(TVModel model)
		{
		}

		protected virtual void PropertyChanged(TProperty property, TVModel model)
		{
		}

		#region IReplicaView Members

		public string PropertyName { get; private set; }

		public void ReplicaAdded(IModelProperty property, IModel model)
		{
			PropertyName = property.Name;
			ReplicaAdded((TProperty) property, (TVModel) model);
		}

		/// <summary>
		/// The hook runs first so overrides can still read PropertyName before it is cleared.
		/// </summary>
		public void ReplicaRemoved(IModel model)
		{
			ReplicaRemoved((TVModel) model);
			PropertyName = null;
		}

		public void PropertyChanged(IModelProperty property, IModel model)
		{
			PropertyChanged((TProperty) property, (TVModel) model);
		}

		#endregion
	}
}
