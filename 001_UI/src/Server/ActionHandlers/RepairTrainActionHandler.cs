/*
 * Repairs a broken train, makes it the next train when no train is selected, and updates repair
 * statistics. A train that is not broken is left unchanged.
 */
using System.Collections;
using Replicator.Interface.Controller;
using Shared.Actions;
using Shared.Model;

namespace Server.ActionHandlers
{
    public class RepairTrainActionHandler: IActionHandler<TVController, TVModel, RepairTrainAction, TVClient>
    {        
        public IEnumerator HandleAction(TVModel model, RepairTrainAction action, TVClient client, TVController controller)
        {
            if (model.TrainsModel.Trains[action.TrainId].IsBroken.V)
            {
                model.TrainsModel.Trains[action.TrainId].IsBroken.V = false;
                // -1 means that no next train is selected.
                if (model.TrainsModel.NextTrain.V == -1)
                {
                    model.TrainsModel.NextTrain.V = action.TrainId;
                }

                if (!UserStat.TrainRepairs.TryGetValue(action.TrainId, out var repairs))
                {
                    repairs = 0;
                }

                // The count is kept per train: the third repair of one train passes 3 to
                // IncreaseTo for CrashAndRepair.
                repairs++;
                UserStat.TrainRepairs[action.TrainId] = repairs;
                UserStat.IncreaseTo(UserStat.Stat.CrashAndRepair, repairs);
                UserStat.Add(UserStat.Stat.LocosRepaired, 1);
            }

            return null;
        }
    }
}
