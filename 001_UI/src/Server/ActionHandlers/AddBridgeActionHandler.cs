/*
 * Recomputes bridge and tunnel data across the whole rails model after a bridge or tunnel is
 * added. Unless the action is silent, it counts the build for challenges and user statistics.
 * Last, it recomputes which elements are energized.
 */
using System.Collections;
using Shared.Actions;
using Shared.Model;
using Shared.Model.Utils;
using Replicator.Interface.Controller;
using Server.Challenges;
using Server.Updaters;

namespace Server.ActionHandlers
{
    public class AddBridgeActionHandler : IActionHandler<TVController, TVModel, AddBridgeAction, TVClient>
    {
        public static bool MultilevelRailroadAchieved;

        public IEnumerator HandleAction(TVModel model, AddBridgeAction action, TVClient client,
            TVController controller)
        {
            RailsModelUtils.RecalculateBridgesAndTunnels(true, model, controller);
            if (!action.Silent)
            {
                ChallengesUpdater.TriggerEvent(model,
                    action.IsTunnel ? ChallengeEventType.TunnelBuilt : ChallengeEventType.BridgeBuilt, 1);

                if (action.IsTunnel)
                    UserStat.Add(UserStat.Stat.TunnelsBuilt, 1);
                else
                {
                    UserStat.Add(UserStat.Stat.BridgesBuilt, 1);
                    // Besides the BridgesBuilt stat, a separate static counter is incremented for
                    // bridges only; tunnels get no such counter here.
                    ++UserStat.BridgesBuilt;
                }
            }
            ElectricityUpdater.RecalculateEnergized();

            return null;
        }
    }
}
