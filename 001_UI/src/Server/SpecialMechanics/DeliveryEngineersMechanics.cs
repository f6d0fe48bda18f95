/*
 * Narrows the base delivery chain so that only deliveries of engineers advance it, and every other
 * resource type is ignored.
 */
using Shared.Model;
using UnityEngine;
using Replicator.Interface.Controller;
using Hull;

namespace Server.SpecialMechanics
{
    public class DeliveryEngineersMechanics : DeliveryMechanics
    {
        public override void Delivery(LevelObjectModel stationModel, ResourceType resourceType)
        {
            if (resourceType == ResourceType.Engineers)
                base.Delivery(stationModel, resourceType);
        }
    }
}
