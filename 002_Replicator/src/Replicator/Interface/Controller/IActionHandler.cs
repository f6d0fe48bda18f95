/*
 * Contract for handling one action type against a model, given the client and the controller.
 */
using System.Collections;
using Replicator.Interface.Interaction;
using Replicator.Interface.Model;

namespace Replicator.Interface.Controller
{
    public interface IActionHandler<TController, TModel, TAction, TClient>
        where TController : IController<TModel, TClient>
        where TModel : IModel
        where TAction : IAction
        where TClient : IClient
    {
        /// <summary>
        /// Returns an IEnumerator, so handling can be stepped over several iterations instead of
        /// finishing in one call.
        /// </summary>
        IEnumerator HandleAction(TModel model, TAction action, TClient client, TController controller);
    }
}
