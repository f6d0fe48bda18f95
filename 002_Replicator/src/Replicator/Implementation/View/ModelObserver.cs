/*
 * Keeps views in step with a model. ModelChanged takes each new model and forwards its events to
 * receivers registered per event type. It creates replica views for added properties whose type
 * has registered replica info and passes changed properties to views registered under their names.
 * It destroys the replicas of removed properties. Replicas are made and destroyed through the two
 * constructor delegates and are also registered as property views, so they receive later changes
 * of their property.
 */
using System;
using System.Collections.Generic;

using Replicator.Interface.Interaction;
using Replicator.Interface.Model;
using Replicator.Interface.View;

using Hull.Extensions;

namespace Replicator.Implementation.View
{
	public class ModelObserver<TModel> : IModelObserver where TModel : IModel
	{
		private readonly Func<object, IReplicaView> _createReplica;

		private readonly Action<IReplicaView> _destroyReplica;

		private readonly Dictionary<string, List<IPropertyView>> _propertyViews = new Dictionary<string, List<IPropertyView>>();

		/// <summary>
		/// Keyed by exact event type; an event reaches only receivers registered for its runtime
		/// type, not for its base types.
		/// </summary>
		private readonly Dictionary<Type, List<IIModelEventReceiver>> _modelEventRecievers = new Dictionary<Type, List<IIModelEventReceiver>>();

		/// <summary>
		/// Replica info by the property type's assembly-qualified name, filled by RegisterReplica
		/// and read when a property is added.
		/// </summary>
		private readonly Dictionary<string, object> _replicaInfos = new Dictionary<string, object>();

		/// <summary>
		/// Live replicas by property name, removed together with their view registration in
		/// RemoveProperty.
		/// </summary>
		private readonly Dictionary<string, IReplicaView> _replicaInstances = new Dictionary<string, IReplicaView>();

		public ModelObserver(TModel initialModel, Func<object, IReplicaView> createReplica, Action<IReplicaView> destroyReplica)
		{
			if (initialModel == null)
			{
				throw new ArgumentNullException("initialModel");
			}
			if (createReplica == null)
			{
				throw new ArgumentNullException("createReplica");
			}

			if (destroyReplica == null)
			{
				throw new ArgumentNullException("destroyReplica");
			}

			Model = initialModel;
			Model.SetContainer(null, null, null);

			_createReplica = createReplica;
			_destroyReplica = destroyReplica;
		}

		public void ModelChanged(IModel model, IEnumerable<IModelEvent> modelEvents)
		{
			if (model == null)
			{
				throw new ArgumentNullException("model");
			}
			if (modelEvents == null)
			{
				throw new ArgumentNullException("modelEvents");
			}

			Model = (TModel) model;

			foreach (var modelEvent in modelEvents)
			{
				List<IIModelEventReceiver> eventReceivers;
				if (_modelEventRecievers.TryGetValue(modelEvent.GetType(), out eventReceivers))
				{
					foreach (var eventReceiver in eventReceivers)
					{
						eventReceiver.ModelEventReceived(modelEvent, Model);
					}
				}
			}

			// Additions run first, then changes, then removals, so a replica created in this batch
			// also gets PropertyChanged if its property is listed as changed.
			var currentModel = Model;
			var createdReplicas = new HashSet<string>();
			{
				foreach (var addedProperty in currentModel.AddedProperties)
				{
					var modelProperty = Model.FindProperty(addedProperty);
					object replicaInfo;
					if (_replicaInfos.TryGetValue(modelProperty.GetType().AssemblyQualifiedName, out replicaInfo))
					{
						// When a name is both removed and added in one batch, its old replica is
						// destroyed before the new one is created.
						if (_replicaInstances.ContainsKey(addedProperty))
						{
							if (Model.RemovedProperties.Contains(addedProperty))
							{
								RemoveProperty(addedProperty);
							}
						}

						var replicaView = _createReplica(replicaInfo);
						AddPropertyView(addedProperty, replicaView);
						replicaView.ReplicaAdded(modelProperty, Model);
						_replicaInstances.Add(addedProperty, replicaView);
						// Names recorded here are skipped by the removal pass, so a remove-and-add
						// in one batch keeps the fresh replica.
						createdReplicas.Add(addedProperty);
					}
				}

				foreach (var changedProperty in Model.ChangedProperties)
				{
					List<IPropertyView> propertyViews;
					if (_propertyViews.TryGetValue(changedProperty.Name, out propertyViews))
					{
						foreach (var view in propertyViews)
						{
							view.PropertyChanged(changedProperty, Model);
						}
					}
				}

				foreach (var removedProperty in Model.RemovedProperties)
				{
					if (!createdReplicas.Contains(removedProperty))
					{
						RemoveProperty(removedProperty);
					}
				}
			}
		}

