using System;

namespace Lumia.AppTk.Framework.DependencyInjection
{
    /// <summary>
    /// Attribute to mark a property as an import when using the DependencyInjection.
    /// </summary>
    /// <remarks>
    /// Properties are instantiated based on the registry in the DependencyInjector.
    /// </remarks>
    public class ImportAttribute : Attribute
    {
    }
}
