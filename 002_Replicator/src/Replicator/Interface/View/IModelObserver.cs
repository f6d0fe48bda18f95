/*
 * Contract for a model change listener that holds event receivers keyed by event type, replica
 * registrations keyed by property type, and property views keyed by property name.
 */
using Replicator.Interface.Interaction;
using Replicator.Interface.Model;

namespace Replicator.Interface.View
{
    public interface IModelObserver : IModelChangeListener
    {
		/// <summary>
		/// The TModelEvent type parameter selects the event type the receiver is added for.
		/// </summary>
		void AddModelEventReceiver<TModelEvent>(IIModelEventReceiver modelEventReceiver) where TModelEvent : IModelEvent;
		void RemoveModelEventReceiver<TModelEvent>(IIModelEventReceiver modelEventReceiver) where TModelEvent : IModelEvent;
		void RegisterReplica<TProperty>(object replicaInfo) where TProperty : IModelProperty;
		void AddPropertyView(string propertyName, IPropertyView propertyView);
		void RemovePropertyView(string propertyName, IPropertyView propertyView);
        IModel Model { get; }
    }
}
