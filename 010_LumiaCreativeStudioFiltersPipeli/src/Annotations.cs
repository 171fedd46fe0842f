using System;

namespace Lumia.CreativeStudio.FiltersPipeline.Annotations
{
    /// <summary>
    /// The value is never null.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class NotNullAttribute : Attribute
    {
    }

    /// <summary>
    /// The value may be null.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class CanBeNullAttribute : Attribute
    {
    }
}
