/*
 * Sends the selected next train to a production with a load taken from that production, then
 * restarts the production and selects the following train. A broken next train is skipped first. A
 * NextTrain below zero means no train is available, and nothing happens. The load count, the
 * resource and the coefficient depend on the production's special mechanics. The results go to
 * TrainsUpdater.DispatchTrain before ProductionsUpdater.StartProduction.
 */
using System.Collections;
using Replicator.Implementation.Model;
using Replicator.Interface.Controller;
using Server.Updaters;
using Shared.Actions;
using Shared.Model;
using Shared.Model.Utils;
using UnityEngine;

namespace Server.ActionHandlers
{
    public class DispatchTrainActionHandler: IActionHandler<TVController, TVModel, DispatchTrainAction, TVClient>
    {        
        public IEnumerator HandleAction(TVModel model, DispatchTrainAction action, TVClient client, TVController controller)
        {
            // A broken selection is advanced only once; the id is checked against zero again
            // below.
            if (model.TrainsModel.NextTrain.V >= 0 && model.TrainsModel.Trains[model.TrainsModel.NextTrain.V].IsBroken.V)
            {
                model.TrainsModel.NextTrain.V = 
                    TrainModelUtils.NextTrainId(model.TrainsModel, model.TrainsModel.NextTrain.V, false);
            }

            if (model.TrainsModel.NextTrain.V >=0)
            {
                var trainId = model.TrainsModel.NextTrain.V;
                if (model.TrainsModel.Trains.TryGetValue(trainId, out var trainModel))
                {
                    var prodId = action.ProductionId;
                    var production = model.LevelObjectsModel.Productions[prodId];
                    var levelObject = model.LevelObjectsModel.Objects[prodId];
                    var prodParams = controller.Configuration.ProductionObjectParameters[levelObject.PrefabId.V];
                    var resource = production.ProducingResource.V;
                    var engineParams = controller.Configuration.EngineObjectParameters[trainModel.Engine.PrefabId.V];
                    var maxVagons = controller.Configuration.Settings.GetMaxVagons(engineParams);
                    // The production is marked blocked before it is restarted at the end.
                    production.Blocked.V = true;
                    var loadCount = 0;
                    if (prodParams.SpecialMechanics == ProductionObjectSpecialMechanics.Decompositor)
                    {
                        var producedResources = production.StoredProducedResources;                                               
                        
                        // Walks backward and swap-removes matches, so an element moved into slot i
                        // has already been examined. [A, B, A] with output A and two vagons loads
                        // 2 and leaves [B].
                        for (var i = producedResources.Count - 1; i >= 0 && loadCount < maxVagons; i--)
                        {
                            if (producedResources[i] == production.ProducingResource.V)
                            {
                                loadCount++;
                                producedResources[i] = producedResources[producedResources.Count - 1];
                                producedResources.RemoveAt(producedResources.Count - 1);
                            }
                        }
                    }
                    else
                    {
                        // With 5 produced and 3 vagons, 3 are loaded and 2 remain; with 0
                        // produced, 0 are loaded.
                        loadCount = Mathf.Min(production.ProducedResources.V, maxVagons);
                        production.ProducedResources.V = production.ProducedResources.V - loadCount;
                    }

                    if (prodParams.SpecialMechanics == ProductionObjectSpecialMechanics.Market)
                    {
                        // A market replaces the count taken above with its store size, capped by
                        // maxVagons.
                        loadCount = Mathf.Min(maxVagons, production.StoreSize.V);
                    }
                    // This default coefficient is passed to DispatchTrain unless a color station
                    // computes its own.
                    var coefficient = 10;
                    if (prodParams.SpecialMechanics == ProductionObjectSpecialMechanics.ColorStation)
                    {
                        loadCount = maxVagons;
                        // A color station fills every vagon with its first stored resource, so
                        // StoredResources must not be empty here.
                        resource = production.StoredResources[0];
                        production.StoredResources.Clear();
                        model.ColorTrainsModel.ForcedProduction.V = "";
                        coefficient = ColorTrainsUpdater.GetCoefficient(model, production.ProducingResource.V, resource);
                    }

                    // Only a partly loaded train carrying an uncolored resource counts toward this
                    // challenge event.
                    if (maxVagons != loadCount && !ColorTrainsUpdater.IsColoredResource(resource))
                    {
                        Challenges.ChallengesUpdater.TriggerEvent(model, Challenges.ChallengeEventType.NotFullTrainSent, 1);
                    }

                    TrainsUpdater.DispatchTrain(model, controller, prodId, trainId, resource, loadCount, coefficient);
                    ProductionsUpdater.StartProduction(production, prodParams, model, controller, prodId);
                    // The next id is taken from the dispatched train, not from the value chosen by
                    // the skip above.
                    model.TrainsModel.NextTrain.V = 
                        TrainModelUtils.NextTrainId(model.TrainsModel, trainId, false);
                }
            }
            return null;
        }
    }
}
