/*
 * A model change listener that is handed an action receiver on registration.
 */
namespace Replicator.Interface.Interaction
{
    public interface IClient : IModelChangeListener
    {
        void ClientRegistered(IActionReceiver actionReceiver);
    }
}
