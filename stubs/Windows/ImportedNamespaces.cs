// Stand-in for the Windows Runtime namespaces that code imports but uses nothing of yet (Windows.Foundation.Diagnostics, Windows.ApplicationModel.Resources).
namespace Windows.Foundation.Diagnostics
{
    /// <summary>
    /// Makes the namespace exist for the code that imports it.
    /// </summary>
    internal static class NamespaceMarker
    {
    }
}

namespace Windows.ApplicationModel.Resources
{
    /// <summary>
    /// Makes the namespace exist for the code that imports it.
    /// </summary>
    internal static class NamespaceMarker
    {
    }
}
