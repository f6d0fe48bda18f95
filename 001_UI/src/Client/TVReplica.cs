/*
 * Generic base for replica views. The untyped IReplicaView and IPropertyView calls cast the
 * property to TProperty and the model to TVModel, then forward to protected virtual hooks that do
 * nothing unless overridden. Static shortcuts give subclasses the game's model, runtime, action
 * sender, controller and canvas.
 */
using Client.Replicas;
using Hull.Unity.Types;
using Replicator.Implementation.View;
using Replicator.Interface.Model;
using Replicator.Interface.View;
using Shared.Model;

namespace Client
{
	public class TVReplica<TProperty> : CachedComponentsBehaviour, IReplicaView, IPropertyView
		where TProperty : IModelProperty
	{
		/// <summary>
		/// Shortcuts to the live level's statics, for the replicas.
		/// </summary>
		protected static TVModel Model { get { return Game.Model; } }
		protected static global::Client.Runtime.GameRuntime Runtime { get { return Game.Runtime; } }
		protected static Server.TVClient ActionSender { get { return Game.ActionSender; } }
		protected static Server.TVController Controller { get { return Game.Controller; } }
		protected static UI.ViewControllers.GameCanvasVC GameCanvasVC { get { return Game.GameCanvasVC; } }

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
			// PropertyName is set before the hook runs, and on removal it is cleared only after
			// the hook, so hooks can read it throughout.
			PropertyName = property.Name;
			ReplicaAdded((TProperty) property, (TVModel) model);
		}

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
