using Replicator.Interface.Serialization;

namespace Replicator.Interface.Model
{
    /// <summary>
    /// A container for wrappers to properties
    /// </summary>
    public interface IModelPropertyContainer : IModelProperty
    {
        object GetProperty(string name);

        /// <summary>
        /// Flags the children as changed as well.
        /// </summary>
        void MarkChildrenChanged();
    }
}
