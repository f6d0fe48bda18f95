/*
 * Contract for a controller that keeps handlers for actions on a model and dispatches model
 * events.
 */
using Replicator.Interface.Interaction;
using Replicator.Interface.Model;

namespace Replicator.Interface.Controller
{
    /// <summary>
    /// Responsible for controlling the model using the received actions
    /// </summary>
    public interface IController<TModel, TClient>
        where TModel : IModel
        where TClient : IClient
    {
        /// <summary>
        /// The TAction type parameter ties each registered handler to one action type, and
        /// TController fixes the controller type it receives.
        /// </summary>
        void RegisterActionHandler<TController, TAction>(
            IActionHandler<TController, TModel, TAction, TClient> actionHandler)
            where TController : IController<TModel, TClient>
            where TAction : IAction;

        void DispatchModelEvent(IModelEvent modelEvent);
    }
}
