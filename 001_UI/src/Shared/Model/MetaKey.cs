/*
 * Metadata keys, with None as the zero default.
 */
namespace Shared.Model
{
    public enum MetaKey
    {
        None,
        WaterColor
    }
}
