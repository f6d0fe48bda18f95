/*
 * Triggers level objects one at a time, in special-id order, each time a delivery reaches the
 * station whose special id is 1. UpdateModel does nothing, so all progress comes from Delivery.
 */
using System.Linq;
using Shared.Model;
using UnityEngine;
using Replicator.Interface.Controller;
using Hull;

namespace Server.SpecialMechanics
{
    public class DeliveryMechanics : ISpecialMechanic, IModelUpdater<TVController, TVModel, TVClient>
    {
        protected int _nextObject;
        protected LevelObjectModel[] _levelObjectsToActivate;

        public void UpdateModel(TVModel model, TVController controller, float dt)
        {
        }

        public virtual void Reset(TVModel model)
        {
            _nextObject = 0;

            // Ids 0 and 1 are excluded, and objects sharing an id fire on separate deliveries.
            _levelObjectsToActivate = model.LevelObjectsModel.Objects
                .Where(k => k.Value.SpecialObjectId.V > 1)
                .Select(k => k.Value)
                .OrderBy(k => k.SpecialObjectId.V)
                .ToArray();
        }

        public virtual void Delivery(LevelObjectModel stationModel, ResourceType resourceType)
        {
            // Once every object has fired, further deliveries are ignored.
            if (stationModel.SpecialObjectId.V == 1 && _nextObject < _levelObjectsToActivate.Length)
            {
                _levelObjectsToActivate[_nextObject].SpecialObjectTriggered.V = true;
                _nextObject++;
            }
        }
    }
}