		/// <summary>
		/// The replica is told of its removal before it is unregistered and passed to the destroy
		/// delegate; unknown names are ignored.
		/// </summary>
		private void RemoveProperty(string removedProperty)
		{
			IReplicaView replicaView;
			if (_replicaInstances.TryGetValue(removedProperty, out replicaView))
			{
				replicaView.ReplicaRemoved(Model);
				RemovePropertyView(removedProperty, replicaView);
				_destroyReplica(replicaView);
				_replicaInstances.Remove(removedProperty);
			}
		}

		public void AddModelEventReceiver<TModelEvent>(IIModelEventReceiver modelEventReceiver) where TModelEvent : IModelEvent
		{
			if (modelEventReceiver == null)
			{
				throw new ArgumentNullException("modelEventReceiver");
			}
			List<IIModelEventReceiver> list;
			// Lists are created on first use and never dropped, so removing the last receiver
			// leaves an empty list.
			if (!_modelEventRecievers.TryGetValue(typeof(TModelEvent), out list))
			{
				list = new List<IIModelEventReceiver>();
				_modelEventRecievers.Add(typeof(TModelEvent), list);
			}
			list.Add(modelEventReceiver);
		}

		public void RemoveModelEventReceiver<TModelEvent>(IIModelEventReceiver modelEventReceiver) where TModelEvent : IModelEvent
		{
			if (modelEventReceiver == null)
			{
				throw new ArgumentNullException("modelEventReceiver");
			}
			List<IIModelEventReceiver> list;
			if (_modelEventRecievers.TryGetValue(typeof(TModelEvent), out list))
			{
				list.Remove(modelEventReceiver);
			}
		}

		public void AddPropertyView(string propertyName, IPropertyView propertyView)
		{
			if (propertyName == null)
			{
				throw new ArgumentNullException("propertyName");
			}
			if (propertyView == null)
			{
				throw new ArgumentNullException("propertyView");
			}
			List<IPropertyView> list;
			if (!_propertyViews.TryGetValue(propertyName, out list))
			{
				list = new List<IPropertyView>();
				_propertyViews.Add(propertyName, list);
			}
			list.Add(propertyView);
		}

		public void RemovePropertyView(string propertyName, IPropertyView propertyView)
		{
			if (propertyName == null)
			{
				throw new ArgumentNullException("propertyName");
			}
			if (propertyView == null)
			{
				throw new ArgumentNullException("propertyView");
			}
			List<IPropertyView> list;
			if (_propertyViews.TryGetValue(propertyName, out list))
			{
				list.Remove(propertyView);
			}
		}

		/// <summary>
		/// A later registration for the same property type replaces the earlier info; only
		/// properties added after registration get replicas.
		/// </summary>
		public void RegisterReplica<TProperty>(object replicaInfo) where TProperty : IModelProperty
		{
			if (replicaInfo == null)
			{
				throw new ArgumentNullException("replicaInfo");
			}
			_replicaInfos[typeof(TProperty).AssemblyQualifiedName] = replicaInfo;
		}

		public TModel Model { get; private set; }

		IModel IModelObserver.Model
		{
			get { return Model; }
		}

		/// <summary>
		/// Lazily yields replicas of the requested type from the live dictionary, so creating or
		/// removing replicas while iterating throws InvalidOperationException.
		/// </summary>
		public IEnumerator<TReplica> GetReplicaInstances<TReplica>() where TReplica : IReplicaView
		{
			foreach (var instance in _replicaInstances)
			{
				if (instance.Value is TReplica)
				{
					yield return (TReplica)instance.Value;
				}
			}
		}
	}
}
