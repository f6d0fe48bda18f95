namespace Replicator.Interface.Interaction
{
    /// <summary>
    /// Marks a value that a client sends to the controller; the controller finds its handler by the runtime type.
    /// </summary>
    public interface IAction
    {
    }
}
