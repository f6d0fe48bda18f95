/*
 * Extends the delivery chain so that each delivery at the station triggers a whole group of
 * objects sharing a special id, not a single object. Reset groups the objects with special ids
 * above 1 by id, and Delivery triggers the next group in id order.
 */
using System.Collections.Generic;
using Shared.Model;
using UnityEngine;
using Replicator.Interface.Controller;
using Hull;

namespace Server.SpecialMechanics
{
    public class DeliveryGroupedMechanics : DeliveryMechanics
    {
        Dictionary<int, List<LevelObjectModel>> _groupedLevelObjectsToActivate;

        public override void Reset(TVModel model)
        {
            base.Reset(model);

            _groupedLevelObjectsToActivate = new Dictionary<int, List<LevelObjectModel>>();

            foreach (var levelObjectModel in model.LevelObjectsModel.Objects.Values)
            {
                if (levelObjectModel.SpecialObjectId.V > 1)
                {
                    if (!_groupedLevelObjectsToActivate.ContainsKey(levelObjectModel.SpecialObjectId.V))
                        _groupedLevelObjectsToActivate[levelObjectModel.SpecialObjectId.V] = new List<LevelObjectModel>();

                    _groupedLevelObjectsToActivate[levelObjectModel.SpecialObjectId.V].Add(levelObjectModel);
                }
            }
        }

        public override void Delivery(LevelObjectModel stationModel, ResourceType resourceType)
        {
            if (stationModel.SpecialObjectId.V == 1)
            {
                // Finds the smallest group id not below _nextObject, which base Reset sets to 0.
                // With groups 2 and 5, the first delivery fires group 2 and sets _nextObject to 3,
                // the second fires group 5, and later deliveries find nothing.
                int nextGroup = int.MaxValue;
                foreach (int k in _groupedLevelObjectsToActivate.Keys)
                {
                    if (k >= _nextObject && k < nextGroup)
                        nextGroup = k;
                }

                if (nextGroup != int.MaxValue)
                {
                    _nextObject = nextGroup;
                    foreach (var lo in _groupedLevelObjectsToActivate[_nextObject])
                        lo.SpecialObjectTriggered.V = true;
                    _nextObject++;
                }
            }
        }
    }
}
