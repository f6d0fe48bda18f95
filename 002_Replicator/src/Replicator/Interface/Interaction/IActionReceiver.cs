/*
 * Contract for accepting an action together with its client.
 */
namespace Replicator.Interface.Interaction
{
    public interface IActionReceiver
    {
        void ActionReceived(IAction action, IClient client);
    }
}
