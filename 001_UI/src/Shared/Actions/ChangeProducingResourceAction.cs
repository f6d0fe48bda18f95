/*
 * Action data naming a production by id and the resource it should produce.
 */
using Replicator.Interface.Interaction;

using Shared.Model;

namespace Shared.Actions
{
    public class ChangeProducingResourceAction : IAction
    {
        public string ProductionId;
        public ResourceType Resource;
    }
}
