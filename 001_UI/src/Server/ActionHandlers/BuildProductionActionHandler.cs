/*
 * Completes a production that was placed earlier and starts it running. BuildProduction clears the
 * incomplete flag, updates the rails under the production, starts producing and recomputes the
 * boostable flag model-wide. The handler then adds the build price to the user stat.
 */
using System.Collections;
using Hull.Types;
using Replicator.Interface.Controller;
using Server.Updaters;
using Shared.Actions;
using Shared.Model;

namespace Server.ActionHandlers
{
    public class BuildProductionActionHandler : IActionHandler<TVController, TVModel, BuildProductionAction, TVClient>
    {
        public IEnumerator HandleAction(TVModel model, BuildProductionAction action, TVClient client,
            TVController controller)
        {
            var productionId = action.ProductionId;

            var production = BuildProduction(model, controller, productionId);

            // The stat is increased by the production's build price, not by one.
            UserStat.Add(UserStat.Stat.ProductionsBuiltTotal, production.BuildPrice.V);
            return null;
        }
        
        /// <summary>
        /// Requires productionId to exist both in Productions and in Objects, and the object's
        /// prefab must be in ProductionObjectParameters.
        /// </summary>
        public static ProductionModel BuildProduction(TVModel model, TVController controller, string productionId)
        {
            var production = model.LevelObjectsModel.Productions[productionId];
            production.Incomplete.V = false;
            
            var objects = model.LevelObjectsModel.Objects;
            var prodParameters = controller.Configuration.ProductionObjectParameters[objects[productionId].PrefabId.V];

            ProductionsUpdater.UpdateRailsUnderProduction(model, productionId, controller, true);

            ProductionsUpdater.StartProduction(production, prodParameters, model, controller, productionId);
            // The boostable flag is recomputed for the whole model after the new production
            // starts, because one production's state can change others' flags.
            ProductionsUpdater.RecalculateBoostableFlag(model, controller);

            return production;
        }
    }
}
