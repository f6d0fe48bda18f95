/*
 * Links a client to an action receiver in the same process. Model change notifications pass
 * unchanged to the wrapped listener. Each action goes to the receiver that registered most
 * recently, and the connector itself is given as the sender.
 */
using System.Collections.Generic;
using Replicator.Interface.Interaction;
using Replicator.Interface.Model;

namespace Replicator.Implementation.Interation
{
    public class LocalConnector : IClient, IModelChangeListener, IActionSender
    {
        #region Fields

        private readonly IModelChangeListener _modelChangeListener;
        /// <summary>
        /// Stays null until ClientRegistered is called, and each later call replaces it.
        /// </summary>
        private IActionReceiver _actionReceiver;

        #endregion

        #region Constructors

        public LocalConnector(IModelChangeListener modelChangeListener)
        {
            _modelChangeListener = modelChangeListener;
        }
        
        #endregion

        #region IModelChangeListener Implementation

        public void ModelChanged(IModel aModel, IEnumerable<IModelEvent> modelEvents)
        {
            _modelChangeListener.ModelChanged(aModel, modelEvents);
        }
        
        #endregion

        #region IClient Implementation

        public void ClientRegistered(IActionReceiver actionReceiver)
        {
            _actionReceiver = actionReceiver;
        }
        
        #endregion

        #region IActionSender Implementation

        /// <summary>
        /// An action sent before any receiver has registered is dropped without an error.
        /// </summary>
        public virtual void SendAction(IAction action)
        {
            if(_actionReceiver != null)
            {
                _actionReceiver.ActionReceived(action, this);
            }
        }

        #endregion
    }
}
