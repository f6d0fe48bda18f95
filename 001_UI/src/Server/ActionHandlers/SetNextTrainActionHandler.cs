/*
 * Stores the action's train id as the next train to dispatch, exactly as given; elsewhere, -1
 * means that no train is selected.
 */
using System.Collections;
using Replicator.Interface.Controller;
using Shared.Actions;
using Shared.Model;

namespace Server.ActionHandlers
{
    public class SetNextTrainActionHandler: IActionHandler<TVController, TVModel, SetNextTrainAction, TVClient>
    {        
        public IEnumerator HandleAction(TVModel model, SetNextTrainAction action, TVClient client, TVController controller)
        {
            model.TrainsModel.NextTrain.V = action.TrainId;
            return null;
        }
    }
}
