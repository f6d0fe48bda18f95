/*
 * Pairs an action with the client it is associated with.
 */
using Replicator.Interface.Interaction;

namespace Replicator.Implementation.Controller
{
    internal struct ActionQueueItem
    {
        public IAction Action;
        public IClient Client;
    }
}
