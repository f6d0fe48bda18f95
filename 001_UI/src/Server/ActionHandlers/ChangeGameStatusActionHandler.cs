/*
 * Applies pause and speed changes; each is optional and left untouched when null. Only a pause
 * that is not marked to suppress events counts against the do-not-pause challenge and the pause
 * statistics.
 */
using System.Collections;
using Server.Challenges;
using Shared.Actions;
using Shared.Model;
using Replicator.Interface.Controller;

namespace Server.ActionHandlers
{
    public class ChangeGameStatusActionHandler : IActionHandler<TVController, TVModel, ChangeGameStatusAction, TVClient>
    {
        public IEnumerator HandleAction(TVModel model, ChangeGameStatusAction action, TVClient client,
            TVController controller)
        {
            if (action.IsPaused != null)
            {
                model.GeneralModel.IsPaused.V = action.IsPaused.Value;

                // Unpausing never triggers anything, and a suppressed pause still changes
                // IsPaused.
                if (action.IsPaused.Value && !action.SuppressTriggerEvent)
                {
                    ChallengesUpdater.TriggerEvent(model, ChallengeEventType.Paused, 1);
                    
                    UserStat.Add(UserStat.Stat.Paused, 1);
                    UserStat.Paused = true;
                }
            }

            if (action.Speed != null)
            {
                model.GeneralModel.Speed.V = action.Speed.Value;
            }

            return null;
        }
    }
}
