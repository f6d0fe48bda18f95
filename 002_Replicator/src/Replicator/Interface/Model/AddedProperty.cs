/*
 * Holds a property name and its type, given as a string.
 */
namespace Replicator.Interface.Model
{
    public struct AddedProperty
    {
        public string Name;
        public string TypeName;
    }
}
