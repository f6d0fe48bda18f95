/*
 * Contract for code that updates a model with its controller and a time step.
 */
using Replicator.Interface.Interaction;
using Replicator.Interface.Model;

namespace Replicator.Interface.Controller
{
    public interface IModelUpdater<in TController, in TModel, TClient>
        where TController : IController<TModel, TClient>
        where TModel : IModel
        where TClient : IClient
    {
        /// <summary>
        /// dt is the elapsed time supplied by the caller.
        /// </summary>
        void UpdateModel(TModel model, TController controller, float dt);
    }
}
