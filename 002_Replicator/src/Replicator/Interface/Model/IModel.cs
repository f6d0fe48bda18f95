/*
 * Root model contract that records added, changed and removed properties, finds properties by
 * name, serializes itself, and offers BeginUpdate and EndUpdate calls.
 */
using System.Collections.Generic;
using Replicator.Interface.Serialization;

namespace Replicator.Interface.Model
{
    /// <summary>
    /// Represents the root model
    /// </summary>
    public interface IModel : IModelPropertyContainer, IModelProperty, IWriteable
    {
        /// <summary>
        /// Added and removed properties are reported by name, while changed ones are reported as
        /// property objects.
        /// </summary>
        IEnumerable<string> AddedProperties { get; }
        IEnumerable<IModelProperty> ChangedProperties { get; }
        IEnumerable<string> RemovedProperties { get; }
        void PropertyAdded(string propertyName);
        void PropertyChanged(IModelProperty property);
        void PropertyRemoved(string propertyName);
        IModelProperty FindProperty(string propertyName); 
        void BeginUpdate();
        void EndUpdate();
    }
}
