/*
 * A value type that wraps a single string and returns it from ToString.
 */
namespace Hull.Types
{
    public struct ImmutableStrinig
    {
        public readonly string Value;

        public ImmutableStrinig(string value)
        {
            Value = value;
        }

        public override string ToString()
        {
            return Value;
        }

    }
}
