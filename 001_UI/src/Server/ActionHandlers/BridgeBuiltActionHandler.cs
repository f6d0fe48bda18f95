/*
 * Reports rail tiles built to the challenge system. RailsCount raises the build-at-least tile
 * challenge and lowers the budget of the do-not-exceed tile challenge.
 */
using System.Collections;
using Hull.Types;
using Shared.Actions;
using Shared.Model;
using Shared.Model.Utils;
using Replicator.Interface.Controller;
using Server.Challenges;
using UI.Controllers;

namespace Server.ActionHandlers
{
    public class BridgeBuiltActionHandler : IActionHandler<TVController, TVModel, BridgeBuiltAction, TVClient>
    {
        public IEnumerator HandleAction(TVModel model, BridgeBuiltAction action, TVClient client, TVController controller)
        {
            ChallengesUpdater.TriggerEvent(model, ChallengeEventType.RailsBuilt, action.RailsCount);

            return null;
        }
    }
}
