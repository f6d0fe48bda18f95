/*
 * Action naming a property and carrying a Key, a Value and a Remove field.
 */
using Replicator.Interface.Interaction;

namespace Replicator.Implementation.Interation
{
    public struct UpdateBindedDictionaryValueAction : IAction
    {
        public string PropertyName;
        public object Remove;
        public object Key;
        public object Value;
    }
}
