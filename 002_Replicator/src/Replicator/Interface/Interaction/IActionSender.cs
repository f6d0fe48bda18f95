/*
 * Contract for sending an action; no client is passed in.
 */
namespace Replicator.Interface.Interaction
{
    public interface IActionSender
    {
        void SendAction(IAction action);
    }
}
