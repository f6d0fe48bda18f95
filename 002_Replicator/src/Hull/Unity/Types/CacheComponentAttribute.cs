using System;

namespace Hull.Unity.Types
{
    /// <summary>
    /// Marks a field of a CachedComponentsBehaviour that its Awake fills with the component of the
    /// field's type on the same game object.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class CacheComponentAttribute : Attribute
    {
    }
}
