/*
 * Replaces the controller's configuration with the action itself, so every later reader of
 * controller.Configuration uses the parameters sent here.
 */
using System.Collections;
using Replicator.Interface.Controller;
using Shared.Actions;
using Shared.Model;

namespace Server.ActionHandlers
{
    public class SynchronizeObjectParametersActionHandler: IActionHandler<TVController, TVModel, SynchronizeObjectParametersAction, TVClient>
    {        
        public IEnumerator HandleAction(TVModel model, SynchronizeObjectParametersAction action, TVClient client, TVController controller)
        {
            controller.Configuration = action;
            return null;
        }
    }
}
