/*
 * Makes the chosen gate the only producing gate. Each production with Gates mechanics is switched
 * on if its id matches the action and off otherwise, so an id that is not a gate closes all gates.
 */
using System.Collections;
using Replicator.Interface.Controller;
using Server.Challenges;
using Shared.Actions;
using Shared.Model;

namespace Server.ActionHandlers
{
    public class OpenGateActionHandler: IActionHandler<TVController, TVModel, OpenGateAction, TVClient>
    {        
        public IEnumerator HandleAction(TVModel model, OpenGateAction action, TVClient client, TVController controller)
        {
            var levelObjects = model.LevelObjectsModel.Objects;
            foreach (var production in model.LevelObjectsModel.Productions)
            {
                if (controller.Configuration.ProductionObjectParameters[levelObjects[production.Key].PrefabId.V].SpecialMechanics == ProductionObjectSpecialMechanics.Gates)
                {
                    // The stat counts only a gate that was closed before, so opening an already
                    // open gate adds nothing.
                    if (action.Id == production.Key && !production.Value.IsProducing.V)
                    {
                        UserStat.Add(UserStat.Stat.GatesOpened, 1);
                    }
                    
                    production.Value.IsProducing.V = action.Id == production.Key;
                }
            }

            return null;
        }
    }
}
