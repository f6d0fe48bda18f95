/*
 * Schedules colour trains on each unpaused tick while fewer trains are scheduled than the limit. A
 * Timeout, scaled by game speed, counts down and triggers ScheduleTrain, which stores the next
 * colour from a shuffled pool in a free colour-station production. If no station is free, a forced
 * production and a 10-second forced timeout are set instead. During that window the first emptied
 * ordinary coloured production is refilled. When the timeout ends, the forced station dispatches
 * its stored colour on the next available train. Each dequeue raises TrainsScheduled, which
 * selects the next interval from Schedule and can fire builds through CheckBuildSchedule.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Replicator.Interface.Controller;

using Server.ActionHandlers;

using Shared.Model;
using Shared.Model.Utils;

using UnityEngine;

namespace Server.Updaters
{
    public class ColorTrainsUpdater : IModelUpdater<TVController, TVModel, TVClient>
    {
        /// <summary>
        /// Seconds of speed-scaled time that a forced production waits before it dispatches on its
        /// own.
        /// </summary>
        private const float InitialForcedTimeout = 10f;

        public void UpdateModel(TVModel model, TVController controller, float dt)
        {
            if (!model.GeneralModel.IsPaused.V)
            {
                ColorTrainsModel colorTrainsModel = model.ColorTrainsModel;
                
                // A limit of zero or less, or a reached limit, stops all scheduling for this tick,
                // including the forced path.
                if (colorTrainsModel.Limit.V <= 0 || colorTrainsModel.TrainsScheduled.V >= colorTrainsModel.Limit.V)
                    return;

                // Snapshot taken so the code can tell whether a dequeue during this tick raised
                // the count; only then is CheckBuildSchedule run.
                int scheduled = colorTrainsModel.TrainsScheduled.V;

                // Example: dt 0.02 at speed 3 counts 0.06 s off the timers.
                dt *= model.GeneralModel.Speed.V;
                if (!string.IsNullOrEmpty(colorTrainsModel.ForcedProduction.V))
                {
                    colorTrainsModel.ForcedTimeout.V = Mathf.Max(0, colorTrainsModel.ForcedTimeout.V - dt);

                    foreach (var productionKvp in model.LevelObjectsModel.Productions)
                    {
                        KeyValuePair<string, ProductionModel> p = productionKvp;
                        // Colour stations and other special productions are skipped here, so only
                        // ordinary productions of a colour can take over the pending train.
                        if (controller.Configuration.ProductionObjectParameters[model.LevelObjectsModel.Objects[p.Key].PrefabId.V].SpecialMechanics != ProductionObjectSpecialMechanics.None)
                            continue;
                        if (p.Value.ProducingResource.V < ResourceType.ColorA || p.Value.ProducingResource.V > ResourceType.ColorH || p.Value.Incomplete.V)
                            continue;
                        if (p.Value.StoredResources.Count == 0)
                        {
                            // The production's own colour is excluded, so the colour it stores
                            // always differs from the one it produces.
                            ResourceType? toSpawn = DequeueNext(model, controller, p.Value.ProducingResource.V);
                            if (toSpawn != null)
                            {
                                p.Value.StoredResources.Add(toSpawn.Value);

                                colorTrainsModel.ForcedProduction.V = string.Empty;
                                // Clearing ForcedProduction ends the forced wait, and the break
                                // limits this to one refill per tick.
                                colorTrainsModel.Timeout.V = colorTrainsModel.Interval.V = GetNextInterval(model);
                                
                                break;
                            }
                        }
                    }

                    // Reached with ForcedProduction still set only if the loop above found nothing
                    // to refill.
                    if (colorTrainsModel.ForcedTimeout.V <= 0 && !string.IsNullOrEmpty(colorTrainsModel.ForcedProduction.V))
                    {
                        ProductionModel production = model.LevelObjectsModel.Productions[colorTrainsModel.ForcedProduction.V];
                        // This needs an unblocked station and an available train, where NextTrain
                        // -1 means none. Otherwise the check repeats every tick once the timeout
                        // is zero.
                        if (!production.Blocked.V && model.TrainsModel.NextTrain.V >= 0)
                        {
                            int id = model.TrainsModel.NextTrain.V;
                            // The station was forced because every colour station held a colour,
                            // so its first stored colour is dispatched. It is priced by the
                            // coefficient for that colour paired with the station's own colour.
                            TrainsUpdater.DispatchTrain(model, controller, colorTrainsModel.ForcedProduction.V, id, production.StoredResources[0], -1, GetCoefficient(model, production.StoredResources[0], production.ProducingResource.V), null);
                            // Moves to the next train that can be dispatched, wrapping around the
                            // ids.
                            model.TrainsModel.NextTrain.V = TrainModelUtils.NextTrainId(model.TrainsModel, id);

                            colorTrainsModel.ForcedProduction.V = string.Empty;
                            colorTrainsModel.Timeout.V = colorTrainsModel.Interval.V = GetNextInterval(model);

                            // Storage is emptied and then refilled with a fresh colour, so the
                            // station stays occupied.
                            production.StoredResources.Clear();
                            ResourceType? toSpawn = DequeueNext(model, controller, production.ProducingResource.V);
                            if (toSpawn != null)
                            {
                                production.StoredResources.Add(toSpawn.Value);
                            }
                        }
                    }
                }
                else
                {
                    // Normal path: Mathf.Max keeps the countdown from going below zero, and a
                    // train is scheduled once it reaches zero.
                    colorTrainsModel.Timeout.V = Mathf.Max(0, colorTrainsModel.Timeout.V - dt);
                    if (colorTrainsModel.Timeout.V <= 0)
                    {
                        ScheduleTrain(model, controller);
                    }
                }

                if (scheduled != colorTrainsModel.TrainsScheduled.V)
                {
                    CheckBuildSchedule(model, controller);
                }
            }
        }

        public static void ScheduleTrain(TVModel model, TVController controller)
        {
            ColorTrainsModel colorTrainsModel = model.ColorTrainsModel;

            // Complete colour stations in random order, so both the free pick and the forced
            // fallback are random.
            var productions = model.LevelObjectsModel.Productions.Where(p => 
                controller.Configuration.ProductionObjectParameters[model.LevelObjectsModel.Objects[p.Key].PrefabId.V].SpecialMechanics == ProductionObjectSpecialMechanics.ColorStation &&
                !p.Value.Incomplete.V)
                .OrderBy(p => UnityEngine.Random.value)
                .ToArray();

            var freeProduction = productions.FirstOrDefault(p => p.Value.StoredResources.Count == 0);
            // FirstOrDefault over key/value pairs gives a null Key when nothing matches, and that
            // is how "no free station" is detected.
            if (!string.IsNullOrEmpty(freeProduction.Key))
            {
                ResourceType? toSpawn = DequeueNext(model, controller, freeProduction.Value.ProducingResource.V);
                if (toSpawn != null)
                {
                    freeProduction.Value.StoredResources.Add(toSpawn.Value);

                    colorTrainsModel.Timeout.V = colorTrainsModel.Interval.V = GetNextInterval(model);
                }
            }
            else
            {
                colorTrainsModel.ForcedTimeout.V = InitialForcedTimeout;
                // First throws when there are no complete colour stations at all.
                colorTrainsModel.ForcedProduction.V = productions.First().Key;
            }
        }

        /// <summary>
        /// Uses the Schedule entry with the largest key not above TrainsScheduled. Example: with
        /// keys 0, 5 and 10 and 7 trains scheduled, it uses the value at key 5. Last throws if no
        /// key is at or below the count.
        /// </summary>
        private static int GetNextInterval(TVModel model)
        {
            return model.ColorTrainsModel.Schedule.Where(s => s.Key <= model.ColorTrainsModel.TrainsScheduled.V).OrderBy(s => s.Key).Last().Value;
        }

        /// <summary>
        /// Scans the pool from its end for a colour that differs from exclude, removes it and
        /// counts it as scheduled. If none differs, a new shuffled batch is appended and the scan
        /// repeats. The method returns null only when GeneratePool adds nothing.
        /// </summary>
        private static ResourceType? DequeueNext(TVModel model, TVController controller, ResourceType exclude)
        {
            var pool = model.ColorTrainsModel.Pool;
            for (int i = pool.Count - 1; i >= 0; --i)
            {
                ResourceType resourceType = pool[i];
                if (resourceType != exclude)
                {
                    model.ColorTrainsModel.TrainsScheduled.V++;
                    pool.RemoveAt(i);
                    return resourceType;
                }
            }

            if (GeneratePool(model, controller))
            {
                return DequeueNext(model, controller, exclude);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Adds one entry per complete colour station, each inserted at a random position, which
        /// shuffles the batch. The batch is kept only with two or more distinct colours, because
        /// with a single colour a dequeue that excludes it would find nothing and recurse again.
        /// </summary>
        private static bool GeneratePool(TVModel model, TVController controller)
        {
            var rnd_pool = new List<ResourceType>();
            var set = new HashSet<ResourceType>();
            foreach (var production in model.LevelObjectsModel.Productions)
            {
                if(controller.Configuration.ProductionObjectParameters[model.LevelObjectsModel.Objects[production.Key].PrefabId.V].SpecialMechanics == ProductionObjectSpecialMechanics.ColorStation && !production.Value.Incomplete.V)
                {
                    rnd_pool.Insert(UnityEngine.Random.Range(0, rnd_pool.Count + 1), production.Value.ProducingResource.V);
                    set.Add(production.Value.ProducingResource.V);
                }
            }

            if(set.Count > 1)
            {
                model.ColorTrainsModel.Pool.AddRange(rnd_pool);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Inclusive range ColorA to ColorH, the eight colours that CheckBuildSchedule's bit range
        /// covers.
        /// </summary>
        public static bool IsColoredResource(ResourceType rt)
        {
            return rt >= ResourceType.ColorA && rt <= ResourceType.ColorH;
        }

        /// <summary>
        /// Each build-schedule mask bit i selects colour ColorA+i. One random incomplete
        /// production among those colours is built. Find throws if a masked colour has no
        /// production.
        /// </summary>
        public static void CheckBuildSchedule(TVModel model, TVController controller)
        {
            foreach (var buildScheduleItem in model.ColorTrainsModel.BuildSchedule)
            {
                // An item fires only when the count equals its Scheduled value exactly.
                if(buildScheduleItem.Scheduled == model.ColorTrainsModel.TrainsScheduled.V)
                {
                    // Example: Mask 5 sets bits 0 and 2, so the ColorA and ColorC productions are
                    // considered.
                    var toBuild = Enumerable.Range(0, 8).Where(i => (buildScheduleItem.Mask & (1 << i)) != 0).Select(i => Find(model, (ResourceType)(ResourceType.ColorA + i))).Where(p => p.Value.Incomplete.V).OrderBy(p => UnityEngine.Random.value).FirstOrDefault();
                    // The default pair has a null Value when no masked production is incomplete,
                    // and then nothing is built.
                    if(toBuild.Value != null)
                    {
                        var id = toBuild.Key;
                        BuildProductionActionHandler.BuildProduction(model, controller, id);
                    }
                }
            }
        }

        private static KeyValuePair<string, ProductionModel> Find(TVModel model, ResourceType color)
        {
            return model.LevelObjectsModel.Productions.First(p => p.Value.ProducingResource.V == color);
        }

        public static int GetCoefficient(TVModel model, ResourceType a, ResourceType b)
        {
            // The key sets one bit per colour. Example: ColorA with ColorC gives 1|4 = 5, and two
            // equal colours give a single bit. A missing key falls back to 10.
            int key = 1 << ((int)a - (int)ResourceType.ColorA);
            key |= 1 << ((int)b - (int)ResourceType.ColorA);
            
            int value;
            if (!model.ColorTrainsModel.RewardCoefficient.TryGetValue(key, out value))
                value = 10;

            return value;
        }
    }
}
