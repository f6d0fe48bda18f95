/*
 * Resets a level in place to its starting state: money, timers, undeletable rail marks, bridges
 * and tunnels, productions, city quests, trains, challenges and the color train schedule. Each
 * production is restored according to its special mechanics and then restarted. Some mechanics
 * turn produced counts into stored resource lists. Trains are cleared and recreated from
 * InitialTrainCount, and the slowed cells and electricity state are refreshed. Boostability is
 * recalculated last, after all productions are set.
 */
using System.Collections;
using System.Linq;
using Client;
using Replicator.Interface.Controller;
using Server.Challenges;
using Server.Updaters;
using Shared.Actions;
using Shared.Model;
using Shared.Model.Utils;
using Utilities;

namespace Server.ActionHandlers
{
    public class RestartLevelActionHandler: IActionHandler<TVController, TVModel, RestartLevelAction, TVClient>
    {        
        public IEnumerator HandleAction(TVModel model, RestartLevelAction action, TVClient client, TVController controller)
        {
            var levelObjects = model.LevelObjectsModel.Objects;
            // Money is reset to Funds, and both level timers are set to zero.
            model.GeneralModel.Money = model.GeneralModel.Funds.V;
            model.GeneralModel.LevelTimeA.V = 0f;
            model.GeneralModel.LevelTimeB.V = 0f;
            //undeletable
            var undeletable = model.RailsModel.Undeletable.Value;
            // Every undeletable mask is cleared here; Customs productions below write theirs back
            // for their end cells.
            for (var i = 0; i < undeletable.Count; i++)
            {
                undeletable[i] = Hull.Types.DirectionMask.Empty;
            }
            
            ///bridge tunnel
            RailsModelUtils.RecalculateBridgesAndTunnels(true, model, controller);
            
            ///productions
            var colorStationCount = 0;
            foreach (var kvp in model.LevelObjectsModel.Productions)
            {
                var production = kvp.Value;
                var prodParams = controller.Configuration.ProductionObjectParameters[levelObjects[kvp.Key].PrefabId.V];
                // A production returns to its configured output only if that output can't be
                // changed, wasn't customized and the production isn't a Decompositor.
                if (!prodParams.AllowChangeProducingResources && !production.CustomResouceProduced.V && prodParams.SpecialMechanics != ProductionObjectSpecialMechanics.Decompositor)
                {
                    production.ProducingResource.V = prodParams.ProducingResource;
                }

                // A Warehouse requires exactly what it produces, so this step must follow the
                // output reset above.
                if (prodParams.SpecialMechanics == ProductionObjectSpecialMechanics.Warehouse)
                {
                    production.RequiredResources.Clear();
                    production.RequiredResources.Add(production.ProducingResource.V);
                }

                // The produced count is capped at the store size before the mechanics below read
                // it.
                if (production.ProducedResources.V > production.StoreSize.V)
                {
                    production.ProducedResources.V = production.StoreSize.V;
                }

                // The last argument is true for complete productions.
                ProductionsUpdater.UpdateRailsUnderProduction(model, kvp.Key, controller, !production.Incomplete.V);
    
                if (prodParams.SpecialMechanics == ProductionObjectSpecialMechanics.Customs)
                {
                    // The span between p1 and p2 drives the layout. For p1 (3,5) and p2 (7,5), lim
                    // is (4,0), len is 4 and the step is (1,0). Rails at (2,5) are merged toward
                    // +X and rails at (7,5) toward -X, and cells (3,5) to (6,5) become
                    // unbuildable.
                    ProductionModelUtils.GetCustomsBlockedCells(model, controller, kvp.Key, out var p1, out var p2, out var undeletableMask);
                    var lim = (p2 - p1);
                    var len = lim.X == 0 ? lim.Y : lim.X;
                    lim = lim.Clamped();
                    var lp1 = p1 - lim;
                    var mask = RailsUtils.MergedRails(model.TerrainModel, model.RailsModel, lp1, Hull.Types.Direction.FromDelta(lim));
                    int cellIndex = TerrainModelUtils.GetCellIndex(model.TerrainModel, lp1);
                    model.RailsModel.Rails[cellIndex] = mask;
                    model.RailsModel.Undeletable[cellIndex] = undeletableMask;
                    
                    lp1 = p2;
                    mask = RailsUtils.MergedRails(model.TerrainModel, model.RailsModel, lp1, Hull.Types.Direction.FromDelta(lim).Negative);
                    cellIndex = TerrainModelUtils.GetCellIndex(model.TerrainModel, lp1);
                    model.RailsModel.Rails[cellIndex] = mask;
                    model.RailsModel.Undeletable[cellIndex] = undeletableMask;
                    
                    for (var c = 0; c < len; c++)
                    {
                        GameCaches.SetNotBuildable(TerrainModelUtils.GetCellIndex(model.TerrainModel, p1));
                        p1 += lim;
                    }

                    // The produced count becomes that many stored copies of the output, then drops
                    // to zero.
                    for (int i = 0; i < production.ProducedResources.V; i++)
                    {
                        production.StoredResources.Add(production.ProducingResource.V);
                    }

                    production.ProducedResources.V = 0;
                }
                else if (prodParams.SpecialMechanics == ProductionObjectSpecialMechanics.Market)
                {
                    production.ProducedResources.V = production.StoreSize.V;
                }
                else if (prodParams.SpecialMechanics == ProductionObjectSpecialMechanics.Decompositor)
                {
                    // Each produced unit adds one copy of every producing resource: 2 units with
                    // [Coal, Iron] add Coal, Iron, Coal, Iron. ProducedResources is kept.
                    for (var i = 0; i < production.ProducedResources.V; i++)
                    {                        
                        foreach (var resourceType in production.ProducingResources)
                        {
                            production.StoredProducedResources.Add(resourceType);
                        }
                    }
                }
                else if (prodParams.SpecialMechanics == ProductionObjectSpecialMechanics.TimeFreeze ||
                         prodParams.SpecialMechanics == ProductionObjectSpecialMechanics.Booster)
                {
                    // Each produced unit adds a full set of the required resources, and the count
                    // is then zeroed.
                    for (int i = 0; i < production.ProducedResources.V; i++)
                    {
                        foreach (var required in production.RequiredResources)
                        {
                            production.StoredResources.Add(required);
                        }
                    }

                    production.ProducedResources.V = 0;
                }
                
                // A production that is not time-based and has no store size gets a store size of
                // 10.
                if (!prodParams.TimeBasedProduction && production.StoreSize.V == 0)
                {
                    production.StoreSize.V = 10;
                }
                ProductionsUpdater.StartProduction(production, prodParams, model, controller, kvp.Key);
                if (prodParams.SpecialMechanics == ProductionObjectSpecialMechanics.ColorStation)
                {
                    colorStationCount++;
                }

                // The boost is cleared after the restart call.
                production.BoostValue.V = 0;
            }

            foreach (var kvp in model.LevelObjectsModel.Cities)
            {
                var city = kvp.Value;
                // Iterating backward keeps RemoveAt from skipping entries; quests with a Count of
                // 0 are dropped.
                for (var i = city.Quests.Count - 1; i >= 0; i--)
                {
                    if (city.Quests[i].Count == 0)
                    {
                        city.Quests.RemoveAt(i);
                    }
                }
            }
            

            
            
            //trains
            model.TrainsModel.Trains.Clear();
            // NextTrain is reset to -1 before the initial trains are added again.
            model.TrainsModel.NextTrain.V = -1;
            for(var i =0;i<model.TrainsModel.InitialTrainCount.V;i++)
                AddTrainActionHandler.AddTrain(model, controller, false);

            ChallengesUpdater.Initialize(model);
            
            // This shared static state is rebuilt after the rails and productions have been
            // restored.
            TrainsUpdater.SlowedCells.Clear();
            ElectricityUpdater.RecalculateEnergized();

            
            //color
            if (colorStationCount < 2)
            {
                // With fewer than two color stations, color trains are turned off by setting Limit
                // to 0.
                model.ColorTrainsModel.Limit.V = 0;
            }
            else if(model.ColorTrainsModel.Schedule.Count == 0)
            {//if no first level, set default period
                model.ColorTrainsModel.Schedule[0] = 15;
            } else { //move first level down to hide them
                // Copies the earliest entry to key 0: keys {3, 5} gain Schedule[0] = Schedule[3],
                // and the entry at key 3 stays.
                var minKey = model.ColorTrainsModel.Schedule.Keys.Min();
                if (minKey > 0)
                {
                    model.ColorTrainsModel.Schedule[0] = model.ColorTrainsModel.Schedule[minKey];
                }
            } 
            
            // Runs last so that it sees every restored production.
            ProductionsUpdater.RecalculateBoostableFlag(model, controller);
            return null;
        }
    }
}
