/*
 * Resets the color train timeout and asks ColorTrainsUpdater to schedule a train. The schedule is
 * rebuilt only when the scheduled count changed, so a request that schedules nothing causes no
 * rebuild.
 */
using System.Collections;
using Replicator.Interface.Controller;
using Server.Updaters;
using Shared.Actions;
using Shared.Model;

namespace Server.ActionHandlers
{
    public class ScheduleTrainActionHandler: IActionHandler<TVController, TVModel, ScheduleTrainAction, TVClient>
    {        
        public IEnumerator HandleAction(TVModel model, ScheduleTrainAction action, TVClient client, TVController controller)
        {
            model.ColorTrainsModel.Timeout.V = 0f;
            var oldTrains = model.ColorTrainsModel.TrainsScheduled.V;
            ColorTrainsUpdater.ScheduleTrain(model, controller);
            if (oldTrains != model.ColorTrainsModel.TrainsScheduled.V)
            {
                ColorTrainsUpdater.CheckBuildSchedule(model, controller);
            }
            return null;
        }
    }
}
