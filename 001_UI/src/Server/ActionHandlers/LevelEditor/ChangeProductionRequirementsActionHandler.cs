/*
 * Lets the level editor set which resources a production needs and which it makes, under rules
 * that depend on its special mechanics. Decompositors get their required list rebuilt in a fixed
 * order and may get a new producing list. Custom-requirement, time-freeze and booster productions
 * take the action's Resources as requirements. Every other kind only changes its producing
 * resource. Ids that are not productions are ignored.
 */
using System.Collections;
using System.Linq;
using Replicator.Interface.Controller;
using Server.Updaters;
using Shared.Actions.LevelEditor;
using Shared.Model;

namespace Server.ActionHandlers.LevelEditor
{
    public class ChangeProductionRequirementsActionHandler: IActionHandler<TVController, TVModel, ChangeProductionRequirementsAction, TVClient>
    {        
        public IEnumerator HandleAction(TVModel model, ChangeProductionRequirementsAction action, TVClient client, TVController controller)
        {
            if (model.LevelObjectsModel.Productions.TryGetValue(action.Id, out var production))
            {
                var productionObject = model.LevelObjectsModel.Objects[action.Id];
                var prodParams = controller.Configuration.ProductionObjectParameters[productionObject.PrefabId.V];
                if (prodParams.SpecialMechanics == ProductionObjectSpecialMechanics.Decompositor)
                {
                    // The list is rebuilt with Workers first, other types in action order and
                    // Electricity last: [Electricity, Coal, Workers] becomes [Workers, Coal,
                    // Electricity]. A repeated ordinary type is added once per occurrence.
                    production.RequiredResources.Clear();
                    if (action.AdditionalResources.Contains(ResourceType.Workers))
                    {
                        production.RequiredResources.Add(ResourceType.Workers);
                    }

                    foreach (var resourceType in action.AdditionalResources)
                    {
                        switch (resourceType)
                        {
                            case ResourceType.Electricity:
                            case ResourceType.Workers:
                                break;
                            default:
                                production.RequiredResources.Add(resourceType);
                                break;

                        }
                    }

                    if (action.AdditionalResources.Contains(ResourceType.Electricity))
                    {
                        production.RequiredResources.Add(ResourceType.Electricity);
                    }

                    // An empty Resources list keeps the current producing list.
                    if (action.Resources.Any())
                    {
                        production.ProducingResources.Clear();
                        production.ProducingResources.AddRange(action.Resources);
                    }

                    // Keeps the selected output inside the producing list; that list must then
                    // hold at least one entry.
                    if (!production.ProducingResources.Contains(production.ProducingResource.V))
                    {
                        production.ProducingResource.V = production.ProducingResources[0];
                    }

                } else if (prodParams.SpecialMechanics == ProductionObjectSpecialMechanics.CustomRequirements ||
                           prodParams.SpecialMechanics == ProductionObjectSpecialMechanics.TimeFreeze ||
                           prodParams.SpecialMechanics == ProductionObjectSpecialMechanics.Booster)
                {
                    // In this branch and the next, AdditionalResources must have at least one
                    // entry, because its first item becomes the output.
                    production.RequiredResources.Clear();
                    production.RequiredResources.AddRange(action.Resources);
                    //use additional resource as production resource
                    production.ProducingResource.V = action.AdditionalResources[0];
                }
                else
                {
                    //use additional resource as production resource
                    production.ProducingResource.V = action.AdditionalResources[0];
                }
            }
            return null;
        }
    }
}
