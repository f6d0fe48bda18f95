/*
 * Switches a production's active output. Requires ProductionId to exist in Productions.
 */
using System.Collections;
using Shared.Actions;
using Shared.Model;
using Replicator.Interface.Controller;

namespace Server.ActionHandlers
{
    public class
        ChangeProducingResourceActionHandler : IActionHandler<TVController, TVModel, ChangeProducingResourceAction,
            TVClient>
    {
        public IEnumerator HandleAction(TVModel model, ChangeProducingResourceAction action, TVClient client,
            TVController controller)
        {
            var production = model.LevelObjectsModel.Productions[action.ProductionId];

            // A resource outside the production's list is ignored silently, so the active resource
            // always stays one of its producing resources.
            if (production.ProducingResources.Contains(action.Resource))
            {
                production.ProducingResource.V = action.Resource;
            }

            return null;
        }
    }
}
