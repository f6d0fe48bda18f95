namespace Replicator.Interface.Interaction
{
    /// <summary>
    /// Marks an event that the controller dispatches to the observers' receivers with the model changes.
    /// </summary>
    public interface IModelEvent
    {
    }
}
