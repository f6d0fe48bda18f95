/*
 * Runs a model loop on Unity's frame cycle: a generic controller owns one model, applies client
 * actions to it through registered handlers, and pushes changes to its clients. Actions arrive
 * through ActionReceived and either run at once or wait in a first-in, first-out queue. Each
 * per-frame pass runs the registered updaters and then works through the queue. A handler may
 * return an enumerator that is advanced one MoveNext per frame, so one action can span several
 * frames. Each pass is bracketed by BeginUpdate and EndUpdate on the model and ends with
 * SendModelChange.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Replicator.Implementation.Helpers;
using Replicator.Interface.Controller;
using Replicator.Interface.Interaction;
using Replicator.Interface.Model;
using UnityEngine;
using UnityEngine.Events;

namespace Replicator.Implementation.Controller
{
    public abstract class Controller<TModel, TClient> : IController<TModel, TClient>, IActionReceiver
        where TModel : IModel
        where TClient : IClient
    {
        private readonly IEnumerable<IClient> _clients;
        private readonly Dictionary<Type, MethodWrapper> _actionHandlers = new Dictionary<Type, MethodWrapper>();
        private readonly List<MethodWrapper> _modelUpdaters = new List<MethodWrapper>();
        private readonly Queue<ActionQueueItem> _actionQueue = new Queue<ActionQueueItem>();
        private readonly List<IModelEvent> _modelEvents = new List<IModelEvent>();
        private readonly bool _immediateActionExecution;
        /// <summary>
        /// True only while SendModelChange is notifying clients, so actions a client sends from
        /// inside ModelChanged are queued rather than run against the model mid-notification.
        /// </summary>
        private bool _sending;
        /// <summary>
        /// Enumerator of an action still in progress; while it is non-null, incoming actions are
        /// queued behind it.
        /// </summary>
        private IEnumerator _currentAction;
        private TModel _model;

        protected Controller(TModel initialModel, IEnumerable<IClient> clients, bool immediateActionExecution)
        {
            _clients = clients;
            _immediateActionExecution = immediateActionExecution;

            // Clients are told of the controller before the initial model is attached and before
            // any change is sent to them.
            foreach (var client in _clients)
                client.ClientRegistered(this);

            Model = initialModel;
            initialModel.EndUpdate();

            // The hidden component forwards Unity's Start and Update to this controller; the bound
            // field and dictionary handlers are registered for every controller.
            var ub = new GameObject("Replicator").AddComponent<UnityUpdater>();

            ub.StartAction = Start;
            ub.UpdateAction = Update;
            RegisterActionHandler(new UpdateBindedFieldValueActionHandler<Controller<TModel, TClient>, TModel, TClient>());
            RegisterActionHandler(new UpdateBindedDictionaryValueActionHandler<Controller<TModel, TClient>, TModel, TClient>());
        }

        public TModel Model
        {
            get { return _model; }
            set
            {
                // The previous model is detached inside its own update bracket, and that change is
                // sent before the new model replaces it.
                if (_model != null)
                {
                    _model.BeginUpdate();
                    _model.SetContainer(null, "", null);
                    _model.EndUpdate();
                    SendModelChange();
                }

                if (value == null)
                    throw new ArgumentNullException("value");

                _model = value;
                _model.SetContainer(_model, "", _model);
                SendModelChange();
            }
        }

        public void DispatchModelEvent(IModelEvent modelEvent)
        {
            _modelEvents.Add(modelEvent);
        }

        public void ActionReceived(IAction action, IClient client)
        {
            // Immediate execution is skipped during client notification or while an earlier action
            // is unfinished, so actions keep their arrival order.
            if (_immediateActionExecution && !_sending && _currentAction == null)
            {
                _model.BeginUpdate();
                _modelEvents.Clear();
                MethodWrapper methodWrapper;
                if (!_actionHandlers.TryGetValue(action.GetType(), out methodWrapper))
                    throw new ArgumentOutOfRangeException(string.Format("Action handler for {0} is not registered", action.GetType()));

                // Only the first step of the handler runs here; if the enumerator has more steps,
                // ForceUpdate resumes it on later frames. A handler returning null counts as
                // finished.
                _currentAction = (IEnumerator)methodWrapper.Invoke(_model, action, client, this);
                if (_currentAction != null && !_currentAction.MoveNext())
                    _currentAction = null;
                _model.EndUpdate();
                SendModelChange();
            }
            else
            {
                _actionQueue.Enqueue(new ActionQueueItem { Action = action, Client = client });
            }
        }

        public void RegisterActionHandler<TController, TAction>(IActionHandler<TController, TModel, TAction, TClient> actionHandler) where TController : IController<TModel, TClient> where TAction : IAction
        {
            // Handlers are keyed by the action's runtime type, so registering a second handler for
            // the same type replaces the first.
            _actionHandlers[typeof(TAction)] = new MethodWrapper(actionHandler, "HandleAction");
        }

        public void RegisterUpdater<TController>(IModelUpdater<TController, TModel, TClient> updater) where TController : IController<TModel, TClient>
        {
            // Updaters run in the order registered, and adding the same updater twice runs it
            // twice.
            _modelUpdaters.Add(new MethodWrapper(updater, "UpdateModel"));
        }

        protected virtual void Start()
        {
            SendModelChange();
        }

        protected virtual void Update()
        {
            ForceUpdate();
        }

        public void ForceUpdate()
        {
            _model.BeginUpdate();
            _modelEvents.Clear();
            // Clamps the step to 1/15 s; a 0.2 s frame hitch gives updaters about 0.0667 s.
            var deltaTime = Mathf.Min(Time.deltaTime, 1.0f/15);
            
            foreach (var method in _modelUpdaters)
                method.Invoke(_model, this, deltaTime);

            if (!_immediateActionExecution || _actionQueue.Count > 0 || _currentAction != null)
            {
                while (_currentAction != null || _actionQueue.Count > 0)
                {
                    if (_currentAction != null)
                    {
                        // A true result means the action wants another step, so the loop stops and
                        // the queue waits until the next frame.
                        if (_currentAction.MoveNext())
                            break;
                        _currentAction = null;
                    }

                    // A newly dequeued handler's first step is taken on the next loop iteration by
                    // the MoveNext above.
                    if (_actionQueue.Count > 0)
                    {
                        var item = _actionQueue.Dequeue();
                        MethodWrapper methodWrapper;
                        if (!_actionHandlers.TryGetValue(item.Action.GetType(), out methodWrapper))
                            throw new ArgumentOutOfRangeException(string.Format("Action handler for {0} is not registered", item.Action.GetType()));

                        _currentAction = (IEnumerator)methodWrapper.Invoke(_model, item.Action, item.Client, this);
                    }
                }
            }

            _model.EndUpdate();
            SendModelChange();
        }

        public virtual void SendModelChange()
        {
            // Nothing is sent when the model reports no change, including events dispatched during
            // that pass.
            if (_model.IsChanged)
            {
                _sending = true;
                foreach (var client in _clients)
                    client.ModelChanged(_model, _modelEvents);
                _sending = false;
            }
        }
    }

    /// <summary>
    /// Unity calls Start once before the first Update, then Update every frame; both delegates are
    /// assigned in the controller's constructor before either can run.
    /// </summary>
    class UnityUpdater : MonoBehaviour
    {

        public UnityAction StartAction;
        public UnityAction UpdateAction;
        void Start()
        {
            StartAction();
        }

        void Update()
        {
            UpdateAction();
        }
    }
}
