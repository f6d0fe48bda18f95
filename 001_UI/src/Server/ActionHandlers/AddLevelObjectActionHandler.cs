/*
 * Places a new level object from configuration and registers any production or city state that its
 * prefab calls for. The object, its production and its city entry all share one id. AddObject is
 * public and static so that other code, such as the Tesla coil crater spawning, can place objects
 * without going through the action pipeline.
 */
using System.Collections;
using Hull.Types;
using Replicator.Interface.Controller;
using Shared;
using Shared.Actions;
using Shared.Model;
using Shared.Model.Utils;
using UnityEngine;

namespace Server.ActionHandlers
{
    public class AddLevelObjectActionHandler : IActionHandler<TVController, TVModel, AddLevelObjectAction, TVClient>
    {
        public IEnumerator HandleAction(TVModel model, AddLevelObjectAction action, TVClient client,
            TVController controller)
        {
            AddObject(model, action, controller);
            return null;
        }

        /// <summary>
        /// Requires PrefabId to be a key of LevelObjectParameters. ProductionObjectParameters and
        /// CityObjectParameters are optional lookups, so a prefab can get neither, one or both
        /// extra entries.
        /// </summary>
        public static void AddObject(TVModel model, AddLevelObjectAction action, TVController controller)
        {
            var lom = model.LevelObjectsModel;
            var param = controller.Configuration.LevelObjectParameters[action.PrefabId];

            Vector2I cell;
            Vector3 position;

            // Free-rotation prefabs get a random angle from 0 to 360; all others face 180. An
            // explicit Rotation in the action overrides both.
            var rot = param.FreeRotation ? (UnityEngine.Random.value * 360) : 180;

            if (action.Rotation != null)
            {
                rot = action.Rotation.Value;
            }

            // The requested position is resolved into a cell and a final position. The boolean
            // passed is the inverse of KeepAltitude.
            LevelObjectModelUtils.GetBestPosition(model.TerrainModel, param, action.Position, rot,
                !action.KeepAltitude, out cell, out position);

            // This one id keys Objects, Productions and Cities, so later lookups by object id find
            // the matching production or city.
            var uniqueId = TVController.UniqueId;

            lom.Objects[uniqueId] = new LevelObjectModel(uniqueId, action.PrefabId, cell, position, rot, 1,
                action.LinkedObjectId, action.Metadata, action.ActiveObjectArgs, param);

            if (controller.Configuration.ProductionObjectParameters.TryGetValue(action.PrefabId, out ProductionObjectParameters prodParameters))
            {
                ProductionModel productionModel = new ProductionModel(prodParameters);

                model.LevelObjectsModel.Productions[uniqueId] = productionModel;

                // This is a bit test, so the hyperloop flag applies even when other mechanic bits
                // are set. Those productions start with no production time.
                if ((prodParameters.SpecialMechanics & ProductionObjectSpecialMechanics.HyperloopFlag) != 0)
                {
                    productionModel.TimeToProduce.V = 0;
                }

                // This is an equality check, not a bit test: the defaults apply only when
                // Decompositor is the sole mechanic value. Default lists are filled only if empty,
                // and the active resource becomes the first producing one.
                if (prodParameters.SpecialMechanics == ProductionObjectSpecialMechanics.Decompositor)
                {
                    if (productionModel.ProducingResources.Count == 0)
                    {
                        productionModel.ProducingResources.Add(ResourceType.Chocolate);
                        productionModel.ProducingResources.Add(ResourceType.Paper);
                    }

                    if (productionModel.RequiredResources.Count == 0)
                    {
                        productionModel.RequiredResources.Add(ResourceType.Candy);
                    }

                    productionModel.ProducingResource.V = productionModel.ProducingResources[0];
                }

                // This runs after the defaults, so copied settings replace them. If CopyFromId is
                // empty or names no existing production, the new production keeps its defaults and
                // nothing fails.
                if (!string.IsNullOrEmpty(action.CopyFromId) && model.LevelObjectsModel.Productions.TryGetValue(action.CopyFromId, out var originProductionModel))
                {
                    productionModel.RequiredResources.Clear();
                    productionModel.RequiredResources.AddRange(originProductionModel.RequiredResources);
                    
                    productionModel.ProducingResource.V = originProductionModel.ProducingResource.V;
                    productionModel.ProducingResources.Clear();
                    productionModel.ProducingResources.AddRange(originProductionModel.ProducingResources);

                    productionModel.TimeToProduce.V = originProductionModel.TimeToProduce.V;
                    productionModel.StoreSize.V = originProductionModel.StoreSize.V;

                    productionModel.ProducedResources.V = originProductionModel.ProducedResources.V;
                    productionModel.Radius.V = originProductionModel.Radius.V;
                    productionModel.Boostable.V = originProductionModel.Boostable.V;

                    productionModel.CustomResouceProduced.V = originProductionModel.CustomResouceProduced.V;
                }
            }

            // Only the prefab's presence in the city configuration matters here; a fresh CityModel
            // is stored under the shared id.
            if (controller.Configuration.CityObjectParameters.TryGetValue(action.PrefabId, out CityObjectParameters cityParameters))
            {
                model.LevelObjectsModel.Cities[uniqueId] =
                    new CityModel();
            }
        }
    }
}
