using Replicator.Interface.Serialization;

namespace Replicator.Interface.Model
{
    /// <summary>
    /// Represents a single property in the container
    /// </summary>
    public interface IModelProperty : IWriteable
    {
        string Name { get; }
        /// <summary>
        /// Sets the container, the name and the root model together, so a property must be attached
        /// before Name, Container or Model is used.
        /// </summary>
        void SetContainer(IModelPropertyContainer container, string name, IModel model);
        IModelPropertyContainer Container { get; }
        IModel Model { get; }
        /// <summary>
        /// Sets wether the property has been marked as changed or not
        /// </summary>
        bool IsChanged { get; set; }
    }
}
