/*
 * Upgrades a train's engine to the next prefab in the configuration's TrainPrefabIds order and
 * records the upgrade for challenges and user statistics.
 */
using System.Collections;
using Hull.Extensions;
using Replicator.Interface.Controller;
using Server.Challenges;
using Shared.Actions;
using Shared.Model;

namespace Server.ActionHandlers
{
    public class UpgradeTrainActionHandler: IActionHandler<TVController, TVModel, UpgradeTrainAction, TVClient>
    {        
        public IEnumerator HandleAction(TVModel model, UpgradeTrainAction action, TVClient client, TVController controller)
        {
            var index = controller.Configuration.TrainPrefabIds.IndexOf(model.TrainsModel.Trains[action.TrainId].Engine.PrefabId.V);
            // index + 1 picks the next prefab: an engine at index 2 gets the prefab at index 3.
            var prefab = controller.Configuration.TrainPrefabIds[index + 1];
            model.TrainsModel.Trains[action.TrainId].Engine.PrefabId.V = prefab;
            ChallengesUpdater.TriggerEvent(model, ChallengeEventType.EngineUpgraded, 1);
            // The per-level counter is incremented first, so IncreaseTo receives the new total.
            UserStat.LocosUpgradedAtLevel++;
            UserStat.IncreaseTo(UserStat.Stat.LocosUpgradedAtLevel, UserStat.LocosUpgradedAtLevel);
            UserStat.Add(UserStat.Stat.LocosUpgraded, 1);
            return null;
        }
    }
}
