/*
 * Action carrying a new value, as a string, for a named property.
 */
using Replicator.Interface.Interaction;

namespace Replicator.Implementation.Interation
{
    public struct UpdateBindedFieldValueAction : IAction
    {
        public string PropertyName;
        public string Value;
    }
}
